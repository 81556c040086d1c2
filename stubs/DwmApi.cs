// Stand-in for the Windows system libraries (dwmapi): managed code under the names and
// signatures the library calls. This machine has no desktop composition.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.DwmApi")]
	public sealed class DwmApi
	{
		// DWM_E_COMPOSITIONDISABLED: the call needs composition, which is off.
		public const int DWM_E_COMPOSITIONDISABLED = unchecked((int) 0x80263001);

		static DwmApi()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Windows).TypeHandle);
		}

		/// <summary>Whether desktop composition is on: never here.</summary>
		public static bool DwmCompositionEnabled()
		{
			bool Result = false;
			return Result;
		}

		/// <summary>Extends the glass frame into the client area; refused while composition is off.</summary>
		public static int DwmExtendFrameIntoClientArea([THandle] IntPtr hWnd, _MARGINS pMarInset)
		{
			int Result = DwmCompositionEnabled() ? 0 : DWM_E_COMPOSITIONDISABLED;
			return Result;
		}
	}
}

namespace Elrevia.Vcl
{
	/// <summary>The widths of the glass frame on each side; -1 everywhere makes the whole window glass.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct _MARGINS
	{
		public int cxLeftWidth;
		public int cxRightWidth;
		public int cyTopHeight;
		public int cyBottomHeight;
	}
}
