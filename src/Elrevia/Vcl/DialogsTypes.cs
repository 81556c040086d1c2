using System;
using Elrevia.Delphi;

// The enums and events of the Dialogs unit.
namespace Elrevia.Vcl
{
	/// <summary>The task dialog's options; each bit is the dialog's own flag of the same place (TDF_).</summary>
	[TUnitName("Elrevia.Vcl.Dialogs")]
	[Flags]
	public enum TTaskDialogFlags : ushort
	{
		tfEnableHyperlinks = 0x0001,
		tfUseHiconMain = 0x0002,
		tfUseHiconFooter = 0x0004,
		tfAllowDialogCancellation = 0x0008,
		tfUseCommandLinks = 0x0010,
		tfUseCommandLinksNoIcon = 0x0020,
		tfExpandFooterArea = 0x0040,
		tfExpandedByDefault = 0x0080,
		tfVerificationFlagChecked = 0x0100,
		tfShowProgressBar = 0x0200,
		tfShowMarqueeProgressBar = 0x0400,
		tfCallbackTimer = 0x0800,
		tfPositionRelativeToWindow = 0x1000,
		tfRtlLayout = 0x2000,
		tfNoDefaultRadioButton = 0x4000,
		tfCanBeMinimized = 0x8000
	}

	/// <summary>The stock icons; the order is that of Dialogs.CTaskDlgIcons.</summary>
	[TUnitName("Elrevia.Vcl.Dialogs")]
	public enum TTaskDialogIcon : byte
	{
		tdiNone = 0,
		tdiWarning = 1,
		tdiError = 2,
		tdiInformation = 3,
		tdiShield = 4
	}

	/// <summary>The common buttons shown; each bit is the dialog's own flag of the same place (TDCBF_).</summary>
	[TUnitName("Elrevia.Vcl.Dialogs")]
	[Flags]
	public enum TTaskDialogCommonButtons : byte
	{
		tcbOk = 0x01,
		tcbYes = 0x02,
		tcbNo = 0x04,
		tcbCancel = 0x08,
		tcbRetry = 0x10,
		tcbClose = 0x20
	}

	/// <summary>One common button; the order is that of Dialogs.CTaskDlgCommonButtonIDs.</summary>
	[TUnitName("Elrevia.Vcl.Dialogs")]
	public enum TTaskDialogCommonButton : byte
	{
		tcbOk = 0,
		tcbYes = 1,
		tcbNo = 2,
		tcbCancel = 3,
		tcbRetry = 4,
		tcbClose = 5
	}

	/// <summary>The progress bar's look; the order is that of Dialogs.ProgressBarStates.</summary>
	[TUnitName("Elrevia.Vcl.Dialogs")]
	public enum TProgressBarState : byte
	{
		pbsNormal = 0,
		pbsError = 1,
		pbsPaused = 2
	}

	/// <summary>The find dialog's options; Dialogs.FindOptionsToFlags gives the dialog's FR_ flags.</summary>
	[TUnitName("Elrevia.Vcl.Dialogs")]
	[Flags]
	public enum TFindOptions : ushort
	{
		frDown = 0x0001,
		frFindNext = 0x0002,
		frHideMatchCase = 0x0004,
		frHideWholeWord = 0x0008,
		frHideUpDown = 0x0010,
		frMatchCase = 0x0020,
		frDisableMatchCase = 0x0040,
		frDisableUpDown = 0x0080,
		frDisableWholeWord = 0x0100,
		frReplace = 0x0200,
		frReplaceAll = 0x0400,
		frWholeWord = 0x0800,
		frShowHelp = 0x1000
	}

	/// <summary>A button of the task dialog was clicked; clearing CanClose keeps the dialog open.</summary>
	[TUnitName("Elrevia.Vcl.Dialogs")]
	public delegate void TTaskDlgClickEvent(object Sender, TModalResult ModalResult, ref bool CanClose);

	/// <summary>The task dialog's timer: TickCount milliseconds since it opened or was last reset; setting Reset starts the count again.</summary>
	[TUnitName("Elrevia.Vcl.Dialogs")]
	public delegate void TTaskDlgTimerEvent(object Sender, uint TickCount, ref bool Reset);
}
