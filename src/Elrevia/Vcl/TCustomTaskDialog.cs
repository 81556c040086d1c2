/*
 * Wraps a Windows task dialog as a component: properties hold its text, icons, buttons and flags,
 * and Execute picks an owner window and hands off to DoExecute. While the dialog is open, FHandle
 * holds its window, stored when TDN_DIALOG_CONSTRUCTED reaches CallbackProc. From then on the
 * text, icon and flag setters also push each change to the live window with TDM_ messages, while a
 * zero handle means they only store the value. CallbackProc turns the other notifications into
 * DoOn... calls, which record details such as the clicked button, link or radio button before
 * invoking a single-handler event. The remaining members forward component, persistence and
 * class-reference behavior to TComponentHelper, TPersistentHelper and TObjectHelper.
 */
namespace Elrevia.Vcl
{
    using Elrevia.Delphi;
    using Elrevia.Vcl.Units;
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    [TUnitName("Elrevia.Vcl.Dialogs")]
    public partial class TCustomTaskDialog : Component, IDisposable, IVclComponent, IPersistStream
    {
        /// <summary>
        /// Set by DoOnButtonClicked to the custom button matching the clicked id, but only while an
        /// OnButtonClicked handler is attached; the as cast leaves it null when FindButton returns
        /// nothing of this type.
        /// </summary>
        internal TTaskDialogButtonItem FButton;
        /// <summary>
        /// Custom push buttons owned by this dialog; SetButtons copies items into this collection
        /// instead of replacing it, and Dispose frees it.
        /// </summary>
        internal TTaskDialogButtons FButtons;
        /// <summary>
        /// Caption, CommonButtons, DefaultButton, ExpandButtonCaption, HelpContext and
        /// VerificationText are written straight through their properties and, unlike the fields
        /// with Set... methods, never send a message to an open dialog.
        /// </summary>
        internal string FCaption;
        internal TTaskDialogCommonButtons FCommonButtons;
        /// <summary>
        /// Both custom icons are created in the constructor and owned here: SetCustomFooterIcon and
        /// SetCustomMainIcon copy into them with Assign, and Dispose frees them.
        /// </summary>
        internal TIcon FCustomFooterIcon;
        internal TIcon FCustomMainIcon;
        internal TTaskDialogCommonButton FDefaultButton;
        internal string FExpandButtonCaption;
        /// <summary>
        /// Updated only from the expand button notification and only while OnExpanded has a
        /// handler; otherwise it keeps its last value.
        /// </summary>
        internal bool FExpanded;
        internal string FExpandedText;
        /// <summary>
        /// The tfVerificationFlagChecked bit in this set is mirrored to an open dialog's check box
        /// by SetFlags.
        /// </summary>
        internal TTaskDialogFlags FFlags;
        internal TTaskDialogIcon FFooterIcon;
        internal string FFooterText;
        /// <summary>
        /// Zero while no dialog is open. CallbackProc stores the dialog window here on
        /// TDN_DIALOG_CONSTRUCTED, and every setter tests it to choose between only storing a value
        /// and also messaging the window.
        /// </summary>
        internal IntPtr FHandle;
        /// <summary>
        /// Zero means DoOnHelp skips the help call entirely.
        /// </summary>
        internal int FHelpContext;
        internal TTaskDialogIcon FMainIcon;
        /// <summary>
        /// Reset to mrNone by Execute(IntPtr) before each run.
        /// </summary>
        internal TModalResult FModalResult;
        /// <summary>
        /// Initialized from CallbackProc once the dialog is constructed; Dispose frees whichever
        /// object the ProgressBar property last stored here.
        /// </summary>
        internal TTaskDialogProgressBar FProgressBar;
        internal TTaskDialogRadioButtonItem FRadioButton;
        /// <summary>
        /// Radio buttons use the same collection type as FButtons, with TTaskDialogRadioButtonItem
        /// chosen as the item class in the constructor.
        /// </summary>
        internal TTaskDialogButtons FRadioButtons;
        internal string FText;
        internal string FTitle;
        /// <summary>
        /// Link text from the last TDN_HYPERLINK_CLICKED, kept only while OnHyperlinkClicked has a
        /// handler.
        /// </summary>
        internal string FURL;
        internal string FVerificationText;
        /// <summary>
        /// Each event slot holds one delegate: the add accessors below replace it, and remove
        /// clears it only when given the delegate currently stored.
        /// </summary>
        internal TTaskDlgClickEvent FOnButtonClicked;
        internal TNotifyEvent FOnDialogConstructed;
        internal TNotifyEvent FOnDialogCreated;
        internal TNotifyEvent FOnDialogDestroyed;
        internal TNotifyEvent FOnExpanded;
        internal TNotifyEvent FOnHyperlinkClicked;
        internal TNotifyEvent FOnNavigated;
        internal TNotifyEvent FOnRadioButtonClicked;
        internal TTaskDlgTimerEvent FOnTimer;
        internal TNotifyEvent FOnVerificationClicked;
        /// <summary>
        /// Guards Dispose so the owned collections, icons and progress bar are freed at most once.
        /// </summary>
        protected internal bool Disposed_;

        /// <summary>
        /// Forces the Dialogs unit's class constructor to run first, so shared tables such as
        /// CTaskDlgIcons, which the icon setters index, are ready before any instance touches them.
        /// </summary>
        static TCustomTaskDialog()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Dialogs).TypeHandle);
        }

        /// <summary>
        /// Registers the owner through TComponentHelper before creating owned parts, then sets
        /// defaults: OK plus Cancel common buttons with OK as default, the cancellation-allowed
        /// flag, the information main icon and no footer icon. FHandle starts at zero, so every
        /// setter only stores values until a dialog is constructed.
        /// </summary>
        public TCustomTaskDialog(Component AOwner)
        {
            TComponentHelper.Create(this, AOwner);
            // The second argument picks the item class, which lets one collection type serve both
            // push buttons and radio buttons.
            this.FButtons = new TTaskDialogButtons(this, TTaskDialogButtonItem.MetaClass.Instance);
            this.FCommonButtons = TTaskDialogCommonButtons.tcbOk | TTaskDialogCommonButtons.tcbCancel;
            this.FCustomFooterIcon = new TIcon();
            this.FCustomMainIcon = new TIcon();
            this.FDefaultButton = TTaskDialogCommonButton.tcbOk;
            this.FFlags = TTaskDialogFlags.tfAllowDialogCancellation;
            this.FFooterIcon = TTaskDialogIcon.tdiNone;
            this.FHandle = IntPtr.Zero;
            this.FMainIcon = TTaskDialogIcon.tdiInformation;
            this.FProgressBar = new TTaskDialogProgressBar(this);
            this.FRadioButtons = new TTaskDialogButtons(this, TTaskDialogRadioButtonItem.MetaClass.Instance);
        }

        /// <summary>
        /// Copies Value's items into the owned collection rather than taking the reference, so
        /// FButtons stays the object this dialog created and frees in Dispose. Passing the
        /// collection itself skips the copy, since object.Equals returns true for the same
        /// reference.
        /// </summary>
        internal void SetButtons([In] TTaskDialogButtons Value)
        {
            if (!object.Equals(Value, this.FButtons))
            {
                this.FButtons.Assign(Value);
            }
        }

        /// <summary>
        /// Null and empty compare as equal, so replacing null with an empty string, or the reverse,
        /// stores nothing and sends nothing. A real change is stored first and only then pushed to
        /// an open dialog.
        /// </summary>
        internal void SetExpandedText([In] string Value)
        {
            if (!string.Equals(Value ?? string.Empty, this.FExpandedText ?? string.Empty))
            {
                this.FExpandedText = Value;
                if (this.FHandle != IntPtr.Zero)
                {
                    // wParam chooses the element: 0 content, 1
                    // expanded information, 2 footer, 3 main instruction. Updating the text does
                    // not change the layout, so it is only sent while the dialog is open.
                    Messages.SendTextMessage(this.FHandle, CommCtrl.TDM_UPDATE_ELEMENT_TEXT, (IntPtr) 1, this.FExpandedText);
                }
            }
        }

        /// <summary>
        /// The enum value indexes CTaskDlgIcons and the table entry travels to the window as
        /// lParam; with no open dialog only the field changes.
        /// </summary>
        internal void SetFooterIcon([In] TTaskDialogIcon Value)
        {
            if (Value != this.FFooterIcon)
            {
                this.FFooterIcon = Value;
                if (this.FHandle != IntPtr.Zero)
                {
                    IntPtr lParam = (IntPtr) Elrevia.Vcl.Units.Dialogs.CTaskDlgIcons[(int) this.FFooterIcon];
                    // wParam 1 picks the footer icon and 0 picks the
                    // main icon.
                    Windows.SendMessage(this.FHandle, CommCtrl.TDM_UPDATE_ICON, (IntPtr) 1, lParam);
                }
            }
        }

        /// <summary>
        /// Uses the same null-equals-empty test as the other text setters; an open dialog gets the
        /// new text as element 2, the footer, under the numbering noted in SetExpandedText.
        /// </summary>
        internal void SetFooterText([In] string Value)
        {
            if (!string.Equals(Value ?? string.Empty, this.FFooterText ?? string.Empty))
            {
                this.FFooterText = Value;
                if (this.FHandle != IntPtr.Zero)
                {
                    Messages.SendTextMessage(this.FHandle, CommCtrl.TDM_UPDATE_ELEMENT_TEXT, (IntPtr) 2, this.FFooterText);
                }
            }
        }

        /// <summary>
        /// Keeps the verification check box of an open dialog in line with
        /// tfVerificationFlagChecked through TDM_CLICK_VERIFICATION. Its wParam of -1 (TRUE)
        /// ticks the box and 0 clears it, and lParam 0 leaves the focus where it is.
        /// </summary>
        internal void SetFlags([In] TTaskDialogFlags Value)
        {
            if (Value != this.FFlags)
            {
                bool wasChecked = this.FFlags.HasFlag(TTaskDialogFlags.tfVerificationFlagChecked) && (this.FHandle != IntPtr.Zero);
                // Both can only be true while the dialog is open. With no handle, a flag that is
                // set or cleared never forces a message. The field is still stored below either way.
                bool isChecked = Value.HasFlag(TTaskDialogFlags.tfVerificationFlagChecked) && (this.FHandle != IntPtr.Zero);
                // Example with an open dialog: old flags lack the checked bit and Value has it, so
                // wasChecked is false, isChecked is true and -1 is sent to tick the box. Changing
                // only other bits leaves both tests equal and sends nothing.
                if (wasChecked != isChecked)
                {
                    IntPtr wParam = Value.HasFlag(TTaskDialogFlags.tfVerificationFlagChecked) ? (IntPtr) (-1) : IntPtr.Zero;
                    Windows.SendMessage(this.FHandle, CommCtrl.TDM_CLICK_VERIFICATION, wParam, IntPtr.Zero);
                }
                // Stored only after wasChecked has read the old flags; assigning earlier would
                // make both tests read the new value and no message would ever be sent.
                this.FFlags = Value;
            }
        }

        /// <summary>
        /// Same pattern as SetFooterIcon for the main icon, including the CTaskDlgIcons lookup by
        /// enum value; a closed dialog only records the value.
        /// </summary>
        internal void SetMainIcon([In] TTaskDialogIcon Value)
        {
            if (Value != this.FMainIcon)
            {
                this.FMainIcon = Value;
                if (this.FHandle != IntPtr.Zero)
                {
                    IntPtr lParam = (IntPtr) Elrevia.Vcl.Units.Dialogs.CTaskDlgIcons[(int) this.FMainIcon];
                    Windows.SendMessage(this.FHandle, CommCtrl.TDM_UPDATE_ICON, IntPtr.Zero, lParam);
                }
            }
        }

        /// <summary>
        /// Copies into the owned radio collection like SetButtons, so FRadioButtons keeps pointing
        /// at the object this dialog frees; the same collection passed back skips the copy.
        /// </summary>
        internal void SetRadioButtons([In] TTaskDialogButtons Value)
        {
            if (!object.Equals(Value, this.FRadioButtons))
            {
                this.FRadioButtons.Assign(Value);
            }
        }

        /// <summary>
        /// Content text uses the same null-equals-empty comparison, and only a real change is
        /// stored and sent to an open dialog.
        /// </summary>
        internal void SetText([In] string Value)
        {
            if (!string.Equals(Value ?? string.Empty, this.FText ?? string.Empty))
            {
                this.FText = Value;
                if (this.FHandle != IntPtr.Zero)
                {
                    Messages.SendTextMessage(this.FHandle, CommCtrl.TDM_UPDATE_ELEMENT_TEXT, IntPtr.Zero, this.FText);
                }
            }
        }

        /// <summary>
        /// Title is sent as element 3, the main instruction; the window caption is held separately
        /// in Caption, which is never pushed to an open dialog.
        /// </summary>
        internal void SetTitle([In] string Value)
        {
            if (!string.Equals(Value ?? string.Empty, this.FTitle ?? string.Empty))
            {
                this.FTitle = Value;
                if (this.FHandle != IntPtr.Zero)
                {
                    Messages.SendTextMessage(this.FHandle, CommCtrl.TDM_UPDATE_ELEMENT_TEXT, (IntPtr) 3, this.FTitle);
                }
            }
        }

        /// <summary>
        /// Copies the image into the owned TIcon so the field never points at the caller's icon;
        /// passing the owned icon itself skips the copy, and no message goes to an open dialog.
        /// </summary>
        internal void SetCustomFooterIcon([In] TIcon Value)
        {
            if (!object.Equals(Value, this.FCustomFooterIcon))
            {
                this.FCustomFooterIcon.Assign(Value);
            }
        }

        /// <summary>
        /// Same copy-into-owned-icon rule as SetCustomFooterIcon, for the main icon.
        /// </summary>
        internal void SetCustomMainIcon([In] TIcon Value)
        {
            if (!object.Equals(Value, this.FCustomMainIcon))
            {
                this.FCustomMainIcon.Assign(Value);
            }
        }

        /// <summary>
        /// Records the clicked custom button in FButton, then lets the handler veto closing by
        /// setting CanClose to false. With no handler, FButton keeps its previous value and
        /// CanClose stays true as CallbackProc passed it.
        /// </summary>
        protected virtual void DoOnButtonClicked(int AModalResult, ref bool CanClose)
        {
            if (this.FOnButtonClicked != null)
            {
                this.FButton = this.FButtons.FindButton((TModalResult) AModalResult) as TTaskDialogButtonItem;
                this.FOnButtonClicked(this, (TModalResult) AModalResult, ref CanClose);
            }
        }

        /// <summary>
        /// Called last in the TDN_DIALOG_CONSTRUCTED handling, after FHandle is set and the owned
        /// parts are initialized, so property changes made by the handler reach the window.
        /// </summary>
        protected virtual void DoOnDialogContructed()
        {
            if (this.FOnDialogConstructed != null)
            {
                this.FOnDialogConstructed.Invoke(this);
            }
        }

        /// <summary>
        /// Raised from TDN_CREATED, which the task dialog sends after TDN_DIALOG_CONSTRUCTED, so
        /// Handle is already set when the handler runs.
        /// </summary>
        protected virtual void DoOnDialogCreated()
        {
            if (this.FOnDialogCreated != null)
            {
                this.FOnDialogCreated.Invoke(this);
            }
        }

        /// <summary>
        /// Raised from TDN_DESTROYED; FHandle is not cleared in CallbackProc, so the handler still
        /// sees the last window value.
        /// </summary>
        protected virtual void DoOnDialogDestroyed()
        {
            if (this.FOnDialogDestroyed != null)
            {
                this.FOnDialogDestroyed.Invoke(this);
            }
        }

        /// <summary>
        /// Expanded comes from a nonzero wParam in CallbackProc; it is stored only when a handler
        /// exists, just before the handler reads it through the Expanded property.
        /// </summary>
        protected virtual void DoOnExpandButtonClicked(bool Expanded)
        {
            if (this.FOnExpanded != null)
            {
                this.FExpanded = Expanded;
                this.FOnExpanded.Invoke(this);
            }
        }

        /// <summary>
        /// With HelpContext 0 nothing happens. An exception from the help call is not rethrown: it
        /// becomes the current exception while ShowHelpException reports it and is cleared
        /// afterwards, so the callback returns normally.
        /// </summary>
        protected virtual void DoOnHelp()
        {
            if (this.FHelpContext != 0)
            {
                try
                {
                    Forms.Application.HelpContext((THelpContext) this.FHelpContext);
                }
                catch (Exception exception)
                {
                    Elrevia.Delphi.Units.System.CurrentException = exception;
                    this.ShowHelpException(exception);
                    Elrevia.Delphi.Units.System.CurrentException = null;
                }
            }
        }

        protected virtual void DoOnHyperlinkClicked([In] string AURL)
        {
            if (this.FOnHyperlinkClicked != null)
            {
                this.FURL = AURL;
                this.FOnHyperlinkClicked.Invoke(this);
            }
        }

        protected virtual void DoOnNavigated()
        {
            if (this.FOnNavigated != null)
            {
                this.FOnNavigated.Invoke(this);
            }
        }

        protected virtual void DoOnRadioButtonClicked(int ButtonID)
        {
            if (this.FOnRadioButtonClicked != null)
            {
                this.FRadioButton = this.FRadioButtons.FindButton((TModalResult) ButtonID) as TTaskDialogRadioButtonItem;
                this.FOnRadioButtonClicked.Invoke(this);
            }
        }

        protected virtual void DoOnTimer(uint TickCount, ref bool Reset)
        {
            if (this.FOnTimer != null)
            {
                this.FOnTimer(this, TickCount, ref Reset);
            }
        }

        /// <summary>
        /// Reports an exception in a message box owned by FHandle and captioned with the
        /// application title. The right-to-left reading bit is added to the base style only when
        /// the application reads right to left.
        /// </summary>
        protected virtual void ShowHelpException(Exception E)
        {
            uint flags = 0x10;
            if (Forms.Application.UseRightToLeftReading())
            {
                flags |= 0x100000;
            }
            string message = E.Message;
            Exception inner = E.GetBaseException();
            // Walks toward GetBaseException until it returns the exception itself, keeping the
            // last non-empty message. Example: an outer 'Help failed' wrapping an inner 'File not
            // found' shows 'File not found'; an inner exception with an empty message leaves the
            // outer text.
            while (!object.Equals(inner, E))
            {
                E = inner;
                if (!string.IsNullOrEmpty(E.Message))
                {
                    message = E.Message;
                }
                inner = E.GetBaseException();
            }
            // A period is appended only when the last character sorts above '.': 'File not found'
            // becomes 'File not found.', while 'Done.' and 'Stop!' stay unchanged because '.' and
            // '!' do not sort above '.'. An empty message gets nothing.
            if (!string.IsNullOrEmpty(message) && (message[message.Length - 1] > '.'))
            {
                message += ".";
            }
            // FHandle is zero when this runs without an open dialog, so the box then has no owner
            // window.
            Windows.MessageBox(this.FHandle, message, Forms.Application.Title, flags);
        }

        /// <summary>
        /// Chooses the owner window in order: the screen's active form, then the application's
        /// active form handle, then the application window itself, and runs the dialog through
        /// Execute(IntPtr).
        /// </summary>
        public virtual bool Execute()
        {
            IntPtr parentWnd;
            if (Forms.Screen.ActiveForm != null)
            {
                parentWnd = Forms.Screen.ActiveForm.Handle;
            }
            else
            {
                parentWnd = Forms.Application.ActiveFormHandle;
                if (parentWnd == IntPtr.Zero)
                {
                    parentWnd = Forms.Application.Handle;
                }
            }
            return this.Execute(parentWnd);
        }

        /// <summary>
        /// Clears any result left from an earlier run before DoExecute, whose bool result is
        /// returned unchanged.
        /// </summary>
        public virtual bool Execute([THandle] IntPtr ParentWnd)
        {
            this.FModalResult = TModalResult.mrNone;
            return this.DoExecute(ParentWnd);
        }

        /// <summary>
        /// Dispatches task dialog notifications and returns an HRESULT: 0 (S_OK) by default and 1
        /// (S_FALSE) in two cases. For a button click, 1 keeps the dialog open because the handler
        /// cleared canClose; for a timer tick, 1 asks the dialog to restart its tick count because
        /// the handler set reset.
        /// </summary>
        [return: HRESULT]
        protected internal virtual int CallbackProc([THandle] IntPtr hwnd, uint msg, [THandle] IntPtr wParam, [THandle] IntPtr lParam, [THandle] IntPtr lpRefData)
        {
            int result = 0;
            switch (msg)
            {
                case CommCtrl.TDN_CREATED:
                    this.DoOnDialogCreated();
                    break;

                case CommCtrl.TDN_NAVIGATED:
                    this.DoOnNavigated();
                    break;

                case CommCtrl.TDN_BUTTON_CLICKED:
                    bool canClose = true;
                    // wParam carries the button id, narrowed to int here and then read as a
                    // TModalResult by DoOnButtonClicked for the lookup and the handler.
                    this.DoOnButtonClicked((int) wParam.ToInt64(), ref canClose);
                    if (!canClose)
                    {
                        result = 1;
                    }
                    break;

                case CommCtrl.TDN_HYPERLINK_CLICKED:
                    // lParam points to the link's null-terminated UTF-16 text, copied into a
                    // managed string before any handler runs.
                    this.DoOnHyperlinkClicked(Marshal.PtrToStringUni(lParam));
                    break;

                case CommCtrl.TDN_TIMER:
                    bool reset = false;
                    // wParam holds the milliseconds since the dialog was created or its tick count
                    // was last reset.
                    this.DoOnTimer((uint) wParam.ToInt64(), ref reset);
                    if (reset)
                    {
                        result = 1;
                    }
                    break;

                case CommCtrl.TDN_DESTROYED:
                    this.DoOnDialogDestroyed();
                    break;

                case CommCtrl.TDN_RADIO_BUTTON_CLICKED:
                    // wParam is the id of the chosen radio button, which DoOnRadioButtonClicked
                    // looks up in RadioButtons.
                    this.DoOnRadioButtonClicked((int) wParam.ToInt64());
                    break;

                case CommCtrl.TDN_DIALOG_CONSTRUCTED:
                    // The handle is stored before anything else, so from here on every property
                    // setter also updates the open dialog; buttons, radio buttons and progress bar
                    // then get their initial state before the handler runs.
                    this.FHandle = hwnd;
                    this.FButtons.SetInitialState();
                    this.FRadioButtons.SetInitialState();
                    this.FProgressBar.Initialize();
                    this.DoOnDialogContructed();
                    break;

                case CommCtrl.TDN_VERIFICATION_CLICKED:
                    // wParam 1 means the box is now ticked; any other value counts as cleared.
                    this.DoOnVerificationClicked(wParam == (IntPtr) 1);
                    break;

                case CommCtrl.TDN_HELP:
                    this.DoOnHelp();
                    break;

                case CommCtrl.TDN_EXPANDO_BUTTON_CLICKED:
                    // Any nonzero wParam counts as expanded.
                    this.DoOnExpandButtonClicked(((int) wParam.ToInt64()) != 0);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Frees the owned button and radio collections, both custom icons and the progress bar,
        /// then disposes the component base. Disposed_ is set only after base.Dispose returns and
        /// makes later calls do nothing.
        /// </summary>
        public virtual void Dispose()
        {
            if (!this.Disposed_)
            {
                this.FButtons.Free();
                this.FCustomFooterIcon.Free();
                this.FCustomMainIcon.Free();
                this.FProgressBar.Free();
                this.FRadioButtons.Free();
                base.Dispose();
                this.Disposed_ = true;
            }
        }

        /// <summary>
        /// Writable, but a button click overwrites it again while OnButtonClicked has a handler.
        /// </summary>
        [Browsable(false)]
        public TTaskDialogButtonItem Button
        {
            get
            {
                return this.FButton;
            }
            set
            {
                this.FButton = value;
            }
        }

        /// <summary>
        /// The getter returns the owned collection, so editing it changes the dialog directly; the
        /// setter copies through SetButtons.
        /// </summary>
        [Browsable(false)]
        public TTaskDialogButtons Buttons
        {
            get
            {
                return this.FButtons;
            }
            set
            {
                this.SetButtons(value);
            }
        }

        /// <summary>
        /// Stored only; unlike Title, a new caption is not sent to an open dialog.
        /// </summary>
        [Browsable(false)]
        public string Caption
        {
            get
            {
                return this.FCaption;
            }
            set
            {
                this.FCaption = value;
            }
        }

        /// <summary>
        /// Flag set of standard buttons; the constructor starts it at OK plus Cancel.
        /// </summary>
        [Browsable(false)]
        public TTaskDialogCommonButtons CommonButtons
        {
            get
            {
                return this.FCommonButtons;
            }
            set
            {
                this.FCommonButtons = value;
            }
        }

        [Browsable(false)]
        public TIcon CustomFooterIcon
        {
            get
            {
                return this.FCustomFooterIcon;
            }
            set
            {
                this.SetCustomFooterIcon(value);
            }
        }

        [Browsable(false)]
        public TIcon CustomMainIcon
        {
            get
            {
                return this.FCustomMainIcon;
            }
            set
            {
                this.SetCustomMainIcon(value);
            }
        }

        /// <summary>
        /// Starts at tcbOk and is stored without any message to an open dialog.
        /// </summary>
        [Browsable(false)]
        public TTaskDialogCommonButton DefaultButton
        {
            get
            {
                return this.FDefaultButton;
            }
            set
            {
                this.FDefaultButton = value;
            }
        }

        [Browsable(false)]
        public string ExpandButtonCaption
        {
            get
            {
                return this.FExpandButtonCaption;
            }
            set
            {
                this.FExpandButtonCaption = value;
            }
        }

        /// <summary>
        /// Read-only here; DoOnExpandButtonClicked fills it, and only while OnExpanded has a
        /// handler.
        /// </summary>
        [Browsable(false)]
        public bool Expanded
        {
            get
            {
                return this.FExpanded;
            }
        }

        [Browsable(false)]
        public string ExpandedText
        {
            get
            {
                return this.FExpandedText;
            }
            set
            {
                this.SetExpandedText(value);
            }
        }

        /// <summary>
        /// Goes through SetFlags so an open dialog's verification check box follows the checked
        /// flag.
        /// </summary>
        [Browsable(false)]
        public TTaskDialogFlags Flags
        {
            get
            {
                return this.FFlags;
            }
            set
            {
                this.SetFlags(value);
            }
        }

        [Browsable(false)]
        public TTaskDialogIcon FooterIcon
        {
            get
            {
                return this.FFooterIcon;
            }
            set
            {
                this.SetFooterIcon(value);
            }
        }

        [Browsable(false)]
        public string FooterText
        {
            get
            {
                return this.FFooterText;
            }
            set
            {
                this.SetFooterText(value);
            }
        }

        /// <summary>
        /// Zero unless a dialog is open; CallbackProc sets it on TDN_DIALOG_CONSTRUCTED.
        /// </summary>
        [Browsable(false), THandle]
        public IntPtr Handle
        {
            [return: THandle]
            get
            {
                return this.FHandle;
            }
        }

        /// <summary>
        /// 0 disables the help call that TDN_HELP would otherwise trigger.
        /// </summary>
        [Browsable(false)]
        public int HelpContext
        {
            get
            {
                return this.FHelpContext;
            }
            set
            {
                this.FHelpContext = value;
            }
        }

        [Browsable(false)]
        public TTaskDialogIcon MainIcon
        {
            get
            {
                return this.FMainIcon;
            }
            set
            {
                this.SetMainIcon(value);
            }
        }

        /// <summary>
        /// Writable, and reset to mrNone by each Execute(IntPtr) call.
        /// </summary>
        [Browsable(false)]
        public TModalResult ModalResult
        {
            get
            {
                return this.FModalResult;
            }
            set
            {
                this.FModalResult = value;
            }
        }

        /// <summary>
        /// Unlike Buttons, the setter swaps the reference itself, and Dispose later frees whichever
        /// progress bar is stored at that time.
        /// </summary>
        [Browsable(false)]
        public TTaskDialogProgressBar ProgressBar
        {
            get
            {
                return this.FProgressBar;
            }
            set
            {
                this.FProgressBar = value;
            }
        }

        /// <summary>
        /// Read-only; holds the radio button found for the last click made while
        /// OnRadioButtonClicked had a handler.
        /// </summary>
        [Browsable(false)]
        public TTaskDialogRadioButtonItem RadioButton
        {
            get
            {
                return this.FRadioButton;
            }
        }

        /// <summary>
        /// The setter copies into the owned collection through SetRadioButtons instead of replacing
        /// it.
        /// </summary>
        [Browsable(false)]
        public TTaskDialogButtons RadioButtons
        {
            get
            {
                return this.FRadioButtons;
            }
            set
            {
                this.SetRadioButtons(value);
            }
        }

        [Browsable(false)]
        public string Text
        {
            get
            {
                return this.FText;
            }
            set
            {
                this.SetText(value);
            }
        }

        [Browsable(false)]
        public string Title
        {
            get
            {
                return this.FTitle;
            }
            set
            {
                this.SetTitle(value);
            }
        }

        /// <summary>
        /// Read-only; holds the link text from the last hyperlink click made while
        /// OnHyperlinkClicked had a handler.
        /// </summary>
        [Browsable(false)]
        public string URL
        {
            get
            {
                return this.FURL;
            }
        }

        /// <summary>
        /// Stored only; no message updates the check box text of an open dialog.
        /// </summary>
        [Browsable(false)]
        public string VerificationText
        {
            get
            {
                return this.FVerificationText;
            }
            set
            {
                this.FVerificationText = value;
            }
        }

        /// <summary>
        /// Synchronized instance methods lock on this object, so a handler read and a handler write
        /// from different threads do not overlap.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TTaskDlgClickEvent get_OnButtonClicked()
        {
            return this.FOnButtonClicked;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnButtonClicked(TTaskDlgClickEvent Value)
        {
            this.FOnButtonClicked = Value;
        }

        /// <summary>
        /// Adding replaces any earlier handler instead of chaining, so only the last one added
        /// runs; removing a delegate that is not the current one leaves the slot as it is.
        /// </summary>
        [Browsable(false)]
        public event TTaskDlgClickEvent OnButtonClicked
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.set_OnButtonClicked(value);
            }
            remove
            {
                if (this.FOnButtonClicked == value)
                {
                    this.set_OnButtonClicked(null);
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_OnDialogConstructed()
        {
            return this.FOnDialogConstructed;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnDialogConstructed(TNotifyEvent Value)
        {
            this.FOnDialogConstructed = Value;
        }

        /// <summary>
        /// Raised after FHandle is stored and the buttons, radio buttons and progress bar are
        /// initialized; same single-handler rule as OnButtonClicked.
        /// </summary>
        [Browsable(false)]
        public event TNotifyEvent OnDialogConstructed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.set_OnDialogConstructed(value);
            }
            remove
            {
                if (this.FOnDialogConstructed == value)
                {
                    this.set_OnDialogConstructed(null);
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_OnDialogCreated()
        {
            return this.FOnDialogCreated;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnDialogCreated(TNotifyEvent Value)
        {
            this.FOnDialogCreated = Value;
        }

        /// <summary>
        /// Raised on TDN_CREATED; adding a handler replaces the previous one.
        /// </summary>
        [Browsable(false)]
        public event TNotifyEvent OnDialogCreated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.set_OnDialogCreated(value);
            }
            remove
            {
                if (this.FOnDialogCreated == value)
                {
                    this.set_OnDialogCreated(null);
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_OnDialogDestroyed()
        {
            return this.FOnDialogDestroyed;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnDialogDestroyed(TNotifyEvent Value)
        {
            this.FOnDialogDestroyed = Value;
        }

        /// <summary>
        /// Raised on TDN_DESTROYED; adding a handler replaces the previous one.
        /// </summary>
        [Browsable(false)]
        public event TNotifyEvent OnDialogDestroyed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.set_OnDialogDestroyed(value);
            }
            remove
            {
                if (this.FOnDialogDestroyed == value)
                {
                    this.set_OnDialogDestroyed(null);
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_OnExpanded()
        {
            return this.FOnExpanded;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnExpanded(TNotifyEvent Value)
        {
            this.FOnExpanded = Value;
        }

        /// <summary>
        /// Attaching a handler is what makes Expanded track the expand button.
        /// </summary>
        [Browsable(false)]
        public event TNotifyEvent OnExpanded
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.set_OnExpanded(value);
            }
            remove
            {
                if (this.FOnExpanded == value)
                {
                    this.set_OnExpanded(null);
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_OnHyperlinkClicked()
        {
            return this.FOnHyperlinkClicked;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnHyperlinkClicked(TNotifyEvent Value)
        {
            this.FOnHyperlinkClicked = Value;
        }

        /// <summary>
        /// Attaching a handler is what makes URL receive the clicked link before the handler runs.
        /// </summary>
        [Browsable(false)]
        public event TNotifyEvent OnHyperlinkClicked
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.set_OnHyperlinkClicked(value);
            }
            remove
            {
                if (this.FOnHyperlinkClicked == value)
                {
                    this.set_OnHyperlinkClicked(null);
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_OnNavigated()
        {
            return this.FOnNavigated;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnNavigated(TNotifyEvent Value)
        {
            this.FOnNavigated = Value;
        }

        /// <summary>
        /// Raised on TDN_NAVIGATED; adding a handler replaces the previous one.
        /// </summary>
        [Browsable(false)]
        public event TNotifyEvent OnNavigated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.set_OnNavigated(value);
            }
            remove
            {
                if (this.FOnNavigated == value)
                {
                    this.set_OnNavigated(null);
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_OnRadioButtonClicked()
        {
            return this.FOnRadioButtonClicked;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnRadioButtonClicked(TNotifyEvent Value)
        {
            this.FOnRadioButtonClicked = Value;
        }

        /// <summary>
        /// Attaching a handler is what makes RadioButton receive the looked-up item before the
        /// handler runs.
        /// </summary>
        [Browsable(false)]
        public event TNotifyEvent OnRadioButtonClicked
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.set_OnRadioButtonClicked(value);
            }
            remove
            {
                if (this.FOnRadioButtonClicked == value)
                {
                    this.set_OnRadioButtonClicked(null);
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TTaskDlgTimerEvent get_OnTimer()
        {
            return this.FOnTimer;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnTimer(TTaskDlgTimerEvent Value)
        {
            this.FOnTimer = Value;
        }

        /// <summary>
        /// The handler gets the tick count and can set Reset to true, which CallbackProc turns into
        /// a result of 1.
        /// </summary>
        [Browsable(false)]
        public event TTaskDlgTimerEvent OnTimer
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.set_OnTimer(value);
            }
            remove
            {
                if (this.FOnTimer == value)
                {
                    this.set_OnTimer(null);
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TNotifyEvent get_OnVerificationClicked()
        {
            return this.FOnVerificationClicked;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void set_OnVerificationClicked(TNotifyEvent Value)
        {
            this.FOnVerificationClicked = Value;
        }

        /// <summary>
        /// Follows the same single-handler rule: a new handler replaces the old, and remove clears
        /// only a matching one.
        /// </summary>
        [Browsable(false)]
        public event TNotifyEvent OnVerificationClicked
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.set_OnVerificationClicked(value);
            }
            remove
            {
                if (this.FOnVerificationClicked == value)
                {
                    this.set_OnVerificationClicked(null);
                }
            }
        }

        /// <summary>
        /// Name storage lives in TComponentHelper; this class keeps no name field of its own.
        /// </summary>
        [return: TComponentName]
        protected internal string GetName()
        {
            return TComponentHelper.GetName(this);
        }

        public string Name
        {
            [return: TComponentName]
            get
            {
                return this.GetName();
            }
            [param: TComponentName]
            set
            {
                this.SetName(value);
            }
        }

        /// <summary>
        /// Virtual so subclasses can intercept renaming before TComponentHelper applies it.
        /// </summary>
        protected internal virtual void SetName([In, TComponentName] string NewName)
        {
            TComponentHelper.SetName(this, NewName);
        }

        /// <summary>
        /// The explicit interface members forward to the protected virtual methods, so subclass
        /// overrides also run when called through IVclComponent or IPersistStream.
        /// </summary>
        void IVclComponent.SetName(string NewName)
        {
            this.SetName(NewName);
        }

        /// <summary>
        /// Whether Name is streamed out is decided by TComponentHelper for this instance.
        /// </summary>
        public bool stored_Name()
        {
            return TComponentHelper.stored_Name(this);
        }

        /// <summary>
        /// Tag is held by TComponentHelper as a variant-typed object, not in a field here.
        /// </summary>
        [return: Variant]
        protected internal object GetTag()
        {
            return TComponentHelper.GetTag(this);
        }

        [Variant, Browsable(true)]
        public object Tag
        {
            [return: Variant]
            get
            {
                return this.GetTag();
            }
            [param: Variant]
            set
            {
                this.SetTag(value);
            }
        }

        protected internal void SetTag([Variant] object Value)
        {
            TComponentHelper.SetTag(this, Value);
        }

        protected internal void ChangeName([In, TComponentName] string NewName)
        {
            TComponentHelper.ChangeName(this, NewName);
        }

        /// <summary>
        /// Streaming of extra properties is delegated to TComponentHelper; overrides can add their
        /// own before or after calling this.
        /// </summary>
        protected internal virtual void DefineProperties(TFiler Filer)
        {
            TComponentHelper.DefineProperties(this, Filer);
        }

        void IPersistStream.DefineProperties(TFiler Filer)
        {
            this.DefineProperties(Filer);
        }

        /// <summary>
        /// Child enumeration for streaming is delegated to TComponentHelper with this dialog as the
        /// parent.
        /// </summary>
        protected internal virtual void GetChildren(TGetChildProc Proc, Component Root)
        {
            TComponentHelper.GetChildren(this, Proc, Root);
        }

        void IVclComponent.GetChildren(TGetChildProc Proc, Component Root)
        {
            this.GetChildren(Proc, Root);
        }

        protected internal virtual Component GetChildOwner()
        {
            return TComponentHelper.GetChildOwner(this);
        }

        Component IVclComponent.GetChildOwner()
        {
            return this.GetChildOwner();
        }

        protected internal virtual Component GetChildParent()
        {
            return TComponentHelper.GetChildParent(this);
        }

        Component IVclComponent.GetChildParent()
        {
            return this.GetChildParent();
        }

        /// <summary>
        /// The persistence owner is resolved by TPersistentHelper's component counterpart,
        /// TComponentHelper, for this instance.
        /// </summary>
        protected internal virtual MarshalByRefObject GetOwner()
        {
            return TComponentHelper.GetOwner(this);
        }

        MarshalByRefObject IPersistStream.GetOwner()
        {
            return this.GetOwner();
        }

        protected internal TComponentSite GetSiteObject()
        {
            return TComponentHelper.GetSiteObject(this);
        }

        /// <summary>
        /// Its signature matches EventHandler; the handling itself is done by TComponentHelper for
        /// this dialog.
        /// </summary>
        protected internal void HandleDisposed(object Sender, EventArgs Args)
        {
            TComponentHelper.HandleDisposed(this, Sender, Args);
        }

        /// <summary>
        /// Called after streaming finishes; TComponentHelper performs the load completion for this
        /// dialog.
        /// </summary>
        protected internal virtual void Loaded()
        {
            TComponentHelper.Loaded(this);
        }

        void IVclComponent.Loaded()
        {
            this.Loaded();
        }

        protected internal virtual void Notification(Component AComponent, TOperation Operation)
        {
            TComponentHelper.Notification(this, AComponent, Operation);
        }

        void IVclComponent.Notification(Component AComponent, TOperation Operation)
        {
            this.Notification(AComponent, Operation);
        }

        protected internal virtual void PaletteCreated()
        {
            TComponentHelper.PaletteCreated(this);
        }

        void IVclComponent.PaletteCreated()
        {
            this.PaletteCreated();
        }

        /// <summary>
        /// Reading and writing of streamed state both go through TComponentHelper, with these
        /// virtuals as override points.
        /// </summary>
        protected internal virtual void ReadState(TReader Reader)
        {
            TComponentHelper.ReadState(this, Reader);
        }

        void IVclComponent.ReadState(TReader Reader)
        {
            this.ReadState(Reader);
        }

        protected internal void SetAncestor(bool Value)
        {
            TComponentHelper.SetAncestor(this, Value);
        }

        /// <summary>
        /// SetChildren defaults to true and is passed to TComponentHelper unchanged.
        /// </summary>
        protected internal void SetDesigning(bool Value, bool SetChildren = true)
        {
            TComponentHelper.SetDesigning(this, Value, SetChildren);
        }

        protected internal void SetInline(bool Value)
        {
            TComponentHelper.SetInline(this, Value);
        }

        protected internal void SetDesignInstance(bool Value)
        {
            TComponentHelper.SetDesignInstance(this, Value);
        }

        protected internal virtual void SetChildOrder(Component Child, int Order)
        {
            TComponentHelper.SetChildOrder(this, Child, Order);
        }

        void IVclComponent.SetChildOrder(Component Child, int Order)
        {
            this.SetChildOrder(Child, Order);
        }

        protected internal virtual void Updating()
        {
            TComponentHelper.Updating(this);
        }

        void IVclComponent.Updating()
        {
            this.Updating();
        }

        protected internal virtual void Updated()
        {
            TComponentHelper.Updated(this);
        }

        void IVclComponent.Updated()
        {
            this.Updated();
        }

        protected internal virtual void ValidateRename(Component AComponent, [In] string CurName, [In] string NewName)
        {
            TComponentHelper.ValidateRename(this, AComponent, CurName, NewName);
        }

        void IVclComponent.ValidateRename(Component AComponent, string CurName, string NewName)
        {
            this.ValidateRename(AComponent, CurName, NewName);
        }

        protected internal virtual void ValidateContainer(Component AComponent)
        {
            TComponentHelper.ValidateContainer(this, AComponent);
        }

        void IVclComponent.ValidateContainer(Component AComponent)
        {
            this.ValidateContainer(AComponent);
        }

        protected internal virtual void ValidateInsert(Component AComponent)
        {
            TComponentHelper.ValidateInsert(this, AComponent);
        }

        void IVclComponent.ValidateInsert(Component AComponent)
        {
            this.ValidateInsert(AComponent);
        }

        protected internal virtual void WriteState(TWriter Writer)
        {
            TComponentHelper.WriteState(this, Writer);
        }

        void IVclComponent.WriteState(TWriter Writer)
        {
            this.WriteState(Writer);
        }

        /// <summary>
        /// The public component operations below each forward this instance and their arguments
        /// unchanged to TComponentHelper.
        /// </summary>
        public void DestroyComponents()
        {
            TComponentHelper.DestroyComponents(this);
        }

        public void Destroying()
        {
            TComponentHelper.Destroying(this);
        }

        public virtual bool ExecuteAction(TBasicAction Action)
        {
            return TComponentHelper.ExecuteAction(this, Action);
        }

        public Component FindComponent([In] string AName)
        {
            return TComponentHelper.FindComponent(this, AName);
        }

        public void FreeNotification(Component AComponent)
        {
            TComponentHelper.FreeNotification(this, AComponent);
        }

        public void RemoveFreeNotification(Component AComponent)
        {
            TComponentHelper.RemoveFreeNotification(this, AComponent);
        }

        public TComponentEnumerator GetEnumerator()
        {
            return TComponentHelper.GetEnumerator(this);
        }

        public virtual Component GetParentComponent()
        {
            return TComponentHelper.GetParentComponent(this);
        }

        public virtual string GetNamePath()
        {
            return TComponentHelper.GetNamePath(this);
        }

        public virtual bool HasParent()
        {
            return TComponentHelper.HasParent(this);
        }

        public void InsertComponent(Component AComponent)
        {
            TComponentHelper.InsertComponent(this, AComponent);
        }

        public void RemoveComponent(Component AComponent)
        {
            TComponentHelper.RemoveComponent(this, AComponent);
        }

        public virtual void SetParentComponent(Component Value)
        {
            TComponentHelper.SetParentComponent(this, Value);
        }

        public void SetSubComponent(bool IsSubComponent)
        {
            TComponentHelper.SetSubComponent(this, IsSubComponent);
        }

        public virtual bool UpdateAction(TBasicAction Action)
        {
            return TComponentHelper.UpdateAction(this, Action);
        }

        public bool IsImplementorOf([In, IInterface] object I)
        {
            return TComponentHelper.IsImplementorOf(this, I);
        }

        public bool ReferenceInterface([In, IInterface] object I, TOperation Operation)
        {
            return TComponentHelper.ReferenceInterface(this, I, Operation);
        }

        public static void ChangeComponentName(Component Instance, [In] string NewName)
        {
            TComponentHelper.ChangeComponentName(Instance, NewName);
        }

        public static void SetComponentParent(Component Instance, Component Parent)
        {
            TComponentHelper.SetComponentParent(Instance, Parent);
        }

        /// <summary>
        /// Copying to and from other objects is handled by TPersistentHelper; the owned parts of
        /// this dialog are copied by their own Assign methods in the setters above.
        /// </summary>
        protected internal virtual void AssignTo(MarshalByRefObject Dest)
        {
            TPersistentHelper.AssignTo(this, Dest);
        }

        void IPersistStream.AssignTo(MarshalByRefObject Dest)
        {
            this.AssignTo(Dest);
        }

        public virtual void Assign(MarshalByRefObject Source)
        {
            TPersistentHelper.Assign(this, Source);
        }

        public virtual IDesignerNotify GetRootDesigner()
        {
            return TPersistentHelper.GetRootDesigner(this);
        }

        /// <summary>
        /// Release goes through TObjectHelper rather than calling Dispose directly here.
        /// </summary>
        public void Free()
        {
            TObjectHelper.Free(this);
        }

        [return: TAliasType(typeof(TMetaClass))]
        public TMetaClass ClassType()
        {
            return TObjectHelper.ClassType(this);
        }

        /// <summary>
        /// Class-level queries take a MetaClass reference as Self instead of an instance and
        /// forward it to TObjectHelper.
        /// </summary>
        [TMethodAttribute(4u)]
        public static string ClassName(TCustomTaskDialog.MetaClass Self)
        {
            return TObjectHelper.ClassName(Self);
        }

        [TMethodAttribute(4u)]
        public static bool ClassNameIs(TCustomTaskDialog.MetaClass Self, [In] string Name)
        {
            return TObjectHelper.ClassNameIs(Self, Name);
        }

        [TMethodAttribute(4u)]
        [return: TAliasType(typeof(TMetaClass))]
        public static TMetaClass ClassParent(TCustomTaskDialog.MetaClass Self)
        {
            return TObjectHelper.ClassParent(Self);
        }

        [TMethodAttribute(4u)]
        public static Type ClassInfo(TCustomTaskDialog.MetaClass Self)
        {
            return TObjectHelper.ClassInfo(Self);
        }

        [TMethodAttribute(4u)]
        public static bool InheritsFrom(TCustomTaskDialog.MetaClass Self, TMetaClass AClass)
        {
            return TObjectHelper.InheritsFrom(Self, AClass);
        }

        [TMethodAttribute(4u)]
        public static MemberInfo MethodAddress(TCustomTaskDialog.MetaClass Self, [In] string AName)
        {
            return TObjectHelper.MethodAddress(Self, AName);
        }

        [TMethodAttribute(4u)]
        public static string MethodName(TCustomTaskDialog.MetaClass Self, MemberInfo ACode)
        {
            return TObjectHelper.MethodName(Self, ACode);
        }

        public object FieldAddress([In] string AName)
        {
            return TObjectHelper.FieldAddress(this, AName);
        }

        public void Dispatch(ref object Message)
        {
            TObjectHelper.Dispatch(this, ref Message);
        }

        /// <summary>
        /// Class reference for TCustomTaskDialog, with one shared Instance and a virtual Create
        /// that builds a dialog for a given owner.
        /// </summary>
        [ComVisible(false), CLSCompliant(false)]
        public class MetaClass : TMetaClass
        {
            public static TCustomTaskDialog.MetaClass Instance;

            /// <summary>
            /// Creates Instance, then makes sure TCustomTaskDialog's own static constructor, and
            /// with it the Dialogs unit setup, has run.
            /// </summary>
            static MetaClass()
            {
                TCustomTaskDialog.MetaClass.Instance = new TCustomTaskDialog.MetaClass();
                RuntimeHelpers.RunClassConstructor(typeof(TCustomTaskDialog).TypeHandle);
            }

            public MetaClass()
            {
                // Ties this class reference to TCustomTaskDialog through its type handle.
                this.FInstanceTypeHandle = typeof(TCustomTaskDialog).TypeHandle;
            }

            /// <summary>
            /// Returns a new TCustomTaskDialog with the given owner; being virtual, a derived class
            /// reference can return its own dialog type.
            /// </summary>
            public virtual object Create(Component AOwner)
            {
                return new TCustomTaskDialog(AOwner);
            }

            /// <summary>
            /// Registration work is delegated to TComponentHelper with this class reference and the
            /// given identifiers.
            /// </summary>
            protected internal virtual void UpdateRegistry(bool Register, [In] string ClassID, [In] string ProgID)
            {
                TComponentHelper.UpdateRegistry(this, Register, ClassID, ProgID);
            }
        }
    }
}
