// Stand-in for the Windows system libraries (user32, kernel32): the window, message, focus and
// painting calls of the Windows unit, over the window table in Windows.UserTable.cs.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	public sealed partial class Windows
	{
		public const int CS_VREDRAW = 0x1;
		public const int CS_HREDRAW = 0x2;
		public const int MK_LBUTTON = 0x1;
		public const int VK_CONTROL = 0x11;

		private static LongBool Bool(bool Value)
		{
			return (LongBool) (Value ? 1 : 0);
		}

		private static bool IsTrue(LongBool Value)
		{
			return (int) Value != 0;
		}

		// ---- classes ----

		public static ushort RegisterClass(ref tagWNDCLASS lpWndClass)
		{
			User32.FindClass("");
			// Classes is keyed by name alone, so a second registration of the same name fails
			// whatever its hInstance. Windows lets different module instances each register a
			// local class of the same name.
			if (string.IsNullOrEmpty(lpWndClass.lpszClassName) || User32.Classes.ContainsKey(lpWndClass.lpszClassName))
			{
				User32.LastError = 1410;
				return 0;
			}
			TWindowClassRecord C = new TWindowClassRecord();
			C.Name = lpWndClass.lpszClassName;
			C.Style = lpWndClass.style;
			C.Proc = User32.PtrToProc(lpWndClass.lpfnWndProc);
			C.ClsExtra = lpWndClass.cbClsExtra;
			C.WndExtra = lpWndClass.cbWndExtra;
			C.Instance = lpWndClass.hInstance;
			C.Icon = lpWndClass.hIcon;
			C.Cursor = lpWndClass.hCursor;
			C.Background = lpWndClass.hbrBackground;
			C.MenuName = lpWndClass.lpszMenuName;
			C.Atom = User32.NextAtom++;
			User32.Classes[C.Name] = C;
			return C.Atom;
		}

		public static LongBool GetClassInfo(IntPtr hInstance, string lpClassName, out TWndClassInfo lpWndClass)
		{
			lpWndClass = new TWndClassInfo();
			TWindowClassRecord C = User32.FindClass(lpClassName);
			if (C == null)
			{
				User32.LastError = 1411;
				return Bool(false);
			}
			lpWndClass.style = C.Style;
			lpWndClass.lpfnWndProc = User32.ProcToPtr(C.Proc);
			lpWndClass.cbClsExtra = C.ClsExtra;
			lpWndClass.cbWndExtra = C.WndExtra;
			lpWndClass.hInstance = C.Instance;
			lpWndClass.hIcon = C.Icon;
			lpWndClass.hCursor = C.Cursor;
			lpWndClass.hbrBackground = C.Background;
			lpWndClass.lpszMenuName = C.MenuName;
			lpWndClass.lpszClassName = C.Name;
			return Bool(true);
		}

		public static IntPtr GetClassLong(IntPtr hWnd, int nIndex)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return IntPtr.Zero;
			TWindowClassRecord C = W.Class;
			IntPtr Result;
			switch (nIndex)
			{
				case -26: return (IntPtr) (int) C.Style;
				case -24: return User32.ProcToPtr(C.Proc);
				case -12: return C.Cursor;
				case -10: return C.Background;
				case -14: return C.Icon;
				case -16: return C.Instance;
				case -18: return (IntPtr) C.WndExtra;
				case -20: return (IntPtr) C.ClsExtra;
				case -32: return (IntPtr) (int) C.Atom;
				default:
					C.Extra.TryGetValue(nIndex, out Result);
					return Result;
			}
		}

		public static IntPtr SetClassLong(IntPtr hWnd, int dwNewLong_Index, IntPtr dwNewLong)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return IntPtr.Zero;
			TWindowClassRecord C = W.Class;
			IntPtr Result = GetClassLong(hWnd, dwNewLong_Index);
			switch (dwNewLong_Index)
			{
				case -26: C.Style = (uint) (long) dwNewLong; break;
				case -24: C.Proc = User32.PtrToProc(dwNewLong); break;
				case -12: C.Cursor = dwNewLong; break;
				case -10: C.Background = dwNewLong; break;
				case -14: C.Icon = dwNewLong; break;
				case -16: C.Instance = dwNewLong; break;
				default: C.Extra[dwNewLong_Index] = dwNewLong; break;
			}
			return Result;
		}

		// ---- creation and destruction ----

		public static IntPtr CreateWindowEx(uint dwExStyle, string lpClassName, string lpWindowName, uint dwStyle, int X, int Y, int nWidth, int nHeight, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam)
		{
			return User32.Create(dwExStyle, lpClassName, lpWindowName, dwStyle, X, Y, nWidth, nHeight, hWndParent, hMenu, hInstance, lpParam);
		}

		/// <summary>The form of the call that passes a CLIENTCREATESTRUCT (MDI client windows): it is handed on in unmanaged memory.</summary>
		public static IntPtr CreateWindowEx(uint dwExStyle, string lpClassName, string lpWindowName, uint dwStyle, int X, int Y, int nWidth, int nHeight, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, ref tagCLIENTCREATESTRUCT lpParam)
		{
			IntPtr P = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(tagCLIENTCREATESTRUCT)));
			try
			{
				Marshal.StructureToPtr(lpParam, P, false);
				return User32.Create(dwExStyle, lpClassName, lpWindowName, dwStyle, X, Y, nWidth, nHeight, hWndParent, hMenu, hInstance, P);
			}
			finally
			{
				Marshal.FreeHGlobal(P);
			}
		}

		public static LongBool DestroyWindow(IntPtr hWnd)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
			{
				User32.LastError = 1400;
				return Bool(false);
			}
			return Bool(User32.DestroyWindow(W));
		}

		public static LongBool IsWindow(IntPtr hWnd)
		{
			return Bool(User32.Find(hWnd) != null);
		}

		// ---- window procedures and messages ----

		public static IntPtr CallWindowProc(TFNWndProc lpPrevWndFunc, IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
		{
			if (lpPrevWndFunc == null)
				return IntPtr.Zero;
			return lpPrevWndFunc(hWnd, Msg, wParam, lParam);
		}

		public static IntPtr CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
		{
			return CallWindowProc(User32.PtrToProc(lpPrevWndFunc), hWnd, Msg, wParam, lParam);
		}

		public static IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
			{
				User32.LastError = 1400;
				return IntPtr.Zero;
			}
			return User32.Send(W, Msg, wParam, lParam);
		}

		public static LongBool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
		{
			if (hWnd != IntPtr.Zero && User32.Find(hWnd) == null)
			{
				User32.LastError = 1400;
				return Bool(false);
			}
			User32.Post(hWnd, Msg, wParam, lParam);
			return Bool(true);
		}

		public static LongBool PostThreadMessage(uint idThread, uint Msg, IntPtr wParam, IntPtr lParam)
		{
			// idThread is ignored. The message always goes to this stub's single queue with no
			// window, whereas Windows posts it to the named thread's queue and fails when that
			// thread has none.
			User32.Post(IntPtr.Zero, Msg, wParam, lParam);
			return Bool(true);
		}

		public static void PostQuitMessage(int nExitCode)
		{
			User32.QuitPosted = true;
			User32.QuitCode = nExitCode;
		}

		public static LongBool PeekMessage(out tagMSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg)
		{
			// Only the PM_REMOVE bit of wRemoveMsg is read. PM_NOYIELD and the PM_QS_ filters,
			// which Windows honours, have no effect in this stub.
			return Bool(User32.Peek(out lpMsg, hWnd, wMsgFilterMin, wMsgFilterMax, (wRemoveMsg & 1) != 0));
		}

		/// <summary>
		/// Waits for the next message as a loop would: for a due timer it sleeps until then. When
		/// nothing can ever arrive (empty queue, nothing to paint, no timer) it returns 0 as for
		/// WM_QUIT, since nobody sits at this machine to send one.
		/// </summary>
		public static LongBool GetMessage(out tagMSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax)
		{
			for (;;)
			{
				if (User32.Peek(out lpMsg, hWnd, wMsgFilterMin, wMsgFilterMax, true))
					return Bool(lpMsg.message != User32.WM_QUIT);
				int Wait = User32.NextTimer();
				if (Wait < 0)
				{
					lpMsg.message = User32.WM_QUIT;
					return Bool(false);
				}
				Thread.Sleep(global::System.Math.Max(1, Wait));
			}
		}

		public static LongBool WaitMessage()
		{
			tagMSG Msg;
			// Windows blocks until a message arrives. This returns at once when the queue is empty
			// and no timer is pending, and otherwise sleeps only until the next timer is due.
			if (!User32.Peek(out Msg, IntPtr.Zero, 0, 0, false))
			{
				int Wait = User32.NextTimer();
				if (Wait > 0)
					Thread.Sleep(Wait);
			}
			return Bool(true);
		}

		/// <summary>Posts WM_CHAR (WM_SYSCHAR) for a key down of a key that types a character.</summary>
		public static LongBool TranslateMessage(ref tagMSG lpMsg)
		{
			if (lpMsg.message != User32.WM_KEYDOWN && lpMsg.message != User32.WM_SYSKEYDOWN)
				return Bool(false);
			int VK = (int) ((long) lpMsg.wParam & 0xFF);
			bool Shift = (User32.Keys[0x10] & 0x80) != 0;
			bool Caps = (User32.Keys[0x14] & 1) != 0;
			int Ch = -1;
			// Characters come from this fixed table, not from a keyboard layout as in Windows.
			// Punctuation, shifted digits and other keys give no WM_CHAR, and the call then
			// returns false, where Windows returns nonzero for every key-down message.
			if (VK >= 'A' && VK <= 'Z')
				Ch = (Shift ^ Caps) ? VK : VK + 32;
			else if (VK >= '0' && VK <= '9' && !Shift)
				Ch = VK;
			else if (VK >= 0x60 && VK <= 0x69)
				Ch = '0' + VK - 0x60;
			else if (VK == 0x20 || VK == 0x08 || VK == 0x09 || VK == 0x1B)
				Ch = VK;
			else if (VK == 0x0D)
				Ch = 13;
			if (Ch < 0)
				return Bool(false);
			if ((User32.Keys[0x11] & 0x80) != 0 && VK >= 'A' && VK <= 'Z')
				Ch = VK - 'A' + 1;
			User32.Post(lpMsg.hwnd, lpMsg.message == User32.WM_KEYDOWN ? User32.WM_CHAR : User32.WM_SYSCHAR, (IntPtr) Ch, lpMsg.lParam);
			return Bool(true);
		}

		/// <summary>
		/// Hands a message to its window procedure (a WM_TIMER with a timer procedure to that). A
		/// WM_PAINT whose window is still invalid afterwards is validated, so that a loop that
		/// pumps until the queue is empty ends.
		/// </summary>
		public static IntPtr DispatchMessage(ref tagMSG lpMsg)
		{
			if (lpMsg.message == User32.WM_TIMER && lpMsg.lParam != IntPtr.Zero)
			{
				TTimerRecord T = null;
				lock (User32.QueueLock)
					foreach (TTimerRecord R in User32.Timers)
						if (R.ProcPtr == lpMsg.lParam && R.Wnd == lpMsg.hwnd && R.Id == (uint) (long) lpMsg.wParam)
							T = R;
				if (T != null && T.Proc != null)
				{
					T.Proc(lpMsg.hwnd, User32.WM_TIMER, T.Id, (uint) Environment.TickCount);
					return IntPtr.Zero;
				}
			}
			TWindowRecord W = User32.Find(lpMsg.hwnd);
			if (W == null)
				return IntPtr.Zero;
			IntPtr Result = User32.Send(W, lpMsg.message, lpMsg.wParam, lpMsg.lParam);
			if (lpMsg.message == User32.WM_PAINT && !W.Destroyed && W.HasUpdate)
				User32.Validate(W);
			return Result;
		}

		public static uint RegisterWindowMessage(string lpString)
		{
			uint Result;
			if (string.IsNullOrEmpty(lpString))
				return 0;
			if (!User32.RegisteredMessages.TryGetValue(lpString, out Result))
			{
				Result = User32.NextMessage++;
				User32.RegisteredMessages[lpString] = Result;
			}
			return Result;
		}

		public static uint SetTimer(IntPtr hWnd, uint nIDEvent, uint uElapse, TFNTimerProc lpTimerFunc)
		{
			if (hWnd != IntPtr.Zero && User32.Find(hWnd) == null)
				return 0;
			lock (User32.QueueLock)
			{
				TTimerRecord T = null;
				if (hWnd != IntPtr.Zero)
					foreach (TTimerRecord R in User32.Timers)
						if (R.Wnd == hWnd && R.Id == nIDEvent)
							T = R;
				if (T == null)
				{
					T = new TTimerRecord();
					T.Wnd = hWnd;
					if (hWnd == IntPtr.Zero)
					{
						nIDEvent = 1;
						foreach (TTimerRecord R in User32.Timers)
							if (R.Wnd == IntPtr.Zero && R.Id >= nIDEvent)
								nIDEvent = R.Id + 1;
					}
					T.Id = nIDEvent;
					User32.Timers.Add(T);
				}
				T.Interval = global::System.Math.Max(10u, uElapse);
				T.Due = Environment.TickCount + (int) T.Interval;
				T.Proc = lpTimerFunc;
				T.ProcPtr = lpTimerFunc == null ? IntPtr.Zero : Marshal.GetFunctionPointerForDelegate(lpTimerFunc);
				return T.Id;
			}
		}

		public static LongBool KillTimer(IntPtr hWnd, uint uIDEvent)
		{
			lock (User32.QueueLock)
			{
				int N = User32.Timers.RemoveAll(T => T.Wnd == hWnd && T.Id == uIDEvent);
				User32.Queue.RemoveAll(M => M.message == User32.WM_TIMER && M.hwnd == hWnd && (uint) (long) M.wParam == uIDEvent);
				return Bool(N > 0);
			}
		}

		public static uint GetMessagePos()
		{
			return User32.MessagePos;
		}

		// ---- keyboard and mouse ----

		public static short GetKeyState(int nVirtKey)
		{
			byte K = User32.Keys[nVirtKey & 0xFF];
			return unchecked((short) (((K & 0x80) != 0 ? 0xFF80 : 0) | (K & 1)));
		}

		public static LongBool GetKeyboardState(byte[] lpKeyState)
		{
			Array.Copy(User32.Keys, lpKeyState, global::System.Math.Min(256, lpKeyState.Length));
			return Bool(true);
		}

		public static LongBool GetCursorPos(out TPoint lpPoint)
		{
			lpPoint = User32.CursorPos;
			return Bool(true);
		}

		public static LongBool SetCursorPos(int X, int Y)
		{
			User32.CursorPos = new TPoint(X, Y);
			User32.CheckTrack(User32.WindowFromPoint(User32.CursorPos));
			return Bool(true);
		}

		/// <summary>Tracks the cursor leaving a window (TME_LEAVE); WM_MOUSELEAVE is posted when it is already outside.</summary>
		public static LongBool TrackMouseEvent(ref tagTRACKMOUSEEVENT lpEventTrack)
		{
			const uint TME_LEAVE = 2;
			const uint TME_QUERY = 0x40000000;
			const uint TME_CANCEL = 0x80000000;
			if ((lpEventTrack.dwFlags & TME_QUERY) != 0)
			{
				lpEventTrack.hwndTrack = User32.TrackWnd;
				lpEventTrack.dwFlags = User32.TrackWnd == IntPtr.Zero ? 0 : TME_LEAVE;
				return Bool(true);
			}
			if ((lpEventTrack.dwFlags & TME_CANCEL) != 0)
			{
				if (User32.TrackWnd == lpEventTrack.hwndTrack)
					User32.TrackWnd = IntPtr.Zero;
				return Bool(true);
			}
			TWindowRecord W = User32.Find(lpEventTrack.hwndTrack);
			if (W == null)
				return Bool(false);
			if ((lpEventTrack.dwFlags & TME_LEAVE) != 0)
			{
				User32.TrackWnd = W.Handle;
				User32.TrackFlags = lpEventTrack.dwFlags;
				User32.CheckTrack(User32.WindowFromPoint(User32.CursorPos));
			}
			return Bool(true);
		}

		public static IntPtr WindowFromPoint(TPoint Point)
		{
			TWindowRecord W = User32.WindowFromPoint(Point);
			return W == null ? IntPtr.Zero : W.Handle;
		}

		// ---- position, size and state ----

		public static LongBool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags)
		{
			return Bool(User32.SetWindowPos(User32.Find(hWnd), hWndInsertAfter, X, Y, cx, cy, uFlags));
		}

		public static LongBool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, LongBool bRepaint)
		{
			return Bool(User32.SetWindowPos(User32.Find(hWnd), IntPtr.Zero, X, Y, nWidth, nHeight, User32.SWP_NOZORDER | User32.SWP_NOACTIVATE | (IsTrue(bRepaint) ? 0 : User32.SWP_NOREDRAW)));
		}

		public static LongBool ShowWindow(IntPtr hWnd, int nCmdShow)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return Bool(false);
			return Bool(User32.ShowWindow(W, nCmdShow, false));
		}

		public static IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent)
		{
			TWindowRecord W = User32.Find(hWndChild);
			TWindowRecord P = User32.Find(hWndNewParent);
			if (W == null || (hWndNewParent != IntPtr.Zero && P == null) || P == W || User32.IsDescendant(W, P))
				return IntPtr.Zero;
			IntPtr Result = W.IsChild ? W.Parent.Handle : IntPtr.Zero;
			bool WasVisible = (W.Style & User32.WS_VISIBLE) != 0;
			if (WasVisible)
				User32.ShowWindow(W, User32.SW_HIDE, false);
			if (W.IsChild)
			{
				W.Parent.Children.Remove(W);
				if (W.Parent.Mdi != null)
					W.Parent.Mdi.Children.Remove(W.Handle);
			}
			else
				User32.TopLevel.Remove(W);
			// The styles stay as they are: with a parent the window is a child, without one it is
			// top-level. Its position in the old parent's client area becomes its position in the
			// new parent's (or on the screen).
			W.Parent = P;
			if (P != null)
				P.Children.Insert(0, W);
			else
				User32.TopLevel.Insert(0, W);
			User32.SetWindowPos(W, IntPtr.Zero, 0, 0, 0, 0, User32.SWP_NOACTIVATE | User32.SWP_NOMOVE | User32.SWP_NOSIZE | (WasVisible ? User32.SWP_SHOWWINDOW : 0));
			return Result;
		}

		public static LongBool EnableWindow(IntPtr hWnd, LongBool bEnable)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return Bool(false);
			bool WasDisabled = (W.Style & User32.WS_DISABLED) != 0;
			if (IsTrue(bEnable) && WasDisabled)
			{
				W.Style &= ~User32.WS_DISABLED;
				User32.Send(W, User32.WM_ENABLE, (IntPtr) 1, IntPtr.Zero);
			}
			else if (!IsTrue(bEnable) && !WasDisabled)
			{
				User32.Send(W, User32.WM_CANCELMODE, IntPtr.Zero, IntPtr.Zero);
				W.Style |= User32.WS_DISABLED;
				TWindowRecord F = User32.Find(User32.Focus);
				if (F != null && (F == W || User32.IsDescendant(W, F)))
					User32.SetFocus(null);
				if (User32.Capture == W.Handle)
					ReleaseCapture();
				User32.Send(W, User32.WM_ENABLE, IntPtr.Zero, IntPtr.Zero);
			}
			return Bool(WasDisabled);
		}

		public static LongBool IsWindowVisible(IntPtr hWnd)
		{
			TWindowRecord W = User32.Find(hWnd);
			return Bool(W != null && User32.IsVisible(W));
		}

		public static LongBool IsWindowEnabled(IntPtr hWnd)
		{
			TWindowRecord W = User32.Find(hWnd);
			return Bool(W != null && (W.Style & User32.WS_DISABLED) == 0);
		}

		public static LongBool IsIconic(IntPtr hWnd)
		{
			TWindowRecord W = User32.Find(hWnd);
			return Bool(W != null && (W.Style & User32.WS_MINIMIZE) != 0);
		}

		public static LongBool IsZoomed(IntPtr hWnd)
		{
			TWindowRecord W = User32.Find(hWnd);
			return Bool(W != null && (W.Style & User32.WS_MAXIMIZE) != 0);
		}

		public static LongBool GetWindowRect(IntPtr hWnd, out TRect lpRect)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
			{
				lpRect = hWnd == IntPtr.Zero ? new TRect(0, 0, User32.ScreenWidth, User32.ScreenHeight) : new TRect();
				return Bool(hWnd == IntPtr.Zero);
			}
			lpRect = User32.ScreenRect(W);
			return Bool(true);
		}

		public static LongBool GetClientRect(IntPtr hWnd, out TRect lpRect)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
			{
				lpRect = hWnd == IntPtr.Zero ? new TRect(0, 0, User32.ScreenWidth, User32.ScreenHeight) : new TRect();
				return Bool(hWnd == IntPtr.Zero);
			}
			lpRect = new TRect(0, 0, W.Client.Right - W.Client.Left, W.Client.Bottom - W.Client.Top);
			return Bool(true);
		}

		private static TPoint OriginOf(IntPtr hWnd)
		{
			TWindowRecord W = User32.Find(hWnd);
			return W == null ? new TPoint(0, 0) : User32.ClientOrigin(W);
		}

		public static LongBool ClientToScreen(IntPtr hWnd, ref TPoint lpPoint)
		{
			if (User32.Find(hWnd) == null)
				return Bool(false);
			TPoint O = OriginOf(hWnd);
			lpPoint.X += O.X;
			lpPoint.Y += O.Y;
			return Bool(true);
		}

		public static LongBool ScreenToClient(IntPtr hWnd, ref TPoint lpPoint)
		{
			if (User32.Find(hWnd) == null)
				return Bool(false);
			TPoint O = OriginOf(hWnd);
			lpPoint.X -= O.X;
			lpPoint.Y -= O.Y;
			return Bool(true);
		}

		/// <summary>Moves points from one window's client coordinates to another's (0 is the screen); the result packs the offsets.</summary>
		public static int MapWindowPoints(IntPtr hWndFrom, IntPtr hWndTo, ref TPoint lpPoints, uint cPoints)
		{
			TPoint F = OriginOf(hWndFrom);
			TPoint T = OriginOf(hWndTo);
			int DX = F.X - T.X;
			int DY = F.Y - T.Y;
			lpPoints.X += DX;
			lpPoints.Y += DY;
			return (int) User32.MakeLong(DX, DY);
		}

		public static int MapWindowPoints(IntPtr hWndFrom, IntPtr hWndTo, ref TRect lpPoints, uint cPoints)
		{
			TPoint F = OriginOf(hWndFrom);
			TPoint T = OriginOf(hWndTo);
			int DX = F.X - T.X;
			int DY = F.Y - T.Y;
			lpPoints.Left += DX;
			lpPoints.Top += DY;
			if (cPoints > 1)
			{
				lpPoints.Right += DX;
				lpPoints.Bottom += DY;
			}
			return (int) User32.MakeLong(DX, DY);
		}

		/// <summary>Grows a client rectangle to the window rectangle for these styles, as WM_NCCALCSIZE shrinks it back.</summary>
		public static LongBool AdjustWindowRectEx(ref TRect lpRect, uint dwStyle, LongBool bMenu, uint dwExStyle)
		{
			int E = User32.FrameWidth(dwStyle, dwExStyle);
			lpRect.Left -= E;
			lpRect.Right += E;
			lpRect.Bottom += E;
			lpRect.Top -= E + User32.CaptionOf(dwStyle, dwExStyle) + (IsTrue(bMenu) ? User32.MenuHeight : 0);
			return Bool(true);
		}

		public static LongBool GetWindowPlacement(IntPtr hWnd, out tagWINDOWPLACEMENT lpwndpl)
		{
			lpwndpl = new tagWINDOWPLACEMENT();
			lpwndpl.length = (uint) Marshal.SizeOf(typeof(tagWINDOWPLACEMENT));
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return Bool(false);
			if ((W.Style & User32.WS_MINIMIZE) != 0)
				lpwndpl.showCmd = User32.SW_SHOWMINIMIZED;
			else if ((W.Style & User32.WS_MAXIMIZE) != 0)
				lpwndpl.showCmd = User32.SW_SHOWMAXIMIZED;
			else
				lpwndpl.showCmd = User32.SW_SHOWNORMAL;
			lpwndpl.ptMinPosition = new TPoint(-1, -1);
			lpwndpl.ptMaxPosition = new TPoint(-1, -1);
			lpwndpl.rcNormalPosition = (W.Style & (User32.WS_MINIMIZE | User32.WS_MAXIMIZE)) != 0 && W.HasNormal ? W.Normal : W.Rect;
			return Bool(true);
		}

		public static LongBool SetWindowPlacement(IntPtr hWnd, ref tagWINDOWPLACEMENT lpwndpl)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return Bool(false);
			TRect R = lpwndpl.rcNormalPosition;
			W.Normal = R;
			W.HasNormal = true;
			if ((W.Style & (User32.WS_MINIMIZE | User32.WS_MAXIMIZE)) == 0)
				User32.SetWindowPos(W, IntPtr.Zero, R.Left, R.Top, R.Right - R.Left, R.Bottom - R.Top, User32.SWP_NOZORDER | User32.SWP_NOACTIVATE);
			if (!W.Destroyed)
				User32.ShowWindow(W, (int) lpwndpl.showCmd, false);
			return Bool(true);
		}

		// ---- z-order, activation, focus, capture ----

		public static IntPtr GetWindow(IntPtr hWnd, uint uCmd)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return IntPtr.Zero;
			List<TWindowRecord> L = User32.Siblings(W);
			int I = L.IndexOf(W);
			TWindowRecord Result = null;
			switch (uCmd)
			{
				case 0: Result = L.Count > 0 ? L[0] : null; break;
				case 1: Result = L.Count > 0 ? L[L.Count - 1] : null; break;
				case 2: Result = I >= 0 && I + 1 < L.Count ? L[I + 1] : null; break;
				case 3: Result = I > 0 ? L[I - 1] : null; break;
				case 4: Result = W.IsChild ? null : User32.Find(W.Owner); break;
				case 5: Result = W.Children.Count > 0 ? W.Children[0] : null; break;
				case 6:
					foreach (TWindowRecord T in User32.TopLevel)
						if (T.Owner == W.Handle && User32.IsVisible(T) && (T.Style & User32.WS_DISABLED) == 0)
						{
							Result = T;
							break;
						}
					break;
			}
			return Result == null ? IntPtr.Zero : Result.Handle;
		}

		/// <summary>The parent of a child window, the owner of a popup window, else 0.</summary>
		public static IntPtr GetParent(IntPtr hWnd)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return IntPtr.Zero;
			if (W.IsChild)
				return W.Parent.Handle;
			if ((W.Style & User32.WS_POPUP) != 0)
				return W.Owner;
			return IntPtr.Zero;
		}

		public static LongBool EnumChildWindows(IntPtr hWndParent, TFNWndEnumProc lpEnumFunc, IntPtr lParam)
		{
			TWindowRecord P = User32.Find(hWndParent);
			if (P == null)
				return Bool(false);
			List<IntPtr> L = new List<IntPtr>();
			CollectChildren(P, L);
			foreach (IntPtr H in L)
				if (User32.Find(H) != null && (int) lpEnumFunc(H, lParam) == 0)
					return Bool(false);
			return Bool(true);
		}

		private static void CollectChildren(TWindowRecord W, List<IntPtr> L)
		{
			foreach (TWindowRecord C in W.Children)
			{
				L.Add(C.Handle);
				CollectChildren(C, L);
			}
		}

		public static LongBool EnumThreadWindows(uint dwThreadId, TFNWndEnumProc lpfn, IntPtr lParam)
		{
			List<IntPtr> L = new List<IntPtr>();
			foreach (TWindowRecord T in User32.TopLevel)
				if ((uint) T.ThreadId == dwThreadId)
					L.Add(T.Handle);
			foreach (IntPtr H in L)
				if (User32.Find(H) != null && (int) lpfn(H, lParam) == 0)
					return Bool(false);
			return Bool(L.Count > 0);
		}

		public static IntPtr GetForegroundWindow()
		{
			return User32.Active;
		}

		public static LongBool SetForegroundWindow(IntPtr hWnd)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return Bool(false);
			User32.Activate(W);
			return Bool(true);
		}

		public static IntPtr GetActiveWindow()
		{
			return User32.Active;
		}

		public static IntPtr SetActiveWindow(IntPtr hWnd)
		{
			IntPtr Result = User32.Active;
			User32.Activate(User32.Find(hWnd));
			return Result;
		}

		/// <summary>The owned popup most recently active among hWnd's, when it can still be used; else hWnd.</summary>
		public static IntPtr GetLastActivePopup(IntPtr hWnd)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return IntPtr.Zero;
			TWindowRecord P = User32.Find(W.LastActivePopup);
			if (P != null && User32.IsVisible(P) && (P.Style & User32.WS_DISABLED) == 0)
				return P.Handle;
			return hWnd;
		}

		public static IntPtr SetFocus(IntPtr hWnd)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (hWnd != IntPtr.Zero && W == null)
			{
				User32.LastError = 1400;
				return IntPtr.Zero;
			}
			return User32.SetFocus(W);
		}

		public static IntPtr GetFocus()
		{
			return User32.Focus;
		}

		public static IntPtr SetCapture(IntPtr hWnd)
		{
			return User32.SetCapture(hWnd);
		}

		public static LongBool ReleaseCapture()
		{
			IntPtr Old = User32.Capture;
			User32.Capture = IntPtr.Zero;
			if (Old != IntPtr.Zero)
				User32.Send(Old, User32.WM_CAPTURECHANGED, IntPtr.Zero, IntPtr.Zero);
			return Bool(true);
		}

		public static IntPtr GetCapture()
		{
			return User32.Capture;
		}

		// ---- text and window longs ----

		public static LongBool SetWindowText(IntPtr hWnd, string lpString)
		{
			IntPtr P = Marshal.StringToHGlobalUni(lpString ?? "");
			try
			{
				return Bool(SendMessage(hWnd, User32.WM_SETTEXT, IntPtr.Zero, P) != IntPtr.Zero);
			}
			finally
			{
				Marshal.FreeHGlobal(P);
			}
		}

		public static int GetWindowTextLength(IntPtr hWnd)
		{
			return (int) SendMessage(hWnd, User32.WM_GETTEXTLENGTH, IntPtr.Zero, IntPtr.Zero);
		}

		public static int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount)
		{
			if (nMaxCount <= 0)
				return 0;
			IntPtr P = Marshal.AllocHGlobal(nMaxCount * 2);
			try
			{
				int Result = (int) SendMessage(hWnd, User32.WM_GETTEXT, (IntPtr) nMaxCount, P);
				lpString.Length = 0;
				lpString.Append(Marshal.PtrToStringUni(P, global::System.Math.Max(0, global::System.Math.Min(Result, nMaxCount - 1))));
				return Result;
			}
			finally
			{
				Marshal.FreeHGlobal(P);
			}
		}

		public static IntPtr GetWindowLong(IntPtr hWnd, int nIndex)
		{
			TWindowRecord W = User32.Find(hWnd);
			IntPtr Result;
			if (W == null)
			{
				User32.LastError = 1400;
				return IntPtr.Zero;
			}
			switch (nIndex)
			{
				case -4: return User32.ProcToPtr(W.Proc);
				case -6: return W.Instance;
				case -8: return W.IsChild ? W.Parent.Handle : W.Owner;
				case -12: return W.IsChild ? W.Id : W.Menu;
				case -16: return (IntPtr) (int) W.Style;
				case -20: return (IntPtr) (int) W.ExStyle;
				case -21: return W.UserData;
				default:
					W.Extra.TryGetValue(nIndex, out Result);
					return Result;
			}
		}

		/// <summary>Sets a window long; style changes are announced with WM_STYLECHANGING/WM_STYLECHANGED.</summary>
		public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
			{
				User32.LastError = 1400;
				return IntPtr.Zero;
			}
			IntPtr Result = GetWindowLong(hWnd, nIndex);
			switch (nIndex)
			{
				case -4:
					W.Proc = User32.PtrToProc(dwNewLong);
					break;
				case -6:
					W.Instance = dwNewLong;
					break;
				case -8:
					if (!W.IsChild)
					{
						TWindowRecord O = User32.Root(User32.Find(dwNewLong));
						W.Owner = O == null ? IntPtr.Zero : O.Handle;
					}
					break;
				case -12:
					if (W.IsChild)
						W.Id = dwNewLong;
					else
						W.Menu = dwNewLong;
					break;
				case -16:
				case -20:
					tagSTYLESTRUCT SS = new tagSTYLESTRUCT();
					SS.styleOld = (uint) (long) Result;
					SS.styleNew = (uint) (long) dwNewLong;
					IntPtr P = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(tagSTYLESTRUCT)));
					try
					{
						Marshal.StructureToPtr(SS, P, false);
						User32.Send(W, User32.WM_STYLECHANGING, (IntPtr) nIndex, P);
						SS = (tagSTYLESTRUCT) Marshal.PtrToStructure(P, typeof(tagSTYLESTRUCT));
						if (nIndex == -16)
							W.Style = SS.styleNew;
						else
							W.ExStyle = SS.styleNew;
						User32.Send(W, User32.WM_STYLECHANGED, (IntPtr) nIndex, P);
					}
					finally
					{
						Marshal.FreeHGlobal(P);
					}
					break;
				case -21:
					W.UserData = dwNewLong;
					break;
				default:
					W.Extra[nIndex] = dwNewLong;
					break;
			}
			return Result;
		}

		/// <summary>The form of the call that installs a window procedure given as a delegate.</summary>
		public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, TFNWndProc dwNewLong)
		{
			return SetWindowLong(hWnd, nIndex, User32.ProcToPtr(dwNewLong));
		}

		// ---- painting ----

		public static LongBool InvalidateRect(IntPtr hWnd, IntPtr lpRect, LongBool bErase)
		{
			TRect? R = null;
			if (lpRect != IntPtr.Zero)
				R = (TRect) Marshal.PtrToStructure(lpRect, typeof(TRect));
			return Invalidate(hWnd, R, IsTrue(bErase));
		}

		public static LongBool InvalidateRect(IntPtr hWnd, ref TRect lpRect, LongBool bErase)
		{
			return Invalidate(hWnd, lpRect, IsTrue(bErase));
		}

		private static LongBool Invalidate(IntPtr hWnd, TRect? R, bool Erase)
		{
			if (hWnd == IntPtr.Zero)
			{
				foreach (TWindowRecord T in User32.TopLevel.ToArray())
					User32.Invalidate(T, null, true, true, true, true);
				return Bool(true);
			}
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return Bool(false);
			User32.Invalidate(W, R, Erase, false, false, true);
			return Bool(true);
		}

		/// <summary>Sends WM_PAINT at once to the window and its children where they have something to paint.</summary>
		public static LongBool UpdateWindow(IntPtr hWnd)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return Bool(false);
			UpdateTree(W, true);
			return Bool(true);
		}

		/// <summary>
		/// Invalidates or validates (RDW_INVALIDATE, RDW_VALIDATE, RDW_ERASE, RDW_FRAME, the children
		/// flags) and paints at once for RDW_UPDATENOW/RDW_ERASENOW. A region is taken as the whole window.
		/// </summary>
		public static LongBool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags)
		{
			const uint RDW_INVALIDATE = 0x1, RDW_ERASE = 0x4, RDW_VALIDATE = 0x8, RDW_ALLCHILDREN = 0x80, RDW_NOCHILDREN = 0x40, RDW_UPDATENOW = 0x100, RDW_ERASENOW = 0x200, RDW_FRAME = 0x400;
			List<TWindowRecord> Targets = new List<TWindowRecord>();
			if (hWnd == IntPtr.Zero)
				Targets.AddRange(User32.TopLevel);
			else
			{
				TWindowRecord W = User32.Find(hWnd);
				if (W == null)
					return Bool(false);
				Targets.Add(W);
			}
			TRect? R = null;
			if (lprcUpdate != IntPtr.Zero)
				R = (TRect) Marshal.PtrToStructure(lprcUpdate, typeof(TRect));
			foreach (TWindowRecord W in Targets)
			{
				if ((flags & RDW_INVALIDATE) != 0)
					User32.Invalidate(W, R, (flags & RDW_ERASE) != 0, (flags & RDW_FRAME) != 0, (flags & RDW_ALLCHILDREN) != 0, (flags & RDW_NOCHILDREN) == 0);
				else if ((flags & RDW_VALIDATE) != 0)
					User32.Validate(W);
				if ((flags & (RDW_UPDATENOW | RDW_ERASENOW)) != 0)
					UpdateTree(W, (flags & RDW_ALLCHILDREN) != 0 || (flags & RDW_NOCHILDREN) == 0);
			}
			return Bool(true);
		}

		private static void UpdateTree(TWindowRecord W, bool Children)
		{
			if (W.Destroyed)
				return;
			if (W.HasUpdate && User32.IsVisible(W))
				User32.Send(W, User32.WM_PAINT, IntPtr.Zero, IntPtr.Zero);
			if (Children && !W.Destroyed)
				foreach (TWindowRecord C in W.Children.ToArray())
					UpdateTree(C, Children);
		}

		/// <summary>Moves the child windows by the offset and has the whole client area painted again.</summary>
		public static LongBool ScrollWindow(IntPtr hWnd, int XAmount, int YAmount, IntPtr lpRect, IntPtr lpClipRect)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return Bool(false);
			// No pixels are moved and lpClipRect is ignored. Windows scrolls the existing bits and
			// invalidates only the uncovered strip.
			if (lpRect == IntPtr.Zero)
				foreach (TWindowRecord C in W.Children.ToArray())
					User32.SetWindowPos(C, IntPtr.Zero, C.Rect.Left + XAmount, C.Rect.Top + YAmount, 0, 0, User32.SWP_NOSIZE | User32.SWP_NOZORDER | User32.SWP_NOACTIVATE | User32.SWP_NOREDRAW);
			User32.Invalidate(W, null, true, false, false, true);
			return Bool(true);
		}

		public static IntPtr GetDC(IntPtr hWnd)
		{
			return GetDCEx(hWnd, IntPtr.Zero, 0);
		}

		public static IntPtr GetWindowDC(IntPtr hWnd)
		{
			return GetDCEx(hWnd, IntPtr.Zero, 1);
		}

		/// <summary>A DC on the window's pixel surface: from the window corner for DCX_WINDOW, else from the client corner.</summary>
		public static IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, uint flags)
		{
			// hrgnClip and every flag but DCX_WINDOW are not passed on, so the clipping that
			// Windows applies for a region, DCX_CLIPCHILDREN or DCX_PARENTCLIP is not requested
			// here.
			if (hWnd == IntPtr.Zero)
				return GdiWindowDC(IntPtr.Zero, User32.ScreenWidth, User32.ScreenHeight, 0, 0);
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return IntPtr.Zero;
			int Width = W.Rect.Right - W.Rect.Left;
			int Height = W.Rect.Bottom - W.Rect.Top;
			if ((flags & 1) != 0)
				return GdiWindowDC(hWnd, Width, Height, 0, 0);
			return GdiWindowDC(hWnd, Width, Height, W.Client.Left - W.Rect.Left, W.Client.Top - W.Rect.Top);
		}

		public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
		{
			// hWnd is not checked: any nonzero hDC is released and 1 returned. Windows returns 0
			// for a DC that does not belong to the given window.
			if (hDC == IntPtr.Zero)
				return 0;
			GdiReleaseDC(hDC);
			return 1;
		}

		/// <summary>
		/// Starts painting: WM_NCPAINT for an invalid frame, a client DC, WM_ERASEBKGND when the
		/// update asked for erasing; the window is then valid again.
		/// </summary>
		public static IntPtr BeginPaint(IntPtr hWnd, out tagPAINTSTRUCT lpPaint)
		{
			lpPaint = new tagPAINTSTRUCT();
			lpPaint.Initialize();
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return IntPtr.Zero;
			bool Frame = W.UpdateFrame;
			bool Erase = W.UpdateErase;
			TRect Update = W.HasUpdate ? W.Update : new TRect();
			User32.Validate(W);
			if (Frame)
				User32.Send(W, User32.WM_NCPAINT, (IntPtr) 1, IntPtr.Zero);
			IntPtr DC = GetDCEx(hWnd, IntPtr.Zero, 0);
			lpPaint.hdc = DC;
			lpPaint.rcPaint = Update;
			lpPaint.fErase = Bool(false);
			if (Erase && DC != IntPtr.Zero)
				lpPaint.fErase = Bool(User32.Send(W, User32.WM_ERASEBKGND, DC, IntPtr.Zero) == IntPtr.Zero);
			return DC;
		}

		public static LongBool EndPaint(IntPtr hWnd, ref tagPAINTSTRUCT lpPaint)
		{
			if (lpPaint.hdc != IntPtr.Zero)
				GdiReleaseDC(lpPaint.hdc);
			lpPaint.hdc = IntPtr.Zero;
			return Bool(true);
		}

		// ---- DefWindowProc ----

		/// <summary>The default handling of the messages the library leaves to the system.</summary>
		public static IntPtr DefWindowProc(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return IntPtr.Zero;
			switch (Msg)
			{
				case User32.WM_NCCREATE:
				{
					// Sent again without a create struct to rebuild the system menu.
					if (lParam == IntPtr.Zero)
						return (IntPtr) 1;
					tagCREATESTRUCT CS = (tagCREATESTRUCT) Marshal.PtrToStructure(lParam, typeof(tagCREATESTRUCT));
					W.Text = CS.lpszName ?? "";
					return (IntPtr) 1;
				}
				case User32.WM_NCCALCSIZE:
					if (wParam == IntPtr.Zero)
					{
						TRect R = (TRect) Marshal.PtrToStructure(lParam, typeof(TRect));
						Marshal.StructureToPtr(User32.DefClientRect(W, R), lParam, false);
					}
					else
					{
						tagNCCALCSIZE_PARAMS P = (tagNCCALCSIZE_PARAMS) Marshal.PtrToStructure(lParam, typeof(tagNCCALCSIZE_PARAMS));
						P.rgrc0 = User32.DefClientRect(W, P.rgrc0);
						Marshal.StructureToPtr(P, lParam, false);
					}
					return IntPtr.Zero;
				case User32.WM_NCHITTEST:
				{
					int X = User32.Lo(lParam);
					int Y = User32.Hi(lParam);
					TRect R = User32.ScreenRect(W);
					TRect C = User32.ClientScreenRect(W);
					if (X >= C.Left && X < C.Right && Y >= C.Top && Y < C.Bottom)
						return (IntPtr) User32.HTCLIENT;
					if (X < R.Left || X >= R.Right || Y < R.Top || Y >= R.Bottom)
						return (IntPtr) User32.HTNOWHERE;
					int E = User32.FrameWidth(W.Style, W.ExStyle);
					if (Y >= R.Top + E && Y < R.Top + E + User32.CaptionOf(W.Style, W.ExStyle) && X >= R.Left + E && X < R.Right - E)
						return (IntPtr) User32.HTCAPTION;
					// No sizing-edge codes (HTLEFT, HTTOP, the corners) or caption button codes
					// are returned. Any non-client point outside the caption band is HTBORDER,
					// where Windows reports the specific part.
					return (IntPtr) User32.HTBORDER;
				}
				case User32.WM_SETTEXT:
					W.Text = lParam == IntPtr.Zero ? "" : Marshal.PtrToStringUni(lParam);
					if ((W.Style & User32.WS_CAPTION) == User32.WS_CAPTION)
						User32.Invalidate(W, null, false, true, false, false);
					return (IntPtr) 1;
				case User32.WM_GETTEXT:
				{
					int Max = (int) wParam;
					if (Max <= 0 || lParam == IntPtr.Zero)
						return IntPtr.Zero;
					string S = W.Text ?? "";
					if (S.Length > Max - 1)
						S = S.Substring(0, Max - 1);
					char[] Chars = (S + "\0").ToCharArray();
					Marshal.Copy(Chars, 0, lParam, Chars.Length);
					return (IntPtr) S.Length;
				}
				case User32.WM_GETTEXTLENGTH:
					return (IntPtr) (W.Text ?? "").Length;
				case User32.WM_CLOSE:
					User32.DestroyWindow(W);
					return IntPtr.Zero;
				case User32.WM_PAINT:
				{
					tagPAINTSTRUCT PS;
					BeginPaint(hWnd, out PS);
					EndPaint(hWnd, ref PS);
					return IntPtr.Zero;
				}
				case User32.WM_ERASEBKGND:
					if (W.Class.Background == IntPtr.Zero)
						return IntPtr.Zero;
				{
					TRect R = new TRect(0, 0, W.Client.Right - W.Client.Left, W.Client.Bottom - W.Client.Top);
					FillRect(wParam, ref R, W.Class.Background);
				}
					return (IntPtr) 1;
				case User32.WM_NCACTIVATE:
					// Returns 1 without redrawing the caption in its active or inactive look, as
					// Windows does for this message.
					return (IntPtr) 1;
				case User32.WM_ACTIVATE:
					if (User32.Lo(wParam) != 0 && (W.Style & User32.WS_MINIMIZE) == 0)
						User32.SetFocus(W);
					return IntPtr.Zero;
				case User32.WM_WINDOWPOSCHANGED:
				{
					tagWINDOWPOS Pos = (tagWINDOWPOS) Marshal.PtrToStructure(lParam, typeof(tagWINDOWPOS));
					if ((Pos.flags & User32.SWP_NOCLIENTMOVE) == 0)
						User32.Send(W, User32.WM_MOVE, IntPtr.Zero, User32.MakeLong(W.Client.Left, W.Client.Top));
					if ((Pos.flags & User32.SWP_NOCLIENTSIZE) == 0 || (Pos.flags & User32.SWP_STATECHANGED) != 0)
					{
						int Kind = (W.Style & User32.WS_MINIMIZE) != 0 ? 1 : (W.Style & User32.WS_MAXIMIZE) != 0 ? 2 : 0;
						User32.Send(W, User32.WM_SIZE, (IntPtr) Kind, User32.MakeLong(W.Client.Right - W.Client.Left, W.Client.Bottom - W.Client.Top));
					}
					return IntPtr.Zero;
				}
				case User32.WM_SYSCOMMAND:
					// Only minimize, maximize, restore and close are handled. Other commands that
					// Windows carries out, such as move, size or the keyboard menu, do nothing
					// here and return 0.
					switch ((int) ((long) wParam & 0xFFF0))
					{
						case 0xF020: User32.ShowWindow(W, User32.SW_MINIMIZE, false); break;
						case 0xF030: User32.ShowWindow(W, User32.SW_SHOWMAXIMIZED, false); break;
						case 0xF120: User32.ShowWindow(W, User32.SW_RESTORE, false); break;
						case 0xF060: User32.Send(W, User32.WM_CLOSE, IntPtr.Zero, IntPtr.Zero); break;
					}
					return IntPtr.Zero;
				case User32.WM_MOUSEACTIVATE:
					if (W.IsChild)
					{
						IntPtr R = User32.Send(W.Parent, Msg, wParam, lParam);
						if (R != IntPtr.Zero)
							return R;
					}
					return (IntPtr) 1;
				case User32.WM_SETCURSOR:
					if (W.IsChild && User32.Send(W.Parent, Msg, wParam, lParam) != IntPtr.Zero)
						return (IntPtr) 1;
					if (User32.Lo(lParam) == User32.HTCLIENT && W.Class.Cursor != IntPtr.Zero)
					{
						SetCursor(W.Class.Cursor);
						return (IntPtr) 1;
					}
					return IntPtr.Zero;
				case User32.WM_CONTEXTMENU:
				case User32.WM_MOUSEWHEEL:
					if (W.IsChild)
						return User32.Send(W.Parent, Msg, wParam, lParam);
					return IntPtr.Zero;
				case User32.WM_SETREDRAW:
					if (wParam != IntPtr.Zero)
						W.Style |= User32.WS_VISIBLE;
					else
						W.Style &= ~User32.WS_VISIBLE;
					return IntPtr.Zero;
				case User32.WM_GETICON:
					// Any nonzero wParam gives the big icon, so ICON_SMALL2 gets the big icon
					// rather than the small one that Windows would return.
					return (long) wParam == 0 ? W.IconSmall : W.IconBig;
				case User32.WM_SETICON:
				{
					IntPtr Old;
					if ((long) wParam == 0)
					{
						Old = W.IconSmall;
						W.IconSmall = lParam;
					}
					else
					{
						Old = W.IconBig;
						W.IconBig = lParam;
					}
					return Old;
				}
				case User32.WM_CANCELMODE:
					if (User32.Capture == hWnd)
						ReleaseCapture();
					return IntPtr.Zero;
				case User32.WM_QUERYENDSESSION:
				case User32.WM_QUERYOPEN:
					return (IntPtr) 1;
				default:
					// Messages not handled above get 0 with no action. Windows' default handling
					// covers many more, such as non-client mouse clicks and system keys.
					return IntPtr.Zero;
			}
		}

		// ---- kernel32 and small helpers ----

		public static uint GetCurrentThreadId()
		{
			// This is the managed thread id, not the operating system thread id that Windows
			// returns, so it need not match an id obtained from the system.
			return (uint) Thread.CurrentThread.ManagedThreadId;
		}

		public static uint GetLastError()
		{
			return User32.LastError;
		}

		public static void SetLastError(uint dwErrCode)
		{
			User32.LastError = dwErrCode;
		}

		/// <summary>nNumber * nNumerator / nDenominator with a 64-bit product, rounded half away from zero; -1 on overflow or a zero divisor.</summary>
		public static int MulDiv(int nNumber, int nNumerator, int nDenominator)
		{
			if (nDenominator == 0)
				return -1;
			long A = nNumber;
			long D = nDenominator;
			if (D < 0)
			{
				A = -A;
				D = -D;
			}
			long P = A * nNumerator;
			long Result = P >= 0 ? (P + D / 2) / D : (P - D / 2) / D;
			if (Result > int.MaxValue || Result < -int.MaxValue)
				return -1;
			return (int) Result;
		}

		public static LongBool SetRect(out TRect lprc, int xLeft, int yTop, int xRight, int yBottom)
		{
			lprc = new TRect(xLeft, yTop, xRight, yBottom);
			return Bool(true);
		}

		public static LongBool InflateRect(ref TRect lprc, int dx, int dy)
		{
			lprc.Left -= dx;
			lprc.Right += dx;
			lprc.Top -= dy;
			lprc.Bottom += dy;
			return Bool(true);
		}

		/// <summary>A system metric of this stand-in's screen (1024 x 768, classic frame sizes); MultiMon.GetSystemMetrics can answer with it.</summary>
		internal static int SystemMetric(int nIndex)
		{
			return User32.SystemMetric(nIndex);
		}
	}
}
