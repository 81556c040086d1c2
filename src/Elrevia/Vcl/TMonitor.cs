/*
 * Describes one display monitor by its handle. Each property other than Handle asks the system
 * again through GetInfo, so no value is cached and each read follows changes to the display
 * layout. TScreen fills in the handle when it enumerates monitors.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>One display monitor, read from the system each time a property is asked.</summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	public class TMonitor
	{
		[THandle]
		internal IntPtr FHandle;

		static TMonitor()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Forms).TypeHandle);
		}

		public TMonitor()
		{
		}

		internal tagMONITORINFO GetInfo()
		{
			tagMONITORINFO Result = new tagMONITORINFO();
			// GetMonitorInfo reads cbSize to learn which structure it was given, so it is set
			// before the call.
			Result.cbSize = (uint) Marshal.SizeOf(typeof(tagMONITORINFO));
			MultiMon.GetMonitorInfo(FHandle, ref Result);
			return Result;
		}

		[THandle]
		public IntPtr Handle
		{
			get { return FHandle; }
		}

		public int Left
		{
			get { return GetInfo().rcMonitor.Left; }
		}

		public int Top
		{
			get { return GetInfo().rcMonitor.Top; }
		}

		public int Width
		{
			get
			{
				TRect LRect = GetInfo().rcMonitor;
				// For a Left of 1920 and a Right of 3840, the width is 1920.
				int Result = LRect.Right - LRect.Left;
				return Result;
			}
		}

		public int Height
		{
			get
			{
				TRect LRect = GetInfo().rcMonitor;
				int Result = LRect.Bottom - LRect.Top;
				return Result;
			}
		}

		public TRect BoundsRect
		{
			get { return GetInfo().rcMonitor; }
		}

		public TRect WorkareaRect
		{
			get { return GetInfo().rcWork; }
		}

		/// <summary>The monitor info's primary flag (MONITORINFOF_PRIMARY).</summary>
		public bool Primary
		{
			get { return (GetInfo().dwFlags & 1) != 0; }
		}
	}
}
