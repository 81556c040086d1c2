/*
 * The core of a form: its window state, the setters that push property changes onto a live window,
 * its Windows and internal message handlers, how its window is built and torn down, focus and
 * activation bookkeeping, MDI frame and child handling, action dispatch and streaming hooks. Most
 * setters store into an F-field and then, if a handle exists and the form is not being designed,
 * apply the change at once with SetWindowLong/SetWindowPos or rebuild the window with RecreateWnd,
 * where CreateParams and CreateWnd read the same fields again. The form shares state with
 * Forms.Screen (the focused form, the most-recently-active lists, the monitor list) and with
 * Application.MainForm, whose menu, MDI client and handle decide menu merging, MDI creation and
 * window ownership. Popup ownership works in two steps: DestroyHandle and WMDestroy put owned
 * forms in FRecreateChildren or send their owner a record, and the next CreateWnd rebuilds them
 * and sends out the new handle.
 */
namespace Elrevia.Vcl
{
    using Elrevia.Delphi;
    using Elrevia.Vcl.Units;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    [TUnitName("Elrevia.Vcl.Forms")]
    public partial class TCustomForm : TScrollingWinControl, IMDIForm, System.IServiceProvider
    {
        /// <summary>
        /// Control that gets the focus when the form is activated. SetActiveControl checks it
        /// belongs to this form; SetFocusedControl and SetParent write it directly.
        /// </summary>
        internal TWinControl FActiveControl;
        /// <summary>
        /// Innermost control that has been sent an enter message. SetFocusedControl walks it up
        /// with exit messages and down with enter messages until it reaches the newly focused
        /// control; DefocusControl moves it to the parent when its branch is removed.
        /// </summary>
        internal TWinControl FFocusedControl;
        internal TBorderIcons FBorderIcons;
        internal TFormBorderStyle FBorderStyle;
        internal bool FSizeChanging;
        internal TWindowState FWindowState;
        /// <summary>
        /// Show action taken when the owner window closes (WMShowWindow, status 1) and replayed
        /// when the owner opens again (status 3); saIgnore means nothing is pending.
        /// </summary>
        internal TShowAction FShowAction;
        internal bool FKeyPreview;
        internal bool FActive;
        internal TFormStyle FFormStyle;
        internal TPosition FPosition;
        internal TDefaultMonitor FDefaultMonitor;
        internal TTileMode FTileMode;
        internal bool FDropTarget;
        internal TPrintScale FPrintScale;
        internal TControlCanvas FCanvas;
        internal string FHelpFile;
        internal TIcon FIcon;
        /// <summary>
        /// Re-entry guard for CMParentBiDiModeChanged, whose own BiDiMode assignments can send the
        /// same message again.
        /// </summary>
        internal bool FInCMParentBiDiModeChanged;
        internal TMainMenu FMenu;
        /// <summary>
        /// Read by ShowModal's loop after each message; any value other than mrNone ends the loop
        /// unless CloseModal resets it to zero.
        /// </summary>
        internal TModalResult FModalResult;
        internal IDesignerHook FDesigner;
        internal TMenuItem FWindowMenu;
        /// <summary>
        /// Zero means the form is not scaled (GetScaled); otherwise it is the screen DPI the layout
        /// counts in. GetPixelsPerInch falls back to the screen's DPI when it is zero.
        /// </summary>
        internal int FPixelsPerInch;
        internal TMenuItem FObjectMenuItem;
        internal IOleForm FOleForm;
        /// <summary>
        /// Client width read from the stream; SetClientWidth keeps it here while csReadingState is
        /// set and ReadState scales and applies it at the end.
        /// </summary>
        internal int FClientWidth;
        /// <summary>
        /// Client height read from the stream; held and applied by ReadState in the same way as
        /// FClientWidth.
        /// </summary>
        internal int FClientHeight;
        /// <summary>
        /// Height of the text "0" in the font that was in force when the form was written;
        /// ReadState compares it with the current height to rescale the layout.
        /// </summary>
        internal int FTextHeight;
        /// <summary>
        /// The MDI client's own window procedure, saved when CreateWnd subclasses the client with
        /// ClientWndProc; CallDefaultClientProc passes unhandled messages on to it.
        /// </summary>
        internal IntPtr FDefClientProc;
        internal TWinControl FActiveOleControl;
        /// <summary>
        /// Border style in force before the form was docked; DoDock puts it back when the form is
        /// undocked.
        /// </summary>
        internal TFormBorderStyle FSavedBorderStyle;
        internal TNotifyEvent FOnActivate;
        internal TCloseEvent FOnClose;
        internal TCloseQueryEvent FOnCloseQuery;
        internal TNotifyEvent FOnDeactivate;
        internal THelpEvent FOnHelp;
        internal TNotifyEvent FOnHide;
        internal TNotifyEvent FOnPaint;
        internal TShortCutEvent FOnShortCut;
        internal TNotifyEvent FOnShow;
        internal TNotifyEvent FOnCreate;
        internal TNotifyEvent FOnDestroy;
        internal bool FAlphaBlend;
        internal byte FAlphaBlendValue;
        /// <summary>
        /// Forms whose owner window is this form's window. Created on first use by
        /// GetPopupChildren; kept up to date by CreateParams and Notification.
        /// </summary>
        internal TList FPopupChildren;
        internal TPopupMode FPopupMode;
        internal TCustomForm FPopupParent;
        /// <summary>
        /// Popup children whose windows went away with this form's window; CreateWnd calls
        /// UpdateControlState on each and then clears the list.
        /// </summary>
        internal TList FRecreateChildren;
        /// <summary>
        /// Records sent in by CMPopupHwndDestroy: a popup ID and the control window to tell.
        /// CreateWnd sends each control window the new handle and then empties the array.
        /// </summary>
        internal TPopupWnd[] FPopupWnds;
        /// <summary>
        /// Owner form chosen by the last CreateParams; reused on the next window build so a rebuild
        /// keeps the same owner. Cleared by SetPopupMode, PopupParent, RecreateAsPopup and
        /// Notification.
        /// </summary>
        internal TCustomForm FInternalPopupParent;
        /// <summary>
        /// Owner window handle used when the owner is not a known form (or when RecreateAsPopup
        /// gives one); takes precedence over FInternalPopupParent in CreateParams.
        /// </summary>
        internal IntPtr FInternalPopupParentWnd;
        internal bool FScreenSnap;
        /// <summary>
        /// Distance in pixels within which SnapEdge pulls a form edge onto a work-area edge;
        /// InitializeNewForm sets 10.
        /// </summary>
        internal int FSnapBuffer;
        internal bool FTransparentColor;
        internal TColor FTransparentColorValue;
        /// <summary>
        /// Set while the application's main form is being created: CreateParams then gives the
        /// window no owner, keeps a minimized state for the application to apply and adds the
        /// app-window extended style.
        /// </summary>
        internal bool FCreatingMainForm;
        internal TGlassFrame FGlassFrame;
        /// <summary>
        /// Set by WMWindowPosChanging when a grow uncovers part of the glass margin; the next
        /// PaintWindow then fills the whole client area without clipping out the interior and
        /// clears the flag.
        /// </summary>
        internal bool FRefreshGlassFrame;
        /// <summary>
        /// Wrapper around the MDI client window; only CreateWnd for an fsMDIForm creates it, and
        /// DestroyWindowHandle zeroes its handle.
        /// </summary>
        internal THwndWrapper FClientHandle;
        /// <summary>
        /// Flags such as fsModal, fsShowing, fsVisible and fsCreatedMDIChild that ShowModal,
        /// CMShowingChanged, DoCreate and the MDI creation and destruction code test and set.
        /// </summary>
        protected internal TFormState FFormState;

        /// <summary>
        /// Hands the frame menu and the Window menu to the MDI client with WM_MDISETMENU (560);
        /// either handle is zero when that menu is unset. Does nothing unless this form is an MDI
        /// frame with a client window.
        /// </summary>
        internal void RefreshMDIMenu()
        {
            if ((this.FormStyle == TFormStyle.fsMDIForm) && (this.ClientHandle != IntPtr.Zero))
            {
                IntPtr hMenu = IntPtr.Zero;
                if (this.Menu != null)
                {
                    hMenu = this.Menu.Handle;
                }
                IntPtr hWindowMenu = IntPtr.Zero;
                if (this.WindowMenu != null)
                {
                    hWindowMenu = this.WindowMenu.Handle;
                }
                // Read before the send, because the client installs the frame menu itself; the
                // menu bar is redrawn only when the window's menu really changes.
                bool menuChanged = Windows.GetMenu(this.Handle) != hMenu;
                Windows.SendMessage(this.ClientHandle, 560, hMenu, hWindowMenu);
                if (menuChanged)
                {
                    Windows.DrawMenuBar(this.Handle);
                }
            }
        }

        /// <summary>
        /// Window procedure that CreateWnd installs on the MDI client. It paints the client through
        /// the form's own paint code, fills its background with the form's brush, adjusts the
        /// client edge and hit testing, and passes everything else to the client's saved procedure.
        /// </summary>
        internal void ClientWndProc(ref TMessage Message)
        {
            IntPtr DC;
            tagPAINTSTRUCT ps = new tagPAINTSTRUCT();
            ps.Initialize();
            TRect lpRect;
            TWMPaint paint;
            TRect rect;
            switch (Message.Msg)
            {
                case 15:
                    // A paint message may arrive with a DC already supplied; BeginPaint and
                    // EndPaint are called only when it does not.
                    paint = new TWMPaint(Message);
                    DC = paint.DC;
                    if (DC == IntPtr.Zero)
                    {
                        paint.DC = Windows.BeginPaint(this.ClientHandle, out ps);
                    }
                    try
                    {
                        if (DC == IntPtr.Zero)
                        {
                            // Moves the DC origin by the client's offset inside the form, so
                            // PaintHandler draws in form coordinates. Example: client top-left at
                            // form client point (10, 30) gives an origin shift of (-10, -30), so
                            // form point (10, 30) lands on client pixel (0, 0).
                            Windows.GetWindowRect(this.ClientHandle, out lpRect);
                            lpRect.TopLeft = this.ScreenToClient(lpRect.TopLeft);
                            Controls.MoveWindowOrg(paint.DC, -lpRect.Left, -lpRect.Top);
                        }
                        this.PaintHandler(ref paint);
                    }
                    finally
                    {
                        if (DC == IntPtr.Zero)
                        {
                            Windows.EndPaint(this.ClientHandle, ref ps);
                        }
                    }
                    break;

                case 20:
                {
                    // Fills the form's client rect and, for an MDI frame, the client window's rect
                    // with the form's brush, then returns 1 so Windows treats the background as
                    // erased.
                    DC = ((TWMEraseBkgnd) Message).DC;
                    rect = this.ClientRect;
                    Windows.FillRect(DC, ref rect, this.Brush.Handle);
                    if ((this.FormStyle == TFormStyle.fsMDIForm) && (this.ClientHandle != IntPtr.Zero))
                    {
                        Windows.GetClientRect(this.ClientHandle, out lpRect);
                        Windows.FillRect(DC, ref lpRect, this.Brush.Handle);
                    }
                    Message.Result = (IntPtr) 1;
                    break;
                }
                // The default procedure runs first; then an MDI frame shows the client edge unless
                // it has a maximized child. With no children at all the edge is shown.
                case 0x3f:
                    CallDefaultClientProc(this, ref Message);
                    if (this.FFormStyle == TFormStyle.fsMDIForm)
                    {
                        IntPtr clientHandle = this.ClientHandle;
                        bool fShow = !((this.MDIChildCount != 0) && HasMaximizedMDIChild(this));
                        Forms.ShowMDIClientEdge(clientHandle, fShow);
                    }
                    break;

                // A client hit-test answer of 1 (HTCLIENT) becomes -1 (HTTRANSPARENT), so mouse
                // input over empty client space goes to the window underneath instead of the MDI
                // client.
                case 0x84:
                    CallDefaultClientProc(this, ref Message);
                    if (Message.Result == ((IntPtr) 1))
                    {
                        Message.Result = (IntPtr) (-1);
                    }
                    break;

                default:
                    CallDefaultClientProc(this, ref Message);
                    break;
            }
        }

        internal TCanvas GetCanvas()
        {
            return this.FCanvas;
        }

        /// <summary>
        /// Zero when the form has no MDI client wrapper, which holds for every form that is not an
        /// MDI frame.
        /// </summary>
        [return: THandle]
        internal IntPtr GetClientHandle()
        {
            IntPtr clientHandle;
            if (this.FClientHandle != null)
            {
                clientHandle = this.FClientHandle.Handle;
            }
            else
            {
                clientHandle = IntPtr.Zero;
            }
            return clientHandle;
        }

        internal TFormStyle GetFormStyle()
        {
            return this.FFormStyle;
        }

        TFormStyle IMDIForm.GetFormStyle()
        {
            return this.GetFormStyle();
        }

        /// <summary>
        /// Falls back to the application's icon when the form's own icon has no handle.
        /// </summary>
        [return: THandle]
        internal IntPtr GetIconHandle()
        {
            IntPtr Handle = this.FIcon.Handle;
            if (Handle == IntPtr.Zero)
            {
                Handle = Forms.Application.GetIconHandle();
            }
            return Handle;
        }

        /// <summary>
        /// A form embedded in a designer keeps its position in DesignInfo, Left in the high 16 bits
        /// read as a signed short. Example: DesignInfo 0x0064_0032 gives Left 100; a high word of
        /// 0xFFF6 gives -10.
        /// </summary>
        internal int GetLeft()
        {
            int left;
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) && (this.Parent != null))
            {
                left = (short) ((TComponentHelper.get_DesignInfo(this) & -65536) >> 0x10);
            }
            else
            {
                left = base.Left;
            }
            return left;
        }

        /// <summary>
        /// Finds the Screen monitor object for the monitor nearest this window (flag 2 asks for the
        /// nearest one). If the Screen list has no match it is rebuilt with GetMonitors and
        /// searched again; the result can still be null.
        /// </summary>
        internal TMonitor GetMonitor()
        {
            TMonitor monitor = null;
            IntPtr hMonitor = Elrevia.Vcl.Units.MultiMon.MonitorFromWindow(this.Handle, 2);
            if (hMonitor == IntPtr.Zero)
            {
                // A zero monitor handle raises the last Win32 error as an exception.
                SysUtils.RaiseLastWin32Error();
            }
            int count = Forms.Screen.MonitorCount - 1;
            for (int i = 0; i <= count; i++)
            {
                if (Forms.Screen.get_Monitors(i).Handle == hMonitor)
                {
                    monitor = Forms.Screen.get_Monitors(i);
                    return monitor;
                }
            }
            Forms.Screen.GetMonitors();
            count = Forms.Screen.MonitorCount - 1;
            for (int i = 0; i <= count; i++)
            {
                if (Forms.Screen.get_Monitors(i).Handle == hMonitor)
                {
                    monitor = Forms.Screen.get_Monitors(i);
                    break;
                }
            }
            return monitor;
        }

        /// <summary>
        /// Returns the DPI the layout counts in, or the screen's DPI when the form is not scaled.
        /// </summary>
        internal int GetPixelsPerInch()
        {
            int pixelsPerInch = this.FPixelsPerInch;
            if (pixelsPerInch == 0)
            {
                pixelsPerInch = Forms.Screen.PixelsPerInch;
            }
            return pixelsPerInch;
        }

        /// <summary>
        /// Creates the list on first use, so callers never see null here.
        /// </summary>
        internal TList GetPopupChildren()
        {
            if (this.FPopupChildren == null)
            {
                this.FPopupChildren = new TList();
            }
            return this.FPopupChildren;
        }

        /// <summary>
        /// Creates the recreate list on first use; WMDestroy and DestroyHandle add to it.
        /// </summary>
        internal TList GetRecreateChildren()
        {
            if (this.FRecreateChildren == null)
            {
                this.FRecreateChildren = new TList();
            }
            return this.FRecreateChildren;
        }

        /// <summary>
        /// A form is scaled exactly when FPixelsPerInch is non-zero; SetScaled maintains this.
        /// </summary>
        internal bool GetScaled()
        {
            return this.FPixelsPerInch != 0;
        }

        /// <summary>
        /// Measured on the form's canvas in its current font; WriteTextHeight streams it and
        /// ReadState compares it with the streamed value.
        /// </summary>
        internal int GetTextHeight()
        {
            return this.Canvas.TextHeight("0");
        }

        /// <summary>
        /// Designer counterpart of GetLeft: Top sits in the low 16 bits of DesignInfo, read as a
        /// signed short.
        /// </summary>
        internal int GetTop()
        {
            int top;
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) && (this.Parent != null))
            {
                top = (short) (TComponentHelper.get_DesignInfo(this) & 0xffff);
            }
            else
            {
                top = base.Top;
            }
            return top;
        }

        /// <summary>
        /// Runs when the form's icon changes. With new-style controls the big icon (WM_SETICON,
        /// wParam 1) is set on the window, except for dialogs, which show no icon; otherwise only a
        /// minimized form is repainted, since that is where the icon is drawn.
        /// </summary>
        internal void IconChanged(object Sender)
        {
            if (Controls.NewStyleControls)
            {
                if (this.HandleAllocated() && (this.BorderStyle != TFormBorderStyle.bsDialog))
                {
                    Windows.SendMessage(this.Handle, 0x80, (IntPtr) 1, this.GetIconHandle());
                }
            }
            else if ((int) Windows.IsIconic(this.Handle) != 0)
            {
                this.Invalidate();
            }
        }

        /// <summary>
        /// AutoScroll is written to the stream only when it differs from the default tied to the
        /// border: sizeable borders default to true, others to false. Example: bsDialog with
        /// AutoScroll false is not stored; bsSizeable with false is.
        /// </summary>
        internal bool IsAutoScrollStored()
        {
            bool Result = false;
            if (this.IsForm())
            {
                bool sizeable = (this.BorderStyle == TFormBorderStyle.bsSizeable) || (this.BorderStyle == TFormBorderStyle.bsSizeToolWin);
                Result = this.AutoScroll != sizeable;
            }
            return Result;
        }

        /// <summary>
        /// Exactly one pair is stored: client size when IsFormSizeStored is false, outer
        /// Width/Height when it is true.
        /// </summary>
        internal bool IsClientSizeStored()
        {
            return !this.IsFormSizeStored();
        }

        internal bool IsForm()
        {
            return !this.IsControl;
        }

        /// <summary>
        /// The outer size is stored when AutoScroll is on or either scroll bar has a range, since
        /// the client size then does not describe the form; otherwise the client size is stored.
        /// </summary>
        internal bool IsFormSizeStored()
        {
            bool Result;
            if ((!this.AutoScroll && (this.HorzScrollBar.Range == 0)) && (this.VertScrollBar.Range == 0))
            {
                Result = false;
            }
            else
            {
                Result = true;
            }
            return Result;
        }

        /// <summary>
        /// Stored only for a real form whose icon has an image.
        /// </summary>
        internal bool IsIconStored()
        {
            bool Result;
            if ((this.IsForm() && (this.Icon.Handle != IntPtr.Zero)))
            {
                Result = true;
            }
            else
            {
                Result = false;
            }
            return Result;
        }

        /// <summary>
        /// Merges (true) or unmerges (false) this form's menu into the main form's menu. Skipped
        /// while modal, when the main form has no menu, and for the main form itself; when the main
        /// form is an MDI frame only MDI children merge.
        /// </summary>
        internal void MergeMenu(bool MergeState)
        {
            if ((((this.FFormState & TFormState.fsModal) == 0) && (Forms.Application.MainForm != null)) && ((Forms.Application.MainForm.Menu != null) && !object.Equals(Forms.Application.MainForm, this)))
            {
                if ((this.FormStyle == TFormStyle.fsMDIChild) || (Forms.Application.MainForm.FormStyle != TFormStyle.fsMDIForm))
                {
                    // Stays null when designing, when the form has no menu, or when the menu is
                    // not auto-merged on a non-MDI child; that null is still passed to Merge or
                    // Unmerge.
                    TMainMenu otherMenu = null;
                    if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0) && (this.Menu != null))
                    {
                        if (this.Menu.AutoMerge || (this.FormStyle == TFormStyle.fsMDIChild))
                        {
                            otherMenu = this.Menu;
                        }
                    }
                    TMainMenu mergedMenu = Forms.Application.MainForm.Menu;
                    if (MergeState)
                    {
                        mergedMenu.Merge(otherMenu);
                    }
                    else
                    {
                        mergedMenu.Unmerge(otherMenu);
                    }
                }
            }
        }

        /// <summary>
        /// Legacy streamed flag: a true value turns on ParentFont; false changes nothing.
        /// </summary>
        internal void ReadIgnoreFontProperty(TReader Reader)
        {
            if (Reader.ReadBoolean())
            {
                this.ParentFont = true;
            }
        }

        internal void ReadTextHeight(TReader Reader)
        {
            this.FTextHeight = Reader.ReadInteger();
        }

        /// <summary>
        /// Records activation and tells the active OLE control (1 for active, 0 for inactive). On
        /// activation, a form with no active control and not in design gets the first tab-stop
        /// control, its menu is merged into the main form and the window focus is set.
        /// </summary>
        internal void SetActive(bool Value)
        {
            this.FActive = Value;
            if (this.FActiveOleControl != null)
            {
                this.FActiveOleControl.Perform(0xb02b, (IntPtr) ((Value == false) ? 0 : 1), IntPtr.Zero);
            }
            if (Value)
            {
                if ((this.ActiveControl == null) && ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0))
                {
                    this.ActiveControl = this.FindNextControl(null, true, true, false);
                }
                this.MergeMenu(true);
                this.SetWindowFocus();
            }
        }

        /// <summary>
        /// Rejects the form itself, a control whose real parent form is another form, and, outside
        /// loading, a control that cannot take focus. While loading the value is only stored;
        /// Loaded applies it again through this method once the form is complete.
        /// </summary>
        internal void SetActiveControl(TWinControl Control)
        {
            if (!object.Equals(this.FActiveControl, Control))
            {
                if ((Control != null) && ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0))
                {
                    if ((object.Equals(Control, this) || !object.Equals(Forms.GetRealParentForm(Control, true), this)) || (((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0) && !Control.CanFocus()))
                    {
                        throw new EInvalidOperation(Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:SCannotFocus"));
                    }
                }
                this.FActiveControl = Control;
                if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)
                {
                    // The window focus moves only when the form is already active; otherwise the
                    // control is focused the next time SetActive runs.
                    if (this.FActive)
                    {
                        this.SetWindowFocus();
                    }
                    this.ActiveChanged();
                }
            }
        }

        internal void SetActiveOleControl(TWinControl Control)
        {
            if (!object.Equals(this.FActiveOleControl, Control))
            {
                this.FActiveOleControl = Control;
            }
        }

        /// <summary>
        /// Alpha value and color-key setters follow the same pattern: store the change, then
        /// reapply the layered window attributes only when the value really changed.
        /// </summary>
        internal void SetAlphaBlend([In] bool Value)
        {
            if (this.FAlphaBlend != Value)
            {
                this.FAlphaBlend = Value;
                this.SetLayeredAttribs();
            }
        }

        internal void SetAlphaBlendValue([In] byte Value)
        {
            if (this.FAlphaBlendValue != Value)
            {
                this.FAlphaBlendValue = Value;
                this.SetLayeredAttribs();
            }
        }

        /// <summary>
        /// Turning the color key on disables the glass frame before the layered attributes are
        /// applied.
        /// </summary>
        internal void SetTransparentColor([In] bool Value)
        {
            if (this.FTransparentColor != Value)
            {
                this.FTransparentColor = Value;
                if (this.FTransparentColor && this.FGlassFrame.Enabled)
                {
                    this.FGlassFrame.Enabled = false;
                }
                this.SetLayeredAttribs();
            }
        }

        internal void SetTransparentColorValue([In] TColor Value)
        {
            if (this.FTransparentColorValue != Value)
            {
                this.FTransparentColorValue = Value;
                this.SetLayeredAttribs();
            }
        }

        /// <summary>
        /// Adds the layered extended style (0x80000) at window creation when alpha blending or a
        /// color key is on, outside design, and only if the SetLayeredWindowAttributes entry point
        /// was found.
        /// </summary>
        internal void InitAlphaBlending(ref TCreateParams Params)
        {
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0) && (Forms.SetLayeredWindowAttributes != null))
            {
                if (this.FAlphaBlend || this.FTransparentColor)
                {
                    Params.ExStyle |= 0x80000;
                }
            }
        }

        /// <summary>
        /// For a live window the style bits are rebuilt and the frame redrawn in place; a maximized
        /// MDI child is rebuilt with RecreateWnd instead. In design only an embedded form's window
        /// is updated.
        /// </summary>
        internal void SetBorderIcons(TBorderIcons Value)
        {
            if (this.FBorderIcons != Value)
            {
                this.FBorderIcons = Value;
                if (this.HandleAllocated() && (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0) || (this.Parent != null)))
                {
                    if ((this.FFormStyle != TFormStyle.fsMDIChild) || (this.FWindowState != TWindowState.wsMaximized))
                    {
                        // -16 and -20 are the window style and extended style slots;
                        // GetBorderIconStyles clears and sets only the icon-related bits in them.
                        uint Style = (uint) Windows.GetWindowLong(this.Handle, -16);
                        uint ExStyle = (uint) Windows.GetWindowLong(this.Handle, -20);
                        this.GetBorderIconStyles(ref Style, ref ExStyle);
                        Windows.SetWindowLong(this.Handle, -16, (IntPtr) Style);
                        Windows.SetWindowLong(this.Handle, -20, (IntPtr) ExStyle);
                        // Flags 0x37 keep position, size, Z order and activation and ask Windows
                        // to recompute the frame, so the new caption buttons appear.
                        Windows.SetWindowPos(this.Handle, IntPtr.Zero, 0, 0, 0, 0, 0x37);
                    }
                    else
                    {
                        this.RecreateWnd();
                    }
                }
            }
        }

        /// <summary>
        /// Changing the border turns AutoScroll off unless the new border is sizeable, then
        /// rewrites window, extended and class styles (-26) on a live window.
        /// </summary>
        internal void SetBorderStyle(TFormBorderStyle Value)
        {
            if (this.FBorderStyle != Value)
            {
                this.FBorderStyle = Value;
                this.AutoScroll = this.AutoScroll && ((this.FBorderStyle == TFormBorderStyle.bsSizeable) || (this.FBorderStyle == TFormBorderStyle.bsSizeToolWin));
                if (this.HandleAllocated() && (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0) || (this.Parent != null)))
                {
                    uint Style = (uint) Windows.GetWindowLong(this.Handle, -16);
                    uint ExStyle = (uint) Windows.GetWindowLong(this.Handle, -20);
                    uint ClassStyle = (uint) Windows.GetClassLong(this.Handle, -26);
                    this.GetBorderStyles(ref Style, ref ExStyle, ref ClassStyle);
                    this.GetBorderIconStyles(ref Style, ref ExStyle);
                    Windows.SetWindowLong(this.Handle, -16, (IntPtr) Style);
                    Windows.SetWindowLong(this.Handle, -20, (IntPtr) ExStyle);
                    Windows.SetClassLong(this.Handle, -26, (IntPtr) ClassStyle);
                    if (this.HandleAllocated())
                    {
                        // Dialogs get no icon with new-style controls; other borders get the
                        // form's icon again.
                        if (Controls.NewStyleControls)
                        {
                            if (this.BorderStyle != TFormBorderStyle.bsDialog)
                            {
                                Windows.SendMessage(this.Handle, 0x80, (IntPtr) 1, this.GetIconHandle());
                            }
                            else
                            {
                                Windows.SendMessage(this.Handle, 0x80, (IntPtr) 1, IntPtr.Zero);
                            }
                        }
                        // Reverting the system menu and then running this form's WMNCCreate
                        // handler reapplies the menu and the system-menu changes for the new
                        // border.
                        Windows.GetSystemMenu(this.Handle, (LongBool) (-1));
                        this.Perform(0x81, IntPtr.Zero, IntPtr.Zero);
                    }
                    Windows.SetWindowPos(this.Handle, IntPtr.Zero, 0, 0, 0, 0, 0x37);
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// While the form is reading its state the height is only stored and flagged for scaling;
        /// ReadState sets the real client height afterwards.
        /// </summary>
        internal void SetClientHeight(int Value)
        {
            if ((this.ControlState & TControlState.csReadingState) != 0)
            {
                this.FClientHeight = Value;
                this.ScalingFlags |= TScalingFlags.sfHeight;
            }
            else
            {
                base.ClientHeight = Value;
            }
        }

        /// <summary>
        /// Same as SetClientHeight for the width: held during reading, applied by ReadState.
        /// </summary>
        internal void SetClientWidth(int Value)
        {
            if ((this.ControlState & TControlState.csReadingState) != 0)
            {
                this.FClientWidth = Value;
                this.ScalingFlags |= TScalingFlags.sfWidth;
            }
            else
            {
                base.ClientWidth = Value;
            }
        }

        internal void SetDesigner(IDesignerHook ADesigner)
        {
            this.FDesigner = ADesigner;
        }

        /// <summary>
        /// Switching between normal and stay-on-top only moves the window in Z order. Any other
        /// change destroys the window, stores the new style and rebuilds it through
        /// UpdateControlState, with the recreating flag set so the teardown is not treated as a
        /// close.
        /// </summary>
        internal void SetFormStyle(TFormStyle Value)
        {
            if (this.FFormStyle != Value)
            {
                if (((Value == TFormStyle.fsNormal) && (this.FFormStyle == TFormStyle.fsStayOnTop)) || ((Value == TFormStyle.fsStayOnTop) && (this.FFormStyle == TFormStyle.fsNormal)))
                {
                    this.FFormStyle = Value;
                    if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0) && this.HandleAllocated())
                    {
                        // HWND_STYLE holds the insert-after window for normal (index 0) and
                        // stay-on-top (index 1); flags 0x213 keep size, position and activation.
                        Windows.SetWindowPos(this.Handle, FormStyleZOrder.HWND_STYLE[(this.FFormStyle == TFormStyle.fsStayOnTop) ? 1 : 0], 0, 0, 0, 0, 0x213);
                    }
                }
                else
                {
                    if ((Value == TFormStyle.fsMDIChild) && (this.Position == TPosition.poDesigned))
                    {
                        // An MDI child is placed by the MDI client, so a designed position becomes
                        // the default position.
                        this.Position = TPosition.poDefault;
                    }
                    bool notDesigning = (TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0;
                    if (notDesigning)
                    {
                        this.UpdateRecreatingFlag(true);
                    }
                    try
                    {
                        if (notDesigning)
                        {
                            this.DestroyHandle();
                        }
                        TFormStyle fFormStyle = this.FFormStyle;
                        this.FFormStyle = Value;
                        // Without Ctl3D, moving into or out of the MDI frame style resets Color to
                        // the default that NormalColor gives for the new style.
                        if (((Value == TFormStyle.fsMDIForm) || (fFormStyle == TFormStyle.fsMDIForm)) && !this.Ctl3D)
                        {
                            this.Color = this.NormalColor();
                        }
                        if (notDesigning)
                        {
                            this.UpdateControlState();
                        }
                        if (Value == TFormStyle.fsMDIChild)
                        {
                            // MDI children are shown as soon as they become MDI children;
                            // VisibleChanging refuses to hide them.
                            this.Visible = true;
                        }
                    }
                    finally
                    {
                        if (notDesigning)
                        {
                            this.UpdateRecreatingFlag(false);
                        }
                    }
                }
            }
        }

        internal void SetGlassFrame([In] TGlassFrame Value)
        {
            this.FGlassFrame.Assign(Value);
        }

        /// <summary>
        /// Applies the glass frame through DWM when composition is on and a window exists. Margins
        /// stay zero when the frame is disabled (nothing extended), take the frame's insets
        /// normally, and are all -1 for a sheet of glass. In design the window is only invalidated.
        /// </summary>
        internal void UpdateGlassFrame(object Sender)
        {
            _MARGINS margins = new _MARGINS();
            if (DwmApi.DwmCompositionEnabled() && this.HandleAllocated())
            {
                TGlassFrame glassFrame = this.FGlassFrame;
                if (glassFrame.Enabled)
                {
                    if (!glassFrame.SheetOfGlass)
                    {
                        margins.cxLeftWidth = glassFrame.Left;
                        margins.cxRightWidth = glassFrame.Right;
                        margins.cyTopHeight = glassFrame.Top;
                        margins.cyBottomHeight = glassFrame.Bottom;
                    }
                    else
                    {
                        margins.cxLeftWidth = -1;
                        margins.cxRightWidth = -1;
                        margins.cyTopHeight = -1;
                        margins.cyBottomHeight = -1;
                    }
                }
                if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0)
                {
                    Windows.InvalidateRect(this.Handle, IntPtr.Zero, (LongBool) (-1));
                }
                else
                {
                    DwmApi.DwmExtendFrameIntoClientArea(this.Handle, margins);
                    this.Invalidate();
                }
            }
            else if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0)
            {
                Windows.InvalidateRect(this.Handle, IntPtr.Zero, (LongBool) (-1));
            }
        }

        internal void SetIcon(TIcon Value)
        {
            this.FIcon.Assign(Value);
        }

        /// <summary>
        /// Makes the window layered and sets alpha and color key when either is on; otherwise
        /// removes the layered bit and repaints. Not applied in design, without a window, or when
        /// the entry point is missing.
        /// </summary>
        internal void SetLayeredAttribs()
        {
            if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
            {
                if ((Forms.SetLayeredWindowAttributes != null) && this.HandleAllocated())
                {
                    int exStyle = (int) Windows.GetWindowLong(this.Handle, -20);
                    if (this.FAlphaBlend || this.FTransparentColor)
                    {
                        if ((exStyle & 0x80000) == 0)
                        {
                            Windows.SetWindowLong(this.Handle, -20, (IntPtr) (exStyle | 0x80000));
                        }
                        // The flag value ORs the alpha flag from cUseAlpha and the color-key flag
                        // from cUseColorKey, each indexed 1 when that feature is on and 0 when
                        // off; so with only AlphaBlend on the result is cUseAlpha[1] |
                        // cUseColorKey[0].
                        Forms.SetLayeredWindowAttributes(this.Handle, (uint) this.FTransparentColorValue, this.FAlphaBlendValue, (uint) (LayeredAttribFlags.cUseAlpha[(this.FAlphaBlend == false) ? 0 : 1] | LayeredAttribFlags.cUseColorKey[(this.FTransparentColor == false) ? 0 : 1]));
                    }
                    else
                    {
                        // -524289 is the complement of 0x80000, so only the layered bit is cleared
                        // before the window, its frame and its children are redrawn.
                        Windows.SetWindowLong(this.Handle, -20, (IntPtr) (exStyle & -524289));
                        Windows.RedrawWindow(this.Handle, IntPtr.Zero, IntPtr.Zero, 0x485);
                    }
                }
            }
        }

        /// <summary>
        /// In an embedded designer form Left goes into the high 16 bits of DesignInfo and the low
        /// 16 bits are kept. A manual move outside loading switches Position to poDesigned unless
        /// it is poDefaultSizeOnly.
        /// </summary>
        internal void SetLeft(int Value)
        {
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) && (this.Parent != null))
            {
                TComponentHelper.set_DesignInfo(this, (TComponentHelper.get_DesignInfo(this) & 0xffff) | (Value << 0x10));
                if (((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0) && (this.Position != TPosition.poDefaultSizeOnly))
                {
                    this.Position = TPosition.poDesigned;
                }
            }
            else
            {
                base.Left = Value;
            }
        }

        /// <summary>
        /// A main menu can belong to one form only; giving it to a second form throws. The previous
        /// menu is detached from the window, and a menu (or form) being destroyed is treated as
        /// null.
        /// </summary>
        internal void SetMenu(TMainMenu Value)
        {
            if (Value != null)
            {
                int count = Forms.Screen.FormCount - 1;
                for (int i = 0; i <= count; i++)
                {
                    if (object.Equals(Forms.Screen.get_Forms(i).Menu, Value) && !object.Equals(Forms.Screen.get_Forms(i), this))
                    {
                        throw EInvalidOperation.CreateFmt(EInvalidOperation.MetaClass.Instance, Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:SDuplicateMenus"), new object[] { Value.Name });
                    }
                }
            }
            if (this.FMenu != null)
            {
                this.FMenu.WindowHandle = IntPtr.Zero;
            }
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDestroying) != 0) || ((Value != null) && ((TComponentHelper.get_ComponentState(Value) & TComponentState.csDestroying) != 0)))
            {
                Value = null;
            }
            this.FMenu = Value;
            if (Value != null)
            {
                Value.FreeNotification(this);
            }
            // At run time dialogs never show a menu bar. A non-merged menu on a non-MDI child (or
            // any menu in design) is attached to the window; an auto-merged menu on a normal form
            // shows in the main form instead, so the window's own bar is cleared.
            if ((Value != null) && (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) || (this.BorderStyle != TFormBorderStyle.bsDialog)))
            {
                if ((!this.Menu.AutoMerge && (this.FormStyle != TFormStyle.fsMDIChild)) || ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0))
                {
                    if (this.HandleAllocated())
                    {
                        if (Windows.GetMenu(this.Handle) != this.Menu.Handle)
                        {
                            Windows.SetMenu(this.Handle, this.Menu.Handle);
                        }
                        Value.WindowHandle = this.Handle;
                    }
                }
                else if ((this.FormStyle != TFormStyle.fsMDIChild) && this.HandleAllocated())
                {
                    Windows.SetMenu(this.Handle, IntPtr.Zero);
                }
            }
            else if (this.HandleAllocated())
            {
                Windows.SetMenu(this.Handle, IntPtr.Zero);
            }
            // An active form merges straight away and the MDI client gets the menu too, so both
            // sides stay in step with the new menu.
            if (this.Active)
            {
                this.MergeMenu(true);
            }
            this.RefreshMDIMenu();
            // An embedded designer form redraws its frame, non-client area and client area so the
            // designer's painted menu matches.
            if (((this.FDesigner != null) && ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0)) && (this.Parent != null))
            {
                Windows.SetWindowPos(this.Handle, IntPtr.Zero, 0, 0, 0, 0, 0x37);
                this.Perform(0x85, IntPtr.Zero, IntPtr.Zero);
                this.Perform(15, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// A newly set object menu item starts disabled and is watched so Notification can clear it
        /// if it is freed.
        /// </summary>
        internal void SetObjectMenuItem(TMenuItem Value)
        {
            this.FObjectMenuItem = Value;
            if (Value != null)
            {
                Value.FreeNotification(this);
                Value.Enabled = false;
            }
        }

        /// <summary>
        /// Accepts 0 (unscaled) or at least 36 (0x24); other values are ignored. While loading, a
        /// form that is not scaled stays unscaled. Example: 20 is ignored, 120 is kept.
        /// </summary>
        internal void SetPixelsPerInch(int Value)
        {
            if (Value != this.GetPixelsPerInch())
            {
                if ((Value == 0) || (Value >= 0x24))
                {
                    if (((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0) || (this.FPixelsPerInch != 0))
                    {
                        this.FPixelsPerInch = Value;
                    }
                }
            }
        }

        /// <summary>
        /// Outside design the window is rebuilt, since CreateParams turns Position into default
        /// coordinates and sizes only when the window is made.
        /// </summary>
        internal void SetPosition(TPosition Value)
        {
            if (this.FPosition != Value)
            {
                this.FPosition = Value;
                if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
                {
                    this.RecreateWnd();
                }
            }
        }

        /// <summary>
        /// Switching to pmAuto drops an explicit PopupParent; the remembered owner is reset either
        /// way so the next CreateParams chooses anew, and a live window is rebuilt at run time.
        /// </summary>
        internal void SetPopupMode(TPopupMode Value)
        {
            if (Value != this.FPopupMode)
            {
                this.FPopupMode = Value;
                if (Value == TPopupMode.pmAuto && this.FPopupParent != null)
                {
                    this.PopupParent = null;
                }
                this.FInternalPopupParent = null;
                this.FInternalPopupParentWnd = IntPtr.Zero;
                if (this.HandleAllocated() && ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0))
                {
                    this.RecreateWnd();
                }
            }
        }

        /// <summary>
        /// Turning scaling on records the current screen DPI; turning it off stores 0.
        /// </summary>
        internal void SetScaled(bool Value)
        {
            if (Value != this.GetScaled())
            {
                this.FPixelsPerInch = 0;
                if (Value)
                {
                    this.FPixelsPerInch = Forms.Screen.PixelsPerInch;
                }
            }
        }

        /// <summary>
        /// Designer counterpart of SetLeft for Top: only the low 16 bits of DesignInfo change, and
        /// a manual move marks Position as designed.
        /// </summary>
        internal void SetTop(int Value)
        {
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) && (this.Parent != null))
            {
                TComponentHelper.set_DesignInfo(this, (TComponentHelper.get_DesignInfo(this) & -65536) | (Value & 0xffff));
                if (((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0) && (this.Position != TPosition.poDefaultSizeOnly))
                {
                    this.Position = TPosition.poDesigned;
                }
            }
            else
            {
                base.Top = Value;
            }
        }

        /// <summary>
        /// Focuses the active control when there is one and no designer; otherwise an embedded form
        /// focuses its first tab-stop control or itself, and any other form focuses itself. The
        /// UI-activate message (handled by CMUIActivate) is sent only if Windows really gave the
        /// focus to that window.
        /// </summary>
        internal void SetWindowFocus()
        {
            TWinControl focusTarget;
            if ((this.FActiveControl != null) && (this.FDesigner == null))
            {
                focusTarget = this.FActiveControl;
            }
            else if ((this.Parent != null) && (this.FDesigner == null))
            {
                focusTarget = this.FindNextControl(null, true, true, false);
                if (focusTarget == null)
                {
                    focusTarget = this;
                }
            }
            else
            {
                focusTarget = this;
            }
            Windows.SetFocus(focusTarget.Handle);
            if (Windows.GetFocus() == focusTarget.Handle)
            {
                focusTarget.Perform(0xb029, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// A new Window menu is handed to the MDI client straight away through RefreshMDIMenu.
        /// </summary>
        internal void SetWindowMenu(TMenuItem Value)
        {
            if (!object.Equals(this.FWindowMenu, Value))
            {
                this.FWindowMenu = Value;
                if (Value != null)
                {
                    Value.FreeNotification(this);
                }
                this.RefreshMDIMenu();
            }
        }

        /// <summary>
        /// Applies the new state to a showing window at run time; otherwise CMShowingChanged or
        /// CreateParams applies it when the window is shown or made.
        /// </summary>
        internal void SetWindowState(TWindowState Value)
        {
            if (this.FWindowState != Value)
            {
                this.FWindowState = Value;
                if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0) && this.Showing)
                {
                    Windows.ShowWindow(this.Handle, WindowStateShowCommands.ShowCommands[(int) Value]);
                }
            }
        }

        /// <summary>
        /// Moves the form to the monitor DefaultMonitor names when that differs from the monitor it
        /// is on. Centred forms are centred on the target; others keep their offset from the
        /// monitor's top-left, pulled back to fit its right and bottom edges. dmDesktop, no main
        /// form, or dmActiveForm with no active form leave the form where it is.
        /// </summary>
        internal void SetWindowToMonitor()
        {
            if ((this.FDefaultMonitor != TDefaultMonitor.dmDesktop) && (Forms.Application.MainForm != null))
            {
                IntPtr targetHandle = IntPtr.Zero;
                if (this.FDefaultMonitor == TDefaultMonitor.dmMainForm)
                {
                    targetHandle = Forms.Application.MainForm.Monitor.Handle;
                }
                else if ((this.FDefaultMonitor == TDefaultMonitor.dmActiveForm) && (Forms.Screen.ActiveCustomForm != null))
                {
                    targetHandle = Forms.Screen.ActiveCustomForm.Monitor.Handle;
                }
                else if (this.FDefaultMonitor == TDefaultMonitor.dmPrimary)
                {
                    targetHandle = Forms.Screen.PrimaryMonitor.Handle;
                }
                IntPtr currentHandle = this.Monitor.Handle;
                int count = Forms.Screen.MonitorCount - 1;
                for (int i = 0; i <= count; i++)
                {
                    TMonitor target = Forms.Screen.get_Monitors(i);
                    if ((target.Handle == targetHandle) && (targetHandle != currentHandle))
                    {
                        int innerCount = Forms.Screen.MonitorCount - 1;
                        for (int j = 0; j <= innerCount; j++)
                        {
                            TMonitor current = Forms.Screen.get_Monitors(j);
                            if (current.Handle == currentHandle)
                            {
                                if (this.FPosition == TPosition.poScreenCenter)
                                {
                                    this.SetBounds((target.Left + ((target.Width - this.Width) / 2)), (target.Top + ((target.Height - this.Height) / 2)), this.Width, this.Height);
                                }
                                else if (this.FPosition == TPosition.poMainFormCenter)
                                {
                                    this.SetBounds((target.Left + ((target.Width - this.Width) / 2)), (target.Top + ((target.Height - this.Height) / 2)), this.Width, this.Height);
                                }
                                else
                                {
                                    // Example: form Left 1000 on a monitor at x 0, target at x
                                    // 1920 and 1280 wide, form 400 wide: left becomes 2920, and
                                    // since 2920 + 400 > 3200 it is pulled back to 2800.
                                    int left = (target.Left + this.Left) - current.Left;
                                    if ((left + this.Width) > (target.Left + target.Width))
                                    {
                                        left = (target.Left + target.Width) - this.Width;
                                    }
                                    int top = (target.Top + this.Top) - current.Top;
                                    if ((top + this.Height) > (target.Top + target.Height))
                                    {
                                        top = (target.Top + target.Height) - this.Height;
                                    }
                                    this.SetBounds(left, top, this.Width, this.Height);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Streams the DPI the layout counts in, which is the screen's DPI for an unscaled form.
        /// </summary>
        internal void WritePixelsPerInch(TWriter Writer)
        {
            Writer.WriteInteger(this.GetPixelsPerInch());
        }

        /// <summary>
        /// Streams the current text height, which ReadState later compares to decide whether to
        /// rescale.
        /// </summary>
        internal void WriteTextHeight(TWriter Writer)
        {
            Writer.WriteInteger(this.GetTextHeight());
        }

        /// <summary>
        /// Default Color for the form's style: one system color for an MDI frame and another
        /// otherwise. CMCtl3DChanged and SetFormStyle compare against it to tell whether Color is
        /// still the default.
        /// </summary>
        internal TColor NormalColor()
        {
            TColor color = (TColor) (-16777211);
            if (this.FormStyle == TFormStyle.fsMDIForm)
            {
                color = (TColor) (-16777204);
            }
            return color;
        }

        /// <summary>
        /// Reads and discards an identifier for a streamed property this form ignores.
        /// </summary>
        internal void IgnoreIdent(TReader Reader)
        {
            Reader.ReadIdent();
        }

        /// <summary>
        /// Offers the action to the active control, then the form, then its visible children
        /// depth-first, stopping at the first that handles it. Returns false in design or when the
        /// form is not showing.
        /// </summary>
        internal bool ActionExecute(TBasicAction Action)
        {
            ActionExecuteLocals closure = new ActionExecuteLocals();
            closure.Action = Action;
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) || !this.Showing)
            {
                return false;
            }
            return ExecuteControlAction(ref closure, this.ActiveControl) || ExecuteControlAction(ref closure, this) || ExecuteChildAction(ref closure, this);
        }

        /// <summary>
        /// Same order and stopping rule as ActionExecute, but for action updates.
        /// </summary>
        internal bool ActionUpdate(TBasicAction Action)
        {
            ActionUpdateLocals closure = new ActionUpdateLocals();
            closure.Action = Action;
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) || !this.Showing)
            {
                return false;
            }
            return UpdateControlAction(ref closure, this.ActiveControl) || UpdateControlAction(ref closure, this) || UpdateChildAction(ref closure, this);
        }

        /// <summary>
        /// A normal form paints with csCustomPaint set so the base handler routes through
        /// PaintWindow; a minimized form draws only its icon at (0, 0).
        /// </summary>
        [MessageMethod(15)]
        public override void WMPaint(ref TWMPaint Message)
        {
            tagPAINTSTRUCT ps = new tagPAINTSTRUCT();
            ps.Initialize();
            if ((int) Windows.IsIconic(this.Handle) == 0)
            {
                this.ControlState |= TControlState.csCustomPaint;
                base.WMPaint(ref Message);
                this.ControlState &= ~TControlState.csCustomPaint;
            }
            else
            {
                IntPtr dC = Windows.BeginPaint(this.Handle, out ps);
                Windows.DrawIcon(dC, 0, 0, this.GetIconHandle());
                Windows.EndPaint(this.Handle, ref ps);
            }
        }

        /// <summary>
        /// After normal frame painting, a designer-embedded form lets the designer draw its menu.
        /// </summary>
        [MessageMethod(0x85)]
        public override void WMNCPaint(ref TWMNCPaint Message)
        {
            base.WMNCPaint(ref Message);
            if ((this.FDesigner != null) && (this.Parent != null))
            {
                this.FDesigner.PaintMenu();
            }
        }

        /// <summary>
        /// A minimized window's erase is handed to the default handler as WM_ICONERASEBKGND (0x27)
        /// instead.
        /// </summary>
        [MessageMethod(20)]
        public override void WMEraseBkgnd(ref TWMEraseBkgnd Message)
        {
            if ((int) Windows.IsIconic(this.Handle) == 0)
            {
                base.WMEraseBkgnd(ref Message);
            }
            else
            {
                Message.Msg = 0x27;
                object message = Message;
                this.DefaultHandler(ref message);
                Message = message as TWMEraseBkgnd;
            }
        }

        /// <summary>
        /// A minimized MDI child at run time fills its client area with the main form's brush.
        /// </summary>
        [MessageMethod(0x27)]
        public virtual void WMIconEraseBkgnd(ref TWMEraseBkgnd Message)
        {
            if (this.FormStyle == TFormStyle.fsMDIChild)
            {
                if ((this.FormStyle == TFormStyle.fsMDIChild) && ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0))
                {
                    TRect rect = this.ClientRect;
                    Windows.FillRect(Message.DC, ref rect, Forms.Application.MainForm.Brush.Handle);
                }
                else
                {
                    object message = Message;
                    this.DefaultHandler(ref message);
                    Message = message as TWMEraseBkgnd;
                }
            }
        }

        /// <summary>
        /// Windows uses the returned handle as the icon shown while a minimized window is dragged.
        /// </summary>
        [MessageMethod(0x37)]
        public virtual void WMQueryDragIcon(ref TWMNoParams Message)
        {
            Message.Result = this.GetIconHandle();
        }

        /// <summary>
        /// The default handler runs first so the window exists; then the menu is attached and,
        /// outside design, the system menu is adjusted for the border style.
        /// </summary>
        [MessageMethod(0x81)]
        public virtual void WMNCCreate(ref TWMNCCreate Message)
        {
            object message = Message;
            this.DefaultHandler(ref message);
            Message = message as TWMNCCreate;
            this.SetMenu(this.FMenu);
            if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
            {
                ModifySystemMenu(this);
            }
        }

        /// <summary>
        /// An embedded designer form uses the default hit test; any other form uses the inherited
        /// one.
        /// </summary>
        [MessageMethod(0x84)]
        public override void WMNCHitTest(ref TWMPosition Message)
        {
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) && (this.Parent != null))
            {
                object message = Message;
                this.DefaultHandler(ref message);
                Message = message as TWMPosition;
            }
            else
            {
                base.WMNCHitTest(ref Message);
            }
        }

        /// <summary>
        /// A caption press (hit test 2) on a dockable, non-minimized form at run time brings the
        /// window forward, posts the matching button-up and, if the form is active, starts a drag
        /// right away instead of letting Windows run its move loop.
        /// </summary>
        [MessageMethod(0xa1)]
        public override void WMNCLButtonDown(ref TWMNCHitMessage Message)
        {
            if ((Message.HitTest == (IntPtr) 2) && (this.DragKind == TDragKind.dkDock) && ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0) && ((int) Windows.IsIconic(this.Handle) == 0))
            {
                Windows.SetWindowPos(this.Handle, IntPtr.Zero, 0, 0, 0, 0, 7);
                Windows.PostMessage(this.Handle, 0xa2, Messages.UnwrapMessage(Message).WParam, Messages.UnwrapMessage(Message).LParam);
                if (this.Active)
                {
                    this.BeginDrag(!this.Floating, -1);
                }
            }
            else
            {
                base.WMNCLButtonDown(ref Message);
            }
        }

        /// <summary>
        /// Before the window goes, records who must rebuild what: popup children that still have
        /// windows go into this form's recreate list; a popup child registers itself with its owner
        /// form; a form owned by some other window tells that window. Then the icon and menu are
        /// detached.
        /// </summary>
        [MessageMethod(2)]
        public override void WMDestroy(ref TWMNoParams Message)
        {
            TList recreateChildren = this.GetRecreateChildren();
            if (this.FPopupChildren != null)
            {
                int count = this.FPopupChildren.Count - 1;
                for (int i = 0; i <= count; i++)
                {
                    if ((this.FPopupChildren[i] as TCustomForm).HandleAllocated() && (recreateChildren.IndexOf(this.FPopupChildren[i]) < 0))
                    {
                        recreateChildren.Add(this.FPopupChildren[i]);
                    }
                }
            }
            if (this.FInternalPopupParent != null)
            {
                // Added only once, and only if the owner still lists this form as a popup child.
                if ((this.FInternalPopupParent.GetRecreateChildren().IndexOf(this) < 0) && (this.FInternalPopupParent.GetPopupChildren().IndexOf(this) > -1))
                {
                    this.FInternalPopupParent.GetRecreateChildren().Add(this);
                }
            }
            else
            {
                // Not done while the form itself is being destroyed, since nothing would need
                // rebuilding.
                if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDestroying) == 0)
                {
                    IntPtr ownerWindow = this.GetOwnerWindow();
                    if ((ownerWindow != IntPtr.Zero) && (ownerWindow != Forms.Application.Handle))
                    {
                        // The record holds the popup ID from Application.AddPopupForm, this window
                        // handle and whether a raw owner window was in use; the owner receives it
                        // in CMPopupHwndDestroy.
                        TPopupFormInfo info = new TPopupFormInfo();
                        info.PopupID = Forms.Application.AddPopupForm(this);
                        info.PopupWnd = this.WindowHandle;
                        info.IsPopup = this.FInternalPopupParentWnd != IntPtr.Zero;
                        IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TPopupFormInfo)));
                        try
                        {
                            Marshal.StructureToPtr(info, buffer, false);
                            Windows.SendMessage(ownerWindow, 0xb048, buffer, Forms.Application.PopupControlWnd);
                        }
                        finally
                        {
                            // SendMessage returns only after the owner has handled the record, so
                            // the buffer can be freed here.
                            Marshal.FreeHGlobal(buffer);
                        }
                    }
                }
                this.FInternalPopupParentWnd = IntPtr.Zero;
            }
            if (Controls.NewStyleControls)
            {
                Windows.SendMessage(this.Handle, 0x80, (IntPtr) 1, IntPtr.Zero);
            }
            // An MDI child's menu is merged into the frame rather than set on its own window, so
            // only other forms detach it here.
            if ((this.FMenu != null) && (this.FormStyle != TFormStyle.fsMDIChild))
            {
                Windows.SetMenu(this.Handle, IntPtr.Zero);
                this.FMenu.WindowHandle = IntPtr.Zero;
            }
            base.WMDestroy(ref Message);
        }

        /// <summary>
        /// Commands from menus (no control handle) go to the form's menu first; anything it does
        /// not dispatch goes to the base handler.
        /// </summary>
        [MessageMethod(0x111)]
        public override void WMCommand(ref TWMCommand Message)
        {
            if ((Message.Ctl != IntPtr.Zero) || (this.Menu == null) || !this.Menu.DispatchCommand(Message.ItemID))
            {
                base.WMCommand(ref Message);
            }
        }

        [MessageMethod(0x117)]
        public virtual void WMInitMenuPopup(ref TWMInitMenuPopup Message)
        {
            if (this.FMenu != null)
            {
                this.FMenu.DispatchPopup(Message.MenuPopup);
            }
        }

        /// <summary>
        /// Menu mnemonics go to the form's menu; if it returns zero (not found) or there is no
        /// menu, the default handler answers.
        /// </summary>
        [MessageMethod(0x120)]
        public virtual void WMMenuChar(ref TWMMenuChar Message)
        {
            if (this.Menu != null)
            {
                this.Menu.ProcessMenuChar(Message);
                if (Message.Result == IntPtr.Zero)
                {
                    object message = Message;
                    this.DefaultHandler(ref message);
                    Message = message as TWMMenuChar;
                }
            }
            else
            {
                object message = Message;
                this.DefaultHandler(ref message);
                Message = message as TWMMenuChar;
            }
        }

        /// <summary>
        /// Shows the selected menu item's long hint in Application.Hint. Flag 0xffff with item 0
        /// means the menu closed, which clears the hint; a popup flag (0x10) means the ID is a
        /// position, so the item is found by its submenu handle.
        /// </summary>
        [MessageMethod(0x11f)]
        public virtual void WMMenuSelect(ref TWMMenuSelect Message)
        {
            if (this.FMenu != null)
            {
                TMenuItem item = null;
                if ((Message.MenuFlag != 0xffff) || (Message.IDItem != 0))
                {
                    TFindItemKind kind = TFindItemKind.fkCommand;
                    int itemId = Message.IDItem;
                    if ((Message.MenuFlag & 0x10) != 0)
                    {
                        kind = TFindItemKind.fkHandle;
                        itemId = (int) Windows.GetSubMenu(Message.Menu, itemId);
                    }
                    item = this.FMenu.FindItem(itemId, kind);
                }
                if (item != null)
                {
                    Forms.Application.Hint = Controls.GetLongHint(item.Hint);
                }
                else
                {
                    Forms.Application.Hint = "";
                }
            }
        }

        /// <summary>
        /// An MDI frame at run time does not change its active state here; child activation arrives
        /// through WMMDIActivate.
        /// </summary>
        [MessageMethod(6)]
        public virtual void WMActivate(ref TWMActivate Message)
        {
            if ((this.FormStyle != TFormStyle.fsMDIForm) || ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0))
            {
                this.SetActive(Message.Active != 0);
            }
        }

        [MessageMethod(0x10)]
        public virtual void WMClose(ref TWMNoParams Message)
        {
            this.Close();
        }

        /// <summary>
        /// Windows asks whether the session may end; the answer is CloseQuery's result, 1 to allow
        /// and 0 to refuse.
        /// </summary>
        [MessageMethod(0x11)]
        public virtual void WMQueryEndSession(ref TWMQueryEndSession Message)
        {
            Message.Result = (IntPtr) (this.CloseQuery() ? 1 : 0);
        }

        /// <summary>
        /// The low four bits of the command are masked off as Windows requires. Minimize (0xf020)
        /// on the main form goes to the Application window procedure; move (0xf010) is dropped for
        /// an aligned, non-minimized form at run time; everything else goes to the base handler.
        /// </summary>
        [MessageMethod(0x112)]
        public override void WMSysCommand(ref TWMSysCommand Message)
        {
            long command = (long) Message.CmdType & 0xfff0L;
            if ((command == 0xf020L) && object.Equals(Forms.Application.MainForm, this))
            {
                TMessage message = Message.OriginalMessage;
                Forms.Application.WndProc(ref message);
            }
            else if ((command != 0xf010L) || ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) || (this.Align == TAlign.alNone) || (this.WindowState == TWindowState.wsMinimized))
            {
                base.WMSysCommand(ref Message);
            }
            // Read again from the message after handling; after minimize or restore (0xf120) an
            // aligned form at run time asks to be aligned again.
            command = (long) Message.CmdType & 0xfff0L;
            if ((command == 0xf020L) || (command == 0xf120L))
            {
                if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0) && (this.Align != TAlign.alNone))
                {
                    this.RequestAlign();
                }
            }
        }

        /// <summary>
        /// Status 1 means the owner is closing: the current state is remembered and the default
        /// handler hides the form. Status 3 means the owner is opening: the remembered state is
        /// reapplied (ShowActionCommands is indexed from saMinimize onward, hence the -1) and
        /// cleared. Other statuses go to the default handler.
        /// </summary>
        [MessageMethod(0x18)]
        public virtual void WMShowWindow(ref TWMShowWindow Message)
        {
            object message;
            switch ((int) Message.Status.ToInt64())
            {
                case 1:
                    if ((int) Windows.IsIconic(this.Handle) != 0)
                    {
                        this.FShowAction = TShowAction.saMinimize;
                    }
                    else if ((int) Windows.IsZoomed(this.Handle) != 0)
                    {
                        this.FShowAction = TShowAction.saMaximize;
                    }
                    else
                    {
                        this.FShowAction = TShowAction.saRestore;
                    }
                    message = Message;
                    this.DefaultHandler(ref message);
                    Message = message as TWMShowWindow;
                    break;

                case 3:
                    if (this.FShowAction != TShowAction.saIgnore)
                    {
                        Windows.ShowWindow(this.Handle, ShowActionCommands.ShowCommands[((int) this.FShowAction) - 1]);
                        this.FShowAction = TShowAction.saIgnore;
                        if (object.Equals(this, Forms.Application.MainForm))
                        {
                            Forms.Application.FAppIconic = false;
                        }
                    }
                    break;

                default:
                    message = Message;
                    this.DefaultHandler(ref message);
                    Message = message as TWMShowWindow;
                    break;
            }
        }

        /// <summary>
        /// After default processing, an MDI child becomes active exactly when it is the window
        /// being activated; an activated child also realizes the main form's palette if the frame
        /// tracks a palette.
        /// </summary>
        [MessageMethod(0x222)]
        public virtual void WMMDIActivate(ref TWMMDIActivate Message)
        {
            object message = Message;
            this.DefaultHandler(ref message);
            Message = message as TWMMDIActivate;
            if (this.FormStyle == TFormStyle.fsMDIChild)
            {
                bool active = Message.ActiveWnd == this.Handle;
                this.SetActive(active);
                if (active && ((Forms.Application.MainForm.ControlState & TControlState.csPalette) != 0))
                {
                    Forms.Application.MainForm.PaletteChanged(true);
                }
            }
        }

        /// <summary>
        /// A non-zero low word in lParam means wParam is a window to focus; otherwise wParam zero
        /// moves to the next control and non-zero to the previous one.
        /// </summary>
        [MessageMethod(40)]
        public virtual void WMNextDlgCtl(ref TWMNextDlgCtl Message)
        {
            if ((short) Message.Handle != 0)
            {
                Windows.SetFocus(Message.CtlFocus);
            }
            else
            {
                this.SelectNext(this.FActiveControl, Message.CtlFocus == IntPtr.Zero, true);
            }
        }

        /// <summary>
        /// Cancels any mouse mode in the active control before the menu loop starts, then lets the
        /// default handler run.
        /// </summary>
        [MessageMethod(0x211)]
        public virtual void WMEnterMenuLoop(ref TMessage Message)
        {
            this.SendCancelMode(null);
            object message = Message;
            this.DefaultHandler(ref message);
            Message = message as TMessage;
        }

        /// <summary>
        /// Answers a help request at run time. For a control the walk goes up through parents to
        /// the first with a context or keyword (none means no help); for a menu the context comes
        /// from the main menu, then the popup menu. A form with the help button shows context help
        /// as a popup at the point; otherwise context or keyword help is opened.
        /// </summary>
        [MessageMethod(0x53)]
        public virtual void WMHelp(ref TWMHelp Message)
        {
            int contextId = 0;
            THelpType helpType = THelpType.htKeyword;
            string keyword = null;
            if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
            {
                TPoint point;
                tagHELPINFO helpInfo = Message.HelpInfo;
                if (helpInfo.iContextType == 1)
                {
                    TWinControl control = Controls.FindControl(helpInfo.hItemHandle);
                    while ((control != null) && !ControlHasHelp(control))
                    {
                        control = control.Parent;
                    }
                    if (control == null)
                    {
                        return;
                    }
                    GetControlHelp(control, ref helpType, ref contextId, ref keyword);
                    point = control.ClientToScreen(Types.Point(0, 0));
                }
                else
                {
                    helpType = THelpType.htContext;
                    // A menu context of zero means the main menu had none, so the popup menu is
                    // tried next.
                    contextId = GetMenuHelpContext(ref Message, this.FMenu);
                    if (contextId == 0)
                    {
                        contextId = GetMenuHelpContext(ref Message, this.PopupMenu);
                    }
                    point = this.ClientToScreen(Types.Point(0, 0));
                }
                if (((this.BorderIcons & TBorderIcons.biHelp) != 0) && (helpType == THelpType.htContext))
                {
                    Forms.Application.HelpCommand(13, (int) WinUtils.PointToLParam(point));
                    Forms.Application.HelpCommand(8, contextId);
                }
                else if (helpType == THelpType.htContext)
                {
                    Forms.Application.HelpContext((THelpContext) contextId);
                }
                else if (helpType == THelpType.htKeyword)
                {
                    Forms.Application.HelpKeyword(keyword);
                }
            }
        }

        /// <summary>
        /// A work-area change (wParam 0x2f) makes the form re-align itself, since aligned forms
        /// follow the work area.
        /// </summary>
        [MessageMethod(0x1a)]
        public virtual void WMSettingChange(ref TMessage Message)
        {
            base.WMWinIniChange(ref Message);
            if (Message.WParam == (IntPtr) 0x2f)
            {
                this.RequestAlign();
            }
        }

        /// <summary>
        /// Keeps WindowState current when the pending change carries that state-change flag, snaps
        /// a moving form to the work-area edges when ScreenSnap is on, and invalidates the strip a
        /// resize uncovers so an extended glass frame repaints there.
        /// </summary>
        [MessageMethod(70)]
        public override void WMWindowPosChanging(ref TWMWindowPosMsg Message)
        {
            tagWINDOWPOS windowPos = Message.WindowPos;
            if ((windowPos.flags & 0x8000) == 0x8000)
            {
                this.UpdateWindowState();
            }
            if (this.FScreenSnap && ((this.Parent == null) || ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)))
            {
                // Snapping applies only to moves: the target is not the origin and the size is
                // unchanged. The left/top edges snap directly, the right/bottom edges through the
                // form's width and height.
                if (((windowPos.x != 0) || (windowPos.y != 0)) && (windowPos.cx == this.Width) && (windowPos.cy == this.Height))
                {
                    TRect workArea = this.Monitor.WorkareaRect;
                    SnapEdge(this, ref windowPos.x, workArea.Left, 0);
                    SnapEdge(this, ref windowPos.y, workArea.Top, 0);
                    SnapEdge(this, ref windowPos.x, workArea.Right, this.Width);
                    SnapEdge(this, ref windowPos.y, workArea.Bottom, this.Height);
                    Message.WindowPos = windowPos;
                }
            }
            base.WMWindowPosChanging(ref Message);
            TGlassFrame glassFrame = this.FGlassFrame;
            if (glassFrame.FrameExtended() && !glassFrame.SheetOfGlass && this.Visible)
            {
                // Example: glass insets of 10 on every side, client 200 x 100, the form grows 20
                // taller: rect starts as (10, 10, 190, 90), its bottom moves to 110, and the strip
                // (10, 10)-(190, 110) is invalidated without erasing.
                if ((windowPos.cx != 0) || (windowPos.cy != 0))
                {
                    int deltaX = windowPos.cx - this.Width;
                    int deltaY = windowPos.cy - this.Height;
                    if ((deltaX != 0) || (deltaY != 0))
                    {
                        TRect clientRect = this.ClientRect;
                        TRect rect = Types.Rect(glassFrame.Left, glassFrame.Top, clientRect.Right - glassFrame.Right, clientRect.Bottom - glassFrame.Bottom);
                        // When the glass margins already meet or cross (no clear interior), the
                        // uncovered strip is set explicitly and the next paint is told to refresh
                        // the whole glass area.
                        if ((rect.Bottom <= glassFrame.Top) && (deltaY > 0))
                        {
                            rect.Top = rect.Bottom - deltaY;
                            rect.Bottom = glassFrame.Top;
                            this.FRefreshGlassFrame = true;
                        }
                        else
                        {
                            if (deltaY > 0)
                            {
                                rect.Bottom += deltaY;
                            }
                            if (rect.Bottom < rect.Top)
                            {
                                rect.Bottom = rect.Top;
                            }
                        }
                        if ((rect.Right < glassFrame.Left) && (deltaX > 0))
                        {
                            rect.Left = rect.Right - deltaX;
                            rect.Right = glassFrame.Left;
                            this.FRefreshGlassFrame = true;
                        }
                        else
                        {
                            if (deltaX > 0)
                            {
                                rect.Right += deltaX;
                            }
                            if (rect.Right < rect.Left)
                            {
                                rect.Right = rect.Left;
                            }
                        }
                        Windows.InvalidateRect(this.Handle, ref rect, (LongBool) 0);
                    }
                }
            }
        }

        /// <summary>
        /// An embedded designer form with a non-empty menu reserves one menu-bar height (metric 15)
        /// at the top of its client area for the menu the designer paints.
        /// </summary>
        [MessageMethod(0x83)]
        public override void WMNCCalcSize(ref TWMNCCalcSize Message)
        {
            base.WMNCCalcSize(ref Message);
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) && (this.Parent != null) && (this.Menu != null) && (this.Menu.Items != null) && (this.Menu.Items.Count > 0))
            {
                tagNCCALCSIZE_PARAMS calcSizeParams = Message.CalcSize_Params;
                calcSizeParams.rgrc0.Top += Elrevia.Vcl.Units.MultiMon.GetSystemMetrics(15);
                Message.CalcSize_Params = calcSizeParams;
            }
        }

        /// <summary>
        /// Returns 0 unless the system command was passed on to the application and it reported
        /// handling it. A form with its own non-merged menu (not an MDI child, not in design) keeps
        /// the command instead.
        /// </summary>
        [MessageMethod(0xb017)]
        public virtual void CMAppSysCommand(ref TMessage Message)
        {
            Message.Result = IntPtr.Zero;
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) || (this.FormStyle == TFormStyle.fsMDIChild) || (this.Menu == null) || this.Menu.AutoMerge)
            {
                TWMSysCommand sysCommand = new TWMSysCommand(Message);
                this.SendCancelMode(null);
                if (Controls.SendAppMessage(0xb017, (int) sysCommand.CmdType, sysCommand.Key) != 0)
                {
                    Message.Result = (IntPtr) 1;
                }
            }
        }

        /// <summary>
        /// Clears the extended-style bits that bidirectional modes control and sets those the
        /// current mode needs, then tells every owned menu its parent's mode changed.
        /// </summary>
        [MessageMethod(0xb03c)]
        public override void CMBiDiModeChanged(ref TMessage Message)
        {
            base.CMBiDiModeChanged(ref Message);
            if (this.HandleAllocated())
            {
                uint exStyle = (uint) Windows.GetWindowLong(this.Handle, -20) & 0xffffefff & 0xffffdfff & 0xffffbfff;
                this.AddBiDiModeExStyle(ref exStyle);
                Windows.SetWindowLong(this.Handle, -20, (IntPtr) exStyle);
            }
            int count = TComponentHelper.get_ComponentCount(this) - 1;
            for (int i = 0; i <= count; i++)
            {
                if (TComponentHelper.get_Components(this, i) is TMenu)
                {
                    (TComponentHelper.get_Components(this, i) as TMenu).ParentBiDiModeChanged();
                }
            }
        }

        /// <summary>
        /// With Alt up: Tab without Ctrl moves through the tab order, backwards when Shift is down;
        /// arrow keys (37-40) move among the active control's siblings, right and down going
        /// forward. Arrow keys count as handled even with no active control, so they do not reach
        /// the base handler.
        /// </summary>
        [MessageMethod(0xb005)]
        public override void CMDialogKey(ref TWMKey Message)
        {
            bool handled = false;
            if (Windows.GetKeyState(18) >= 0)
            {
                ushort charCode = Message.CharCode;
                if (charCode == 9)
                {
                    if (Windows.GetKeyState(17) >= 0)
                    {
                        this.SelectNext(this.FActiveControl, Windows.GetKeyState(16) >= 0, true);
                        Message.Result = (IntPtr) 1;
                        handled = true;
                    }
                }
                else if ((charCode >= 37) && (charCode <= 40))
                {
                    if (this.FActiveControl != null)
                    {
                        bool forward = (Message.CharCode == 39) || (Message.CharCode == 40);
                        ((IWinControl) this.FActiveControl.Parent).SelectNext(this.FActiveControl, forward, false);
                        Message.Result = (IntPtr) 1;
                    }
                    handled = true;
                }
            }
            if (!handled)
            {
                base.CMDialogKey(ref Message);
            }
        }

        /// <summary>
        /// Keeps the canvas brush in step with the form's color.
        /// </summary>
        [MessageMethod(0xb00d)]
        public override void CMColorChanged(ref TMessage Message)
        {
            base.CMColorChanged(ref Message);
            if (this.FCanvas != null)
            {
                this.FCanvas.Brush.Color = this.Color;
            }
        }

        /// <summary>
        /// Turning Ctl3D on swaps the default color for another system color; turning it off swaps
        /// that back. Colors the user chose are left alone.
        /// </summary>
        [MessageMethod(0xb010)]
        public override void CMCtl3DChanged(ref TMessage Message)
        {
            base.CMCtl3DChanged(ref Message);
            if (this.Ctl3D)
            {
                if (this.Color == this.NormalColor())
                {
                    this.Color = (TColor) (-16777201);
                }
            }
            else if (this.Color == (TColor) (-16777201))
            {
                this.Color = this.NormalColor();
            }
        }

        /// <summary>
        /// Keeps the canvas font in step with the form's font.
        /// </summary>
        [MessageMethod(0xb00e)]
        public override void CMFontChanged(ref TMessage Message)
        {
            base.CMFontChanged(ref Message);
            if (this.FCanvas != null)
            {
                this.FCanvas.Font = this.Font;
            }
        }

        [MessageMethod(0xb015)]
        public virtual void CMMenuChanged(ref TMessage Message)
        {
            this.RefreshMDIMenu();
            this.SetMenu(this.FMenu);
        }

        /// <summary>
        /// Only forms with no icon of their own react, since they show the application icon that
        /// has just changed.
        /// </summary>
        [MessageMethod(0xb01d)]
        public virtual void CMIconChanged(ref TMessage Message)
        {
            if (this.FIcon.Handle == IntPtr.Zero)
            {
                this.IconChanged(null);
            }
        }

        /// <summary>
        /// Frees the form from inside its own message queue; Release posts this message so the free
        /// happens after any running handler has returned.
        /// </summary>
        [MessageMethod(0xb021)]
        public virtual void CMRelease(ref TMessage Message)
        {
            this.Free();
        }

        /// <summary>
        /// A retitled MDI child makes the MDI client refresh its Window menu, which lists the
        /// children's captions.
        /// </summary>
        [MessageMethod(0xb012)]
        public override void CMTextChanged(ref TMessage Message)
        {
            base.CMTextChanged(ref Message);
            if ((this.FormStyle == TFormStyle.fsMDIChild) && (Forms.Application.MainForm != null) && (Forms.Application.MainForm.ClientHandle != IntPtr.Zero))
            {
                Windows.SendMessage(Forms.Application.MainForm.ClientHandle, 0x234, IntPtr.Zero, IntPtr.Zero);
            }
        }

        [MessageMethod(0xb029)]
        public virtual void CMUIActivate(ref object Message)
        {
            this.DefaultHandler(ref Message);
        }

        /// <summary>
        /// Copies the parent's (or, for a top-level form, the application's) bidirectional mode.
        /// Setting BiDiMode clears ParentBiDiMode, so it is turned back on; the guard stops the
        /// resulting message from re-entering.
        /// </summary>
        [MessageMethod(0xb03d)]
        public override void CMParentBiDiModeChanged(ref TMessage Message)
        {
            if (!this.FInCMParentBiDiModeChanged)
            {
                this.FInCMParentBiDiModeChanged = true;
                try
                {
                    if (this.ParentBiDiMode)
                    {
                        if (this.Parent == null)
                        {
                            this.BiDiMode = Forms.Application.BiDiMode;
                        }
                        else
                        {
                            this.BiDiMode = this.Parent.BiDiMode;
                        }
                        this.ParentBiDiMode = true;
                    }
                }
                finally
                {
                    this.FInCMParentBiDiModeChanged = false;
                }
            }
        }

        /// <summary>
        /// A WParam of zero means no parent font was supplied, so a freshly created default font is
        /// assigned instead.
        /// </summary>
        [MessageMethod(0xb108)]
        public override void CMParentFontChanged(ref TCMParentFontChanged Message)
        {
            if (this.ParentFont)
            {
                if (Message.WParam != IntPtr.Zero)
                {
                    this.Font.Assign(Message.Font);
                }
                else
                {
                    TFont font = new TFont();
                    try
                    {
                        this.Font.Assign(font);
                    }
                    finally
                    {
                        font.Free();
                    }
                }
            }
        }

        /// <summary>
        /// Appends a record from a destroyed window owned by this form, unless that window still
        /// belongs to a live control and was flagged as a popup. CreateWnd later sends each
        /// recorded control window the new handle.
        /// </summary>
        [MessageMethod(0xb048)]
        public virtual void CMPopupHwndDestroy(ref TCMPopupHWndDestroy Message)
        {
            TPopupFormInfo info = Message.PopupFormInfo;
            if ((Controls.FindControl(info.PopupWnd) == null) || !Message.PopupFormInfo.IsPopup)
            {
                int count = (this.FPopupWnds == null) ? 0 : this.FPopupWnds.Length;
                Array.Resize(ref this.FPopupWnds, count + 1);
                this.FPopupWnds[count].ID = Message.PopupFormInfo.PopupID;
                this.FPopupWnds[count].ControlWnd = Message.PopupControlWnd;
            }
        }

        [MessageMethod(0xb045)]
        public virtual void CMUpdateActions(ref TMessage Message)
        {
            this.UpdateActions();
        }

        /// <summary>
        /// Returns 1 when the key is a shortcut for the form (IsShortCut), 0 otherwise.
        /// </summary>
        [MessageMethod(0xb044)]
        public virtual void CMIsShortCut(ref TWMKey Message)
        {
            if (this.IsShortCut(ref Message))
            {
                Message.Result = (IntPtr) 1;
            }
            else
            {
                Message.Result = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Passes a message to the MDI client's saved window procedure and stores its answer in the
        /// message.
        /// </summary>
        private static void CallDefaultClientProc([In] TCustomForm Self, [In] ref TMessage Message)
        {
            Message.Result = Windows.CallWindowProc(Self.FDefClientProc, Self.ClientHandle, (uint) Message.Msg, Message.WParam, Message.LParam);
        }

        /// <summary>
        /// True when any MDI child on the screen is maximized; used to decide whether the client
        /// edge is shown.
        /// </summary>
        private static bool HasMaximizedMDIChild([In] TCustomForm Self)
        {
            int count = Self.MDIChildCount - 1;
            for (int i = 0; i <= count; i++)
            {
                if (Self.get_MDIChildren(i).WindowState == TWindowState.wsMaximized)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adjusts the system menu of forms with a border and a system-menu icon, MDI children
        /// aside. Dialogs lose several commands by ID and two entries by position; position 7 goes
        /// before position 5 so the second index still points at the intended entry. Other borders
        /// gray Minimize and Maximize when their icons are absent.
        /// </summary>
        private static void ModifySystemMenu([In] TCustomForm Self)
        {
            if (((Self.FBorderStyle != TFormBorderStyle.bsNone) && ((Self.FBorderIcons & TBorderIcons.biSystemMenu) != 0)) && (Self.FormStyle != TFormStyle.fsMDIChild))
            {
                IntPtr hMenu = Windows.GetSystemMenu(Self.Handle, (LongBool) 0);
                if (Self.FBorderStyle == TFormBorderStyle.bsDialog)
                {
                    Windows.DeleteMenu(hMenu, 0xf130, 0);
                    Windows.DeleteMenu(hMenu, 7, 0x400);
                    Windows.DeleteMenu(hMenu, 5, 0x400);
                    Windows.DeleteMenu(hMenu, 0xf030, 0);
                    Windows.DeleteMenu(hMenu, 0xf020, 0);
                    Windows.DeleteMenu(hMenu, 0xf000, 0);
                    Windows.DeleteMenu(hMenu, 0xf120, 0);
                }
                else
                {
                    if ((Self.FBorderIcons & TBorderIcons.biMinimize) == 0)
                    {
                        Windows.EnableMenuItem(hMenu, 0xf020, 1);
                    }
                    if ((Self.FBorderIcons & TBorderIcons.biMaximize) == 0)
                    {
                        Windows.EnableMenuItem(hMenu, 0xf030, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up a menu help context first by the control ID as a command, then by the item
        /// handle; zero means none was found or no menu was given.
        /// </summary>
        private static int GetMenuHelpContext([In] ref TWMHelp Message, TMenu Menu)
        {
            int context = 0;
            if (Menu != null)
            {
                context = (int) Menu.GetHelpContext(Message.HelpInfo.iCtrlId, true);
                if (context == 0)
                {
                    context = (int) Menu.GetHelpContext((int) Message.HelpInfo.hItemHandle, false);
                }
            }
            return context;
        }

        /// <summary>
        /// A control has help when its help type is context with a non-zero context, or keyword
        /// with a non-empty keyword.
        /// </summary>
        private static bool ControlHasHelp([In] TWinControl Control)
        {
            bool Result = false;
            if ((Control.HelpType == THelpType.htContext) && ((int) Control.HelpContext != 0))
            {
                Result = true;
            }
            else if ((Control.HelpType == THelpType.htKeyword) && !string.IsNullOrEmpty(Control.HelpKeyword))
            {
                Result = true;
            }
            return Result;
        }

        /// <summary>
        /// Copies the control's help settings; Keyword is left untouched for context help and
        /// ContextID for keyword help.
        /// </summary>
        private static void GetControlHelp([In] TWinControl Control, ref THelpType HType, ref int ContextID, ref string Keyword)
        {
            if (Control.HelpType == THelpType.htContext)
            {
                HType = THelpType.htContext;
                ContextID = (int) Control.HelpContext;
            }
            else
            {
                HType = THelpType.htKeyword;
                Keyword = Control.HelpKeyword;
            }
        }

        /// <summary>
        /// Moves Edge so that Edge + SnapDistance lands on SnapToEdge when it is closer than
        /// FSnapBuffer. Example: buffer 10, left 1525, width 400, work-area right 1920: |1925 -
        /// 1920| = 5 &lt; 10, so left becomes 1520.
        /// </summary>
        private static void SnapEdge([In] TCustomForm Self, ref int Edge, int SnapToEdge, [Optional, DefaultParameterValue(0)] int SnapDistance)
        {
            if (System.Math.Abs((Edge + SnapDistance) - SnapToEdge) < Self.FSnapBuffer)
            {
                Edge = SnapToEdge - SnapDistance;
            }
        }

        /// <summary>
        /// Gives every visible action client in a showing container a chance to update its action,
        /// then recurses into all windowed children, which skip themselves if not showing.
        /// </summary>
        private static void InitiateChildActions(TWinControl Container)
        {
            if (Container.Showing)
            {
                int count = Container.ControlCount - 1;
                for (int i = 0; i <= count; i++)
                {
                    TControl control = Container.get_Controls(i);
                    if (((control.ControlStyle & TControlStyle.csActionClient) != 0) && control.Visible)
                    {
                        control.InitiateAction();
                    }
                    if (control is TWinControl)
                    {
                        InitiateChildActions(control as TWinControl);
                    }
                }
            }
        }

        /// <summary>
        /// False for a null control, so ActionExecute can pass an empty ActiveControl.
        /// </summary>
        private static bool ExecuteControlAction([In] ref ActionExecuteLocals Data, TControl Control)
        {
            bool Result;
            if ((Control != null) && Control.ExecuteAction(Data.Action))
            {
                Result = true;
            }
            else
            {
                Result = false;
            }
            return Result;
        }

        /// <summary>
        /// Depth-first search of a showing container: a visible control that handles the action
        /// stops the search, otherwise windowed children are searched in turn.
        /// </summary>
        private static bool ExecuteChildAction([In] ref ActionExecuteLocals Data, TWinControl Container)
        {
            if (Container.Showing)
            {
                int count = Container.ControlCount - 1;
                for (int i = 0; i <= count; i++)
                {
                    TControl control = Container.get_Controls(i);
                    if ((control.Visible && ExecuteControlAction(ref Data, control)) || ((control is TWinControl) && ExecuteChildAction(ref Data, control as TWinControl)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// False for a null control, so ActionUpdate can pass an empty ActiveControl.
        /// </summary>
        private static bool UpdateControlAction([In] ref ActionUpdateLocals Data, TControl Control)
        {
            bool Result;
            if ((Control != null) && Control.UpdateAction(Data.Action))
            {
                Result = true;
            }
            else
            {
                Result = false;
            }
            return Result;
        }

        /// <summary>
        /// Same search as ExecuteChildAction, for action updates.
        /// </summary>
        private static bool UpdateChildAction([In] ref ActionUpdateLocals Data, TWinControl Container)
        {
            if (Container.Showing)
            {
                int count = Container.ControlCount - 1;
                for (int i = 0; i <= count; i++)
                {
                    TControl control = Container.get_Controls(i);
                    if ((control.Visible && UpdateControlAction(ref Data, control)) || ((control is TWinControl) && UpdateChildAction(ref Data, control as TWinControl)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Searches the components owned by Owner: action lists are asked directly, any other
        /// component is searched for action lists it owns in turn. Stops at the first match.
        /// </summary>
        private static bool IsActionListShortCut([In] ref TWMKey Message, [In] Component Owner)
        {
            Component component;
            bool Result = false;
            int i = 0;
            int count = TComponentHelper.get_ComponentCount(Owner) - 1;
            while (i <= count)
            {
                component = TComponentHelper.get_Components(Owner, i);
                if (component is TCustomActionList)
                {
                    if ((component as TCustomActionList).IsShortCut(ref Message))
                    {
                        Result = true;
                        break;
                    }
                }
                else
                {
                    Result = IsActionListShortCut(ref Message, component);
                    if (Result)
                    {
                        break;
                    }
                }
                i++;
            }
            return Result;
        }

        /// <summary>
        /// The CreateNew form of the constructor: sets up defaults through InitializeNewForm
        /// without any further loading.
        /// </summary>
        [TIdentifier("CreateNew")]
        public TCustomForm(Component AOwner, [Optional, DefaultParameterValue(0)] int Dummy, [In, Optional, DefaultParameterValue(TCustomForm.CreateNewMarker.Default)] CreateNewMarker Marker) : base(AOwner)
        {
            this.InitializeNewForm();
        }

        /// <summary>
        /// Tears the form down once. The global name-space writer lock is taken only if this call
        /// starts the destruction, and released only in that case. Order: forget the form in focus
        /// history and fixups, hide it (MDI children stay), raise OnDestroy, unmerge the menu,
        /// destroy the window, unregister from Screen, free owned objects, then the base teardown.
        /// </summary>
        public override void Dispose()
        {
            if (!this.Disposed_)
            {
                bool lockTaken = false;
                if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDestroying) == 0)
                {
                    lockTaken = true;
                    Classes.GlobalNameSpace.AcquireWriterLock(int.MaxValue);
                    this.Destroying();
                }
                try
                {
                    Forms.Screen.FSaveFocusedList.Remove(this);
                    Classes.RemoveFixupReferences(this, "");
                    if (this.FOleForm != null)
                    {
                        this.FOleForm.OnDestroy();
                    }
                    if (this.FormStyle != TFormStyle.fsMDIChild)
                    {
                        this.Hide();
                    }
                    this.DoDestroy();
                    this.MergeMenu(false);
                    if (this.HandleAllocated())
                    {
                        this.DestroyWindowHandle();
                    }
                    Forms.Screen.RemoveForm(this);
                    object canvas = this.FCanvas;
                    SysUtils.FreeAndNil(ref canvas);
                    this.FCanvas = canvas as TControlCanvas;
                    object icon = this.FIcon;
                    SysUtils.FreeAndNil(ref icon);
                    this.FIcon = icon as TIcon;
                    object popupChildren = this.FPopupChildren;
                    SysUtils.FreeAndNil(ref popupChildren);
                    this.FPopupChildren = popupChildren as TList;
                    object recreateChildren = this.FRecreateChildren;
                    SysUtils.FreeAndNil(ref recreateChildren);
                    this.FRecreateChildren = recreateChildren as TList;
                    object glassFrame = this.FGlassFrame;
                    SysUtils.FreeAndNil(ref glassFrame);
                    this.FGlassFrame = glassFrame as TGlassFrame;
                    base.Dispose();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Classes.GlobalNameSpace.ReleaseWriterLock();
                    }
                }
                this.Disposed_ = true;
            }
        }

        /// <summary>
        /// After the base lookup fails, the form answers for any type it is assignable to, and then
        /// asks the designer if there is one.
        /// </summary>
        protected override object GetService(System.Type AType)
        {
            object service = base.GetService(AType);
            if (service == null)
            {
                if (AType.IsAssignableFrom(this.GetType()))
                {
                    service = this;
                }
                else if (this.FDesigner != null)
                {
                    service = this.FDesigner.GetService(AType);
                }
            }
            return service;
        }

        /// <summary>
        /// Runs nested activation through the active control chain before raising OnActivate.
        /// </summary>
        protected internal virtual void Activate()
        {
            Forms.DoNestedActivation(0xb000, this.ActiveControl, this);
            if (this.FOnActivate != null)
            {
                this.FOnActivate(this);
            }
        }

        /// <summary>
        /// Empty hook called by SetActiveControl after the active control changes outside loading.
        /// </summary>
        protected internal virtual void ActiveChanged()
        {
        }

        /// <summary>
        /// After aligning controls, the MDI client is placed into the space left over, at the
        /// bottom of the Z order (1) without activation; an MDI frame then invalidates the client
        /// so its background repaints.
        /// </summary>
        protected internal override void AlignControls(TControl AControl, ref TRect Rect)
        {
            base.AlignControls(AControl, ref Rect);
            if (this.ClientHandle != IntPtr.Zero)
            {
                Windows.SetWindowPos(this.ClientHandle, (IntPtr) 1, Rect.Left, Rect.Top, Rect.Right - Rect.Left, Rect.Bottom - Rect.Top, 0x14);
                TRect rect;
                if ((this.FormStyle == TFormStyle.fsMDIForm) && ((int) Windows.GetClientRect(this.ClientHandle, out rect) != 0))
                {
                    Windows.InvalidateRect(this.ClientHandle, IntPtr.Zero, (LongBool) (-1));
                }
            }
        }

        protected internal override void BeginAutoDrag()
        {
        }

        /// <summary>
        /// Scales scroll bars, child controls, the stored client size, font size and constraints by
        /// M/D. Example: M 120, D 96 turns a client width of 400 into 500.
        /// </summary>
        protected internal override void ChangeScale(int M, int D)
        {
            this.ScaleScrollBars(M, D);
            this.ScaleControls(M, D);
            if (this.IsClientSizeStored())
            {
                // The height is read before the width is set, so the value scaled is the height as
                // it was before the width changed.
                int clientHeight = this.ClientHeight;
                this.ClientWidth = Windows.MulDiv(this.ClientWidth, M, D);
                this.ClientHeight = Windows.MulDiv(clientHeight, M, D);
            }
            this.Font.Size = Windows.MulDiv(this.Font.Size, M, D);
            this.ScaleConstraints(M, D);
        }

        /// <summary>
        /// Runs when ShowModal's loop sees a ModalResult. A refused CloseQuery or a caNone action
        /// resets ModalResult to zero so the loop goes on; caFree posts a release; caHide and
        /// caMinimize leave it so the loop ends. An exception also resets it before being reported.
        /// </summary>
        protected internal void CloseModal()
        {
            try
            {
                TCloseAction closeAction = TCloseAction.caNone;
                if (this.CloseQuery())
                {
                    closeAction = TCloseAction.caHide;
                    this.DoClose(ref closeAction);
                }
                switch (closeAction)
                {
                    case TCloseAction.caNone:
                        this.ModalResult = (TModalResult) 0;
                        break;

                    case TCloseAction.caFree:
                        this.Release();
                        break;
                }
            }
            catch (System.Exception exception)
            {
                object wrappedException = (exception is RuntimeWrappedException) ? ((RuntimeWrappedException) exception).WrappedException : exception;
                Elrevia.Delphi.Units.System.CurrentException = wrappedException;
                this.ModalResult = (TModalResult) 0;
                Forms.Application.HandleException(this);
                Elrevia.Delphi.Units.System.CurrentException = null;
            }
        }

        /// <summary>
        /// Builds the window parameters: for a top-level form it chooses the owner window from the
        /// popup mode and remembers it; then it adds class and border styles, default position and
        /// size, the initial window state, MDI child handling and the app-window style.
        /// </summary>
        protected internal override void CreateParams(ref TCreateParams Params)
        {
            base.CreateParams(ref Params);
            this.InitAlphaBlending(ref Params);
            TFormBorderStyle fBorderStyle;
            if ((this.Parent == null) && (this.ParentWindow == IntPtr.Zero))
            {
                TCustomForm popupParent = null;
                TPopupMode pmAuto;
                // Effective popup mode: design always uses explicit; a modal form with pmNone is
                // treated as pmAuto; a normal form uses its own setting; stay-on-top and MDI forms
                // use pmNone.
                if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0)
                {
                    pmAuto = TPopupMode.pmExplicit;
                }
                else if (((this.FormState & TFormState.fsModal) != 0) && (this.FPopupMode == TPopupMode.pmNone))
                {
                    pmAuto = TPopupMode.pmAuto;
                }
                else if (this.FormStyle == TFormStyle.fsNormal)
                {
                    pmAuto = this.FPopupMode;
                }
                else
                {
                    pmAuto = TPopupMode.pmNone;
                }
                // The owner is chosen only once; a rebuild reuses the remembered owner window or
                // owner form below.
                if ((this.FInternalPopupParent == null) && (this.FInternalPopupParentWnd == IntPtr.Zero))
                {
                    switch (pmAuto)
                    {
                        case TPopupMode.pmNone:
                            // With the main form on the taskbar, the main form gets no owner and
                            // other forms are owned by the main form's window, registering as its
                            // popup children. Otherwise the owner is the hidden application
                            // window.
                            if (Forms.Application.MainFormOnTaskBar)
                            {
                                if (this.FCreatingMainForm || object.Equals(this, Forms.Application.MainForm))
                                {
                                    Params.WndParent = IntPtr.Zero;
                                    break;
                                }
                                if ((Forms.Application.MainForm != null) && Forms.Application.MainForm.HandleAllocated())
                                {
                                    Params.WndParent = Forms.Application.MainFormHandle;
                                    if (Params.WndParent == Forms.Application.MainForm.Handle)
                                    {
                                        if (Forms.Application.MainForm.PopupChildren.IndexOf(this) < 0)
                                        {
                                            Forms.Application.MainForm.PopupChildren.Add(this);
                                        }
                                        this.FreeNotification(Forms.Application.MainForm);
                                    }
                                    break;
                                }
                                Params.WndParent = Forms.Application.Handle;
                                break;
                            }
                            Params.WndParent = Forms.Application.Handle;
                            break;

                        case TPopupMode.pmAuto:
                            // pmAuto owns the form by the active form, unless that window is
                            // minimized, hidden or disabled; a tool-window owner is replaced by
                            // its nearest non-tool-window parent.
                            Params.WndParent = Forms.Application.ActiveFormHandle;
                            if (Params.WndParent != IntPtr.Zero)
                            {
                                if (((int) Windows.IsIconic(Params.WndParent) != 0) || ((int) Windows.IsWindowVisible(Params.WndParent) == 0) || ((int) Windows.IsWindowEnabled(Params.WndParent) == 0))
                                {
                                    Params.WndParent = IntPtr.Zero;
                                }
                            }
                            if ((Params.WndParent != IntPtr.Zero) && (((long) Windows.GetWindowLong(Params.WndParent, -20) & 0x80L) == 0x80L))
                            {
                                Params.WndParent = Forms.GetNonToolWindowPopupParent(Params.WndParent);
                            }
                            if ((Params.WndParent != IntPtr.Zero) && (Forms.Screen.ActiveForm != null) && (Forms.Screen.ActiveForm.WindowHandle == Params.WndParent))
                            {
                                popupParent = Forms.Screen.ActiveForm;
                            }
                            else if (Params.WndParent == IntPtr.Zero)
                            {
                                if (Forms.Application.MainFormOnTaskBar)
                                {
                                    if (this.FCreatingMainForm || object.Equals(this, Forms.Application.MainForm))
                                    {
                                        Params.WndParent = IntPtr.Zero;
                                        break;
                                    }
                                    if ((Forms.Application.MainForm != null) && Forms.Application.MainForm.HandleAllocated())
                                    {
                                        Params.WndParent = Forms.Application.MainFormHandle;
                                        if (Params.WndParent == Forms.Application.MainForm.Handle)
                                        {
                                            if (Forms.Application.MainForm.PopupChildren.IndexOf(this) < 0)
                                            {
                                                Forms.Application.MainForm.PopupChildren.Add(this);
                                            }
                                            this.FreeNotification(Forms.Application.MainForm);
                                        }
                                        break;
                                    }
                                    Params.WndParent = Forms.Application.Handle;
                                    break;
                                }
                                Params.WndParent = Forms.Application.Handle;
                            }
                            break;

                        case TPopupMode.pmExplicit:
                            // pmExplicit uses PopupParent at run time, otherwise the main form's
                            // window; if neither exists the application window is used.
                            if ((this.FPopupParent != null) && ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0))
                            {
                                Params.WndParent = this.FPopupParent.Handle;
                                popupParent = this.FPopupParent;
                            }
                            else
                            {
                                Params.WndParent = Forms.Application.MainFormHandle;
                            }
                            if ((Params.WndParent != IntPtr.Zero) && (Forms.Application.MainForm != null) && (Forms.Application.MainForm.WindowHandle == Params.WndParent))
                            {
                                popupParent = Forms.Application.MainForm;
                            }
                            else if (Params.WndParent == IntPtr.Zero)
                            {
                                Params.WndParent = Forms.Application.Handle;
                            }
                            break;
                    }
                }
                else if (this.FInternalPopupParentWnd != IntPtr.Zero)
                {
                    Params.WndParent = this.FInternalPopupParentWnd;
                }
                else
                {
                    popupParent = this.FInternalPopupParent;
                    Params.WndParent = this.FInternalPopupParent.Handle;
                }
                // An owner form lists this form as a popup child and watches it; a raw owner
                // window other than the application window is remembered instead.
                if (popupParent != null)
                {
                    if (popupParent.PopupChildren.IndexOf(this) < 0)
                    {
                        popupParent.PopupChildren.Add(this);
                    }
                    this.FreeNotification(popupParent);
                    this.FInternalPopupParent = popupParent;
                }
                else if (Params.WndParent != Forms.Application.Handle)
                {
                    this.FInternalPopupParentWnd = Params.WndParent;
                }
                // Clears the child-window bit and the two caption-button bits; GetBorderIconStyles
                // sets the button bits again below.
                Params.Style &= 0xbffcffff;
            }
            // Class style 8 makes the window receive double-click messages.
            Params.WindowClass.style = 8;
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) && (this.Parent == null))
            {
                // A top-level form in design gets the standard overlapped-window style and skips
                // the rest.
                Params.Style |= 0xcf0000;
                return;
            }
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0) || (this.Parent == null))
            {
                if ((this.FPosition == TPosition.poDefault) || (this.FPosition == TPosition.poDefaultPosOnly))
                {
                    // int.MinValue is CW_USEDEFAULT, so Windows picks the position.
                    Params.X = int.MinValue;
                    Params.Y = int.MinValue;
                }
            }
            this.GetBorderStyles(ref Params.Style, ref Params.ExStyle, ref Params.WindowClass.style);
            fBorderStyle = this.FBorderStyle;
            if (this.FormStyle == TFormStyle.fsMDIChild)
            {
                // An MDI child needs a sizeable frame, so bsNone and bsDialog count as bsSizeable
                // here.
                if (fBorderStyle == TFormBorderStyle.bsNone || fBorderStyle == TFormBorderStyle.bsDialog)
                {
                    fBorderStyle = TFormBorderStyle.bsSizeable;
                }
            }
            if (((fBorderStyle == TFormBorderStyle.bsSizeable) || (fBorderStyle == TFormBorderStyle.bsSizeToolWin)) && (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0) || (this.Parent == null)) && ((this.FPosition == TPosition.poDefault) || (this.FPosition == TPosition.poDefaultSizeOnly)))
            {
                // A sizeable form with a default size lets Windows pick the size as well.
                Params.Width = int.MinValue;
                Params.Height = int.MinValue;
            }
            if ((fBorderStyle == TFormBorderStyle.bsNone) || (fBorderStyle == TFormBorderStyle.bsSingle) || (fBorderStyle == TFormBorderStyle.bsSizeable))
            {
                if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
                {
                    if (this.FWindowState == TWindowState.wsMinimized)
                    {
                        // The main form being created with the main form on the taskbar leaves
                        // minimizing to the application; other forms are created with the
                        // minimized or maximized style bit.
                        if (Forms.Application.MainFormOnTaskBar && this.FCreatingMainForm)
                        {
                            Forms.Application.FInitialMainFormState = TWindowState.wsMinimized;
                        }
                        else
                        {
                            Params.Style |= 0x20000000;
                        }
                    }
                    else if (this.FWindowState == TWindowState.wsMaximized)
                    {
                        Params.Style |= 0x1000000;
                    }
                }
            }
            else
            {
                // Dialog and tool-window borders cannot be minimized or maximized, so the state is
                // reset to normal.
                this.FWindowState = TWindowState.wsNormal;
            }
            if ((TComponentHelper.get_ComponentState(this) & TComponentState.csInline) != 0)
            {
                // An inline (frame-like) form loses its caption.
                Params.Style &= 0xff3fffff;
            }
            if (this.FormStyle == TFormStyle.fsMDIChild)
            {
                // An MDI child's messages must go through the MDI child default procedure.
                Params.WndProc = new TFNWndProc(Windows.DefMDIChildProc);
            }
            this.GetBorderIconStyles(ref Params.Style, ref Params.ExStyle);
            if (Forms.Application.MainFormOnTaskBar)
            {
                // The main form (while being created, in design or when rebuilt) is marked as an
                // app window so it appears on the taskbar.
                if (this.FCreatingMainForm || ((((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) || ((this.ControlState & TControlState.csRecreating) != 0)) && ((this.FormStyle != TFormStyle.fsMDIChild) && object.Equals(this, Forms.Application.MainForm))))
                {
                    Params.ExStyle |= 0x40000;
                }
            }
        }

        /// <summary>
        /// After the base window exists: sets the icon, creates and subclasses the MDI client for
        /// an MDI frame or moves a stay-on-top form to the top of the Z order, rebuilds popup
        /// children destroyed with the old window, tells recorded popup controls the new handle,
        /// and reapplies the glass frame outside loading.
        /// </summary>
        [UIPermission(SecurityAction.LinkDemand, Window=UIPermissionWindow.AllWindows)]
        protected internal override void CreateWnd()
        {
            base.CreateWnd();
            if (Controls.NewStyleControls)
            {
                if (this.BorderStyle != TFormBorderStyle.bsDialog)
                {
                    Windows.SendMessage(this.Handle, 0x80, (IntPtr) 1, this.GetIconHandle());
                }
                else
                {
                    Windows.SendMessage(this.Handle, 0x80, (IntPtr) 1, IntPtr.Zero);
                }
            }
            if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
            {
                switch (this.FormStyle)
                {
                    case TFormStyle.fsMDIForm:
                    {
                        tagCLIENTCREATESTRUCT cs = new tagCLIENTCREATESTRUCT();
                        // MDI children get command IDs from 0xff00 upward, and the Window menu (if
                        // any) lists them.
                        cs.idFirstChild = 0xff00;
                        cs.hWindowMenu = IntPtr.Zero;
                        if (this.FWindowMenu != null)
                        {
                            cs.hWindowMenu = this.FWindowMenu.Handle;
                        }
                        this.FClientHandle = new TMDIClientWrapper(this.FHandle);
                        this.FClientHandle.Handle = Windows.CreateWindowEx(0x200, "MDICLIENT", "", 0x56330001, 0, 0, this.ClientWidth, this.ClientHeight, this.Handle, IntPtr.Zero, WinUtils.HInstance(), ref cs);
                        // The client is subclassed with ClientWndProc; the previous procedure is
                        // kept in FDefClientProc so unhandled messages still reach it.
                        this.FClientHandle.FObjInstance = WinUtils.MakeObjectInstance(new TWndMethod(this.ClientWndProc));
                        this.FDefClientProc = Windows.SetWindowLong(this.ClientHandle, -4, this.FClientHandle.FObjInstance);
                        break;
                    }
                    case TFormStyle.fsStayOnTop:
                        Windows.SetWindowPos(this.Handle, (IntPtr) (-1), 0, 0, 0, 0, 0x13);
                        break;
                }
            }
            if (this.FRecreateChildren != null)
            {
                int count = this.FRecreateChildren.Count - 1;
                for (int i = 0; i <= count; i++)
                {
                    (this.FRecreateChildren[i] as TCustomForm).UpdateControlState();
                }
                this.FRecreateChildren.Clear();
            }
            TPopupWnd[] fPopupWnds = this.FPopupWnds;
            int popupCount = ((fPopupWnds == null) ? 0 : fPopupWnds.Length) - 1;
            for (int i = 0; i <= popupCount; i++)
            {
                // Each recorded control window receives the popup ID and the new window handle.
                Windows.SendMessage(this.FPopupWnds[i].ControlWnd, 0xb049, (IntPtr) this.FPopupWnds[i].ID, this.WindowHandle);
            }
            this.FPopupWnds = new TPopupWnd[0];
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0) && this.FGlassFrame.FrameExtended())
            {
                this.UpdateGlassFrame(null);
            }
        }

        /// <summary>
        /// Runs nested deactivation through the active control chain before raising OnDeactivate.
        /// </summary>
        protected internal virtual void Deactivate()
        {
            Forms.DoNestedActivation(0xb001, this.ActiveControl, this);
            if (this.FOnDeactivate != null)
            {
                this.FOnDeactivate(this);
            }
        }

        /// <summary>
        /// PixelsPerInch is only written; TextHeight is read and written; IgnoreFontProperty and
        /// OldCreateOrder are only read, so old streams still load. The first two apply only to
        /// forms, not to forms used as controls.
        /// </summary>
        protected internal override void DefineProperties(TFiler Filer)
        {
            base.DefineProperties(Filer);
            Filer.DefineProperty("PixelsPerInch", null, new TWriterProc(this.WritePixelsPerInch), !this.IsControl);
            Filer.DefineProperty("TextHeight", new TReaderProc(this.ReadTextHeight), new TWriterProc(this.WriteTextHeight), !this.IsControl);
            Filer.DefineProperty("IgnoreFontProperty", new TReaderProc(this.ReadIgnoreFontProperty), null, false);
            Filer.DefineProperty("OldCreateOrder", new TReaderProc(this.IgnoreIdent), null, false);
        }

        /// <summary>
        /// Destroys the windows of popup children first, passing on the recreating flag and adding
        /// them to the recreate list so CreateWnd rebuilds them; then every top-level window of
        /// this thread is passed to PopupWindowDestroyer with this window as owner and the
        /// recreating state.
        /// </summary>
        protected internal override void DestroyHandle()
        {
            if (this.WindowHandle != IntPtr.Zero)
            {
                bool recreating = (this.ControlState & TControlState.csRecreating) != 0;
                if (this.FPopupChildren != null)
                {
                    TList recreateChildren = this.GetRecreateChildren();
                    int count = this.FPopupChildren.Count - 1;
                    for (int i = 0; i <= count; i++)
                    {
                        if ((this.ControlState & TControlState.csRecreating) != 0)
                        {
                            (this.FPopupChildren[i] as TCustomForm).UpdateRecreatingFlag(true);
                        }
                        try
                        {
                            recreateChildren.Add(this.FPopupChildren[i]);
                            (this.FPopupChildren[i] as TCustomForm).DestroyHandle();
                        }
                        finally
                        {
                            if ((this.ControlState & TControlState.csRecreating) != 0)
                            {
                                (this.FPopupChildren[i] as TCustomForm).UpdateRecreatingFlag(false);
                            }
                        }
                    }
                    recreating = (this.ControlState & TControlState.csRecreating) != 0;
                }
                PopupWindowDestroyer Destroyer = new PopupWindowDestroyer();
                Destroyer.FOwner = this.WindowHandle;
                Windows.EnumThreadWindows(Windows.GetCurrentThreadId(), new TFNWndEnumProc(Destroyer.DestroyPopupWindow), (IntPtr) (recreating ? 1 : 0));
            }
            base.DestroyHandle();
        }

        /// <summary>
        /// A window the MDI client created is destroyed through the client (WM_MDIDESTROY); others
        /// the normal way. The MDI client handle is cleared either way.
        /// </summary>
        protected internal override void DestroyWindowHandle()
        {
            if ((this.FFormState & TFormState.fsCreatedMDIChild) != 0)
            {
                Windows.SendMessage(Forms.Application.MainForm.ClientHandle, 0x221, this.Handle, IntPtr.Zero);
            }
            else
            {
                base.DestroyWindowHandle();
            }
            if (this.FClientHandle != null)
            {
                this.FClientHandle.Handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Lets OnClose change the proposed close action.
        /// </summary>
        protected internal virtual void DoClose(ref TCloseAction Action)
        {
            if (this.FOnClose != null)
            {
                this.FOnClose(this, ref Action);
            }
        }

        /// <summary>
        /// Raises OnCreate. An exception goes to HandleCreateException and is rethrown if that
        /// returns false. A form flagged fsVisible is then shown.
        /// </summary>
        protected internal virtual void DoCreate()
        {
            if (this.FOnCreate != null)
            {
                try
                {
                    this.FOnCreate(this);
                }
                catch (System.Exception exception)
                {
                    object wrappedException = (exception is RuntimeWrappedException) ? ((RuntimeWrappedException) exception).WrappedException : exception;
                    Elrevia.Delphi.Units.System.CurrentException = wrappedException;
                    if (!this.HandleCreateException())
                    {
                        throw;
                    }
                    Elrevia.Delphi.Units.System.CurrentException = null;
                }
            }
            if ((this.FFormState & TFormState.fsVisible) != 0)
            {
                this.Visible = true;
            }
        }

        /// <summary>
        /// Raises OnDestroy; an exception is reported through the application rather than stopping
        /// the teardown.
        /// </summary>
        protected internal virtual void DoDestroy()
        {
            if (this.FOnDestroy != null)
            {
                try
                {
                    this.FOnDestroy(this);
                }
                catch (System.Exception exception)
                {
                    object wrappedException = (exception is RuntimeWrappedException) ? ((RuntimeWrappedException) exception).WrappedException : exception;
                    Elrevia.Delphi.Units.System.CurrentException = wrappedException;
                    Forms.Application.HandleException(this);
                    Elrevia.Delphi.Units.System.CurrentException = null;
                }
            }
        }

        protected internal virtual void DoHide()
        {
            if (this.FOnHide != null)
            {
                this.FOnHide(this);
            }
        }

        protected internal virtual void DoShow()
        {
            if (this.FOnShow != null)
            {
                this.FOnShow(this);
            }
        }

        /// <summary>
        /// Sets the caption-button bits from BorderIcons after clearing them. Allowed icons depend
        /// on the border: none for bsNone, system menu and help for dialogs, system menu for tool
        /// windows. Minimize and maximize boxes exist only on bsNone, bsSingle and bsSizeable
        /// borders, and an MDI child needs its system menu for them. Example: bsDialog with every
        /// icon keeps only the system menu and help.
        /// </summary>
        protected internal virtual void GetBorderIconStyles(ref uint Style, ref uint ExStyle)
        {
            Style &= 0xfff4ffff;
            ExStyle &= 0xfffffbff;
            TFormBorderStyle borderStyle = this.FBorderStyle;
            if (this.FormStyle == TFormStyle.fsMDIChild)
            {
                if ((borderStyle == TFormBorderStyle.bsNone) || (borderStyle == TFormBorderStyle.bsDialog))
                {
                    borderStyle = TFormBorderStyle.bsSizeable;
                }
            }
            TBorderIcons icons = this.FBorderIcons;
            switch (borderStyle)
            {
                case TFormBorderStyle.bsNone:
                    icons = 0;
                    break;

                case TFormBorderStyle.bsDialog:
                    icons &= TBorderIcons.biSystemMenu | TBorderIcons.biHelp;
                    break;

                case TFormBorderStyle.bsToolWindow:
                case TFormBorderStyle.bsSizeToolWin:
                    icons &= TBorderIcons.biSystemMenu;
                    break;
            }
            if ((borderStyle == TFormBorderStyle.bsNone) || (borderStyle == TFormBorderStyle.bsSingle) || (borderStyle == TFormBorderStyle.bsSizeable))
            {
                if ((this.FormStyle != TFormStyle.fsMDIChild) || ((icons & TBorderIcons.biSystemMenu) != 0))
                {
                    if ((icons & TBorderIcons.biMinimize) != 0)
                    {
                        Style |= 0x20000;
                    }
                    if ((icons & TBorderIcons.biMaximize) != 0)
                    {
                        Style |= 0x10000;
                    }
                }
            }
            if ((icons & TBorderIcons.biSystemMenu) != 0)
            {
                Style |= 0x80000;
            }
            if ((icons & TBorderIcons.biHelp) != 0)
            {
                ExStyle |= 0x400;
            }
        }

        /// <summary>
        /// Clears every style, extended-style and class-style bit the border styles use, then sets
        /// those for the effective border (an MDI child counts as sizeable).
        /// </summary>
        protected internal virtual void GetBorderStyles(ref uint Style, ref uint ExStyle, ref uint ClassStyle)
        {
            Style &= 0x7f3bff7f;
            ExStyle &= 0xfffffe7e;
            ClassStyle &= 0xffffd7ff;
            TFormBorderStyle borderStyle = this.FBorderStyle;
            if (this.FormStyle == TFormStyle.fsMDIChild)
            {
                if ((borderStyle == TFormBorderStyle.bsNone) || (borderStyle == TFormBorderStyle.bsDialog))
                {
                    borderStyle = TFormBorderStyle.bsSizeable;
                }
            }
            switch (borderStyle)
            {
                case TFormBorderStyle.bsNone:
                    // A borderless top-level form is a popup window; inside a parent it has no
                    // extra style.
                    if ((this.Parent == null) && (this.ParentWindow == IntPtr.Zero))
                    {
                        Style |= 0x80000000;
                    }
                    break;

                case TFormBorderStyle.bsSingle:
                case TFormBorderStyle.bsToolWindow:
                    Style |= 0xc00000;
                    break;

                case TFormBorderStyle.bsSizeable:
                case TFormBorderStyle.bsSizeToolWin:
                    Style |= 0xc40000;
                    break;

                case TFormBorderStyle.bsDialog:
                    // A dialog in an embedded designer gets a caption but not the popup bit.
                    if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) && (this.Parent != null))
                    {
                        Style |= 0xc00000;
                    }
                    else
                    {
                        Style |= 0x80000000 | 0xc00000;
                    }
                    ExStyle |= 1 | 0x100;
                    // Without new-style controls, dialogs use the older dialog-frame style bits as
                    // well.
                    if (!Controls.NewStyleControls)
                    {
                        Style |= 0x400000 | 0x80;
                    }
                    ClassStyle |= 8 | 0x800 | 0x2000;
                    break;
            }
            if ((borderStyle == TFormBorderStyle.bsToolWindow) || (borderStyle == TFormBorderStyle.bsSizeToolWin))
            {
                // Tool-window borders get the tool-window extended style, except on MDI children.
                if (this.FormStyle != TFormStyle.fsMDIChild)
                {
                    ExStyle |= 0x80;
                }
            }
        }

        /// <summary>
        /// For a minimized window the client size is worked out from Width and Height minus the
        /// frame that AdjustWindowRectEx gives for the current styles. Example: an adjusted rect of
        /// (-8, -31, 8, 8) means the client is Width - 16 by Height - 39.
        /// </summary>
        protected internal override TRect GetClientRect()
        {
            TRect rect;
            if ((int) Windows.IsIconic(this.Handle) != 0)
            {
                Windows.SetRect(out rect, 0, 0, 0, 0);
                Windows.AdjustWindowRectEx(ref rect, (uint) Windows.GetWindowLong(this.Handle, -16), (LongBool) ((this.Menu != null) ? -1 : 0), (uint) Windows.GetWindowLong(this.Handle, -20));
                Windows.SetRect(out rect, 0, 0, (this.Width - rect.Right) + rect.Left, (this.Height - rect.Bottom) + rect.Top);
            }
            else
            {
                rect = base.GetClientRect();
            }
            return rect;
        }

        /// <summary>
        /// A form floats when it has no host dock site and its floating dock-site class is its own
        /// class.
        /// </summary>
        protected internal override bool GetFloating()
        {
            return (this.HostDockSite == null) && object.Equals(this.FloatingDockSiteClass, this.ClassType());
        }

        /// <summary>
        /// The window's owner (GW_OWNER, 4), or zero when the form has no window.
        /// </summary>
        [return: THandle]
        protected internal virtual IntPtr GetOwnerWindow()
        {
            IntPtr ownerWindow;
            if (this.WindowHandle != IntPtr.Zero)
            {
                ownerWindow = Windows.GetWindow(this.WindowHandle, 4);
            }
            else
            {
                ownerWindow = IntPtr.Zero;
            }
            return ownerWindow;
        }

        /// <summary>
        /// Called when Control loses the focus or is being removed: a removed branch containing the
        /// focused control moves it to Control's parent, and an active control inside Control is
        /// cleared.
        /// </summary>
        [UIPermission(SecurityAction.LinkDemand, Window=UIPermissionWindow.AllWindows)]
        public void DefocusControl(TWinControl Control, bool Removing)
        {
            if (Removing && Control.ContainsControl(this.FFocusedControl))
            {
                this.FFocusedControl = Control.Parent;
            }
            if (Control.ContainsControl(this.FActiveControl))
            {
                this.SetActiveControl(null);
            }
        }

        /// <summary>
        /// A modal form only sets ModalResult to 2 and lets ShowModal's loop finish the close.
        /// Otherwise CloseQuery must agree, OnClose may change the proposed action, and any action
        /// but caNone on the main form ends the application.
        /// </summary>
        public void Close()
        {
            if ((this.FFormState & TFormState.fsModal) != 0)
            {
                this.ModalResult = (TModalResult) 2;
            }
            else if (this.CloseQuery())
            {
                TCloseAction closeAction;
                if (this.FormStyle == TFormStyle.fsMDIChild)
                {
                    if ((this.BorderIcons & TBorderIcons.biMinimize) != 0)
                    {
                        closeAction = TCloseAction.caMinimize;
                    }
                    else
                    {
                        closeAction = TCloseAction.caNone;
                    }
                }
                else
                {
                    closeAction = TCloseAction.caHide;
                }
                this.DoClose(ref closeAction);
                if (closeAction != TCloseAction.caNone)
                {
                    if (object.Equals(Forms.Application.MainForm, this))
                    {
                        Forms.Application.Terminate();
                    }
                    else if (closeAction == TCloseAction.caHide)
                    {
                        this.Hide();
                    }
                    else if (closeAction == TCloseAction.caMinimize)
                    {
                        this.WindowState = TWindowState.wsMinimized;
                    }
                    else
                    {
                        this.Release();
                    }
                }
            }
        }

        /// <summary>
        /// An MDI frame asks each MDI child first and refuses as soon as one refuses; then
        /// OnCloseQuery may refuse the form itself.
        /// </summary>
        public virtual bool CloseQuery()
        {
            bool canClose;
            if (this.FormStyle == TFormStyle.fsMDIForm)
            {
                int count = this.MDIChildCount - 1;
                for (int i = 0; i <= count; i++)
                {
                    if (!this.get_MDIChildren(i).CloseQuery())
                    {
                        return false;
                    }
                }
            }
            canClose = true;
            if (this.FOnCloseQuery != null)
            {
                this.FOnCloseQuery(this, ref canClose);
            }
            return canClose;
        }

        /// <summary>
        /// With an MDI client, messages go to DefFrameProc, except WM_SIZE (5), which goes to
        /// DefWindowProc so the frame procedure does not resize the client; AlignControls places it
        /// instead.
        /// </summary>
        public override void DefaultHandler(ref object Message)
        {
            if (this.ClientHandle != IntPtr.Zero)
            {
                TMessage message = Messages.UnwrapMessage(Message);
                if (message.Msg == 5)
                {
                    message.Result = Windows.DefWindowProc(this.Handle, (uint) message.Msg, message.WParam, message.LParam);
                }
                else
                {
                    message.Result = Windows.DefFrameProc(this.Handle, this.ClientHandle, (uint) message.Msg, message.WParam, message.LParam);
                }
            }
            else
            {
                base.DefaultHandler(ref Message);
            }
        }

        /// <summary>
        /// A form docked into a different host site while keeping the same parent gets a new
        /// window.
        /// </summary>
        public override void Dock(TWinControl NewDockSite, TRect ARect)
        {
            TWinControl parent = this.Parent;
            TWinControl hostDockSite = this.HostDockSite;
            base.Dock(NewDockSite, ARect);
            if ((this.Parent != null) && object.Equals(this.Parent, parent) && !object.Equals(hostDockSite, this.HostDockSite))
            {
                this.RecreateWnd();
            }
        }

        /// <summary>
        /// Sets the active control and, if the form was not active, focuses the form, which then
        /// focuses that control.
        /// </summary>
        [UIPermission(SecurityAction.LinkDemand, Window=UIPermissionWindow.AllWindows)]
        public void FocusControl(TWinControl Control)
        {
            bool wasActive = this.FActive;
            this.SetActiveControl(Control);
            if (!wasActive)
            {
                this.SetFocus();
            }
        }

        /// <summary>
        /// For the root, components that are not controls are reported too, so they are written to
        /// the stream.
        /// </summary>
        [UIPermission(SecurityAction.LinkDemand, Window=UIPermissionWindow.AllWindows)]
        protected internal override void GetChildren(TGetChildProc Proc, Component Root)
        {
            base.GetChildren(Proc, Root);
            if (object.Equals(Root, this))
            {
                int count = TComponentHelper.get_ComponentCount(this) - 1;
                for (int i = 0; i <= count; i++)
                {
                    Component comp = TComponentHelper.get_Components(this, i);
                    if (!(Elrevia.Delphi.Units.System.ServedByHelper(comp, typeof(TComponentHelper)) as IVclComponent).HasParent())
                    {
                        Proc(comp);
                    }
                }
            }
        }

        /// <summary>
        /// Paints the client area into a memory bitmap and copies it into a new TBitmap the caller
        /// owns. A window with a border style bit (0x800000) is painted one pixel up and left. The
        /// GDI objects are released in the finally block even if painting fails.
        /// </summary>
        public TBitmap GetFormImage()
        {
            TBitmap bitmap;
            int offset;
            if (((long) Windows.GetWindowLong(this.Handle, -16) & 0x800000L) != 0L)
            {
                offset = -1;
            }
            else
            {
                offset = 0;
            }
            IntPtr hDC = Windows.GetDC(IntPtr.Zero);
            IntPtr hObject = Windows.CreateCompatibleBitmap(hDC, this.ClientWidth, this.ClientHeight);
            Windows.ReleaseDC(IntPtr.Zero, hDC);
            IntPtr destDC = Windows.CreateCompatibleDC(IntPtr.Zero);
            IntPtr hGdiObj = Windows.SelectObject(destDC, hObject);
            try
            {
                this.PaintTo(destDC, offset, offset);
                bitmap = new TBitmap();
                bitmap.Width = this.ClientWidth;
                bitmap.Height = this.ClientHeight;
                Windows.BitBlt(bitmap.Canvas.Handle, 0, 0, this.ClientWidth, this.ClientHeight, destDC, 0, 0, 0xcc0020);
            }
            finally
            {
                Windows.SelectObject(destDC, hGdiObj);
                Windows.DeleteDC(destDC);
                Windows.DeleteObject(hObject);
            }
            return bitmap;
        }

        /// <summary>
        /// The designer is returned only while the form is being designed.
        /// </summary>
        public override IDesignerNotify GetRootDesigner()
        {
            IDesignerNotify Result;
            if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0 && this.FDesigner != null)
            {
                Result = this.FDesigner;
            }
            else
            {
                Result = null;
            }
            return Result;
        }

        public void Hide()
        {
            this.Visible = false;
        }

        /// <summary>
        /// OnShortCut may claim the key first; otherwise the form's menu (if attached to a window)
        /// and then the owned action lists are asked.
        /// </summary>
        [UIPermission(SecurityAction.LinkDemand, Window=UIPermissionWindow.AllWindows)]
        public virtual bool IsShortCut(ref TWMKey Message)
        {
            bool handled = false;
            if (this.FOnShortCut != null)
            {
                this.FOnShortCut(ref Message, ref handled);
            }
            if (!handled && ((this.Menu == null) || (this.Menu.WindowHandle == IntPtr.Zero) || !this.Menu.IsShortCut(ref Message)) && !IsActionListShortCut(ref Message, this))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Moves the form onto a monitor (its own when none is given) without resizing. Example:
        /// monitor x 0..1920, form Left 1700 and 400 wide: left becomes 1520. A form larger than
        /// the monitor ends up aligned to its left and top edges.
        /// </summary>
        public void MakeFullyVisible([Optional, DefaultParameterValue(null)] TMonitor AMonitor)
        {
            if (AMonitor == null)
            {
                AMonitor = this.Monitor;
            }
            int left = this.Left;
            int top = this.Top;
            if ((this.Left + this.Width) > (AMonitor.Left + AMonitor.Width))
            {
                left = (AMonitor.Left + AMonitor.Width) - this.Width;
            }
            if (this.Left < AMonitor.Left)
            {
                left = AMonitor.Left;
            }
            if ((this.Top + this.Height) > (AMonitor.Top + AMonitor.Height))
            {
                top = (AMonitor.Top + AMonitor.Height) - this.Height;
            }
            if (this.Top < AMonitor.Top)
            {
                top = AMonitor.Top;
            }
            this.SetBounds(left, top, this.Width, this.Height);
        }

        /// <summary>
        /// Wheel input goes to the focused control when there is one.
        /// </summary>
        public override void MouseWheelHandler(ref TMessage Message)
        {
            if (this.FFocusedControl != null)
            {
                Message.Result = this.FFocusedControl.Perform(0xb043, Message.WParam, Message.LParam);
            }
            else
            {
                base.MouseWheelHandler(ref Message);
            }
        }

        /// <summary>
        /// Makes the form owned by the given window: the raw owner replaces any owner form, and the
        /// window is rebuilt or its state updated so CreateParams uses it.
        /// </summary>
        public void RecreateAsPopup([THandle] IntPtr AWindowHandle)
        {
            this.FInternalPopupParentWnd = AWindowHandle;
            this.FInternalPopupParent = null;
            if (this.HandleAllocated())
            {
                this.RecreateWnd();
            }
            else
            {
                this.UpdateControlState();
            }
        }

        /// <summary>
        /// Posts the release message handled by CMRelease, so the form is freed after the current
        /// handlers return.
        /// </summary>
        public void Release()
        {
            Windows.PostMessage(this.Handle, 0xb021, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Tells the active control of an active form to cancel any mouse mode; an MDI frame passes
        /// the request on to its active child.
        /// </summary>
        public void SendCancelMode(TControl Sender)
        {
            if (this.Active && (this.ActiveControl != null))
            {
                TCMCancelMode Message = new TCMCancelMode();
                Message.Sender = Sender;
                this.ActiveControl.Perform(0xb104, IntPtr.Zero, Message.OriginalMessage.LParam);
                object messageObj = Message;
                SysUtils.FreeAndNil(ref messageObj);
                Message = messageObj as TCMCancelMode;
            }
            if ((this.FormStyle == TFormStyle.fsMDIForm) && (this.ActiveMDIChild != null))
            {
                this.ActiveMDIChild.SendCancelMode(Sender);
            }
        }

        /// <summary>
        /// Focuses an inactive form. A hidden or disabled form throws, except in design when it has
        /// a window.
        /// </summary>
        [UIPermission(SecurityAction.LinkDemand, Window=UIPermissionWindow.AllWindows)]
        public override void SetFocus()
        {
            if (!this.FActive)
            {
                if (!this.Visible || !this.Enabled)
                {
                    if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0) || !this.HandleAllocated())
                    {
                        throw new EInvalidOperation(Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:SCannotFocus"));
                    }
                }
                this.SetWindowFocus();
            }
        }

        /// <summary>
        /// Records Control as focused: updates the active control (not in design), moves this form
        /// to the front of Screen's lists, deactivates the previously focused form and activates
        /// this one, then sends exit messages up and enter messages down the parent chain. Returns
        /// false if the control is already being focused or any message fails.
        /// </summary>
        [UIPermission(SecurityAction.InheritanceDemand, Window=UIPermissionWindow.AllWindows), UIPermission(SecurityAction.LinkDemand, Window=UIPermissionWindow.AllWindows)]
        public virtual bool SetFocusedControl(TWinControl Control)
        {
            bool Result = false;
            Forms.FocusCount++;
            if (this.FDesigner == null)
            {
                if (!object.Equals(Control, this))
                {
                    this.FActiveControl = Control;
                }
                else
                {
                    this.FActiveControl = null;
                }
            }
            Forms.Screen.FActiveControl = Control;
            Forms.Screen.FActiveCustomForm = this;
            Forms.Screen.FCustomForms.Remove(this);
            Forms.Screen.FCustomForms.Insert(0, this);
            if (this is TForm)
            {
                Forms.Screen.FActiveForm = this as TForm;
                Forms.Screen.FForms.Remove(this);
                Forms.Screen.FForms.Insert(0, this);
            }
            else
            {
                Forms.Screen.FActiveForm = null;
            }
            // The csFocusing flag stops a re-entrant call for the same control; such a call
            // returns false.
            if ((Control.ControlState & TControlState.csFocusing) == 0)
            {
                IntPtr focusedForm;
                Control.ControlState |= TControlState.csFocusing;
                try
                {
                    if (!object.Equals(Forms.Screen.FFocusedForm, this))
                    {
                        if (Forms.Screen.FFocusedForm != null)
                        {
                            focusedForm = Forms.Screen.FFocusedForm.Handle;
                            Forms.Screen.FFocusedForm = null;
                            if (!Forms.SendFocusMessage(focusedForm, 0xb001))
                            {
                                Elrevia.Delphi.Units.System.CurrentException = null;
                                return false;
                            }
                        }
                        Forms.Screen.FFocusedForm = this;
                        if (!Forms.SendFocusMessage(this.Handle, 0xb000))
                        {
                            Elrevia.Delphi.Units.System.CurrentException = null;
                            return false;
                        }
                    }
                    if (this.FFocusedControl == null)
                    {
                        this.FFocusedControl = this;
                    }
                    if (!object.Equals(this.FFocusedControl, Control))
                    {
                        // Example chain Form > Panel > Edit with focus on Panel, then Button on
                        // Form: Panel gets an exit and FFocusedControl becomes Form; then Button,
                        // whose parent is Form, gets an enter.
                        while ((this.FFocusedControl != null) && !this.FFocusedControl.ContainsControl(Control))
                        {
                            focusedForm = this.FFocusedControl.Handle;
                            this.FFocusedControl = this.FFocusedControl.Parent;
                            if (!Forms.SendFocusMessage(focusedForm, 0xb01b))
                            {
                                Elrevia.Delphi.Units.System.CurrentException = null;
                                return false;
                            }
                        }
                        while (!object.Equals(this.FFocusedControl, Control))
                        {
                            TWinControl parent = Control;
                            while (!object.Equals(parent.Parent, this.FFocusedControl))
                            {
                                parent = parent.Parent;
                            }
                            this.FFocusedControl = parent;
                            if (!Forms.SendFocusMessage(parent.Handle, 0xb01a))
                            {
                                Elrevia.Delphi.Units.System.CurrentException = null;
                                return false;
                            }
                        }
                        // Each scrolling parent above the control scrolls it into view, from the
                        // nearest outward.
                        TWinControl control = Control.Parent;
                        if (((TComponentHelper.get_ComponentState(Control) & TComponentState.csDesigning) == 0) && (control != null))
                        {
                            do
                            {
                                if (control is TScrollingWinControl)
                                {
                                    (control as TScrollingWinControl).AutoScrollInView(Control);
                                }
                                control = control.Parent;
                            }
                            while (control != null);
                        }
                        this.FocusChanged(Control);
                        if ((this.FActiveOleControl != null) && !object.Equals(this.FActiveOleControl, Control))
                        {
                            this.FActiveOleControl.Perform(0xb02a, IntPtr.Zero, IntPtr.Zero);
                        }
                    }
                }
                finally
                {
                    Control.ControlState &= ~TControlState.csFocusing;
                }
                Forms.Screen.UpdateLastActive();
                Result = true;
            }
            return Result;
        }

        /// <summary>
        /// Brings the form to the front after making it visible.
        /// </summary>
        public void Show()
        {
            this.Visible = true;
            this.BringToFront();
        }

        public virtual bool WantChildKey(TControl Child, ref TMessage Message)
        {
            return false;
        }

        /// <summary>
        /// At run time on a showing form, updates the form's action, the actions of visible
        /// top-level menu items, then those of visible child controls.
        /// </summary>
        protected internal virtual void UpdateActions()
        {
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0) && this.Showing)
            {
                this.InitiateAction();
                if (this.Menu != null)
                {
                    int count = this.Menu.Items.Count - 1;
                    for (int i = 0; i <= count; i++)
                    {
                        TMenuItem item = this.Menu.Items[i];
                        if (item.Visible)
                        {
                            item.InitiateAction();
                        }
                    }
                }
                InitiateChildActions(this);
            }
        }

        /// <summary>
        /// Reads the window's placement and sets the stored state: minimized (2), maximized (3) or
        /// normal otherwise.
        /// </summary>
        protected internal void UpdateWindowState()
        {
            tagWINDOWPLACEMENT lpwndpl = new tagWINDOWPLACEMENT();
            if (this.HandleAllocated())
            {
                lpwndpl.length = (uint) Marshal.SizeOf(typeof(tagWINDOWPLACEMENT));
                Windows.GetWindowPlacement(this.Handle, out lpwndpl);
                switch (lpwndpl.showCmd)
                {
                    case 2:
                        this.FWindowState = TWindowState.wsMinimized;
                        break;

                    case 3:
                        this.FWindowState = TWindowState.wsMaximized;
                        break;

                    default:
                        this.FWindowState = TWindowState.wsNormal;
                        break;
                }
            }
        }

        /// <summary>
        /// Reports the OnCreate exception and returns true so DoCreate does not rethrow it.
        /// </summary>
        protected internal virtual bool HandleCreateException()
        {
            Forms.Application.HandleException(this);
            return true;
        }

        /// <summary>
        /// Sets a new form's defaults: 320 x 240 at (0, 0), small icon size, default-position
        /// placement, sizeable border with all three standard icons, scaled at the current screen
        /// DPI, fully opaque, snap buffer 10, hidden, and registered with Screen.
        /// </summary>
        protected internal virtual void InitializeNewForm()
        {
            this.ControlStyle = (TControlStyle.csAcceptsControls | TControlStyle.csCaptureMouse) | (TControlStyle.csClickEvents | TControlStyle.csSetCaption | TControlStyle.csDoubleClicks | TControlStyle.csPannable);
            this.Left = 0;
            this.Top = 0;
            this.Width = 320;
            this.Height = 240;
            this.FIcon = new TIcon();
            this.FIcon.Width = Elrevia.Vcl.Units.MultiMon.GetSystemMetrics(0x31);
            this.FIcon.Height = Elrevia.Vcl.Units.MultiMon.GetSystemMetrics(50);
            this.FIcon.set_OnChange(new TNotifyEvent(this.IconChanged));
            this.FPosition = TPosition.poDefaultPosOnly;
            this.FCanvas = new TControlCanvas();
            this.FCanvas.Control = this;
            this.FBorderIcons = TBorderIcons.biSystemMenu | TBorderIcons.biMinimize | TBorderIcons.biMaximize;
            this.FBorderStyle = TFormBorderStyle.bsSizeable;
            this.FWindowState = TWindowState.wsNormal;
            this.FDefaultMonitor = TDefaultMonitor.dmActiveForm;
            this.FInCMParentBiDiModeChanged = false;
            this.FPixelsPerInch = Forms.Screen.PixelsPerInch;
            this.FGlassFrame = new TGlassFrame(this);
            this.FGlassFrame.set_OnChange(new TNotifyEvent(this.UpdateGlassFrame));
            this.FRefreshGlassFrame = false;
            this.FPrintScale = TPrintScale.poProportional;
            this.FloatingDockSiteClass = this.ClassType() as TWinControl.MetaClass;
            this.FAlphaBlendValue = 0xff;
            this.FTransparentColorValue = 0;
            this.Visible = false;
            this.ParentColor = false;
            this.ParentFont = false;
            this.Ctl3D = true;
            Forms.Screen.AddForm(this);
            this.FSnapBuffer = 10;
        }

        /// <summary>
        /// Re-applies the streamed active control through SetActiveControl now that loading is
        /// done, dropping it if it cannot take focus; the glass frame is applied if extended.
        /// </summary>
        protected internal override void Loaded()
        {
            base.Loaded();
            if (this.ActiveControl != null)
            {
                if (this.Parent == null || (TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
                {
                    TWinControl active = this.ActiveControl;
                    // Cleared first, because SetActiveControl does nothing when the value is
                    // unchanged.
                    this.FActiveControl = null;
                    if (active.CanFocus())
                    {
                        this.SetActiveControl(active);
                    }
                }
            }
            if (this.FGlassFrame.FrameExtended())
            {
                this.UpdateGlassFrame(null);
            }
        }

        /// <summary>
        /// On insert outside loading, the first main menu owned by this form becomes its Menu. On
        /// remove, every reference to the component is cleared, including popup lists and
        /// remembered owners. The designer sees every notification.
        /// </summary>
        protected internal override void Notification(Component AComponent, TOperation Operation)
        {
            int index;
            base.Notification(AComponent, Operation);
            switch (Operation)
            {
                case TOperation.opInsert:
                    if ((((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0) && (this.Menu == null)) && (object.Equals(TComponentHelper.get_Owner(AComponent), this) && (AComponent is TMainMenu)))
                    {
                        this.Menu = AComponent as TMainMenu;
                    }
                    break;

                case TOperation.opRemove:
                    if (object.Equals(this.Menu, AComponent))
                    {
                        this.Menu = null;
                    }
                    if (object.Equals(this.WindowMenu, AComponent))
                    {
                        this.WindowMenu = null;
                    }
                    if (object.Equals(this.ObjectMenuItem, AComponent))
                    {
                        this.ObjectMenuItem = null;
                    }
                    if (object.Equals(this.PopupParent, AComponent))
                    {
                        this.PopupParent = null;
                    }
                    if (this.FPopupChildren != null)
                    {
                        index = this.FPopupChildren.IndexOf(AComponent);
                        if (index >= 0)
                        {
                            this.FPopupChildren.Delete(index);
                            TComponentHelper.RemoveFreeNotification(AComponent, this);
                        }
                    }
                    if (this.FRecreateChildren != null)
                    {
                        index = this.FRecreateChildren.IndexOf(AComponent);
                        if (index >= 0)
                        {
                            this.FRecreateChildren.Delete(index);
                            TComponentHelper.RemoveFreeNotification(AComponent, this);
                        }
                    }
                    if (object.Equals(this.FInternalPopupParent, AComponent))
                    {
                        this.FInternalPopupParent = null;
                    }
                    break;
            }
            if (this.FDesigner != null)
            {
                this.FDesigner.Notification(AComponent, Operation);
            }
        }

        protected internal virtual void Paint()
        {
            if (this.FOnPaint != null)
            {
                this.FOnPaint(this);
            }
        }

        /// <summary>
        /// Paints with the form's canvas bound to the DC for the duration. An extended glass frame
        /// is filled black (which DWM shows as glass) around the clipped-out interior; a designer
        /// shows a hatch instead. Then the designer grid or OnPaint is drawn.
        /// </summary>
        protected internal override void PaintWindow([THandle] IntPtr DC)
        {
            this.FCanvas.Lock();
            try
            {
                this.FCanvas.Handle = DC;
                try
                {
                    int nSavedDC = Windows.SaveDC(DC);
                    try
                    {
                        TGlassFrame fGlassFrame = this.FGlassFrame;
                        if (fGlassFrame.FrameExtended() || ((this.FDesigner != null) && fGlassFrame.Enabled))
                        {
                            TRect clientRect = this.ClientRect;
                            if (!fGlassFrame.SheetOfGlass && !this.FRefreshGlassFrame)
                            {
                                Windows.ExcludeClipRect(DC, fGlassFrame.Left, fGlassFrame.Top, clientRect.Right - fGlassFrame.Right, clientRect.Bottom - fGlassFrame.Bottom);
                            }
                            else
                            {
                                this.FRefreshGlassFrame = false;
                            }
                            if (this.FDesigner == null)
                            {
                                Windows.FillRect(this.FCanvas.Handle, ref clientRect, Windows.GetStockObject(4));
                            }
                            else
                            {
                                this.FCanvas.Brush.Color = (TColor) (-16777214);
                                this.FCanvas.Brush.Style = TBrushStyle.bsBDiagonal;
                                Windows.SetBkColor(this.FCanvas.Handle, (uint) Graphics.ColorToRGB(this.Color));
                                this.FCanvas.FillRect(clientRect);
                            }
                        }
                    }
                    finally
                    {
                        Windows.RestoreDC(DC, nSavedDC);
                    }
                    if (this.FDesigner != null)
                    {
                        this.FDesigner.PaintGrid();
                    }
                    else
                    {
                        this.Paint();
                    }
                }
                finally
                {
                    this.FCanvas.Handle = IntPtr.Zero;
                }
            }
            finally
            {
                this.FCanvas.Unlock();
            }
        }

        /// <summary>
        /// Realizes the palette of the active MDI child first and then the other children; in the
        /// foreground it stops once one has realized. The form's own palette is used when no child
        /// realized in the foreground.
        /// </summary>
        protected internal override bool PaletteChanged(bool Foreground)
        {
            bool result = false;
            TForm activeMDIChild = this.ActiveMDIChild;
            if (activeMDIChild != null)
            {
                result = activeMDIChild.PaletteChanged(Foreground);
            }
            int count = this.MDIChildCount - 1;
            for (int i = 0; i <= count; i++)
            {
                if (Foreground && result)
                {
                    break;
                }
                TForm child = this.get_MDIChildren(i);
                if (!object.Equals(activeMDIChild, child))
                {
                    result = child.PaletteChanged(Foreground) | result;
                }
            }
            if (!(Foreground & result))
            {
                result = base.PaletteChanged(Foreground);
            }
            return result;
        }

        /// <summary>
        /// Reads the form with alignment off. If the form is scaled and the text height changed,
        /// the layout is scaled by new/old text height. Example: streamed height 13, current 16: a
        /// client width of 400 becomes MulDiv(400, 16, 13) = 492.
        /// </summary>
        protected internal override void ReadState(TReader Reader)
        {
            this.DisableAlign();
            try
            {
                this.FClientWidth = 0;
                this.FClientHeight = 0;
                this.FTextHeight = 0;
                bool rescaled = false;
                base.ReadState(Reader);
                if ((this.FPixelsPerInch != 0) && (this.FTextHeight > 0))
                {
                    // With the font flag set, the font height follows the DPI change first.
                    // Example: -11 at 96 DPI becomes MulDiv(-11, 120, 96) = -14 at 120 DPI.
                    if (((this.ScalingFlags & TScalingFlags.sfFont) != 0) && (this.FPixelsPerInch != Forms.Screen.PixelsPerInch))
                    {
                        this.Font.Height = Windows.MulDiv(this.Font.Height, Forms.Screen.PixelsPerInch, this.FPixelsPerInch);
                    }
                    this.FPixelsPerInch = Forms.Screen.PixelsPerInch;
                    int textHeight = this.GetTextHeight();
                    if (this.FTextHeight != textHeight)
                    {
                        rescaled = true;
                        this.ScaleScrollBars(textHeight, this.FTextHeight);
                        this.ScaleConstraints(textHeight, this.FTextHeight);
                        this.ScaleControls(textHeight, this.FTextHeight);
                        if ((this.ScalingFlags & TScalingFlags.sfWidth) != 0)
                        {
                            this.FClientWidth = Windows.MulDiv(this.FClientWidth, textHeight, this.FTextHeight);
                        }
                        if ((this.ScalingFlags & TScalingFlags.sfHeight) != 0)
                        {
                            this.FClientHeight = Windows.MulDiv(this.FClientHeight, textHeight, this.FTextHeight);
                        }
                        if ((this.ScalingFlags & TScalingFlags.sfDesignSize) != 0)
                        {
                            this.FDesignSize.X = Windows.MulDiv(this.FDesignSize.X, textHeight, this.FTextHeight);
                            this.FDesignSize.Y = Windows.MulDiv(this.FDesignSize.Y, textHeight, this.FTextHeight);
                        }
                    }
                }
                if (this.FClientWidth > 0)
                {
                    base.ClientWidth = this.FClientWidth;
                }
                if (this.FClientHeight > 0)
                {
                    base.ClientHeight = this.FClientHeight;
                }
                this.ScalingFlags = 0;
                // With no rescale, scaling by 1/1 still runs so scroll bars and controls apply
                // their streamed values.
                if (!rescaled)
                {
                    this.ScaleScrollBars(1, 1);
                    this.ScaleControls(1, 1);
                }
                // Performing the parent BiDi change message makes the form pick up its parent's or
                // the application's mode.
                this.Perform(0xb03d, IntPtr.Zero, IntPtr.Zero);
            }
            finally
            {
                this.EnableAlign();
            }
        }

        /// <summary>
        /// A top-level form is aligned by Screen; an embedded form at run time aligns like a
        /// control.
        /// </summary>
        protected internal override void RequestAlign()
        {
            if (this.Parent == null)
            {
                Forms.Screen.AlignForm(this);
            }
            else if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
            {
                base.RequestAlign();
            }
        }

        /// <summary>
        /// Records the new window state at run time, except during a rebuild, and re-aligns unless
        /// minimized.
        /// </summary>
        protected internal override void Resizing(TWindowState State)
        {
            if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0) && ((this.ControlState & TControlState.csRecreating) == 0))
            {
                this.FWindowState = State;
            }
            if (State != TWindowState.wsMinimized)
            {
                this.RequestAlign();
            }
            if (this.FOleForm != null)
            {
                this.FOleForm.OnResize();
            }
        }

        /// <summary>
        /// Non-control children are ordered among the components with no parent. Order counts
        /// controls first, so ControlCount is subtracted. Example: 3 controls and Order 4 put Child
        /// at the second non-control position.
        /// </summary>
        protected internal override void SetChildOrder(Component Child, int Order)
        {
            if (Child is TControl)
            {
                base.SetChildOrder(Child, Order);
            }
            else
            {
                Order -= this.ControlCount;
                int index = -1;
                int count = TComponentHelper.get_ComponentCount(this) - 1;
                for (int i = 0; i <= count; i++)
                {
                    if (!(Elrevia.Delphi.Units.System.ServedByHelper(TComponentHelper.get_Components(this, i), typeof(TComponentHelper)) as IVclComponent).HasParent())
                    {
                        index++;
                        if (index == Order)
                        {
                            TComponentHelper.set_ComponentIndex(Child, i);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Becoming docked from floating saves the border and makes it none; undocking puts the
        /// saved border back.
        /// </summary>
        protected internal override void DoDock(TWinControl NewDockSite, ref TRect ARect)
        {
            if (!object.Equals(NewDockSite, this.HostDockSite))
            {
                if ((NewDockSite == null) || this.Floating)
                {
                    if (NewDockSite == null)
                    {
                        this.FBorderStyle = this.FSavedBorderStyle;
                    }
                    else
                    {
                        this.FSavedBorderStyle = this.BorderStyle;
                        this.FBorderStyle = TFormBorderStyle.bsNone;
                    }
                }
            }
            base.DoDock(NewDockSite, ref ARect);
        }

        /// <summary>
        /// A top-level form being reparented loses its window first (under the recreating flag) and
        /// its focus records; if it is still top-level afterwards its window state is rebuilt.
        /// </summary>
        [UIPermission(SecurityAction.LinkDemand, Window=UIPermissionWindow.AllWindows)]
        protected internal override void SetParent(TWinControl AParent)
        {
            if (!object.Equals(this.Parent, AParent) && !object.Equals(AParent, this))
            {
                bool wasTopLevel = this.Parent == null;
                if (wasTopLevel)
                {
                    this.UpdateRecreatingFlag(true);
                }
                try
                {
                    if (wasTopLevel)
                    {
                        this.DestroyHandle();
                    }
                    if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
                    {
                        this.FActiveControl = null;
                    }
                    this.FFocusedControl = null;
                    base.SetParent(AParent);
                    if (this.Parent == null)
                    {
                        this.UpdateControlState();
                    }
                }
                finally
                {
                    if (wasTopLevel)
                    {
                        this.UpdateRecreatingFlag(false);
                    }
                }
            }
        }

        /// <summary>
        /// A top-level form re-reads its mode from the application when ParentBiDiMode changes.
        /// </summary>
        protected internal override void SetParentBiDiMode(bool Value)
        {
            if (this.ParentBiDiMode != Value)
            {
                base.SetParentBiDiMode(Value);
                if (this.Parent == null)
                {
                    this.Perform(0xb03d, IntPtr.Zero, IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// The designer also validates renames of the form's components.
        /// </summary>
        protected internal override void ValidateRename(Component AComponent, [In] string CurName, [In] string NewName)
        {
            base.ValidateRename(AComponent, CurName, NewName);
            if (this.FDesigner != null)
            {
                this.FDesigner.ValidateRename(AComponent, CurName, NewName);
            }
        }

        /// <summary>
        /// A visible top-level MDI child cannot be hidden.
        /// </summary>
        protected internal override void VisibleChanging()
        {
            if (((this.FormStyle == TFormStyle.fsMDIChild) && this.Visible) && (this.Parent == null))
            {
                throw new EInvalidOperation(Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:SMDIChildNotVisible"));
            }
        }

        /// <summary>
        /// Handles messages before the normal dispatch: focus messages, owner-drawn menu items,
        /// default placement while loading, restore from an iconic application, DWM changes, focus
        /// requests and re-creation after the taskbar restarts. Cases that return skip the base
        /// WndProc.
        /// </summary>
        protected internal override void WndProc(ref TMessage Message)
        {
            TCanvas canvas;
            TMenuItem item;
            switch (Message.Msg)
            {
                case 6:
                case 7:
                case 8:
                    // Activation and focus messages are dropped while Forms.FocusMessages is off.
                    if (!Forms.FocusMessages)
                    {
                        return;
                    }
                    // On WM_SETFOCUS at run time the focus moves on to the active MDI child or the
                    // active control.
                    if ((Message.Msg == 7) && ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0))
                    {
                        IntPtr hWnd = IntPtr.Zero;
                        if (this.FormStyle == TFormStyle.fsMDIForm)
                        {
                            if (this.ActiveMDIChild != null)
                            {
                                hWnd = this.ActiveMDIChild.Handle;
                            }
                        }
                        else if ((this.FActiveControl != null) && !object.Equals(this.FActiveControl, this))
                        {
                            hWnd = this.FActiveControl.Handle;
                        }
                        if (hWnd != IntPtr.Zero)
                        {
                            Windows.SetFocus(hWnd);
                            return;
                        }
                    }
                    break;

                case 0x2b:
                {
                    tagDRAWITEMSTRUCT drawItemStruct = new TWMDrawItem(Message).DrawItemStruct;
                    // Type 1 means a menu item; the form's menu draws it with the screen menu font
                    // on a temporary canvas, and the DC state is restored afterwards.
                    if ((drawItemStruct.CtlType == 1) && (this.Menu != null))
                    {
                        item = this.Menu.FindItem((int) drawItemStruct.itemID, TFindItemKind.fkCommand);
                        if (item != null)
                        {
                            canvas = new TControlCanvas();
                            try
                            {
                                int savedDC = Windows.SaveDC(drawItemStruct.hDC);
                                try
                                {
                                    canvas.Handle = drawItemStruct.hDC;
                                    canvas.Font = Forms.Screen.MenuFont;
                                    Elrevia.Vcl.Units.Menus.DrawMenuItem(item, canvas, drawItemStruct.rcItem, (TOwnerDrawState) ((ushort) Elrevia.Delphi.Units.System.ConvertSet((ushort) drawItemStruct.itemState, 2, 0, 2, 0)));
                                }
                                finally
                                {
                                    canvas.Handle = IntPtr.Zero;
                                    Windows.RestoreDC(drawItemStruct.hDC, savedDC);
                                }
                            }
                            finally
                            {
                                canvas.Free();
                            }
                            return;
                        }
                    }
                    break;
                }
                case 0x2c:
                {
                    TWMMeasureItem measureItem = new TWMMeasureItem(Message);
                    tagMEASUREITEMSTRUCT measureItemStruct = measureItem.MeasureItemStruct;
                    // Menu items are measured on the window DC with the menu font; the new width
                    // and height are written back to the message.
                    if ((measureItemStruct.CtlType == 1) && (this.Menu != null))
                    {
                        item = this.Menu.FindItem((int) measureItemStruct.itemID, TFindItemKind.fkCommand);
                        if (item != null)
                        {
                            IntPtr dC = Windows.GetWindowDC(this.Handle);
                            try
                            {
                                canvas = new TControlCanvas();
                                try
                                {
                                    int savedDC = Windows.SaveDC(dC);
                                    try
                                    {
                                        canvas.Handle = dC;
                                        canvas.Font = Forms.Screen.MenuFont;
                                        int height = (int) measureItemStruct.itemHeight;
                                        int width = (int) measureItemStruct.itemWidth;
                                        ((IMenuItem) item).MeasureItem(canvas, ref width, ref height);
                                        measureItemStruct.itemHeight = (uint) height;
                                        measureItemStruct.itemWidth = (uint) width;
                                    }
                                    finally
                                    {
                                        canvas.Handle = IntPtr.Zero;
                                        Windows.RestoreDC(dC, savedDC);
                                    }
                                }
                                finally
                                {
                                    canvas.Free();
                                }
                            }
                            finally
                            {
                                Windows.ReleaseDC(this.Handle, dC);
                            }
                            measureItem.MeasureItemStruct = measureItemStruct;
                            return;
                        }
                    }
                    break;
                }
                case 70:
                    // While loading outside design, a default-position form keeps its position
                    // (flag 2) unless maximized, and a sizeable default-size form keeps its size
                    // (flag 1).
                    if ((TComponentHelper.get_ComponentState(this) & (TComponentState.csLoading | TComponentState.csDesigning)) == TComponentState.csLoading)
                    {
                        bool changed = false;
                        TWMWindowPosMsg windowPosMsg = new TWMWindowPosMsg(Message);
                        tagWINDOWPOS windowPos = windowPosMsg.WindowPos;
                        if (((this.Position == TPosition.poDefault) || (this.Position == TPosition.poDefaultPosOnly)) && (this.WindowState != TWindowState.wsMaximized))
                        {
                            windowPos.flags |= 2;
                            changed = true;
                        }
                        if ((this.Position == TPosition.poDefault) || (this.Position == TPosition.poDefaultSizeOnly))
                        {
                            if ((this.BorderStyle == TFormBorderStyle.bsSizeable) || (this.BorderStyle == TFormBorderStyle.bsSizeToolWin))
                            {
                                windowPos.flags |= 1;
                                changed = true;
                            }
                        }
                        if (changed)
                        {
                            windowPosMsg.WindowPos = windowPos;
                        }
                    }
                    break;

                case 0x112:
                {
                    long command = (long) Message.WParam & 0xfff0L;
                    // Restore, or maximize on the iconic main form when it is on the taskbar, is
                    // handled by the base first and then the application restores itself.
                    if ((command == 0xf120L) || ((command == 0xf030L) && Forms.Application.FAppIconic && object.Equals(this, Forms.Application.MainForm) && Forms.Application.MainFormOnTaskBar))
                    {
                        base.WndProc(ref Message);
                        Forms.Application.InternalRestore();
                        return;
                    }
                    break;
                }
                // DWM composition or non-client rendering changed, so the glass frame is applied
                // again.
                case 0x31e:
                case 0x31f:
                    this.UpdateGlassFrame(null);
                    break;

                // WParam is a window handle; the nearest control found upward is focused through
                // its parent form, unless it is already this form's active control or belongs to
                // another form that is the active one.
                case 0xb047:
                {
                    IntPtr wnd = Message.WParam;
                    TWinControl control = null;
                    while ((wnd != IntPtr.Zero) && (control == null))
                    {
                        control = Controls.FindControl(wnd);
                        wnd = Windows.GetParent(wnd);
                    }
                    if (control != null)
                    {
                        TCustomForm fParentForm = Forms.GetParentForm(control, false);
                        if (!object.Equals(this.FActiveControl, control) && (object.Equals(fParentForm, this) || !object.Equals(fParentForm, Forms.Screen.FActiveCustomForm)))
                        {
                            fParentForm.SetFocusedControl(control);
                        }
                    }
                    break;
                }
                // Exit and enter messages reaching a docked form deactivate and activate it.
                case 0xb01b:
                    if (this.HostDockSite != null)
                    {
                        this.Deactivate();
                    }
                    break;

                case 0xb01a:
                    if (this.HostDockSite != null)
                    {
                        this.Activate();
                    }
                    break;

                default:
                    // Taskbar restarted: several internal messages are performed again so the form
                    // rebuilds taskbar-related state.
                    if (Message.Msg == (long) Forms.RM_TaskbarCreated)
                    {
                        this.Perform(0xb025, IntPtr.Zero, IntPtr.Zero);
                        this.Perform(0xb024, IntPtr.Zero, IntPtr.Zero);
                        this.Perform(0xb035, IntPtr.Zero, IntPtr.Zero);
                        this.Perform(0xb009, IntPtr.Zero, IntPtr.Zero);
                        this.Perform(0xb108, IntPtr.Zero, IntPtr.Zero);
                        this.Perform(0xb03d, IntPtr.Zero, IntPtr.Zero);
                    }
                    break;
            }
            base.WndProc(ref Message);
        }

        /// <summary>
        /// Asks the MDI client for its active child (WM_MDIGETACTIVE); null for other forms or when
        /// the window is not a known TForm.
        /// </summary>
        protected internal TForm ActiveMDIChild
        {
            get
            {
                TForm form = null;
                if ((this.FormStyle == TFormStyle.fsMDIForm) && (this.ClientHandle != IntPtr.Zero))
                {
                    form = Controls.FindControl(Windows.SendMessage(this.ClientHandle, 0x229, IntPtr.Zero, IntPtr.Zero)) as TForm;
                }
                return form;
            }
        }

        /// <summary>
        /// Counts every MDI child form on the screen, not only those of this frame; zero unless
        /// this form is an MDI frame with a client.
        /// </summary>
        protected internal int MDIChildCount
        {
            get
            {
                int count = 0;
                if ((this.FormStyle == TFormStyle.fsMDIForm) && (this.ClientHandle != IntPtr.Zero))
                {
                    int last = Forms.Screen.FormCount - 1;
                    for (int i = 0; i <= last; i++)
                    {
                        if (Forms.Screen.get_Forms(i).FormStyle == TFormStyle.fsMDIChild)
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
        }

        protected internal TForm get_MDIChildren(int I)
        {
            if ((this.FormStyle == TFormStyle.fsMDIForm) && (this.ClientHandle != IntPtr.Zero))
            {
                int count = Forms.Screen.FormCount - 1;
                for (int i = 0; i <= count; i++)
                {
                    TForm form = Forms.Screen.get_Forms(i);
                    if (form.FormStyle == TFormStyle.fsMDIChild)
                    {
                        I--;
                        if (I < 0)
                        {
                            return form;
                        }
                    }
                }
            }
            return null;
        }

        protected internal bool AlphaBlend
        {
            get { return this.FAlphaBlend; }
            [param: In]
            set { this.SetAlphaBlend(value); }
        }

        protected internal byte AlphaBlendValue
        {
            get { return this.FAlphaBlendValue; }
            [param: In]
            set { this.SetAlphaBlendValue(value); }
        }

        protected internal TBorderIcons BorderIcons
        {
            get { return this.FBorderIcons; }
            set { this.SetBorderIcons(value); }
        }

        /// <summary>
        /// The stored_ methods say whether a property is written to the stream; most write only for
        /// real forms (IsForm), so forms used as controls skip them.
        /// </summary>
        protected internal bool stored_BorderIcons()
        {
            return this.IsForm();
        }

        protected internal new bool AutoScroll
        {
            get { return base.AutoScroll; }
            set { base.AutoScroll = value; }
        }

        protected internal bool stored_AutoScroll()
        {
            return this.IsAutoScrollStored();
        }

        protected internal new int ClientHeight
        {
            get { return base.ClientHeight; }
            set { this.SetClientHeight(value); }
        }

        protected internal bool stored_ClientHeight()
        {
            return this.IsClientSizeStored();
        }

        protected internal new int ClientWidth
        {
            get { return base.ClientWidth; }
            set { this.SetClientWidth(value); }
        }

        protected internal bool stored_ClientWidth()
        {
            return this.IsClientSizeStored();
        }

        protected internal bool TransparentColor
        {
            get { return this.FTransparentColor; }
            [param: In]
            set { this.SetTransparentColor(value); }
        }

        protected internal TColor TransparentColorValue
        {
            get { return this.FTransparentColorValue; }
            [param: In]
            set { this.SetTransparentColorValue(value); }
        }

        protected internal new bool Ctl3D
        {
            get { return base.get_Ctl3D(); }
            set { base.set_Ctl3D(value); }
        }

        protected internal new bool stored_Ctl3D()
        {
            return base.stored_Ctl3D();
        }

        protected internal TDefaultMonitor DefaultMonitor
        {
            get { return this.FDefaultMonitor; }
            set { this.FDefaultMonitor = value; }
        }

        protected internal bool stored_DefaultMonitor()
        {
            return this.IsForm();
        }

        protected internal new TControlScrollBar HorzScrollBar
        {
            get { return base.HorzScrollBar; }
            set { base.HorzScrollBar = value; }
        }

        protected internal bool stored_HorzScrollBar()
        {
            return this.IsForm();
        }

        protected internal TIcon Icon
        {
            get { return this.FIcon; }
            set { this.SetIcon(value); }
        }

        protected internal bool stored_Icon()
        {
            return this.IsIconStored();
        }

        protected internal TMenuItem ObjectMenuItem
        {
            get { return this.FObjectMenuItem; }
            set { this.SetObjectMenuItem(value); }
        }

        protected internal bool stored_ObjectMenuItem()
        {
            return this.IsForm();
        }

        protected internal int PixelsPerInch
        {
            get { return this.GetPixelsPerInch(); }
            set { this.SetPixelsPerInch(value); }
        }

        protected internal bool stored_PixelsPerInch()
        {
            return false;
        }

        protected internal new bool ParentFont
        {
            get { return base.ParentFont; }
            set { base.ParentFont = value; }
        }

        protected internal new TPopupMenu PopupMenu
        {
            get { return base.PopupMenu; }
            set { base.PopupMenu = value; }
        }

        protected internal bool stored_PopupMenu()
        {
            return this.IsForm();
        }

        protected internal TList PopupChildren
        {
            get { return this.GetPopupChildren(); }
        }

        protected internal TPosition Position
        {
            get { return this.FPosition; }
            set { this.SetPosition(value); }
        }

        protected internal bool stored_Position()
        {
            return this.IsForm();
        }

        protected internal TPrintScale PrintScale
        {
            get { return this.FPrintScale; }
            set { this.FPrintScale = value; }
        }

        protected internal bool stored_PrintScale()
        {
            return this.IsForm();
        }

        protected internal bool Scaled
        {
            get { return this.GetScaled(); }
            set { this.SetScaled(value); }
        }

        protected internal bool stored_Scaled()
        {
            return this.IsForm();
        }

        protected internal TTileMode TileMode
        {
            get { return this.FTileMode; }
            set { this.FTileMode = value; }
        }

        protected internal new TControlScrollBar VertScrollBar
        {
            get { return base.VertScrollBar; }
            set { base.VertScrollBar = value; }
        }

        protected internal bool stored_VertScrollBar()
        {
            return this.IsForm();
        }

        protected internal new bool Visible
        {
            get { return base.Visible; }
            set { this.SetVisible(value); }
        }

        protected internal new bool stored_Visible()
        {
            return base.stored_Visible();
        }

        protected internal TMenuItem WindowMenu
        {
            get { return this.FWindowMenu; }
            set { this.SetWindowMenu(value); }
        }

        protected internal bool stored_WindowMenu()
        {
            return this.IsForm();
        }

        [THandle]
        protected internal IntPtr ClientHandle
        {
            [return: THandle]
            get { return this.GetClientHandle(); }
        }

        protected internal TFormStyle FormStyle
        {
            get { return this.GetFormStyle(); }
            set { this.SetFormStyle(value); }
        }

        protected internal bool stored_FormStyle()
        {
            return this.IsForm();
        }

        protected internal TNotifyEvent get_OnActivate()
        {
            return this.FOnActivate;
        }

        protected internal void set_OnActivate(TNotifyEvent Value)
        {
            this.FOnActivate = Value;
        }

        protected internal bool stored_OnActivate()
        {
            return this.IsForm();
        }

        /// <summary>
        /// The form's own events keep one handler: add replaces it, and remove clears it only when
        /// the same handler is given.
        /// </summary>
        [Browsable(false)]
        protected internal event TNotifyEvent OnActivate
        {
            add { this.set_OnActivate(value); }
            remove { if (this.FOnActivate == value) this.set_OnActivate(null); }
        }

        protected internal new TCanResizeEvent get_OnCanResize()
        {
            return base.get_OnCanResize();
        }

        protected internal new void set_OnCanResize(TCanResizeEvent Value)
        {
            base.set_OnCanResize(Value);
        }

        protected internal bool stored_OnCanResize()
        {
            return this.IsForm();
        }

        /// <summary>
        /// Inherited events are passed through to the base with normal add and remove.
        /// </summary>
        [Browsable(false)]
        protected internal new event TCanResizeEvent OnCanResize
        {
            add { base.OnCanResize += value; }
            remove { base.OnCanResize -= value; }
        }

        protected internal new TNotifyEvent get_OnClick()
        {
            return base.get_OnClick();
        }

        protected internal new void set_OnClick(TNotifyEvent Value)
        {
            base.set_OnClick(Value);
        }

        protected internal bool stored_OnClick()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal new event TNotifyEvent OnClick
        {
            add { base.OnClick += value; }
            remove { base.OnClick -= value; }
        }

        protected internal TCloseEvent get_OnClose()
        {
            return this.FOnClose;
        }

        protected internal void set_OnClose(TCloseEvent Value)
        {
            this.FOnClose = Value;
        }

        protected internal bool stored_OnClose()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal event TCloseEvent OnClose
        {
            add { this.set_OnClose(value); }
            remove { if (this.FOnClose == value) this.set_OnClose(null); }
        }

        protected internal TCloseQueryEvent get_OnCloseQuery()
        {
            return this.FOnCloseQuery;
        }

        protected internal void set_OnCloseQuery(TCloseQueryEvent Value)
        {
            this.FOnCloseQuery = Value;
        }

        protected internal bool stored_OnCloseQuery()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal event TCloseQueryEvent OnCloseQuery
        {
            add { this.set_OnCloseQuery(value); }
            remove { if (this.FOnCloseQuery == value) this.set_OnCloseQuery(null); }
        }

        protected internal TNotifyEvent get_OnCreate()
        {
            return this.FOnCreate;
        }

        protected internal void set_OnCreate(TNotifyEvent Value)
        {
            this.FOnCreate = Value;
        }

        protected internal bool stored_OnCreate()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal event TNotifyEvent OnCreate
        {
            add { this.set_OnCreate(value); }
            remove { if (this.FOnCreate == value) this.set_OnCreate(null); }
        }

        protected internal new TNotifyEvent get_OnDblClick()
        {
            return base.get_OnDblClick();
        }

        protected internal new void set_OnDblClick(TNotifyEvent Value)
        {
            base.set_OnDblClick(Value);
        }

        protected internal bool stored_OnDblClick()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal new event TNotifyEvent OnDblClick
        {
            add { base.OnDblClick += value; }
            remove { base.OnDblClick -= value; }
        }

        protected internal TNotifyEvent get_OnDestroy()
        {
            return this.FOnDestroy;
        }

        protected internal void set_OnDestroy(TNotifyEvent Value)
        {
            this.FOnDestroy = Value;
        }

        protected internal bool stored_OnDestroy()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal event TNotifyEvent OnDestroy
        {
            add { this.set_OnDestroy(value); }
            remove { if (this.FOnDestroy == value) this.set_OnDestroy(null); }
        }

        protected internal TNotifyEvent get_OnDeactivate()
        {
            return this.FOnDeactivate;
        }

        protected internal void set_OnDeactivate(TNotifyEvent Value)
        {
            this.FOnDeactivate = Value;
        }

        protected internal bool stored_OnDeactivate()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal event TNotifyEvent OnDeactivate
        {
            add { this.set_OnDeactivate(value); }
            remove { if (this.FOnDeactivate == value) this.set_OnDeactivate(null); }
        }

        protected internal new TDragDropEvent get_OnDragDrop()
        {
            return base.get_OnDragDrop();
        }

        protected internal new void set_OnDragDrop(TDragDropEvent Value)
        {
            base.set_OnDragDrop(Value);
        }

        protected internal bool stored_OnDragDrop()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal new event TDragDropEvent OnDragDrop
        {
            add { base.OnDragDrop += value; }
            remove { base.OnDragDrop -= value; }
        }

        protected internal new TDragOverEvent get_OnDragOver()
        {
            return base.get_OnDragOver();
        }

        protected internal new void set_OnDragOver(TDragOverEvent Value)
        {
            base.set_OnDragOver(Value);
        }

        protected internal bool stored_OnDragOver()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal new event TDragOverEvent OnDragOver
        {
            add { base.OnDragOver += value; }
            remove { base.OnDragOver -= value; }
        }

        protected internal THelpEvent get_OnHelp()
        {
            return this.FOnHelp;
        }

        protected internal void set_OnHelp(THelpEvent Value)
        {
            this.FOnHelp = Value;
        }

        [Browsable(false)]
        protected internal event THelpEvent OnHelp
        {
            add { this.set_OnHelp(value); }
            remove { if (this.FOnHelp == value) this.set_OnHelp(null); }
        }

        protected internal TNotifyEvent get_OnHide()
        {
            return this.FOnHide;
        }

        protected internal void set_OnHide(TNotifyEvent Value)
        {
            this.FOnHide = Value;
        }

        protected internal bool stored_OnHide()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal event TNotifyEvent OnHide
        {
            add { this.set_OnHide(value); }
            remove { if (this.FOnHide == value) this.set_OnHide(null); }
        }

        protected internal new TKeyEvent get_OnKeyDown()
        {
            return base.get_OnKeyDown();
        }

        protected internal new void set_OnKeyDown(TKeyEvent Value)
        {
            base.set_OnKeyDown(Value);
        }

        protected internal bool stored_OnKeyDown()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal new event TKeyEvent OnKeyDown
        {
            add { base.OnKeyDown += value; }
            remove { base.OnKeyDown -= value; }
        }

        protected internal new TKeyPressEvent get_OnKeyPress()
        {
            return base.get_OnKeyPress();
        }

        protected internal new void set_OnKeyPress(TKeyPressEvent Value)
        {
            base.set_OnKeyPress(Value);
        }

        protected internal bool stored_OnKeyPress()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal new event TKeyPressEvent OnKeyPress
        {
            add { base.OnKeyPress += value; }
            remove { base.OnKeyPress -= value; }
        }

        protected internal new TKeyEvent get_OnKeyUp()
        {
            return base.get_OnKeyUp();
        }

        protected internal new void set_OnKeyUp(TKeyEvent Value)
        {
            base.set_OnKeyUp(Value);
        }

        protected internal bool stored_OnKeyUp()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal new event TKeyEvent OnKeyUp
        {
            add { base.OnKeyUp += value; }
            remove { base.OnKeyUp -= value; }
        }

        protected internal new TMouseActivateEvent get_OnMouseActivate()
        {
            return base.get_OnMouseActivate();
        }

        protected internal new void set_OnMouseActivate(TMouseActivateEvent Value)
        {
            base.set_OnMouseActivate(Value);
        }

        protected internal bool stored_OnMouseActivate()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal new event TMouseActivateEvent OnMouseActivate
        {
            add { base.OnMouseActivate += value; }
            remove { base.OnMouseActivate -= value; }
        }

        protected internal new TMouseEvent get_OnMouseDown()
        {
            return base.get_OnMouseDown();
        }

        protected internal new void set_OnMouseDown(TMouseEvent Value)
        {
            base.set_OnMouseDown(Value);
        }

        protected internal bool stored_OnMouseDown()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal new event TMouseEvent OnMouseDown
        {
            add { base.OnMouseDown += value; }
            remove { base.OnMouseDown -= value; }
        }

        protected internal new TMouseMoveEvent get_OnMouseMove()
        {
            return base.get_OnMouseMove();
        }

        protected internal new void set_OnMouseMove(TMouseMoveEvent Value)
        {
            base.set_OnMouseMove(Value);
        }

        protected internal bool stored_OnMouseMove()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal new event TMouseMoveEvent OnMouseMove
        {
            add { base.OnMouseMove += value; }
            remove { base.OnMouseMove -= value; }
        }

        protected internal new TMouseEvent get_OnMouseUp()
        {
            return base.get_OnMouseUp();
        }

        protected internal new void set_OnMouseUp(TMouseEvent Value)
        {
            base.set_OnMouseUp(Value);
        }

        protected internal bool stored_OnMouseUp()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal new event TMouseEvent OnMouseUp
        {
            add { base.OnMouseUp += value; }
            remove { base.OnMouseUp -= value; }
        }

        protected internal TNotifyEvent get_OnPaint()
        {
            return this.FOnPaint;
        }

        protected internal void set_OnPaint(TNotifyEvent Value)
        {
            this.FOnPaint = Value;
        }

        protected internal bool stored_OnPaint()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal event TNotifyEvent OnPaint
        {
            add { this.set_OnPaint(value); }
            remove { if (this.FOnPaint == value) this.set_OnPaint(null); }
        }

        protected internal new TNotifyEvent get_OnResize()
        {
            return base.get_OnResize();
        }

        protected internal new void set_OnResize(TNotifyEvent Value)
        {
            base.set_OnResize(Value);
        }

        protected internal bool stored_OnResize()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal new event TNotifyEvent OnResize
        {
            add { base.OnResize += value; }
            remove { base.OnResize -= value; }
        }

        protected internal TShortCutEvent get_OnShortCut()
        {
            return this.FOnShortCut;
        }

        protected internal void set_OnShortCut(TShortCutEvent Value)
        {
            this.FOnShortCut = Value;
        }

        [Browsable(false)]
        protected internal event TShortCutEvent OnShortCut
        {
            add { this.set_OnShortCut(value); }
            remove { if (this.FOnShortCut == value) this.set_OnShortCut(null); }
        }

        protected internal TNotifyEvent get_OnShow()
        {
            return this.FOnShow;
        }

        protected internal void set_OnShow(TNotifyEvent Value)
        {
            this.FOnShow = Value;
        }

        protected internal bool stored_OnShow()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        protected internal event TNotifyEvent OnShow
        {
            add { this.set_OnShow(value); }
            remove { if (this.FOnShow == value) this.set_OnShow(null); }
        }

        /// <summary>
        /// Setting an explicit owner form switches PopupMode to pmExplicit, watches the new owner,
        /// forgets the remembered owner and rebuilds a live window at run time.
        /// </summary>
        [Browsable(false)]
        public TCustomForm PopupParent
        {
            [UIPermission(SecurityAction.LinkDemand, Window=UIPermissionWindow.AllWindows)]
            get
            {
                return this.FPopupParent;
            }
            [UIPermission(SecurityAction.LinkDemand, Window=UIPermissionWindow.AllWindows)]
            set
            {
                if (!object.Equals(value, this.FPopupParent))
                {
                    if (this.FPopupParent != null)
                    {
                        this.FPopupParent.RemoveFreeNotification(this);
                    }
                    this.FPopupParent = value;
                    if (value != null)
                    {
                        value.FreeNotification(this);
                        this.FPopupMode = TPopupMode.pmExplicit;
                    }
                    this.FInternalPopupParent = null;
                    this.FInternalPopupParentWnd = IntPtr.Zero;
                    if (this.HandleAllocated() && ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0))
                    {
                        this.RecreateWnd();
                    }
                }
            }
        }

        [Browsable(false)]
        public bool Active
        {
            get { return this.FActive; }
        }

        public TWinControl ActiveControl
        {
            get { return this.FActiveControl; }
            set { this.SetActiveControl(value); }
        }

        public bool stored_ActiveControl()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        public new TBasicAction Action
        {
            get { return base.Action; }
            set { base.Action = value; }
        }

        [Browsable(false)]
        public TWinControl ActiveOleControl
        {
            get { return this.FActiveOleControl; }
            set { this.SetActiveOleControl(value); }
        }

        public TFormBorderStyle BorderStyle
        {
            get { return this.FBorderStyle; }
            set { this.SetBorderStyle(value); }
        }

        public bool stored_BorderStyle()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        public TCanvas Canvas
        {
            get { return this.GetCanvas(); }
        }

        public new string Caption
        {
            [return: TCaption]
            get { return base.Caption; }
            [param: In, TCaption]
            set { base.Caption = value; }
        }

        public bool stored_Caption()
        {
            return this.IsForm();
        }

        public new TColor Color
        {
            get { return base.Color; }
            set { base.Color = value; }
        }

        public new bool stored_Color()
        {
            return base.stored_Color();
        }

        [Browsable(false)]
        public IDesignerHook Designer
        {
            get { return this.FDesigner; }
            set { this.SetDesigner(value); }
        }

        [Browsable(false)]
        public bool DropTarget
        {
            get { return this.FDropTarget; }
            set { this.FDropTarget = value; }
        }

        public new TFont Font
        {
            get { return base.Font; }
            set { base.Font = value; }
        }

        public new bool stored_Font()
        {
            return base.stored_Font();
        }

        [Browsable(false)]
        public TFormState FormState
        {
            get { return this.FFormState; }
        }

        [Browsable(false)]
        public TGlassFrame GlassFrame
        {
            get { return this.FGlassFrame; }
            [param: In]
            set { this.SetGlassFrame(value); }
        }

        [Browsable(false)]
        public string HelpFile
        {
            get { return this.FHelpFile; }
            set { this.FHelpFile = value; }
        }

        public bool KeyPreview
        {
            get { return this.FKeyPreview; }
            set { this.FKeyPreview = value; }
        }

        public bool stored_KeyPreview()
        {
            return this.IsForm();
        }

        public TMainMenu Menu
        {
            get { return this.FMenu; }
            set { this.SetMenu(value); }
        }

        public bool stored_Menu()
        {
            return this.IsForm();
        }

        [Browsable(false)]
        public TModalResult ModalResult
        {
            get { return this.FModalResult; }
            set { this.FModalResult = value; }
        }

        [Browsable(false)]
        public TMonitor Monitor
        {
            get { return this.GetMonitor(); }
        }

        [Browsable(false)]
        public IOleForm OleFormObject
        {
            get { return this.FOleForm; }
            set { this.FOleForm = value; }
        }

        [Browsable(false)]
        public TPopupMode PopupMode
        {
            get { return this.FPopupMode; }
            set { this.SetPopupMode(value); }
        }

        [Browsable(false)]
        public bool ScreenSnap
        {
            get { return this.FScreenSnap; }
            set { this.FScreenSnap = value; }
        }

        [Browsable(false)]
        public int SnapBuffer
        {
            get { return this.FSnapBuffer; }
            set { this.FSnapBuffer = value; }
        }

        public TWindowState WindowState
        {
            get { return this.FWindowState; }
            set { this.SetWindowState(value); }
        }

        public bool stored_WindowState()
        {
            return this.IsForm();
        }

        public new int Height
        {
            get { return base.Height; }
            set { base.Height = value; }
        }

        public bool stored_Height()
        {
            return this.IsFormSizeStored();
        }

        public new int Width
        {
            get { return base.Width; }
            set { base.Width = value; }
        }

        public bool stored_Width()
        {
            return this.IsFormSizeStored();
        }

        [Browsable(true)]
        public new int Left
        {
            get { return this.GetLeft(); }
            set { this.SetLeft(value); }
        }

        [Browsable(true)]
        public new int Top
        {
            get { return this.GetTop(); }
            set { this.SetTop(value); }
        }

        /// <summary>
        /// Class reference for TCustomForm: Create uses the normal constructor and CreateNew the
        /// one that only sets defaults.
        /// </summary>
        [ComVisible(false), CLSCompliant(false)]
        public class MetaClass : TScrollingWinControl.MetaClass
        {
            public static TCustomForm.MetaClass Instance;

            static MetaClass()
            {
                TCustomForm.MetaClass.Instance = new TCustomForm.MetaClass();
            }

            public MetaClass()
            {
                this.FInstanceTypeHandle = typeof(TCustomForm).TypeHandle;
                this.FClassParent = TScrollingWinControl.MetaClass.Instance;
            }

            public override object Create(Component AOwner)
            {
                return new TCustomForm(AOwner);
            }

            public virtual object CreateNew(Component AOwner, [Optional, DefaultParameterValue(0)] int Dummy, [In, Optional, DefaultParameterValue(TCustomForm.CreateNewMarker.Default)] TCustomForm.CreateNewMarker Marker)
            {
                return new TCustomForm(AOwner, Dummy, Marker);
            }
        }

        /// <summary>
        /// Single-value marker that selects the CreateNew constructor.
        /// </summary>
        public enum CreateNewMarker : byte
        {
            Default = 0
        }
    }
}
