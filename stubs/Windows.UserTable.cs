// Stand-in for the Windows system libraries (user32): the window table behind the Windows unit's
// window calls. One process-wide state, as the tests run one at a time: windows with their class,
// styles, parent/owner, rectangles, text, procedure and longs; the posted-message queue, timers,
// focus, capture, activation, the key table and the cursor position.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.Windows")]
	internal sealed class TWindowClassRecord
	{
		public string Name;
		public uint Style;
		public TFNWndProc Proc;
		public int ClsExtra;
		public int WndExtra;
		public IntPtr Instance;
		public IntPtr Icon;
		public IntPtr Cursor;
		public IntPtr Background;
		public string MenuName;
		public ushort Atom;
		public Dictionary<int, IntPtr> Extra = new Dictionary<int, IntPtr>();
	}

	[TUnitName("Elrevia.Vcl.Windows")]
	internal sealed class TMdiClientState
	{
		public IntPtr WindowMenu;
		public uint FirstChild;
		public List<IntPtr> Children = new List<IntPtr>();
		public IntPtr Active;
		public IntPtr FrameMenu;
		public int Cascade;
	}

	[TUnitName("Elrevia.Vcl.Windows")]
	internal sealed class TWindowRecord
	{
		public IntPtr Handle;
		public TWindowClassRecord Class;
		public uint Style;
		public uint ExStyle;
		public TWindowRecord Parent;
		public IntPtr Owner;
		// Rect and Client are in the parent's client coordinates (screen for top-level windows).
		public TRect Rect;
		public TRect Client;
		public string Text = "";
		public TFNWndProc Proc;
		public IntPtr Instance;
		public IntPtr Id;
		public IntPtr Menu;
		public IntPtr UserData;
		public Dictionary<int, IntPtr> Extra = new Dictionary<int, IntPtr>();
		public List<TWindowRecord> Children = new List<TWindowRecord>();
		public int ThreadId;
		public bool HasUpdate;
		public TRect Update;
		public bool UpdateErase;
		public bool UpdateFrame;
		public bool HasNormal;
		public TRect Normal;
		public IntPtr IconSmall;
		public IntPtr IconBig;
		public IntPtr SystemMenu;
		public IntPtr LastActivePopup;
		public bool Destroying;
		public bool Destroyed;
		public TMdiClientState Mdi;
		public tagSCROLLINFO[] Scroll = new tagSCROLLINFO[2];
		public uint LayeredKey;
		public byte LayeredAlpha = 255;
		public uint LayeredFlags;

		public bool IsChild
		{
			get { return Parent != null; }
		}
	}

	[TUnitName("Elrevia.Vcl.Windows")]
	internal sealed class TTimerRecord
	{
		public IntPtr Wnd;
		public uint Id;
		public uint Interval;
		public int Due;
		public TFNTimerProc Proc;
		public IntPtr ProcPtr;
	}

	[TUnitName("Elrevia.Vcl.Windows")]
	internal static class User32
	{
		public const uint WS_OVERLAPPED = 0;
		public const uint WS_POPUP = 0x80000000;
		public const uint WS_CHILD = 0x40000000;
		public const uint WS_MINIMIZE = 0x20000000;
		public const uint WS_VISIBLE = 0x10000000;
		public const uint WS_DISABLED = 0x08000000;
		public const uint WS_CLIPSIBLINGS = 0x04000000;
		public const uint WS_CLIPCHILDREN = 0x02000000;
		public const uint WS_MAXIMIZE = 0x01000000;
		public const uint WS_CAPTION = 0x00C00000;
		public const uint WS_BORDER = 0x00800000;
		public const uint WS_DLGFRAME = 0x00400000;
		public const uint WS_VSCROLL = 0x00200000;
		public const uint WS_HSCROLL = 0x00100000;
		public const uint WS_SYSMENU = 0x00080000;
		public const uint WS_THICKFRAME = 0x00040000;
		public const uint WS_MINIMIZEBOX = 0x00020000;
		public const uint WS_MAXIMIZEBOX = 0x00010000;
		public const uint WS_EX_DLGMODALFRAME = 0x1;
		public const uint WS_EX_NOPARENTNOTIFY = 0x4;
		public const uint WS_EX_TOPMOST = 0x8;
		public const uint WS_EX_MDICHILD = 0x40;
		public const uint WS_EX_TOOLWINDOW = 0x80;
		public const uint WS_EX_CLIENTEDGE = 0x200;
		public const uint WS_EX_STATICEDGE = 0x20000;
		public const uint WS_EX_NOACTIVATE = 0x08000000;

		public const uint WM_CREATE = 0x0001;
		public const uint WM_DESTROY = 0x0002;
		public const uint WM_MOVE = 0x0003;
		public const uint WM_SIZE = 0x0005;
		public const uint WM_ACTIVATE = 0x0006;
		public const uint WM_SETFOCUS = 0x0007;
		public const uint WM_KILLFOCUS = 0x0008;
		public const uint WM_ENABLE = 0x000A;
		public const uint WM_SETREDRAW = 0x000B;
		public const uint WM_SETTEXT = 0x000C;
		public const uint WM_GETTEXT = 0x000D;
		public const uint WM_GETTEXTLENGTH = 0x000E;
		public const uint WM_PAINT = 0x000F;
		public const uint WM_CLOSE = 0x0010;
		public const uint WM_QUERYENDSESSION = 0x0011;
		public const uint WM_QUIT = 0x0012;
		public const uint WM_QUERYOPEN = 0x0013;
		public const uint WM_ERASEBKGND = 0x0014;
		public const uint WM_SHOWWINDOW = 0x0018;
		public const uint WM_ACTIVATEAPP = 0x001C;
		public const uint WM_CANCELMODE = 0x001F;
		public const uint WM_SETCURSOR = 0x0020;
		public const uint WM_MOUSEACTIVATE = 0x0021;
		public const uint WM_CHILDACTIVATE = 0x0022;
		public const uint WM_WINDOWPOSCHANGING = 0x0046;
		public const uint WM_WINDOWPOSCHANGED = 0x0047;
		public const uint WM_CONTEXTMENU = 0x007B;
		public const uint WM_STYLECHANGING = 0x007C;
		public const uint WM_STYLECHANGED = 0x007D;
		public const uint WM_GETICON = 0x007F;
		public const uint WM_SETICON = 0x0080;
		public const uint WM_NCCREATE = 0x0081;
		public const uint WM_NCDESTROY = 0x0082;
		public const uint WM_NCCALCSIZE = 0x0083;
		public const uint WM_NCHITTEST = 0x0084;
		public const uint WM_NCPAINT = 0x0085;
		public const uint WM_NCACTIVATE = 0x0086;
		public const uint WM_KEYDOWN = 0x0100;
		public const uint WM_KEYUP = 0x0101;
		public const uint WM_CHAR = 0x0102;
		public const uint WM_SYSKEYDOWN = 0x0104;
		public const uint WM_SYSKEYUP = 0x0105;
		public const uint WM_SYSCHAR = 0x0106;
		public const uint WM_COMMAND = 0x0111;
		public const uint WM_SYSCOMMAND = 0x0112;
		public const uint WM_TIMER = 0x0113;
		public const uint WM_INITMENUPOPUP = 0x0117;
		public const uint WM_MOUSEFIRST = 0x0200;
		public const uint WM_MOUSEMOVE = 0x0200;
		public const uint WM_LBUTTONDOWN = 0x0201;
		public const uint WM_LBUTTONUP = 0x0202;
		public const uint WM_RBUTTONDOWN = 0x0204;
		public const uint WM_RBUTTONUP = 0x0205;
		public const uint WM_MBUTTONDOWN = 0x0207;
		public const uint WM_MBUTTONUP = 0x0208;
		public const uint WM_MOUSEWHEEL = 0x020A;
		public const uint WM_MOUSELAST = 0x020D;
		public const uint WM_PARENTNOTIFY = 0x0210;
		public const uint WM_CAPTURECHANGED = 0x0215;
		public const uint WM_MDICREATE = 0x0220;
		public const uint WM_MDIDESTROY = 0x0221;
		public const uint WM_MDIACTIVATE = 0x0222;
		public const uint WM_MDIRESTORE = 0x0223;
		public const uint WM_MDINEXT = 0x0224;
		public const uint WM_MDIMAXIMIZE = 0x0225;
		public const uint WM_MDITILE = 0x0226;
		public const uint WM_MDICASCADE = 0x0227;
		public const uint WM_MDIICONARRANGE = 0x0228;
		public const uint WM_MDIGETACTIVE = 0x0229;
		public const uint WM_MDISETMENU = 0x0230;
		public const uint WM_MDIREFRESHMENU = 0x0234;
		public const uint WM_MOUSELEAVE = 0x02A3;

		public const uint SWP_NOSIZE = 0x1;
		public const uint SWP_NOMOVE = 0x2;
		public const uint SWP_NOZORDER = 0x4;
		public const uint SWP_NOREDRAW = 0x8;
		public const uint SWP_NOACTIVATE = 0x10;
		public const uint SWP_FRAMECHANGED = 0x20;
		public const uint SWP_SHOWWINDOW = 0x40;
		public const uint SWP_HIDEWINDOW = 0x80;
		public const uint SWP_NOSENDCHANGING = 0x400;
		public const uint SWP_NOCLIENTSIZE = 0x800;
		public const uint SWP_NOCLIENTMOVE = 0x1000;
		public const uint SWP_STATECHANGED = 0x8000;

		public const int SW_HIDE = 0;
		public const int SW_SHOWNORMAL = 1;
		public const int SW_SHOWMINIMIZED = 2;
		public const int SW_SHOWMAXIMIZED = 3;
		public const int SW_SHOWNOACTIVATE = 4;
		public const int SW_SHOW = 5;
		public const int SW_MINIMIZE = 6;
		public const int SW_SHOWMINNOACTIVE = 7;
		public const int SW_SHOWNA = 8;
		public const int SW_RESTORE = 9;
		public const int SW_SHOWDEFAULT = 10;
		public const int SW_FORCEMINIMIZE = 11;

		public const int HTNOWHERE = 0;
		public const int HTCLIENT = 1;
		public const int HTCAPTION = 2;
		public const int HTBORDER = 18;

		/// <summary>
		/// The screen is a fixed 1024 by 768 here, unlike Windows, which reports the size of the
		/// actual display.
		/// </summary>
		public const int ScreenWidth = 1024;
		public const int ScreenHeight = 768;
		/// <summary>
		/// Caption, menu, scroll bar and frame sizes are fixed here, unlike Windows, where they
		/// follow the current theme, font and scaling settings.
		/// </summary>
		public const int CaptionHeight = 19;
		public const int SmallCaptionHeight = 15;
		public const int MenuHeight = 19;
		public const int ScrollBarSize = 17;
		public const int FrameSize = 4;
		public const int FixedFrameSize = 3;

		public static readonly Dictionary<IntPtr, TWindowRecord> Windows = new Dictionary<IntPtr, TWindowRecord>();
		public static readonly List<TWindowRecord> TopLevel = new List<TWindowRecord>();
		public static readonly Dictionary<string, TWindowClassRecord> Classes = new Dictionary<string, TWindowClassRecord>(StringComparer.OrdinalIgnoreCase);
		public static readonly Dictionary<IntPtr, TFNWndProc> ProcByPtr = new Dictionary<IntPtr, TFNWndProc>();
		/// <summary>
		/// One queue serves every thread here, unlike Windows, which keeps a message queue per
		/// thread. Peek never looks at a window's ThreadId, so any thread can take a message posted
		/// to another thread's window.
		/// </summary>
		public static readonly List<tagMSG> Queue = new List<tagMSG>();
		public static readonly List<TTimerRecord> Timers = new List<TTimerRecord>();
		public static readonly object QueueLock = new object();
		public static readonly byte[] Keys = new byte[256];
		public static readonly Dictionary<string, uint> RegisteredMessages = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase);
		public static int NextHandle = 0x10010;
		public static ushort NextAtom = 0xC000;
		public static uint NextMessage = 0xC000;
		public static IntPtr Focus;
		public static IntPtr Active;
		public static IntPtr Capture;
		public static bool QuitPosted;
		public static int QuitCode;
		public static TPoint CursorPos;
		public static uint MessagePos;
		public static IntPtr TrackWnd;
		public static uint TrackFlags;
		public static uint LastError;
		public static int CascadeCount;
		private static bool FSystemClasses;

		public static IntPtr NewHandle()
		{
			IntPtr Result = (IntPtr) NextHandle;
			NextHandle += 4;
			return Result;
		}

		public static TWindowRecord Find(IntPtr hWnd)
		{
			TWindowRecord Result;
			if (hWnd == IntPtr.Zero || !Windows.TryGetValue(hWnd, out Result) || Result.Destroyed)
				return null;
			return Result;
		}

		public static TWindowClassRecord FindClass(string Name)
		{
			// Only MDICLIENT is registered as a system class here, unlike Windows, which also
			// provides classes such as BUTTON, EDIT and STATIC. Creating a window of one of those
			// classes here fails in Create with LastError set.
			if (!FSystemClasses)
			{
				FSystemClasses = true;
				TWindowClassRecord Mdi = new TWindowClassRecord();
				Mdi.Name = "MDICLIENT";
				Mdi.Proc = MdiClient.ClientProc;
				Mdi.Atom = NextAtom++;
				Classes[Mdi.Name] = Mdi;
			}
			TWindowClassRecord Result;
			if (Name == null || !Classes.TryGetValue(Name, out Result))
				return null;
			return Result;
		}

		// Window procedure addresses: real function pointers of the delegates (Marshal), so that
		// either side may turn them back into the delegate.
		public static IntPtr ProcToPtr(TFNWndProc Proc)
		{
			if (Proc == null)
				return IntPtr.Zero;
			IntPtr Result = Marshal.GetFunctionPointerForDelegate(Proc);
			ProcByPtr[Result] = Proc;
			return Result;
		}

		public static TFNWndProc PtrToProc(IntPtr Ptr)
		{
			TFNWndProc Result;
			if (Ptr == IntPtr.Zero)
				return null;
			if (!ProcByPtr.TryGetValue(Ptr, out Result))
			{
				Result = (TFNWndProc) Marshal.GetDelegateForFunctionPointer(Ptr, typeof(TFNWndProc));
				ProcByPtr[Ptr] = Result;
			}
			return Result;
		}

		public static IntPtr Send(TWindowRecord W, uint Msg, IntPtr wParam, IntPtr lParam)
		{
			if (W == null || W.Destroyed || W.Proc == null)
				return IntPtr.Zero;
			// The procedure runs at once on the calling thread, whatever W.ThreadId holds. This is
			// unlike SendMessage, which runs a message for another thread's window on that
			// window's own thread.
			return W.Proc(W.Handle, Msg, wParam, lParam);
		}

		public static IntPtr Send(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
		{
			return Send(Find(hWnd), Msg, wParam, lParam);
		}

		public static IntPtr MakeLong(int Lo, int Hi)
		{
			return (IntPtr) (int) (((uint) Lo & 0xFFFF) | ((uint) Hi << 16));
		}

		public static int Lo(IntPtr Value)
		{
			return unchecked((short) ((long) Value & 0xFFFF));
		}

		public static int Hi(IntPtr Value)
		{
			return unchecked((short) (((long) Value >> 16) & 0xFFFF));
		}

		public static TWindowRecord Root(TWindowRecord W)
		{
			while (W != null && W.IsChild)
				W = W.Parent;
			return W;
		}

		public static bool IsDescendant(TWindowRecord Ancestor, TWindowRecord W)
		{
			for (W = W == null ? null : W.Parent; W != null; W = W.IsChild ? W.Parent : null)
				if (W == Ancestor)
					return true;
			return false;
		}

		public static bool IsVisible(TWindowRecord W)
		{
			for (; W != null; W = W.IsChild ? W.Parent : null)
				if ((W.Style & WS_VISIBLE) == 0)
					return false;
			return true;
		}

		public static List<TWindowRecord> Siblings(TWindowRecord W)
		{
			return W.IsChild ? W.Parent.Children : TopLevel;
		}

		// ---- geometry ----

		/// <summary>The screen position of the client origin of W's parent (0,0 for top-level windows).</summary>
		public static TPoint ParentOrigin(TWindowRecord W)
		{
			if (W != null && W.IsChild)
				return ClientOrigin(W.Parent);
			return new TPoint(0, 0);
		}

		public static TPoint ClientOrigin(TWindowRecord W)
		{
			TPoint Result = ParentOrigin(W);
			Result.X += W.Client.Left;
			Result.Y += W.Client.Top;
			return Result;
		}

		public static TRect ScreenRect(TWindowRecord W)
		{
			TPoint P = ParentOrigin(W);
			return new TRect(W.Rect.Left + P.X, W.Rect.Top + P.Y, W.Rect.Right + P.X, W.Rect.Bottom + P.Y);
		}

		public static TRect ClientScreenRect(TWindowRecord W)
		{
			TPoint P = ParentOrigin(W);
			return new TRect(W.Client.Left + P.X, W.Client.Top + P.Y, W.Client.Right + P.X, W.Client.Bottom + P.Y);
		}

		/// <summary>The width of the frame around a window of these styles (left, right and bottom; the top adds caption and menu).</summary>
		public static int FrameWidth(uint Style, uint ExStyle)
		{
			int Result = 0;
			if ((Style & WS_THICKFRAME) != 0)
				Result = FrameSize;
			else if ((Style & WS_DLGFRAME) != 0 || (ExStyle & WS_EX_DLGMODALFRAME) != 0)
				Result = FixedFrameSize;
			else if ((Style & WS_BORDER) != 0)
				Result = 1;
			if ((ExStyle & WS_EX_CLIENTEDGE) != 0)
				Result += 2;
			if ((ExStyle & WS_EX_STATICEDGE) != 0)
				Result += 1;
			return Result;
		}

		public static int CaptionOf(uint Style, uint ExStyle)
		{
			if ((Style & WS_CAPTION) != WS_CAPTION)
				return 0;
			return (ExStyle & WS_EX_TOOLWINDOW) != 0 ? SmallCaptionHeight : CaptionHeight;
		}

		/// <summary>The client rectangle DefWindowProc leaves inside a window rectangle.</summary>
		public static TRect DefClientRect(TWindowRecord W, TRect R)
		{
			int E = FrameWidth(W.Style, W.ExStyle);
			TRect Result = new TRect(R.Left + E, R.Top + E + CaptionOf(W.Style, W.ExStyle), R.Right - E, R.Bottom - E);
			// The menu bar always takes a single row of MenuHeight here, unlike Windows, which
			// wraps a menu bar that is too wide onto more rows.
			if (!W.IsChild && W.Menu != IntPtr.Zero)
				Result.Top += MenuHeight;
			if ((W.Style & WS_VSCROLL) != 0)
				Result.Right -= ScrollBarSize;
			if ((W.Style & WS_HSCROLL) != 0)
				Result.Bottom -= ScrollBarSize;
			if (Result.Right < Result.Left)
				Result.Right = Result.Left;
			if (Result.Bottom < Result.Top)
				Result.Bottom = Result.Top;
			return Result;
		}

		public static int SystemMetric(int nIndex)
		{
			// Every value here is fixed, and any index not listed gives 0. This is unlike
			// GetSystemMetrics, whose values follow the display and the user's settings.
			switch (nIndex)
			{
				case 0: case 16: case 61: case 78: return ScreenWidth;
				case 1: case 62: case 79: return ScreenHeight;
				case 17: return ScreenHeight - CaptionHeight;
				case 2: case 3: case 9: case 10: case 20: case 21: return ScrollBarSize;
				case 4: return CaptionHeight;
				case 5: case 6: return 1;
				case 7: case 8: return FixedFrameSize;
				case 11: case 12: case 13: case 14: return 32;
				case 15: return MenuHeight;
				case 19: return 1;
				case 28: return 112;
				case 29: return 27;
				case 30: case 31: return 18;
				case 32: case 33: return FrameSize;
				case 34: return 112;
				case 35: return 27;
				case 36: case 37: return 4;
				case 45: case 46: return 2;
				case 49: case 50: return 16;
				case 51: return SmallCaptionHeight;
				case 52: case 53: return 12;
				case 57: return 160;
				case 58: return 24;
				case 59: return ScreenWidth + 2 * FrameSize;
				case 60: return ScreenHeight + 2 * FrameSize;
				case 68: case 69: return 4;
				case 71: case 72: return 13;
				case 80: return 1;
				default: return 0;
			}
		}

		// ---- creation ----

		public static IntPtr Create(uint ExStyle, string ClassName, string WindowName, uint Style, int X, int Y, int Width, int Height, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam)
		{
			TWindowClassRecord Cls = FindClass(ClassName);
			if (Cls == null)
			{
				LastError = 1407;
				return IntPtr.Zero;
			}
			TWindowRecord ParentRec = Find(hWndParent);
			if (hWndParent != IntPtr.Zero && ParentRec == null)
			{
				LastError = 1400;
				return IntPtr.Zero;
			}
			if ((Style & WS_CHILD) != 0 && ParentRec == null)
			{
				LastError = 1406;
				return IntPtr.Zero;
			}
			TWindowRecord W = new TWindowRecord();
			W.Handle = NewHandle();
			W.Class = Cls;
			W.Style = Style & ~WS_VISIBLE;
			W.ExStyle = ExStyle;
			W.Proc = Cls.Proc;
			W.Instance = hInstance;
			W.ThreadId = Thread.CurrentThread.ManagedThreadId;
			if ((Style & WS_CHILD) != 0)
			{
				W.Parent = ParentRec;
				W.Id = hMenu;
			}
			else
			{
				// An overlapped window always has a caption and clips its siblings.
				if ((Style & WS_POPUP) == 0)
					W.Style |= WS_CAPTION | WS_CLIPSIBLINGS;
				TWindowRecord OwnerRec = Root(ParentRec);
				W.Owner = OwnerRec == null ? IntPtr.Zero : OwnerRec.Handle;
				W.Menu = hMenu;
			}
			TMdiClientState Mdi = null;
			if ((ExStyle & WS_EX_MDICHILD) != 0 && W.IsChild && W.Parent.Mdi != null)
			{
				Mdi = W.Parent.Mdi;
				W.Style |= WS_CHILD | WS_CLIPSIBLINGS;
				W.Id = (IntPtr) (int) (Mdi.FirstChild + (uint) Mdi.Children.Count);
			}
			TRect Area = W.IsChild ? new TRect(0, 0, W.Parent.Client.Right - W.Parent.Client.Left, W.Parent.Client.Bottom - W.Parent.Client.Top) : new TRect(0, 0, ScreenWidth, ScreenHeight);
			if (X == int.MinValue)
			{
				if (W.IsChild && Mdi == null)
				{
					X = 0;
					Y = 0;
				}
				else
				{
					int N = Mdi != null ? Mdi.Cascade++ : CascadeCount++;
					int Step = CaptionHeight + FrameSize + 1;
					X = (N % 8) * Step;
					Y = (N % 8) * Step;
				}
			}
			if (Width == int.MinValue)
			{
				if (W.IsChild && Mdi == null)
				{
					Width = 0;
					Height = 0;
				}
				else
				{
					Width = (Area.Right - Area.Left) * 3 / 4;
					Height = (Area.Bottom - Area.Top) * 3 / 4;
				}
			}
			if (Width < 0)
				Width = 0;
			if (Height < 0)
				Height = 0;
			W.Rect = new TRect(X, Y, X + Width, Y + Height);
			W.Client = W.Rect;
			Windows[W.Handle] = W;
			if (W.IsChild)
				W.Parent.Children.Insert(0, W);
			else
				TopLevel.Insert(0, W);
			if (Mdi != null)
				Mdi.Children.Add(W.Handle);

			tagCREATESTRUCT CS = new tagCREATESTRUCT();
			CS.lpCreateParams = lpParam;
			CS.hInstance = hInstance;
			CS.hMenu = hMenu;
			CS.hwndParent = hWndParent;
			CS.x = X;
			CS.y = Y;
			CS.cx = Width;
			CS.cy = Height;
			CS.style = (int) Style;
			CS.lpszName = WindowName ?? "";
			CS.lpszClass = ClassName;
			CS.dwExStyle = ExStyle;
			IntPtr PCS = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(tagCREATESTRUCT)));
			try
			{
				Marshal.StructureToPtr(CS, PCS, false);
				if (Send(W, WM_NCCREATE, IntPtr.Zero, PCS) == IntPtr.Zero)
				{
					FreeWindow(W);
					return IntPtr.Zero;
				}
				if (W.Destroyed)
					return IntPtr.Zero;
				CalcClient(W, W.Rect);
				if (W.Destroyed)
					return IntPtr.Zero;
				if (Send(W, WM_CREATE, IntPtr.Zero, PCS) == (IntPtr) (-1))
				{
					DestroyWindow(W);
					return IntPtr.Zero;
				}
			}
			finally
			{
				Marshal.DestroyStructure(PCS, typeof(tagCREATESTRUCT));
				Marshal.FreeHGlobal(PCS);
			}
			if (W.Destroyed)
				return IntPtr.Zero;
			Send(W, WM_SIZE, IntPtr.Zero, MakeLong(W.Client.Right - W.Client.Left, W.Client.Bottom - W.Client.Top));
			Send(W, WM_MOVE, IntPtr.Zero, MakeLong(W.Client.Left, W.Client.Top));
			if (W.IsChild && (W.ExStyle & WS_EX_NOPARENTNOTIFY) == 0)
				Send(W.Parent, WM_PARENTNOTIFY, MakeLong((int) WM_CREATE, (int) W.Id), W.Handle);
			if (W.Destroyed)
				return IntPtr.Zero;
			if ((Style & (WS_MINIMIZE | WS_MAXIMIZE)) != 0)
			{
				W.Style &= ~(WS_MINIMIZE | WS_MAXIMIZE);
				ShowWindow(W, (Style & WS_MINIMIZE) != 0 ? SW_SHOWMINNOACTIVE : SW_SHOWMAXIMIZED, (Style & WS_VISIBLE) == 0);
			}
			if ((Style & WS_VISIBLE) != 0 && !W.Destroyed)
				ShowWindow(W, Mdi != null || W.IsChild ? SW_SHOW : SW_SHOWNORMAL, false);
			if (Mdi != null && !W.Destroyed)
				MdiClient.Activate(W.Parent, W);
			return W.Destroyed ? IntPtr.Zero : W.Handle;
		}

		/// <summary>Asks the window for its client area (WM_NCCALCSIZE, wParam 0) for the window rectangle R.</summary>
		public static void CalcClient(TWindowRecord W, TRect R)
		{
			// Room for a whole NCCALCSIZE_PARAMS (its first rectangle is this one), as handlers
			// may read and write the message's parameters in that shape.
			tagNCCALCSIZE_PARAMS NC = new tagNCCALCSIZE_PARAMS();
			NC.rgrc0 = R;
			IntPtr P = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(tagNCCALCSIZE_PARAMS)));
			try
			{
				Marshal.StructureToPtr(NC, P, false);
				Send(W, WM_NCCALCSIZE, IntPtr.Zero, P);
				W.Client = (TRect) Marshal.PtrToStructure(P, typeof(TRect));
			}
			finally
			{
				Marshal.FreeHGlobal(P);
			}
		}

		// ---- position, size, z-order ----

		public static bool SetWindowPos(TWindowRecord W, IntPtr InsertAfter, int X, int Y, int CX, int CY, uint Flags)
		{
			if (W == null)
				return false;
			bool WasVisible = (W.Style & WS_VISIBLE) != 0;
			if (CX < 0)
				CX = 0;
			if (CY < 0)
				CY = 0;
			if ((Flags & SWP_NOMOVE) != 0)
			{
				X = W.Rect.Left;
				Y = W.Rect.Top;
			}
			if ((Flags & SWP_NOSIZE) != 0)
			{
				CX = W.Rect.Right - W.Rect.Left;
				CY = W.Rect.Bottom - W.Rect.Top;
			}
			if (WasVisible)
				Flags &= ~SWP_SHOWWINDOW;
			else
			{
				Flags &= ~SWP_HIDEWINDOW;
				if ((Flags & SWP_SHOWWINDOW) == 0)
					Flags |= SWP_NOREDRAW;
			}
			tagWINDOWPOS Pos = new tagWINDOWPOS();
			Pos.hwnd = W.Handle;
			Pos.hwndInsertAfter = InsertAfter;
			Pos.x = X;
			Pos.y = Y;
			Pos.cx = CX;
			Pos.cy = CY;
			Pos.flags = Flags;
			IntPtr PPos = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(tagWINDOWPOS)));
			try
			{
				Marshal.StructureToPtr(Pos, PPos, false);
				if ((Flags & SWP_NOSENDCHANGING) == 0)
				{
					Send(W, WM_WINDOWPOSCHANGING, IntPtr.Zero, PPos);
					if (W.Destroyed)
						return false;
					Pos = (tagWINDOWPOS) Marshal.PtrToStructure(PPos, typeof(tagWINDOWPOS));
					if ((Pos.flags & SWP_NOMOVE) != 0)
					{
						Pos.x = W.Rect.Left;
						Pos.y = W.Rect.Top;
					}
					if ((Pos.flags & SWP_NOSIZE) != 0)
					{
						Pos.cx = W.Rect.Right - W.Rect.Left;
						Pos.cy = W.Rect.Bottom - W.Rect.Top;
					}
				}
				// Windows marks what does not change only after WM_WINDOWPOSCHANGING.
				if (Pos.x == W.Rect.Left && Pos.y == W.Rect.Top)
					Pos.flags |= SWP_NOMOVE;
				if (Pos.cx == W.Rect.Right - W.Rect.Left && Pos.cy == W.Rect.Bottom - W.Rect.Top)
					Pos.flags |= SWP_NOSIZE;
				TRect OldRect = W.Rect;
				TRect OldClient = W.Client;
				TRect NewRect = new TRect(Pos.x, Pos.y, Pos.x + global::System.Math.Max(0, Pos.cx), Pos.y + global::System.Math.Max(0, Pos.cy));
				TRect NewClient = new TRect(OldClient.Left - OldRect.Left + NewRect.Left, OldClient.Top - OldRect.Top + NewRect.Top, OldClient.Right - OldRect.Left + NewRect.Left, OldClient.Bottom - OldRect.Top + NewRect.Top);
				if ((Pos.flags & SWP_NOSIZE) == 0 || (Pos.flags & SWP_FRAMECHANGED) != 0)
				{
					tagNCCALCSIZE_PARAMS NC = new tagNCCALCSIZE_PARAMS();
					NC.rgrc0 = NewRect;
					NC.rgrc1 = OldRect;
					NC.rgrc2 = OldClient;
					Marshal.StructureToPtr(Pos, PPos, false);
					NC.lppos = PPos;
					IntPtr PNC = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(tagNCCALCSIZE_PARAMS)));
					try
					{
						Marshal.StructureToPtr(NC, PNC, false);
						Send(W, WM_NCCALCSIZE, (IntPtr) 1, PNC);
						NC = (tagNCCALCSIZE_PARAMS) Marshal.PtrToStructure(PNC, typeof(tagNCCALCSIZE_PARAMS));
						NewClient = NC.rgrc0;
					}
					finally
					{
						Marshal.FreeHGlobal(PNC);
					}
					if (W.Destroyed)
						return false;
				}
				if (NewClient.Left == OldClient.Left && NewClient.Top == OldClient.Top)
					Pos.flags |= SWP_NOCLIENTMOVE;
				if (NewClient.Right - NewClient.Left == OldClient.Right - OldClient.Left && NewClient.Bottom - NewClient.Top == OldClient.Bottom - OldClient.Top)
					Pos.flags |= SWP_NOCLIENTSIZE;
				bool Redraw = (Pos.flags & SWP_NOREDRAW) == 0;
				if (Redraw && IsVisible(W) && ((Pos.flags & SWP_NOMOVE) == 0 || (Pos.flags & SWP_NOSIZE) == 0 || (Pos.flags & SWP_HIDEWINDOW) != 0))
					InvalidateParentArea(W, OldRect);
				W.Rect = NewRect;
				W.Client = NewClient;
				if ((Pos.flags & SWP_NOZORDER) == 0)
					ZOrder(W, Pos.hwndInsertAfter);
				if ((Pos.flags & SWP_SHOWWINDOW) != 0)
					W.Style |= WS_VISIBLE;
				if ((Pos.flags & SWP_HIDEWINDOW) != 0)
					W.Style &= ~WS_VISIBLE;
				if (Redraw && IsVisible(W))
				{
					if ((Pos.flags & SWP_SHOWWINDOW) != 0 || (Pos.flags & SWP_NOSIZE) == 0 || (Pos.flags & SWP_FRAMECHANGED) != 0)
						Invalidate(W, null, true, true, true, true);
					else if ((Pos.flags & SWP_NOMOVE) == 0)
						InvalidateParentArea(W, W.Rect);
				}
				if ((Pos.flags & SWP_HIDEWINDOW) != 0)
					Hidden(W);
				Marshal.StructureToPtr(Pos, PPos, false);
				Send(W, WM_WINDOWPOSCHANGED, IntPtr.Zero, PPos);
				if (W.Destroyed)
					return true;
				if ((Pos.flags & SWP_NOACTIVATE) == 0 && IsVisible(W))
				{
					if (W.IsChild)
						Send(W, WM_CHILDACTIVATE, IntPtr.Zero, IntPtr.Zero);
					else if ((W.ExStyle & WS_EX_NOACTIVATE) == 0)
						Activate(W);
				}
			}
			finally
			{
				Marshal.FreeHGlobal(PPos);
			}
			return true;
		}

		public static void ZOrder(TWindowRecord W, IntPtr InsertAfter)
		{
			List<TWindowRecord> L = Siblings(W);
			int Index = L.IndexOf(W);
			if (Index < 0)
				return;
			long After = (long) InsertAfter;
			if (After == -1 || After == -2)
			{
				if (!W.IsChild)
				{
					if (After == -1)
						W.ExStyle |= WS_EX_TOPMOST;
					else
						W.ExStyle &= ~WS_EX_TOPMOST;
				}
				After = 0;
			}
			L.RemoveAt(Index);
			if (After == 1)
				L.Add(W);
			else if (After == 0)
			{
				int I = 0;
				if (!W.IsChild && (W.ExStyle & WS_EX_TOPMOST) == 0)
					while (I < L.Count && (L[I].ExStyle & WS_EX_TOPMOST) != 0)
						I++;
				L.Insert(I, W);
			}
			else
			{
				TWindowRecord A = Find(InsertAfter);
				int I = A == null ? -1 : L.IndexOf(A);
				if (I < 0)
					L.Insert(global::System.Math.Min(Index, L.Count), W);
				else
					L.Insert(I + 1, W);
			}
		}

		// ---- show, hide, minimize, maximize ----

		public static bool ShowWindow(TWindowRecord W, int Cmd, bool NoShow)
		{
			bool WasVisible = (W.Style & WS_VISIBLE) != 0;
			uint Flags = SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER;
			bool Show = true;
			bool Activate = !W.IsChild && (W.ExStyle & WS_EX_NOACTIVATE) == 0;
			TRect NewRect = W.Rect;
			bool StateChange = false;
			uint NewState = W.Style & (WS_MINIMIZE | WS_MAXIMIZE);
			switch (Cmd)
			{
				case SW_HIDE:
					if (!WasVisible)
						return false;
					Show = false;
					Activate = false;
					break;
				case SW_SHOWMINNOACTIVE:
				case SW_SHOWMINIMIZED:
				case SW_MINIMIZE:
				case SW_FORCEMINIMIZE:
					Activate = Activate && Cmd == SW_SHOWMINIMIZED;
					NewState = WS_MINIMIZE;
					break;
				case SW_SHOWMAXIMIZED:
					NewState = WS_MAXIMIZE;
					break;
				case SW_SHOWNA:
				case SW_SHOWNOACTIVATE:
					Activate = false;
					if (Cmd == SW_SHOWNOACTIVATE)
						NewState = 0;
					break;
				case SW_SHOW:
					break;
				case SW_RESTORE:
				case SW_SHOWNORMAL:
				case SW_SHOWDEFAULT:
				default:
					NewState = 0;
					break;
			}
			if (NoShow)
				Show = WasVisible;
			if (NewState != (W.Style & (WS_MINIMIZE | WS_MAXIMIZE)))
			{
				if (NewState == 0 && (W.Style & WS_MINIMIZE) != 0 && Send(W, WM_QUERYOPEN, IntPtr.Zero, IntPtr.Zero) == IntPtr.Zero)
					return WasVisible;
				StateChange = true;
				if ((W.Style & (WS_MINIMIZE | WS_MAXIMIZE)) == 0)
				{
					W.Normal = W.Rect;
					W.HasNormal = true;
				}
				W.Style = (W.Style & ~(WS_MINIMIZE | WS_MAXIMIZE)) | NewState;
				if (NewState == WS_MINIMIZE)
				{
					if (W.IsChild)
					{
						int H = CaptionHeight + 2 * FrameSize;
						int PH = W.Parent.Client.Bottom - W.Parent.Client.Top;
						NewRect = new TRect(0, PH - H, 160, PH);
					}
					else
						NewRect = new TRect(-32000, -32000, -32000 + 160, -32000 + CaptionHeight + 2 * FrameSize);
				}
				else if (NewState == WS_MAXIMIZE)
				{
					int E = FrameWidth(W.Style, W.ExStyle);
					TRect Area = W.IsChild ? new TRect(0, 0, W.Parent.Client.Right - W.Parent.Client.Left, W.Parent.Client.Bottom - W.Parent.Client.Top) : new TRect(0, 0, ScreenWidth, ScreenHeight);
					// A maximized top-level window here covers the whole fixed screen, with its
					// frame just outside it. Windows instead fits a maximized window to the work
					// area, which leaves the taskbar uncovered.
					if (W.IsChild)
						NewRect = new TRect(-E, -E - CaptionOf(W.Style, W.ExStyle), Area.Right + E, Area.Bottom + E);
					else
						NewRect = new TRect(-E, -E, Area.Right + E, Area.Bottom + E);
				}
				else
					NewRect = W.HasNormal ? W.Normal : W.Rect;
				Flags = SWP_FRAMECHANGED | SWP_STATECHANGED | SWP_NOZORDER;
			}
			if (Show && !WasVisible)
			{
				Send(W, WM_SHOWWINDOW, (IntPtr) 1, IntPtr.Zero);
				if (W.Destroyed)
					return false;
				Flags |= SWP_SHOWWINDOW;
			}
			else if (!Show && WasVisible)
			{
				Send(W, WM_SHOWWINDOW, IntPtr.Zero, IntPtr.Zero);
				if (W.Destroyed)
					return false;
				Flags |= SWP_HIDEWINDOW;
			}
			if (!Activate)
				Flags |= SWP_NOACTIVATE;
			else
				Flags &= ~SWP_NOZORDER;
			if (StateChange || (Flags & (SWP_SHOWWINDOW | SWP_HIDEWINDOW)) != 0 || Activate)
				SetWindowPos(W, IntPtr.Zero, NewRect.Left, NewRect.Top, NewRect.Right - NewRect.Left, NewRect.Bottom - NewRect.Top, Flags);
			if (!W.Destroyed && Activate && IsVisible(W) && (W.Style & WS_MINIMIZE) == 0)
				User32.Activate(W);
			if (!W.Destroyed && (W.Style & WS_MINIMIZE) != 0 && Cmd != SW_SHOWMINIMIZED && !W.IsChild && Active == W.Handle)
				ActivateOther(W);
			return WasVisible;
		}

		/// <summary>After W was hidden: focus leaves it, and a hidden active window hands activation on.</summary>
		public static void Hidden(TWindowRecord W)
		{
			TWindowRecord F = Find(Focus);
			if (F != null && (F == W || IsDescendant(W, F)))
			{
				if (W.IsChild)
					SetFocus(W.Parent);
				else
					SetFocus(null);
			}
			if (!W.IsChild && Active == W.Handle)
				ActivateOther(W);
		}

		// ---- activation, focus, capture ----

		public static void ActivateOther(TWindowRecord W)
		{
			TWindowRecord Next = null;
			TWindowRecord OwnerRec = Find(W.Owner);
			if (OwnerRec != null && IsVisible(OwnerRec) && (OwnerRec.Style & (WS_DISABLED | WS_MINIMIZE)) == 0)
				Next = OwnerRec;
			if (Next == null)
				foreach (TWindowRecord T in TopLevel)
					if (T != W && !T.Destroying && IsVisible(T) && (T.Style & (WS_DISABLED | WS_MINIMIZE)) == 0 && (T.ExStyle & WS_EX_NOACTIVATE) == 0)
					{
						Next = T;
						break;
					}
			Activate(Next);
		}

		public static void Activate(TWindowRecord W)
		{
			W = Root(W);
			IntPtr New = W == null ? IntPtr.Zero : W.Handle;
			if (New == Active)
				return;
			IntPtr Old = Active;
			TWindowRecord OldRec = Find(Old);
			Active = New;
			if (OldRec != null)
			{
				Send(OldRec, WM_NCACTIVATE, IntPtr.Zero, New);
				Send(OldRec, WM_ACTIVATE, MakeLong(0, (OldRec.Style & WS_MINIMIZE) != 0 ? 1 : 0), New);
			}
			if (Active != New)
				return;
			if (OldRec == null || W == null)
			{
				foreach (TWindowRecord T in TopLevel.ToArray())
					Send(T, WM_ACTIVATEAPP, (IntPtr) (W != null ? 1 : 0), IntPtr.Zero);
			}
			if (W != null && !W.Destroyed)
			{
				ZOrder(W, IntPtr.Zero);
				TWindowRecord RootOwner = W;
				while (Find(RootOwner.Owner) != null)
					RootOwner = Find(RootOwner.Owner);
				RootOwner.LastActivePopup = W.Handle;
				Send(W, WM_NCACTIVATE, (IntPtr) 1, Old);
				Send(W, WM_ACTIVATE, MakeLong(1, (W.Style & WS_MINIMIZE) != 0 ? 1 : 0), Old);
				if (Active == New)
				{
					TWindowRecord F = Find(Focus);
					if (F == null || Root(F) != W)
						SetFocus(W);
				}
			}
			else if (Focus != IntPtr.Zero)
				SetFocus(null);
		}

		public static IntPtr SetFocus(TWindowRecord W)
		{
			IntPtr Old = Focus;
			if (W != null)
			{
				if (W.Handle == Focus)
					return Old;
				for (TWindowRecord A = W; A != null; A = A.IsChild ? A.Parent : null)
					if ((A.Style & (WS_MINIMIZE | WS_DISABLED)) != 0)
						return IntPtr.Zero;
				TWindowRecord R = Root(W);
				if (R.Handle != Active)
				{
					Activate(R);
					if (R.Handle != Active || W.Destroyed)
						return IntPtr.Zero;
					if (Focus == W.Handle)
						return Old;
					Old = Focus;
				}
			}
			IntPtr New = W == null ? IntPtr.Zero : W.Handle;
			Focus = New;
			if (Old != IntPtr.Zero && Old != New)
				Send(Old, WM_KILLFOCUS, New, IntPtr.Zero);
			if (W != null && Focus == New && !W.Destroyed)
				Send(W, WM_SETFOCUS, Old, IntPtr.Zero);
			return Old;
		}

		public static IntPtr SetCapture(IntPtr hWnd)
		{
			IntPtr Old = Capture;
			Capture = hWnd;
			if (Old != IntPtr.Zero && Old != hWnd)
				Send(Old, WM_CAPTURECHANGED, IntPtr.Zero, hWnd);
			return Old;
		}

		// ---- painting ----

		/// <summary>
		/// Adds R (client coordinates; null for the whole client) to W's update region. Children
		/// get their part when the parent does not clip them or when AllChildren asks for it.
		/// </summary>
		public static void Invalidate(TWindowRecord W, TRect? R, bool Erase, bool Frame, bool AllChildren, bool DefaultChildren)
		{
			if (W == null || !IsVisible(W))
				return;
			TRect Whole = new TRect(0, 0, W.Client.Right - W.Client.Left, W.Client.Bottom - W.Client.Top);
			TRect Area = R.HasValue ? Intersect(R.Value, Whole) : Whole;
			bool Empty = Area.Right <= Area.Left || Area.Bottom <= Area.Top;
			if (!Empty)
			{
				// The update area here is one bounding rectangle of everything added, unlike
				// Windows, which keeps an exact region. Invalidating two small opposite corners
				// here therefore also marks everything between them for painting.
				W.Update = W.HasUpdate && !IsEmpty(W.Update) ? Union(W.Update, Area) : Area;
				W.HasUpdate = true;
				if (Erase)
					W.UpdateErase = true;
			}
			if (Frame)
			{
				W.UpdateFrame = true;
				W.HasUpdate = true;
			}
			if (Empty || !(AllChildren || (DefaultChildren && (W.Style & WS_CLIPCHILDREN) == 0)))
				return;
			foreach (TWindowRecord C in W.Children.ToArray())
			{
				TRect CR = Intersect(Area, C.Rect);
				if (CR.Right <= CR.Left || CR.Bottom <= CR.Top)
					continue;
				TRect Sub = new TRect(CR.Left - C.Client.Left, CR.Top - C.Client.Top, CR.Right - C.Client.Left, CR.Bottom - C.Client.Top);
				Invalidate(C, Sub, Erase, Frame, AllChildren, DefaultChildren);
			}
		}

		/// <summary>Invalidates the part of W's parent (or nothing, for top-level windows) that lies under R.</summary>
		public static void InvalidateParentArea(TWindowRecord W, TRect R)
		{
			if (!W.IsChild)
				return;
			Invalidate(W.Parent, R, true, false, false, false);
		}

		public static void Validate(TWindowRecord W)
		{
			W.HasUpdate = false;
			W.UpdateErase = false;
			W.UpdateFrame = false;
			W.Update = new TRect(0, 0, 0, 0);
		}

		public static TWindowRecord FindPaint(IntPtr Filter)
		{
			foreach (TWindowRecord T in TopLevel.ToArray())
			{
				TWindowRecord Result = FindPaint(T, Filter);
				if (Result != null)
					return Result;
			}
			return null;
		}

		private static TWindowRecord FindPaint(TWindowRecord W, IntPtr Filter)
		{
			if (W.HasUpdate && IsVisible(W) && (Filter == IntPtr.Zero || Filter == W.Handle || IsDescendant(Find(Filter), W)))
				return W;
			foreach (TWindowRecord C in W.Children.ToArray())
			{
				TWindowRecord Result = FindPaint(C, Filter);
				if (Result != null)
					return Result;
			}
			return null;
		}

		public static bool IsEmpty(TRect R)
		{
			return R.Right <= R.Left || R.Bottom <= R.Top;
		}

		public static TRect Intersect(TRect A, TRect B)
		{
			TRect Result = new TRect(global::System.Math.Max(A.Left, B.Left), global::System.Math.Max(A.Top, B.Top), global::System.Math.Min(A.Right, B.Right), global::System.Math.Min(A.Bottom, B.Bottom));
			if (IsEmpty(Result))
				Result = new TRect(0, 0, 0, 0);
			return Result;
		}

		public static TRect Union(TRect A, TRect B)
		{
			return new TRect(global::System.Math.Min(A.Left, B.Left), global::System.Math.Min(A.Top, B.Top), global::System.Math.Max(A.Right, B.Right), global::System.Math.Max(A.Bottom, B.Bottom));
		}

		// ---- destruction ----

		public static bool DestroyWindow(TWindowRecord W)
		{
			if (W == null || W.Destroying)
				return W != null;
			W.Destroying = true;
			if (W.IsChild && (W.ExStyle & WS_EX_NOPARENTNOTIFY) == 0)
				Send(W.Parent, WM_PARENTNOTIFY, MakeLong((int) WM_DESTROY, (int) W.Id), W.Handle);
			if (W.IsChild && W.Parent.Mdi != null)
				MdiClient.ChildGoing(W.Parent, W);
			if ((W.Style & WS_VISIBLE) != 0 && !W.Destroyed)
			{
				if (W.IsChild)
					ShowWindow(W, SW_HIDE, false);
				else
					SetWindowPos(W, IntPtr.Zero, 0, 0, 0, 0, SWP_NOACTIVATE | SWP_NOZORDER | SWP_NOMOVE | SWP_NOSIZE | SWP_HIDEWINDOW);
			}
			if (W.Destroyed)
				return true;
			if (!W.IsChild)
				foreach (TWindowRecord T in TopLevel.ToArray())
					if (T.Owner == W.Handle && !T.Destroying)
						DestroyWindow(T);
			if (Active == W.Handle)
				ActivateOther(W);
			SendDestroy(W);
			FreeWindow(W);
			return true;
		}

		private static void SendDestroy(TWindowRecord W)
		{
			W.Destroying = true;
			Send(W, WM_DESTROY, IntPtr.Zero, IntPtr.Zero);
			foreach (TWindowRecord C in W.Children.ToArray())
				if (!C.Destroyed)
					SendDestroy(C);
		}

		/// <summary>Frees W and its children, children first; each gets WM_NCDESTROY last.</summary>
		public static void FreeWindow(TWindowRecord W)
		{
			foreach (TWindowRecord C in W.Children.ToArray())
				if (!C.Destroyed)
					FreeWindow(C);
			TWindowRecord F = Find(Focus);
			if (F != null && (F == W || IsDescendant(W, F)))
				Focus = IntPtr.Zero;
			if (Capture == W.Handle)
				Capture = IntPtr.Zero;
			if (Active == W.Handle)
				Active = IntPtr.Zero;
			if (TrackWnd == W.Handle)
				TrackWnd = IntPtr.Zero;
			Send(W, WM_NCDESTROY, IntPtr.Zero, IntPtr.Zero);
			W.Destroyed = true;
			if (W.IsChild)
			{
				W.Parent.Children.Remove(W);
				TMdiClientState Mdi = W.Parent.Mdi;
				if (Mdi != null && Mdi.Children.Remove(W.Handle))
				{
					// The MDI children keep ids from idFirstChild on, without gaps.
					for (int I = 0; I < Mdi.Children.Count; I++)
					{
						TWindowRecord C = Find(Mdi.Children[I]);
						if (C != null)
							C.Id = (IntPtr) (int) (Mdi.FirstChild + (uint) I);
					}
				}
			}
			else
				TopLevel.Remove(W);
			Windows.Remove(W.Handle);
			lock (QueueLock)
			{
				Queue.RemoveAll(M => M.hwnd == W.Handle);
				Timers.RemoveAll(T => T.Wnd == W.Handle);
			}
			Elrevia.Vcl.Units.Windows.GdiWindowDestroyed(W.Handle);
		}

		// ---- the message queue ----

		public static void Post(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
		{
			// The message is queued for any handle, even one that names no window. This is unlike
			// PostMessage, which fails for an invalid window handle.
			tagMSG M = new tagMSG();
			M.hwnd = hWnd;
			M.message = Msg;
			M.wParam = wParam;
			M.lParam = lParam;
			M.time = (uint) Environment.TickCount;
			M.pt = CursorPos;
			lock (QueueLock)
				Queue.Add(M);
		}

		private static bool InRange(uint Msg, uint Min, uint Max)
		{
			return (Min == 0 && Max == 0) || (Msg >= Min && Msg <= Max);
		}

		private static bool ForWindow(IntPtr MsgWnd, IntPtr Filter)
		{
			if (Filter == IntPtr.Zero)
				return true;
			if (Filter == (IntPtr) (-1))
				return MsgWnd == IntPtr.Zero;
			if (MsgWnd == Filter)
				return true;
			TWindowRecord F = Find(Filter);
			TWindowRecord M = Find(MsgWnd);
			return F != null && M != null && IsDescendant(F, M);
		}

		/// <summary>The next message for the filter: posted ones first, then quit, paint and timers, as Windows orders them.</summary>
		public static bool Peek(out tagMSG Msg, IntPtr Filter, uint Min, uint Max, bool Remove)
		{
			Msg = new tagMSG();
			bool Found = false;
			lock (QueueLock)
			{
				for (int I = 0; I < Queue.Count; I++)
				{
					if (InRange(Queue[I].message, Min, Max) && ForWindow(Queue[I].hwnd, Filter))
					{
						Msg = Queue[I];
						Found = true;
						if (Remove)
							Queue.RemoveAt(I);
						break;
					}
				}
			}
			if (Found)
			{
				if (Remove)
					Retrieved(ref Msg);
				return true;
			}
			if (QuitPosted && InRange(WM_QUIT, Min, Max) && (Filter == IntPtr.Zero || Filter == (IntPtr) (-1)))
			{
				Msg.message = WM_QUIT;
				Msg.wParam = (IntPtr) QuitCode;
				Msg.time = (uint) Environment.TickCount;
				Msg.pt = CursorPos;
				if (Remove)
					QuitPosted = false;
				return true;
			}
			if (InRange(WM_PAINT, Min, Max) && Filter != (IntPtr) (-1))
			{
				TWindowRecord P = FindPaint(Filter);
				if (P != null)
				{
					Msg.hwnd = P.Handle;
					Msg.message = WM_PAINT;
					Msg.time = (uint) Environment.TickCount;
					Msg.pt = CursorPos;
					return true;
				}
			}
			if (InRange(WM_TIMER, Min, Max))
			{
				int Now = Environment.TickCount;
				TTimerRecord Due = null;
				lock (QueueLock)
					foreach (TTimerRecord T in Timers)
						if (Now - T.Due >= 0 && ForWindow(T.Wnd, Filter))
						{
							Due = T;
							break;
						}
				if (Due != null)
				{
					Msg.hwnd = Due.Wnd;
					Msg.message = WM_TIMER;
					Msg.wParam = (IntPtr) (int) Due.Id;
					Msg.lParam = Due.ProcPtr;
					Msg.time = (uint) Now;
					Msg.pt = CursorPos;
					if (Remove)
						Due.Due = Now + (int) Due.Interval;
					return true;
				}
			}
			return false;
		}

		/// <summary>The milliseconds until the next timer is due; -1 with no timers.</summary>
		public static int NextTimer()
		{
			int Result = -1;
			int Now = Environment.TickCount;
			lock (QueueLock)
				foreach (TTimerRecord T in Timers)
				{
					int Wait = global::System.Math.Max(0, T.Due - Now);
					if (Result < 0 || Wait < Result)
						Result = Wait;
				}
			return Result;
		}

		/// <summary>A message taken from the queue updates the message position and time, the key table and the cursor.</summary>
		private static void Retrieved(ref tagMSG Msg)
		{
			uint M = Msg.message;
			if (M == WM_KEYDOWN || M == WM_SYSKEYDOWN || M == WM_KEYUP || M == WM_SYSKEYUP)
			{
				int VK = (int) ((long) Msg.wParam & 0xFF);
				SetKey(VK, M == WM_KEYDOWN || M == WM_SYSKEYDOWN);
			}
			if (M >= WM_MOUSEFIRST && M <= WM_MOUSELAST)
			{
				if (M == WM_LBUTTONDOWN || M == WM_LBUTTONUP)
					SetKey(1, M == WM_LBUTTONDOWN);
				else if (M == WM_RBUTTONDOWN || M == WM_RBUTTONUP)
					SetKey(2, M == WM_RBUTTONDOWN);
				else if (M == WM_MBUTTONDOWN || M == WM_MBUTTONUP)
					SetKey(4, M == WM_MBUTTONDOWN);
				TWindowRecord W = Find(Msg.hwnd);
				if (W != null && M != WM_MOUSEWHEEL)
				{
					TPoint O = ClientOrigin(W);
					// The cursor position here moves only with mouse messages taken from the
					// queue, worked out from the message's client coordinates. In Windows it
					// follows the mouse itself. A wheel message, whose lParam holds screen
					// coordinates in Windows, leaves the position unchanged.
					CursorPos = new TPoint(O.X + Lo(Msg.lParam), O.Y + Hi(Msg.lParam));
					Msg.pt = CursorPos;
				}
				else
					Msg.pt = CursorPos;
				CheckTrack(W);
			}
			MessagePos = ((uint) Msg.pt.X & 0xFFFF) | ((uint) Msg.pt.Y << 16);
		}

		public static void SetKey(int VK, bool Down)
		{
			if (Down)
			{
				if ((Keys[VK] & 0x80) == 0)
					Keys[VK] ^= 1;
				Keys[VK] |= 0x80;
			}
			else
				Keys[VK] &= 0x7F;
			// The left and right shift, control and alt keys also set the shared key.
			if (VK >= 0xA0 && VK <= 0xA5)
			{
				int Shared = 0x10 + (VK - 0xA0) / 2;
				if (Down)
					Keys[Shared] |= 0x80;
				else if ((Keys[VK ^ 1] & 0x80) == 0)
					Keys[Shared] &= 0x7F;
			}
		}

		/// <summary>Posts WM_MOUSELEAVE to the tracked window once the cursor is no longer over its client area.</summary>
		public static void CheckTrack(TWindowRecord Over)
		{
			if (TrackWnd == IntPtr.Zero)
				return;
			TWindowRecord T = Find(TrackWnd);
			if (T == null)
			{
				TrackWnd = IntPtr.Zero;
				return;
			}
			TRect R = ClientScreenRect(T);
			bool Inside = CursorPos.X >= R.Left && CursorPos.X < R.Right && CursorPos.Y >= R.Top && CursorPos.Y < R.Bottom && (Over == null || Over == T);
			if (!Inside)
			{
				TrackWnd = IntPtr.Zero;
				Post(T.Handle, WM_MOUSELEAVE, IntPtr.Zero, IntPtr.Zero);
			}
		}

		public static TWindowRecord WindowFromPoint(TPoint P)
		{
			foreach (TWindowRecord T in TopLevel)
			{
				if (!IsVisible(T))
					continue;
				TRect R = ScreenRect(T);
				if (P.X >= R.Left && P.X < R.Right && P.Y >= R.Top && P.Y < R.Bottom)
					return ChildFromPoint(T, P);
			}
			return null;
		}

		private static TWindowRecord ChildFromPoint(TWindowRecord W, TPoint P)
		{
			foreach (TWindowRecord C in W.Children)
			{
				if ((C.Style & WS_VISIBLE) == 0)
					continue;
				TRect R = ScreenRect(C);
				if (P.X >= R.Left && P.X < R.Right && P.Y >= R.Top && P.Y < R.Bottom)
					return (C.Style & WS_DISABLED) != 0 ? W : ChildFromPoint(C, P);
			}
			return W;
		}
	}
}
