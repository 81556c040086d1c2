using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.Dialogs")]
	public sealed class Dialogs
	{
		/// <summary>
		/// The task dialog's stock icons by TTaskDialogIcon: none, then the resource ids -1 (warning),
		/// -2 (error), -3 (information) and -4 (shield) as 16-bit values.
		/// </summary>
		public static int[] CTaskDlgIcons;
		/// <summary>The button ids of TTaskDialogCommonButton: IDOK, IDYES, IDNO, IDCANCEL, IDRETRY, IDCLOSE.</summary>
		public static int[] CTaskDlgCommonButtonIDs;
		/// <summary>The progress bar states by TProgressBarState: PBST_NORMAL, PBST_ERROR, PBST_PAUSED.</summary>
		public static int[] ProgressBarStates;
		/// <summary>The find dialog's FR_ flag of each TFindOptions bit, lowest bit first.</summary>
		public static uint[] FindOptionFlags;

		static Dialogs()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Classes).TypeHandle);
			Initialize();
		}

		public static void Initialize()
		{
			CTaskDlgIcons = new int[] { 0, 0xFFFF, 0xFFFE, 0xFFFD, 0xFFFC };
			CTaskDlgCommonButtonIDs = new int[] { 1, 6, 7, 2, 4, 8 };
			ProgressBarStates = new int[] { 1, 2, 3 };
			// frDown, frFindNext, frHideMatchCase, frHideWholeWord, frHideUpDown, frMatchCase,
			// frDisableMatchCase, frDisableUpDown, frDisableWholeWord, frReplace, frReplaceAll,
			// frWholeWord, frShowHelp.
			FindOptionFlags = new uint[] { 0x1, 0x8, 0x8000, 0x10000, 0x4000, 0x4, 0x800, 0x400, 0x1000, 0x10, 0x20, 0x2, 0x80 };
		}

		/// <summary>A copy of S as a zero-terminated UTF-16 string in COM task memory; the caller frees it with Marshal.FreeCoTaskMem.</summary>
		public static IntPtr AllocCoTaskMemStr(string S)
		{
			IntPtr Result = Marshal.StringToCoTaskMemUni(S ?? "");
			return Result;
		}

		/// <summary>The FR_ flags of the find dialog options.</summary>
		public static uint FindOptionsToFlags(TFindOptions Options)
		{
			uint Result = 0;
			for (int I = 0; I < FindOptionFlags.Length; I++)
			{
				if (((int) Options & (1 << I)) != 0)
				{
					Result |= FindOptionFlags[I];
				}
			}
			return Result;
		}

		/// <summary>The find dialog options of FR_ flags; flags that are no option are left out.</summary>
		public static TFindOptions FlagsToFindOptions(uint Flags)
		{
			TFindOptions Result = 0;
			for (int I = 0; I < FindOptionFlags.Length; I++)
			{
				if ((Flags & FindOptionFlags[I]) != 0)
				{
					Result |= (TFindOptions) (1 << I);
				}
			}
			return Result;
		}
	}
}
