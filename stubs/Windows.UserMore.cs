// Stand-in for the Windows system libraries (user32): scroll bars of windows, layered window
// attributes, dialog keyboard handling and system icons.
using System;
using System.Collections.Generic;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	public sealed partial class Windows
	{
		private static readonly Dictionary<int, IntPtr> FSystemIcons = new Dictionary<int, IntPtr>();

		/// <summary>
		/// Sets the range, page and position of a window's own scroll bar (SB_HORZ 0, SB_VERT 1).
		/// The bar shows while the range is wider than a page; showing or hiding it changes the
		/// window's frame, and so its client size. The result is the new position.
		/// </summary>
		public static int SetScrollInfo(IntPtr hWnd, int nBar, ref tagSCROLLINFO lpsi, LongBool bRedraw)
		{
			const uint SIF_RANGE = 1, SIF_PAGE = 2, SIF_POS = 4, SIF_DISABLENOSCROLL = 8;
			TWindowRecord W = User32.Find(hWnd);
			if (W == null || nBar < 0 || nBar > 1)
				return 0;
			tagSCROLLINFO S = W.Scroll[nBar];
			if ((lpsi.fMask & SIF_RANGE) != 0)
			{
				S.nMin = lpsi.nMin;
				S.nMax = lpsi.nMax;
			}
			if ((lpsi.fMask & SIF_PAGE) != 0)
				S.nPage = lpsi.nPage;
			if ((lpsi.fMask & SIF_POS) != 0)
				S.nPos = lpsi.nPos;
			if (S.nMax < S.nMin)
				S.nMax = S.nMin;
			if (S.nPage > (uint) (S.nMax - S.nMin + 1))
				S.nPage = (uint) (S.nMax - S.nMin + 1);
			int MaxPos = S.nMax - global::System.Math.Max((int) S.nPage - 1, 0);
			S.nPos = global::System.Math.Max(S.nMin, global::System.Math.Min(S.nPos, MaxPos));
			W.Scroll[nBar] = S;
			if ((lpsi.fMask & (SIF_RANGE | SIF_PAGE)) != 0)
			{
				bool Show = S.nMax > S.nMin && S.nPage <= (uint) (S.nMax - S.nMin);
				if ((lpsi.fMask & SIF_DISABLENOSCROLL) != 0)
					Show = Show || (W.Style & (nBar == 0 ? User32.WS_HSCROLL : User32.WS_VSCROLL)) != 0;
				ShowBar(W, nBar, Show);
			}
			return S.nPos;
		}

		public static int SetScrollPos(IntPtr hWnd, int nBar, int nPos, LongBool bRedraw)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null || nBar < 0 || nBar > 1)
				return 0;
			tagSCROLLINFO S = W.Scroll[nBar];
			int Result = S.nPos;
			int MaxPos = S.nMax - global::System.Math.Max((int) S.nPage - 1, 0);
			S.nPos = global::System.Math.Max(S.nMin, global::System.Math.Min(nPos, MaxPos));
			W.Scroll[nBar] = S;
			return Result;
		}

		private static void ShowBar(TWindowRecord W, int nBar, bool Show)
		{
			uint Bit = nBar == 0 ? User32.WS_HSCROLL : User32.WS_VSCROLL;
			if (((W.Style & Bit) != 0) == Show)
				return;
			if (Show)
				W.Style |= Bit;
			else
				W.Style &= ~Bit;
			User32.SetWindowPos(W, IntPtr.Zero, 0, 0, 0, 0, User32.SWP_NOSIZE | User32.SWP_NOMOVE | User32.SWP_NOZORDER | User32.SWP_NOACTIVATE | User32.SWP_FRAMECHANGED);
		}

		/// <summary>Keeps a layered window's colour key and alpha (the window needs WS_EX_LAYERED).</summary>
		public static LongBool SetLayeredWindowAttributes(IntPtr hwnd, uint crKey, byte bAlpha, uint dwFlags)
		{
			TWindowRecord W = User32.Find(hwnd);
			if (W == null || (W.ExStyle & 0x80000) == 0)
				return Bool(false);
			W.LayeredKey = crKey;
			W.LayeredAlpha = bAlpha;
			W.LayeredFlags = dwFlags;
			return Bool(true);
		}

		/// <summary>
		/// The keyboard of a modeless dialog: a message for the dialog or one of its controls is
		/// handled here (Enter sends IDOK, Escape IDCANCEL, as WM_COMMAND; the rest is translated
		/// and dispatched) and the result is true; other messages are left to the caller.
		/// </summary>
		public static LongBool IsDialogMessage(IntPtr hDlg, ref tagMSG lpMsg)
		{
			TWindowRecord D = User32.Find(hDlg);
			TWindowRecord W = User32.Find(lpMsg.hwnd);
			if (D == null || W == null || (W != D && !User32.IsDescendant(D, W)))
				return Bool(false);
			if (lpMsg.message == User32.WM_KEYDOWN)
			{
				long VK = (long) lpMsg.wParam;
				if (VK == 0x0D || VK == 0x1B)
				{
					int Id = VK == 0x0D ? 1 : 2;
					User32.Send(D, User32.WM_COMMAND, (IntPtr) Id, IntPtr.Zero);
					return Bool(true);
				}
			}
			TranslateMessage(ref lpMsg);
			DispatchMessage(ref lpMsg);
			return Bool(true);
		}

		/// <summary>A system icon (hInstance 0, IDI_APPLICATION and the others): a 32 x 32 icon made once per id; this stand-in has no icon resources.</summary>
		public static IntPtr LoadIcon(IntPtr hInstance, int lpIconName)
		{
			IntPtr Result;
			if (hInstance != IntPtr.Zero || lpIconName < 32512 || lpIconName > 32518)
			{
				User32.LastError = 1813;
				return IntPtr.Zero;
			}
			// A shared icon that was destroyed after all is made again.
			tagICONINFO Old;
			if (FSystemIcons.TryGetValue(lpIconName, out Result) && (int) GetIconInfo(Result, out Old) != 0)
			{
				DeleteObject(Old.hbmMask);
				DeleteObject(Old.hbmColor);
			}
			else
			{
				tagICONINFO Info = new tagICONINFO();
				Info.fIcon = (LongBool) 1;
				Info.hbmMask = CreateBitmap(32, 32, 1, 1, IntPtr.Zero);
				Info.hbmColor = CreateBitmap(32, 32, 1, 32, IntPtr.Zero);
				Result = CreateIconIndirect(ref Info);
				DeleteObject(Info.hbmMask);
				DeleteObject(Info.hbmColor);
				FSystemIcons[lpIconName] = Result;
			}
			return Result;
		}
	}
}
