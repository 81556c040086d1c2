// Stand-in for the Windows system libraries: the structs and delegates of the user32 calls, laid
// out as Windows lays them out, so that those passed by pointer can live in unmanaged memory.
// They sit in the library's namespace because the calling files name them without a using.
using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>
	/// idEvent is a uint here, while the Windows TIMERPROC declares it UINT_PTR, which is
	/// pointer-sized and so is 8 bytes in a 64-bit process.
	/// </summary>
	public delegate IntPtr TFNWndProc(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

	public delegate LongBool TFNWndEnumProc(IntPtr hWnd, IntPtr lParam);

	public delegate void TFNTimerProc(IntPtr hWnd, uint uMsg, uint idEvent, uint dwTime);

	[StructLayout(LayoutKind.Sequential)]
	public struct tagMSG
	{
		public IntPtr hwnd;
		public uint message;
		public IntPtr wParam;
		public IntPtr lParam;
		public uint time;
		public TPoint pt;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct tagWNDCLASS
	{
		public uint style;
		public IntPtr lpfnWndProc;
		public int cbClsExtra;
		public int cbWndExtra;
		public IntPtr hInstance;
		public IntPtr hIcon;
		public IntPtr hCursor;
		public IntPtr hbrBackground;
		public string lpszMenuName;
		public string lpszClassName;
	}

	/// <summary>A window class as GetClassInfo reports it (the fields of WNDCLASS).</summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct TWndClassInfo
	{
		public uint style;
		public IntPtr lpfnWndProc;
		public int cbClsExtra;
		public int cbWndExtra;
		public IntPtr hInstance;
		public IntPtr hIcon;
		public IntPtr hCursor;
		public IntPtr hbrBackground;
		public string lpszMenuName;
		public string lpszClassName;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagPAINTSTRUCT
	{
		public IntPtr hdc;
		public LongBool fErase;
		public TRect rcPaint;
		public LongBool fRestore;
		public LongBool fIncUpdate;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] rgbReserved;

		/// <summary>
		/// The C struct holds its 32 reserved bytes inline, but a new value of this struct holds a
		/// null array until Initialize allocates those 32 bytes.
		/// </summary>
		public void Initialize()
		{
			rgbReserved = new byte[32];
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagWINDOWPOS
	{
		public IntPtr hwnd;
		public IntPtr hwndInsertAfter;
		public int x;
		public int y;
		public int cx;
		public int cy;
		public uint flags;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagNCCALCSIZE_PARAMS
	{
		public TRect rgrc0;
		public TRect rgrc1;
		public TRect rgrc2;
		public IntPtr lppos;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagWINDOWPLACEMENT
	{
		public uint length;
		public uint flags;
		public uint showCmd;
		public TPoint ptMinPosition;
		public TPoint ptMaxPosition;
		public TRect rcNormalPosition;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct tagCREATESTRUCT
	{
		public IntPtr lpCreateParams;
		public IntPtr hInstance;
		public IntPtr hMenu;
		public IntPtr hwndParent;
		public int cy;
		public int cx;
		public int y;
		public int x;
		public int style;
		public string lpszName;
		public string lpszClass;
		public uint dwExStyle;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagCLIENTCREATESTRUCT
	{
		public IntPtr hWindowMenu;
		public uint idFirstChild;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct tagMDICREATESTRUCT
	{
		public string szClass;
		public string szTitle;
		public IntPtr hOwner;
		public int x;
		public int y;
		public int cx;
		public int cy;
		public uint style;
		public IntPtr lParam;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagSTYLESTRUCT
	{
		public uint styleOld;
		public uint styleNew;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagTRACKMOUSEEVENT
	{
		public uint cbSize;
		public uint dwFlags;
		public IntPtr hwndTrack;
		public uint dwHoverTime;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagSCROLLINFO
	{
		public uint cbSize;
		public uint fMask;
		public int nMin;
		public int nMax;
		public uint nPage;
		public int nPos;
		public int nTrackPos;
	}
}
