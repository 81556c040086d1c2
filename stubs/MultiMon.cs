// Stand-in for the Windows system libraries (user32's monitor calls): managed code under the
// names and signatures the library calls. This machine has one monitor, the 1024 x 768 screen of
// the window stand-in, with no task bar taking any of it.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.MultiMon")]
	public sealed class MultiMon
	{
		public const uint MONITOR_DEFAULTTONULL = 0;
		public const uint MONITOR_DEFAULTTOPRIMARY = 1;
		public const uint MONITOR_DEFAULTTONEAREST = 2;
		public const uint MONITORINFOF_PRIMARY = 1;

		// The handle of the one monitor.
		private static readonly IntPtr FPrimary = (IntPtr) 0x10001;

		static MultiMon()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Windows).TypeHandle);
		}

		private static TRect ScreenRect()
		{
			TRect Result = new TRect(0, 0, Windows.SystemMetric(0), Windows.SystemMetric(1));
			return Result;
		}

		public static int GetSystemMetrics(int nIndex)
		{
			int Result = Windows.SystemMetric(nIndex);
			return Result;
		}

		[return: THandle]
		public static IntPtr MonitorFromRect(ref TRect lprc, uint dwFlags)
		{
			TRect Screen = ScreenRect();
			bool Touches = lprc.Left < Screen.Right && lprc.Right > Screen.Left && lprc.Top < Screen.Bottom && lprc.Bottom > Screen.Top;
			IntPtr Result = Touches || dwFlags != MONITOR_DEFAULTTONULL ? FPrimary : IntPtr.Zero;
			return Result;
		}

		[return: THandle]
		public static IntPtr MonitorFromPoint(TPoint pt, uint dwFlags)
		{
			TRect R = new TRect(pt.X, pt.Y, pt.X + 1, pt.Y + 1);
			IntPtr Result = MonitorFromRect(ref R, dwFlags);
			return Result;
		}

		/// <summary>The monitor the window lies on; a window off the screen or no window at all gets the one monitor unless dwFlags asks for none.</summary>
		[return: THandle]
		public static IntPtr MonitorFromWindow([THandle] IntPtr hwnd, uint dwFlags)
		{
			TRect R;
			if ((int) Windows.GetWindowRect(hwnd, out R) == 0)
			{
				R = new TRect(0, 0, 0, 0);
			}
			if (R.Right <= R.Left)
			{
				R.Right = R.Left + 1;
			}
			if (R.Bottom <= R.Top)
			{
				R.Bottom = R.Top + 1;
			}
			IntPtr Result = MonitorFromRect(ref R, dwFlags);
			return Result;
		}

		public static bool GetMonitorInfo([THandle] IntPtr hMonitor, ref tagMONITORINFO lpmi)
		{
			if (hMonitor != FPrimary)
			{
				return false;
			}
			lpmi.rcMonitor = ScreenRect();
			lpmi.rcWork = lpmi.rcMonitor;
			lpmi.dwFlags = MONITORINFOF_PRIMARY;
			return true;
		}

		/// <summary>Calls lpfnEnum for the one monitor (when it meets lprcClip), with its rectangle in unmanaged memory.</summary>
		public static LongBool EnumDisplayMonitors([THandle] IntPtr hdc, IntPtr lprcClip, TMonitorEnumProc lpfnEnum, IntPtr dwData)
		{
			TRect R = ScreenRect();
			if (lprcClip != IntPtr.Zero)
			{
				TRect Clip = (TRect) Marshal.PtrToStructure(lprcClip, typeof(TRect));
				if (MonitorFromRect(ref Clip, MONITOR_DEFAULTTONULL) == IntPtr.Zero)
				{
					return (LongBool) 1;
				}
			}
			IntPtr P = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TRect)));
			try
			{
				Marshal.StructureToPtr(R, P, false);
				lpfnEnum(FPrimary, hdc, P, dwData);
			}
			finally
			{
				Marshal.FreeHGlobal(P);
			}
			return (LongBool) 1;
		}
	}
}

namespace Elrevia.Vcl
{
	[StructLayout(LayoutKind.Sequential)]
	public struct tagMONITORINFO
	{
		public uint cbSize;
		public TRect rcMonitor;
		public TRect rcWork;
		public uint dwFlags;
	}

	public delegate LongBool TMonitorEnumProc([THandle] IntPtr hMonitor, [THandle] IntPtr hdcMonitor, IntPtr lprcMonitor, IntPtr dwData);
}
