// Stand-in for the Windows system libraries (user32): the MDI client window class "MDICLIENT",
// DefFrameProc and DefMDIChildProc.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	/// <summary>
	/// Imitates the user32 MDI client window class together with the DefFrameProc and
	/// DefMDIChildProc defaults, working on the TWindowRecord tables of the other user32 stubs.
	/// Each client keeps its state in W.Mdi, which WM_NCCREATE creates: the window menu, the first
	/// child command id, the child list and the active child. The MDI messages read and change that
	/// state. Activate switches the active child and is reached from WM_MDIACTIVATE, WM_MDINEXT,
	/// the frame's window-menu commands, a child's WM_SETFOCUS or WM_CHILDACTIVATE, and ChildGoing.
	/// It then rebuilds the window list through RefreshWindowMenu.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Windows")]
	internal static class MdiClient
	{
		public static readonly TFNWndProc ClientProc = Proc;

		private static IntPtr Proc(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return IntPtr.Zero;
			switch (Msg)
			{
				case User32.WM_NCCREATE:
				{
					tagCREATESTRUCT CS = (tagCREATESTRUCT) Marshal.PtrToStructure(lParam, typeof(tagCREATESTRUCT));
					W.Mdi = new TMdiClientState();
					if (CS.lpCreateParams != IntPtr.Zero)
					{
						tagCLIENTCREATESTRUCT CCS = (tagCLIENTCREATESTRUCT) Marshal.PtrToStructure(CS.lpCreateParams, typeof(tagCLIENTCREATESTRUCT));
						W.Mdi.WindowMenu = CCS.hWindowMenu;
						W.Mdi.FirstChild = CCS.idFirstChild;
					}
					// The scroll bars show only while a child lies outside; none does yet.
					W.Style &= ~(User32.WS_HSCROLL | User32.WS_VSCROLL);
					break;
				}
				case User32.WM_MDICREATE:
				{
					tagMDICREATESTRUCT MCS = (tagMDICREATESTRUCT) Marshal.PtrToStructure(lParam, typeof(tagMDICREATESTRUCT));
					uint Style = MCS.style | User32.WS_CHILD | User32.WS_CLIPSIBLINGS;
					if ((W.Style & 1) == 0)
						Style |= User32.WS_CAPTION | User32.WS_SYSMENU | User32.WS_THICKFRAME | User32.WS_MINIMIZEBOX | User32.WS_MAXIMIZEBOX;
					return User32.Create(User32.WS_EX_MDICHILD, MCS.szClass, MCS.szTitle, Style, MCS.x, MCS.y, MCS.cx, MCS.cy, hWnd, IntPtr.Zero, MCS.hOwner, lParam);
				}
				case User32.WM_MDIDESTROY:
				{
					TWindowRecord C = User32.Find(wParam);
					if (C != null && C.Parent == W)
						User32.DestroyWindow(C);
					return IntPtr.Zero;
				}
				case User32.WM_MDIACTIVATE:
				{
					TWindowRecord C = User32.Find(wParam);
					if (C != null && C.Parent == W)
						Activate(W, C);
					return IntPtr.Zero;
				}
				case User32.WM_MDIGETACTIVE:
				{
					TWindowRecord A = User32.Find(W.Mdi.Active);
					if (lParam != IntPtr.Zero)
						Marshal.WriteInt32(lParam, A != null && (A.Style & User32.WS_MAXIMIZE) != 0 ? 1 : 0);
					return A == null ? IntPtr.Zero : A.Handle;
				}
				case User32.WM_MDINEXT:
				{
					List<IntPtr> L = Candidates(W, null);
					if (L.Count == 0)
						return IntPtr.Zero;
					IntPtr From = wParam != IntPtr.Zero ? wParam : W.Mdi.Active;
					int I = L.IndexOf(From);
					I = lParam == IntPtr.Zero ? I + 1 : I - 1;
					I = ((I % L.Count) + L.Count) % L.Count;
					Activate(W, User32.Find(L[I]));
					return IntPtr.Zero;
				}
				case User32.WM_MDIMAXIMIZE:
				{
					TWindowRecord C = User32.Find(wParam);
					if (C != null && C.Parent == W)
						User32.ShowWindow(C, User32.SW_SHOWMAXIMIZED, false);
					return IntPtr.Zero;
				}
				case User32.WM_MDIRESTORE:
				{
					TWindowRecord C = User32.Find(wParam);
					if (C != null && C.Parent == W)
						User32.ShowWindow(C, User32.SW_RESTORE, false);
					return IntPtr.Zero;
				}
				case User32.WM_MDITILE:
					Tile(W, ((long) wParam & 1) != 0);
					return (IntPtr) 1;
				case User32.WM_MDICASCADE:
					Cascade(W);
					return (IntPtr) 1;
				case User32.WM_MDIICONARRANGE:
					ArrangeIcons(W);
					return IntPtr.Zero;
				case User32.WM_MDISETMENU:
				{
					TWindowRecord Frame = W.Parent;
					IntPtr Old = Frame == null ? IntPtr.Zero : Frame.Menu;
					if (wParam != IntPtr.Zero && Frame != null)
						Elrevia.Vcl.Units.Windows.SetMenu(Frame.Handle, wParam);
					if (lParam != IntPtr.Zero)
					{
						UserMenus.ClearMdiEntries(W.Mdi.WindowMenu);
						W.Mdi.WindowMenu = lParam;
					}
					RefreshWindowMenu(W);
					return Old;
				}
				case User32.WM_MDIREFRESHMENU:
					RefreshWindowMenu(W);
					return W.Parent == null ? IntPtr.Zero : W.Parent.Menu;
				case User32.WM_SETFOCUS:
				{
					TWindowRecord A = User32.Find(W.Mdi.Active);
					if (A != null && (A.Style & User32.WS_MINIMIZE) == 0)
					{
						User32.SetFocus(A);
						return IntPtr.Zero;
					}
					break;
				}
				case User32.WM_SIZE:
				{
					TWindowRecord A = User32.Find(W.Mdi.Active);
					if (A != null && (A.Style & User32.WS_MAXIMIZE) != 0)
					{
						int E = User32.FrameWidth(A.Style, A.ExStyle);
						User32.SetWindowPos(A, IntPtr.Zero, -E, -E - User32.CaptionOf(A.Style, A.ExStyle), User32.Lo(lParam) + 2 * E, User32.Hi(lParam) + 2 * E + User32.CaptionOf(A.Style, A.ExStyle), User32.SWP_NOZORDER | User32.SWP_NOACTIVATE);
					}
					break;
				}
			}
			return Elrevia.Vcl.Units.Windows.DefWindowProc(hWnd, Msg, wParam, lParam);
		}

		/// <summary>The visible children of an MDI client that can be activated, in their order, leaving Skip out.</summary>
		private static List<IntPtr> Candidates(TWindowRecord Client, TWindowRecord Skip)
		{
			List<IntPtr> Result = new List<IntPtr>();
			foreach (IntPtr H in Client.Mdi.Children)
			{
				TWindowRecord C = User32.Find(H);
				if (C != null && C != Skip && !C.Destroying && (C.Style & (User32.WS_VISIBLE | User32.WS_DISABLED)) == User32.WS_VISIBLE)
					Result.Add(H);
			}
			return Result;
		}

		/// <summary>
		/// Makes C the active MDI child: the old one gets WM_NCACTIVATE and WM_MDIACTIVATE, C comes
		/// to the top (maximized if the old one was), takes the focus when the frame is active,
		/// and gets WM_MDIACTIVATE (wParam the child deactivated, lParam the child activated).
		/// </summary>
		public static void Activate(TWindowRecord Client, TWindowRecord C)
		{
			IntPtr Old = Client.Mdi.Active;
			IntPtr New = C == null ? IntPtr.Zero : C.Handle;
			if (Old == New)
				return;
			TWindowRecord OldRec = User32.Find(Old);
			bool WasMax = OldRec != null && (OldRec.Style & User32.WS_MAXIMIZE) != 0;
			Client.Mdi.Active = New;
			if (OldRec != null)
			{
				User32.Send(OldRec, User32.WM_NCACTIVATE, IntPtr.Zero, New);
				User32.Send(OldRec, User32.WM_MDIACTIVATE, Old, New);
			}
			if (Client.Mdi.Active != New)
				return;
			if (C != null && !C.Destroyed)
			{
				User32.ZOrder(C, IntPtr.Zero);
				if (WasMax && (C.Style & User32.WS_MAXIMIZE) == 0 && !C.Destroying)
				{
					if (OldRec != null && !OldRec.Destroying)
						User32.ShowWindow(OldRec, User32.SW_SHOWNOACTIVATE, false);
					User32.ShowWindow(C, User32.SW_SHOWMAXIMIZED, false);
				}
				TWindowRecord Frame = User32.Root(Client);
				bool FrameActive = Frame != null && Frame.Handle == User32.Active;
				User32.Send(C, User32.WM_NCACTIVATE, (IntPtr) (FrameActive ? 1 : 0), Old);
				if (FrameActive)
				{
					TWindowRecord F = User32.Find(User32.Focus);
					if (F == null || (F != C && !User32.IsDescendant(C, F)))
						User32.SetFocus(C);
				}
				User32.Send(C, User32.WM_MDIACTIVATE, Old, New);
			}
			else
			{
				TWindowRecord F = User32.Find(User32.Focus);
				if (F != null && OldRec != null && (F == OldRec || User32.IsDescendant(OldRec, F)))
					User32.SetFocus(Client);
			}
			RefreshWindowMenu(Client);
		}

		/// <summary>An MDI child is being destroyed: when it is the active one, the next child becomes active.</summary>
		public static void ChildGoing(TWindowRecord Client, TWindowRecord C)
		{
			if (Client.Mdi.Active != C.Handle)
				return;
			List<IntPtr> L = Candidates(Client, C);
			Activate(Client, L.Count > 0 ? User32.Find(L[0]) : null);
		}

		private static TRect ClientArea(TWindowRecord Client)
		{
			return new TRect(0, 0, Client.Client.Right - Client.Client.Left, Client.Client.Bottom - Client.Client.Top);
		}

		private static List<TWindowRecord> Arrangeable(TWindowRecord Client)
		{
			List<TWindowRecord> Result = new List<TWindowRecord>();
			foreach (IntPtr H in Client.Mdi.Children)
			{
				TWindowRecord C = User32.Find(H);
				if (C != null && (C.Style & User32.WS_VISIBLE) != 0 && (C.Style & User32.WS_MINIMIZE) == 0)
				{
					if ((C.Style & User32.WS_MAXIMIZE) != 0)
						User32.ShowWindow(C, User32.SW_SHOWNOACTIVATE, false);
					Result.Add(C);
				}
			}
			return Result;
		}

		private static void Tile(TWindowRecord Client, bool Horizontal)
		{
			List<TWindowRecord> L = Arrangeable(Client);
			if (L.Count == 0)
				return;
			TRect R = ClientArea(Client);
			int Cols = (int) global::System.Math.Ceiling(global::System.Math.Sqrt(L.Count));
			int Rows = (L.Count + Cols - 1) / Cols;
			if (Horizontal)
			{
				int T = Cols;
				Cols = Rows;
				Rows = T;
			}
			int CW = global::System.Math.Max(1, (R.Right - R.Left) / Cols);
			int RH = global::System.Math.Max(1, (R.Bottom - R.Top) / Rows);
			for (int I = 0; I < L.Count; I++)
			{
				int Col = Horizontal ? I % Cols : I / Rows;
				int Row = Horizontal ? I / Cols : I % Rows;
				User32.SetWindowPos(L[I], IntPtr.Zero, Col * CW, Row * RH, CW, RH, User32.SWP_NOZORDER | User32.SWP_NOACTIVATE);
			}
		}

		private static void Cascade(TWindowRecord Client)
		{
			List<TWindowRecord> L = Arrangeable(Client);
			TRect R = ClientArea(Client);
			int Spacing = User32.CaptionHeight + User32.FrameSize - 1;
			int Stagger = global::System.Math.Max(1, (R.Bottom - R.Top) / (3 * Spacing));
			int CX = R.Right - R.Left - 1 - Spacing * Stagger;
			int CY = R.Bottom - R.Top - 1 - Spacing * Stagger;
			for (int I = L.Count - 1, N = 0; I >= 0; I--, N++)
			{
				int Off = Spacing * (N % (Stagger + 1));
				User32.SetWindowPos(L[I], IntPtr.Zero, Off, Off, CX, CY, User32.SWP_NOACTIVATE);
			}
		}

		private static void ArrangeIcons(TWindowRecord Client)
		{
			TRect R = ClientArea(Client);
			int N = 0;
			foreach (IntPtr H in Client.Mdi.Children)
			{
				TWindowRecord C = User32.Find(H);
				if (C == null || (C.Style & User32.WS_MINIMIZE) == 0)
					continue;
				int Height = C.Rect.Bottom - C.Rect.Top;
				// Minimized children go into a single row along the bottom of the client, a fixed
				// 160 pixels apart, with no wrap to a second row. Windows spaces icons by the
				// minimized-window system metrics and starts a new row when one is full.
				User32.SetWindowPos(C, IntPtr.Zero, N * 160, R.Bottom - Height, 0, 0, User32.SWP_NOSIZE | User32.SWP_NOZORDER | User32.SWP_NOACTIVATE);
				N++;
			}
		}

		/// <summary>Lists the children at the end of the window menu ("&amp;1 Title"...), the active one checked.</summary>
		public static void RefreshWindowMenu(TWindowRecord Client)
		{
			IntPtr Menu = Client.Mdi.WindowMenu;
			if (Menu == IntPtr.Zero)
				return;
			UserMenus.ClearMdiEntries(Menu);
			List<TWindowRecord> L = new List<TWindowRecord>();
			foreach (IntPtr H in Client.Mdi.Children)
			{
				TWindowRecord C = User32.Find(H);
				if (C != null && (C.Style & User32.WS_VISIBLE) != 0 && !C.Destroying)
					L.Add(C);
			}
			if (L.Count == 0)
				return;
			UserMenus.AddMdiEntry(Menu, 0x800, 0, null);
			// Only the first nine children are listed. Windows adds a "More Windows..." item when
			// there are more, and this stub does not.
			for (int I = 0; I < L.Count && I < 9; I++)
				UserMenus.AddMdiEntry(Menu, L[I].Handle == Client.Mdi.Active ? 8u : 0u, (uint) (long) L[I].Id, "&" + (I + 1) + " " + L[I].Text);
		}
	}

	public sealed partial class Windows
	{
		/// <summary>The default handling of an MDI frame window: child commands of the window menu, sizing the MDI client, focus.</summary>
		public static IntPtr DefFrameProc(IntPtr hWnd, IntPtr hWndMDIClient, uint uMsg, IntPtr wParam, IntPtr lParam)
		{
			TWindowRecord Client = User32.Find(hWndMDIClient);
			if (Client != null && Client.Mdi != null)
			{
				switch (uMsg)
				{
					case User32.WM_COMMAND:
					{
						uint Id = (uint) ((long) wParam & 0xFFFF);
						foreach (IntPtr H in Client.Mdi.Children)
						{
							TWindowRecord C = User32.Find(H);
							if (C != null && (uint) (long) C.Id == Id && Id >= Client.Mdi.FirstChild)
							{
								if ((C.Style & User32.WS_MINIMIZE) != 0)
									User32.ShowWindow(C, User32.SW_RESTORE, false);
								MdiClient.Activate(Client, C);
								return IntPtr.Zero;
							}
						}
						TWindowRecord A = User32.Find(Client.Mdi.Active);
						if (A != null && Id >= 0xF000)
							return User32.Send(A, User32.WM_SYSCOMMAND, wParam, lParam);
						break;
					}
					case User32.WM_SIZE:
						MoveWindow(hWndMDIClient, 0, 0, User32.Lo(lParam), User32.Hi(lParam), (LongBool) 1);
						break;
					case User32.WM_SETFOCUS:
						User32.SetFocus(Client);
						return IntPtr.Zero;
				}
			}
			return DefWindowProc(hWnd, uMsg, wParam, lParam);
		}

		/// <summary>The default handling of an MDI child window: activation through its MDI client, close, system commands.</summary>
		public static IntPtr DefMDIChildProc(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam)
		{
			TWindowRecord W = User32.Find(hWnd);
			TWindowRecord Client = W != null && W.IsChild && W.Parent.Mdi != null ? W.Parent : null;
			if (Client == null)
				return DefWindowProc(hWnd, uMsg, wParam, lParam);
			switch (uMsg)
			{
				case User32.WM_SETFOCUS:
					if (Client.Mdi.Active != hWnd)
						MdiClient.Activate(Client, W);
					break;
				case User32.WM_CHILDACTIVATE:
					MdiClient.Activate(Client, W);
					return IntPtr.Zero;
				case User32.WM_CLOSE:
					User32.Send(Client, User32.WM_MDIDESTROY, hWnd, IntPtr.Zero);
					return IntPtr.Zero;
				case User32.WM_SETTEXT:
				{
					IntPtr Result = DefWindowProc(hWnd, uMsg, wParam, lParam);
					MdiClient.RefreshWindowMenu(Client);
					return Result;
				}
				case User32.WM_SYSCOMMAND:
					switch ((int) ((long) wParam & 0xFFF0))
					{
						case 0xF030:
							User32.Send(Client, User32.WM_MDIMAXIMIZE, hWnd, IntPtr.Zero);
							return IntPtr.Zero;
						case 0xF120:
							User32.Send(Client, User32.WM_MDIRESTORE, hWnd, IntPtr.Zero);
							return IntPtr.Zero;
						case 0xF040:
							User32.Send(Client, User32.WM_MDINEXT, hWnd, IntPtr.Zero);
							return IntPtr.Zero;
						case 0xF050:
							User32.Send(Client, User32.WM_MDINEXT, hWnd, (IntPtr) 1);
							return IntPtr.Zero;
					}
					break;
			}
			return DefWindowProc(hWnd, uMsg, wParam, lParam);
		}
	}
}
