namespace Elrevia.Vcl
{
    using Elrevia.Delphi;
    using Elrevia.Vcl.Units;
    using System;
    using System.Runtime.InteropServices;

    public partial class TCustomTaskDialog
    {
        /// <summary>
        /// Runs the dialog under ParentWnd with the properties as its configuration and
        /// CallbackProc as its callback, and keeps what the user chose: the pressed button in
        /// ModalResult, the selected radio button, the verification check box in Flags. True when
        /// the dialog ran.
        /// </summary>
        protected virtual bool DoExecute([THandle] IntPtr ParentWnd)
        {
            bool Result;
            TASKDIALOGCONFIG Config = new TASKDIALOGCONFIG();
            Config.cbSize = (uint) Marshal.SizeOf(typeof(TASKDIALOGCONFIG));
            Config.hwndParent = ParentWnd;
            Config.hInstance = WinUtils.HInstance();
            Config.dwFlags = (int) this.FFlags;
            Config.dwCommonButtons = (int) this.FCommonButtons;
            // Texts left empty are not shown at all: no title line, no check box, no footer.
            Config.pszWindowTitle = TCustomTaskDialog.TextOrNil(this.FCaption);
            Config.pszMainInstruction = TCustomTaskDialog.TextOrNil(this.FTitle);
            Config.pszContent = TCustomTaskDialog.TextOrNil(this.FText);
            Config.pszVerificationText = TCustomTaskDialog.TextOrNil(this.FVerificationText);
            Config.pszExpandedInformation = TCustomTaskDialog.TextOrNil(this.FExpandedText);
            Config.pszExpandedControlText = TCustomTaskDialog.TextOrNil(this.FExpandButtonCaption);
            Config.pszFooter = TCustomTaskDialog.TextOrNil(this.FFooterText);
            // A custom icon that holds an image is shown instead of the stock one.
            if (!this.FCustomMainIcon.Empty)
            {
                Config.dwFlags |= (int) TTaskDialogFlags.tfUseHiconMain;
                Config.hMainIcon = this.FCustomMainIcon.Handle;
            }
            else
            {
                Config.hMainIcon = (IntPtr) Dialogs.CTaskDlgIcons[(int) this.FMainIcon];
            }
            if (!this.FCustomFooterIcon.Empty)
            {
                Config.dwFlags |= (int) TTaskDialogFlags.tfUseHiconFooter;
                Config.hFooterIcon = this.FCustomFooterIcon.Handle;
            }
            else
            {
                Config.hFooterIcon = (IntPtr) Dialogs.CTaskDlgIcons[(int) this.FFooterIcon];
            }
            // A custom default button wins over the common one.
            if (this.FButtons.DefaultButton != null)
            {
                Config.nDefaultButton = (int) this.FButtons.DefaultButton.ModalResult;
            }
            else
            {
                Config.nDefaultButton = Dialogs.CTaskDlgCommonButtonIDs[(int) this.FDefaultButton];
            }
            if (this.FButtons.Count > 0)
            {
                Config.pButtons = this.FButtons.Buttons();
                Config.cButtons = (uint) this.FButtons.Count;
            }
            if (this.FRadioButtons.Count > 0)
            {
                Config.pRadioButtons = this.FRadioButtons.Buttons();
                Config.cRadioButtons = (uint) this.FRadioButtons.Count;
                if (this.FRadioButtons.DefaultButton != null)
                {
                    Config.nDefaultRadioButton = (int) this.FRadioButtons.DefaultButton.ModalResult;
                }
            }
            Config.pfCallback = new TFTaskDialogCallback(this.CallbackProc);
            this.FExpanded = this.FFlags.HasFlag(TTaskDialogFlags.tfExpandedByDefault);
            int Button;
            int RadioButton;
            bool VerificationFlagChecked;
            try
            {
                Result = CommCtrl.TaskDialogIndirect(ref Config, out Button, out RadioButton, out VerificationFlagChecked) == CommCtrl.S_OK;
            }
            finally
            {
                // The dialog is gone: the setters no longer send to it.
                this.FHandle = IntPtr.Zero;
            }
            if (Result)
            {
                // IDCLOSE (8) is the Close button's id; every other button's id is its result.
                this.FModalResult = Button == 8 ? TModalResult.mrClose : (TModalResult) Button;
                this.FRadioButton = this.FRadioButtons.FindButton((TModalResult) RadioButton) as TTaskDialogRadioButtonItem;
                if (VerificationFlagChecked)
                {
                    this.FFlags |= TTaskDialogFlags.tfVerificationFlagChecked;
                }
                else
                {
                    this.FFlags &= ~TTaskDialogFlags.tfVerificationFlagChecked;
                }
            }
            return Result;
        }

        /// <summary>
        /// The user ticked or cleared the check box: Flags follows it (the field only, as the
        /// dialog already shows it), then OnVerificationClicked is told.
        /// </summary>
        protected virtual void DoOnVerificationClicked(bool Checked)
        {
            if (Checked)
            {
                this.FFlags |= TTaskDialogFlags.tfVerificationFlagChecked;
            }
            else
            {
                this.FFlags &= ~TTaskDialogFlags.tfVerificationFlagChecked;
            }
            if (this.FOnVerificationClicked != null)
            {
                this.FOnVerificationClicked.Invoke(this);
            }
        }

        private static string TextOrNil(string S)
        {
            string Result = string.IsNullOrEmpty(S) ? null : S;
            return Result;
        }
    }
}
