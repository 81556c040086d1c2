// Stand-in for the Windows system libraries (shell32's notification area): managed code under the
// names and signatures the library calls. The tray keeps the icons that were added, modified and
// deleted, one per window and id, and refuses what Windows refuses.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.ShellAPI")]
	public sealed class ShellAPI
	{
		public const uint NIM_ADD = 0;
		public const uint NIM_MODIFY = 1;
		public const uint NIM_DELETE = 2;
		public const uint NIM_SETFOCUS = 3;
		public const uint NIM_SETVERSION = 4;
		public const uint NIF_MESSAGE = 0x1;
		public const uint NIF_ICON = 0x2;
		public const uint NIF_TIP = 0x4;
		public const uint NIF_STATE = 0x8;
		public const uint NIF_INFO = 0x10;
		public const uint NIN_BALLOONSHOW = 0x402;
		public const uint NIN_BALLOONTIMEOUT = 0x404;

		/// <summary>The icons in the tray, in the order they were added.</summary>
		internal static readonly List<_NOTIFYICONDATA> TrayIcons = new List<_NOTIFYICONDATA>();

		static ShellAPI()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Windows).TypeHandle);
		}

		private static int IndexOf(ref _NOTIFYICONDATA lpData)
		{
			for (int I = 0; I < TrayIcons.Count; I++)
			{
				if (TrayIcons[I].Wnd == lpData.Wnd && TrayIcons[I].uID == lpData.uID)
				{
					return I;
				}
			}
			return -1;
		}

		// The text as the fixed buffer of that length keeps it, with its terminating zero.
		private static string Fit(string S, int BufferLength)
		{
			string Result = S != null && S.Length >= BufferLength ? S.Substring(0, BufferLength - 1) : S;
			return Result;
		}

		/// <summary>Takes over the members that lpData's uFlags name.</summary>
		private static void Apply(ref _NOTIFYICONDATA Icon, ref _NOTIFYICONDATA lpData)
		{
			if ((lpData.uFlags & NIF_MESSAGE) != 0)
			{
				Icon.uCallbackMessage = lpData.uCallbackMessage;
			}
			if ((lpData.uFlags & NIF_ICON) != 0)
			{
				Icon.hIcon = lpData.hIcon;
			}
			if ((lpData.uFlags & NIF_TIP) != 0)
			{
				Icon.szTip = Fit(lpData.szTip, 128);
			}
			if ((lpData.uFlags & NIF_STATE) != 0)
			{
				Icon.dwState = (Icon.dwState & ~lpData.dwStateMask) | (lpData.dwState & lpData.dwStateMask);
			}
			if ((lpData.uFlags & NIF_INFO) != 0)
			{
				Icon.szInfo = Fit(lpData.szInfo, 256);
				Icon.szInfoTitle = Fit(lpData.szInfoTitle, 64);
				Icon.dwInfoFlags = lpData.dwInfoFlags;
				Icon.uTimeout = lpData.uTimeout;
			}
			Icon.uFlags |= lpData.uFlags;
		}

		/// <summary>
		/// A balloon is shown, and as nobody is there to click it, it times out at once: both
		/// notifications are posted to the icon's window with its callback message.
		/// </summary>
		private static void ShowBalloon(_NOTIFYICONDATA Icon)
		{
			if (!string.IsNullOrEmpty(Icon.szInfo) && (Icon.uFlags & NIF_MESSAGE) != 0)
			{
				Windows.PostMessage(Icon.Wnd, Icon.uCallbackMessage, (IntPtr) Icon.uID, (IntPtr) NIN_BALLOONSHOW);
				Windows.PostMessage(Icon.Wnd, Icon.uCallbackMessage, (IntPtr) Icon.uID, (IntPtr) NIN_BALLOONTIMEOUT);
			}
		}

		/// <summary>
		/// Adds, changes or removes the icon of lpData's window and id. Adding an icon that is there
		/// already, or changing or removing one that is not, fails.
		/// </summary>
		public static LongBool Shell_NotifyIcon(uint dwMessage, ref _NOTIFYICONDATA lpData)
		{
			bool Result;
			bool Balloon = false;
			_NOTIFYICONDATA Shown = default(_NOTIFYICONDATA);
			lock (TrayIcons)
			{
				int Index = IndexOf(ref lpData);
				switch (dwMessage)
				{
					case NIM_ADD:
						Result = Index < 0;
						if (Result)
						{
							_NOTIFYICONDATA Icon = new _NOTIFYICONDATA();
							Icon.cbSize = lpData.cbSize;
							Icon.Wnd = lpData.Wnd;
							Icon.uID = lpData.uID;
							Apply(ref Icon, ref lpData);
							TrayIcons.Add(Icon);
							Balloon = (lpData.uFlags & NIF_INFO) != 0;
						}
						break;
					case NIM_MODIFY:
						Result = Index >= 0;
						if (Result)
						{
							_NOTIFYICONDATA Icon = TrayIcons[Index];
							Apply(ref Icon, ref lpData);
							TrayIcons[Index] = Icon;
							Balloon = (lpData.uFlags & NIF_INFO) != 0;
						}
						break;
					case NIM_DELETE:
						Result = Index >= 0;
						if (Result)
						{
							TrayIcons.RemoveAt(Index);
						}
						break;
					case NIM_SETFOCUS:
						Result = Index >= 0;
						break;
					case NIM_SETVERSION:
						Result = Index >= 0;
						if (Result)
						{
							_NOTIFYICONDATA Icon = TrayIcons[Index];
							Icon.uTimeout = lpData.uTimeout;
							TrayIcons[Index] = Icon;
						}
						break;
					default:
						Result = false;
						break;
				}
				if (Balloon)
				{
					Shown = TrayIcons[IndexOf(ref lpData)];
				}
			}
			if (Balloon)
			{
				ShowBalloon(Shown);
			}
			return (LongBool) (Result ? 1 : 0);
		}
	}
}

namespace Elrevia.Vcl
{
	/// <summary>
	/// A tray icon: its window and id, what is set (uFlags: NIF_), the callback message, icon,
	/// tip, state and balloon. uTimeout is also the version of NIM_SETVERSION.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct _NOTIFYICONDATA
	{
		public uint cbSize;
		public IntPtr Wnd;
		public uint uID;
		public uint uFlags;
		public uint uCallbackMessage;
		public IntPtr hIcon;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string szTip;
		public uint dwState;
		public uint dwStateMask;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		public string szInfo;
		public uint uTimeout;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string szInfoTitle;
		public uint dwInfoFlags;
	}
}
