/*
 * Exercises forms against the live window state behind them: creation and freeing through owners
 * and Release, placement and window state, the OnCloseQuery and OnClose steps, modal loops, focus
 * and activation, menus and shortcuts, MDI frames, border-to-style mapping, scaling, layered and
 * glass options, popup owners and painting. Each test builds its forms, checks them through both
 * properties and Win32 queries, and frees them in finally blocks. The class shares the
 * process-wide Application: the constructor routes its OnException to Reported, and Dispose undoes
 * that and drains pending messages so later tests start clean.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Elrevia.Delphi;
using Elrevia.Vcl;
using Elrevia.Vcl.Units;
using Xunit;

namespace XpsViewer.Tests
{
    public class FormTests : IDisposable
    {
        private const uint WM_CLOSE = 0x10;
        private const uint WM_COMMAND = 0x111;
        private const int GWL_STYLE = -16;
        private const int GWL_EXSTYLE = -20;
        /// <summary>
        /// Exceptions that reach Application.OnException during one test; xUnit builds a new
        /// instance per test, so each test sees only its own.
        /// </summary>
        private readonly List<Exception> Reported = new List<Exception>();

        public FormTests()
        {
            Forms.Application.OnException += Report;
        }

        /// <summary>Leaves the process-wide Application as the test found it.</summary>
        public void Dispose()
        {
            Forms.Application.OnException -= Report;
            // Runs messages still queued, such as frees deferred by Release or caFree, so they do
            // not fire during the next test.
            Forms.Application.ProcessMessages();
            // Reset so no test inherits a terminate flag left by an earlier one.
            Forms.Application.FTerminate = false;
        }

        private void Report(object Sender, Exception E)
        {
            Reported.Add(E);
        }

        /// <summary>A program's form whose OnCreate is attached before the form is made, as a form file does.</summary>
        private sealed class DesignedForm : TForm
        {
            /// <summary>
            /// Make stores the handler here before constructing, because InitializeNewForm runs
            /// inside the base constructor, before the DesignedForm constructor body; ThreadStatic
            /// keeps tests on different threads from picking up each other's handler.
            /// </summary>
            [ThreadStatic] private static TNotifyEvent Pending;

            private DesignedForm(Component AOwner) : base(AOwner)
            {
            }

            public static DesignedForm Make(Component AOwner, TNotifyEvent OnCreate)
            {
                Pending = OnCreate;
                return new DesignedForm(AOwner);
            }

            /// <summary>
            /// Attaches OnCreate during construction; the first test's log shows the handler has
            /// already fired by the time Make returns.
            /// </summary>
            protected internal override void InitializeNewForm()
            {
                base.InitializeNewForm();
                this.OnCreate += Pending;
            }
        }

        /// <summary>
        /// Makes a 40 by 20 control at (Left, 10) owned and parented by Parent; TabStop lets the
        /// form choose it as ActiveControl on show, which TheActiveControlTakesTheFocus relies on.
        /// </summary>
        private static TWinControl Box(TWinControl Parent, int Left)
        {
            TWinControl Result = new TWinControl(Parent);
            Result.Parent = Parent;
            Result.SetBounds(Left, 10, 40, 20);
            Result.TabStop = true;
            return Result;
        }

        /// <summary>
        /// Goes through long and truncates to uint, so the style comes out as an unsigned mask that
        /// the tests compare with uint constants.
        /// </summary>
        private static uint Style(TWinControl Control, int Index)
        {
            return (uint) (long) Windows.GetWindowLong(Control.Handle, Index);
        }

        [Fact]
        public void CreatedFormsAreFreedByThemselvesByReleaseAndByTheirOwner()
        {
            List<string> Log = new List<string>();
            DesignedForm Owner = DesignedForm.Make(null, S => Log.Add("create owner"));
            TForm Child = new TForm(Owner);
            Child.OnDestroy += S => Log.Add("destroy child");
            TForm Released = new TForm(null);
            Released.OnDestroy += S => Log.Add("destroy released");
            // Taken after all three forms exist, so later counts are relative: freeing Released
            // removes one, freeing Owner removes Owner and Child, three in all.
            int Count = Forms.Screen.FormCount;

            // Release only queues the free; Log still holds just the creation entry until
            // ProcessMessages carries it out.
            Released.Release();
            Assert.Equal(new[] { "create owner" }, Log);
            Forms.Application.ProcessMessages();
            Assert.Equal("destroy released", Log[1]);
            Assert.Equal(Count - 1, Forms.Screen.FormCount);

            // Read before freeing so the window can still be checked after Child is gone.
            IntPtr ChildWindow = Child.Handle;
            // Freeing the owner frees Child with it: the child's OnDestroy is logged and its
            // window destroyed.
            Owner.Free();
            Assert.Equal("destroy child", Log[2]);
            Assert.Equal(0, (int) Windows.IsWindow(ChildWindow));
            Assert.Equal(Count - 3, Forms.Screen.FormCount);

            // An exception in OnCreate is reported through the application, and the form lives on.
            DesignedForm Failing = DesignedForm.Make(null, S => { throw new InvalidOperationException("no data"); });
            // Make returns normally: the exception from OnCreate reaches Report, leaving exactly
            // one entry, and Failing is still a form that must be freed.
            Assert.Equal("no data", Assert.Single(Reported).Message);
            Failing.Free();
        }

        [Fact]
        public void ShownFormsArePlacedAndSizedAsAsked()
        {
            List<string> Log = new List<string>();
            TForm Form = new TForm(null);
            try
            {
                Form.OnShow += S => Log.Add("show");
                Form.OnHide += S => Log.Add("hide");
                Form.Position = TPosition.poScreenCenter;
                Form.SetBounds(0, 0, 300, 200);
                Form.Show();
                Assert.Equal(1, (int) Windows.IsWindowVisible(Form.Handle));
                TRect Screen = Form.Monitor.BoundsRect;
                // poScreenCenter centres on the monitor: on a 1920 by 1080 monitor, Left is (1920
                // - 300) / 2 = 810 and Top is (1080 - 200) / 2 = 440.
                Assert.Equal((Screen.Right - Screen.Left - 300) / 2, Form.Left);
                Assert.Equal((Screen.Bottom - Screen.Top - 200) / 2, Form.Top);

                Form.WindowState = TWindowState.wsMaximized;
                Assert.NotEqual(0, (int) Windows.IsZoomed(Form.Handle));
                Form.WindowState = TWindowState.wsMinimized;
                Assert.NotEqual(0, (int) Windows.IsIconic(Form.Handle));
                // Restoring brings back the normal bounds, so Width is 300 again after the
                // maximise and minimise.
                Form.WindowState = TWindowState.wsNormal;
                Assert.Equal(0, (int) Windows.IsIconic(Form.Handle));
                Assert.Equal(300, Form.Width);

                Form.Visible = false;
                Assert.Equal(0, (int) Windows.IsWindowVisible(Form.Handle));
                Assert.Equal(new[] { "show", "hide" }, Log);

                // A designed position is kept; MakeFullyVisible pulls a form back onto the screen.
                Form.Position = TPosition.poDesigned;
                Form.DefaultMonitor = TDefaultMonitor.dmPrimary;
                // Places the form 40 pixels past the monitor's left edge and with only 50 of its
                // 200 pixels above the bottom edge.
                Form.SetBounds(-40, Screen.Bottom - 50, 300, 200);
                Form.Show();
                Assert.Equal(-40, Form.Left);
                // Left snaps to the monitor's left edge and Top to Bottom - 200, so the whole
                // height fits.
                Form.MakeFullyVisible();
                Assert.Equal(Screen.Left, Form.Left);
                Assert.Equal(Screen.Bottom - 200, Form.Top);
            }
            finally
            {
                Form.Free();
            }
        }

        [Fact]
        public void CloseAsksOnCloseQueryThenDoesTheActionOnClose()
        {
            TForm Form = new TForm(null);
            bool CanClose = false;
            TCloseAction Action = TCloseAction.caHide;
            int Closed = 0;
            bool Destroyed = false;
            Form.OnCloseQuery += (object S, ref bool C) => C = CanClose;
            Form.OnClose += (object S, ref TCloseAction A) => { Closed++; A = Action; };
            Form.OnDestroy += S => Destroyed = true;
            Form.Show();

            // OnCloseQuery refuses, so Close stops before OnClose and the form stays visible.
            Form.Close();
            Assert.Equal(0, Closed);
            Assert.True(Form.Visible);

            CanClose = true;
            Action = TCloseAction.caNone;
            // With caNone, OnClose runs but the form is left as it was.
            Form.Close();
            Assert.Equal(1, Closed);
            Assert.True(Form.Visible);

            Action = TCloseAction.caMinimize;
            // WM_CLOSE from outside goes through the same OnCloseQuery and OnClose steps as Close,
            // here minimising the form.
            Windows.SendMessage(Form.Handle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            Assert.Equal(TWindowState.wsMinimized, Form.WindowState);
            Form.WindowState = TWindowState.wsNormal;

            Action = TCloseAction.caHide;
            Windows.SendMessage(Form.Handle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            Assert.False(Form.Visible);

            Form.Show();
            Action = TCloseAction.caFree;
            // caFree, like Release, defers destruction until messages are processed.
            Form.Close();
            Assert.False(Destroyed);
            Forms.Application.ProcessMessages();
            Assert.True(Destroyed);
        }

        [Fact]
        public void ShowModalReturnsTheModalResult()
        {
            TForm Other = new TForm(null);
            TForm Dialog = new TForm(null);
            try
            {
                Other.Show();
                TMainMenu Menu = new TMainMenu(Dialog);
                TMenuItem Yes = new TMenuItem(Dialog);
                Yes.OnClick += S =>
                {
                    // Only an unset result is changed, so a result already set in the same modal
                    // run wins over this click.
                    if (Dialog.ModalResult == TModalResult.mrNone)
                    {
                        Dialog.ModalResult = TModalResult.mrYes;
                    }
                };
                Menu.Items.Add(Yes);
                Dialog.Menu = Menu;
                bool OtherEnabled = true;
                TModalResult SetByOnShow = TModalResult.mrNone;
                Dialog.OnShow += S =>
                {
                    // Taken inside ShowModal, so it records whether other forms are disabled while
                    // the modal loop runs.
                    OtherEnabled = (int) Windows.IsWindowEnabled(Other.Handle) != 0;
                    Dialog.ModalResult = SetByOnShow;
                };

                // Set by code; the menu command queued before would end the loop otherwise.
                Windows.PostMessage(Dialog.Handle, WM_COMMAND, (IntPtr) Yes.Command, IntPtr.Zero);
                SetByOnShow = TModalResult.mrOk;
                Assert.Equal((int) TModalResult.mrOk, Dialog.ShowModal());
                Assert.False(OtherEnabled);
                // Once ShowModal returns, Other is enabled again and the dialog is hidden.
                Assert.NotEqual(0, (int) Windows.IsWindowEnabled(Other.Handle));
                Assert.False(Dialog.Visible);

                // A menu command, as a button would, sets the result while the loop runs.
                SetByOnShow = TModalResult.mrNone;
                // OnShow now leaves mrNone, so this queued command is what ends the loop, with
                // mrYes.
                Windows.PostMessage(Dialog.Handle, WM_COMMAND, (IntPtr) Yes.Command, IntPtr.Zero);
                Assert.Equal((int) TModalResult.mrYes, Dialog.ShowModal());

                // Closing gives mrCancel; a refused close keeps the loop running.
                int Asked = 0;
                // The first query refuses and the second agrees, so the loop outlives the first
                // WM_CLOSE and ends on the second with mrCancel.
                Dialog.OnCloseQuery += (object S, ref bool C) => C = ++Asked > 1;
                Windows.PostMessage(Dialog.Handle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                Windows.PostMessage(Dialog.Handle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                Assert.Equal((int) TModalResult.mrCancel, Dialog.ShowModal());
                Assert.Equal(2, Asked);

                Dialog.Show();
                // ShowModal is refused for a form that is already visible.
                Assert.Throws<EInvalidOperation>(() => Dialog.ShowModal());
            }
            finally
            {
                Dialog.Free();
                Other.Free();
            }
        }

        [Fact]
        public void TheActiveControlTakesTheFocus()
        {
            TForm First = new TForm(null);
            TForm Second = new TForm(null);
            try
            {
                List<string> Log = new List<string>();
                First.OnActivate += S => Log.Add("activate first");
                First.OnDeactivate += S => Log.Add("deactivate first");
                Second.OnActivate += S => Log.Add("activate second");
                TWinControl A = Box(First, 10);
                TWinControl B = Box(First, 60);
                TWinControl Elsewhere = Box(Second, 10);

                // Showing activates First and gives A, its first tab stop, both the form's
                // ActiveControl and the window focus.
                First.Show();
                Assert.True(First.Active);
                Assert.Same(A, First.ActiveControl);
                Assert.Equal(A.Handle, Windows.GetFocus());
                Assert.Equal(new[] { "activate first" }, Log);

                First.FocusControl(B);
                Assert.Same(B, First.ActiveControl);
                Assert.Same(B, Forms.Screen.ActiveControl);
                Assert.Equal(B.Handle, Windows.GetFocus());

                // Neither a control on another form nor a disabled one can become ActiveControl;
                // after both failed assignments B is still active.
                Assert.Throws<EInvalidOperation>(() => First.ActiveControl = Elsewhere);
                A.Enabled = false;
                Assert.Throws<EInvalidOperation>(() => First.ActiveControl = A);
                Assert.Same(B, First.ActiveControl);

                First.DefocusControl(B, true);
                Assert.Null(First.ActiveControl);

                // Showing Second deactivates First before activating Second, which picks its own
                // first tab stop.
                Second.Show();
                Assert.Equal(new[] { "activate first", "deactivate first", "activate second" }, Log);
                Assert.Same(Second, Forms.Screen.ActiveForm);
                Assert.Same(Elsewhere, Second.ActiveControl);
            }
            finally
            {
                Second.Free();
                First.Free();
            }
        }

        [Fact]
        public void MenuCommandsAndShortCutsRunTheirItems()
        {
            TForm Form = new TForm(null);
            try
            {
                List<string> Log = new List<string>();
                TMainMenu Menu = new TMainMenu(Form);
                TMenuItem File = new TMenuItem(Form);
                File.Caption = "File";
                TMenuItem New = new TMenuItem(Form);
                New.Caption = "New";
                // Same key code as the first TWMKey below; OnShortCut logs it in decimal as 113.
                New.ShortCut = Menus.ShortCut(0x71, 0);
                New.OnClick += S => Log.Add("new");
                File.Add(New);
                Menu.Items.Add(File);
                Assert.Same(Menu, Form.Menu);
                // The main menu owned by the form has become Form.Menu without being assigned, and
                // its handle is the window's menu.
                Assert.Equal(Menu.Handle, Windows.GetMenu(Form.Handle));

                // Sending the item's Command id as WM_COMMAND runs its OnClick before SendMessage
                // returns.
                Windows.SendMessage(Form.Handle, WM_COMMAND, (IntPtr) New.Command, IntPtr.Zero);
                Assert.Equal(new[] { "new" }, Log);

                bool Handled = false;
                Form.OnShortCut += (ref TWMKey Msg, ref bool H) => { Log.Add("shortcut " + Msg.CharCode); H = Handled; };
                TWMKey Key = new TWMKey(new TMessage(0x100, (IntPtr) 0x71, IntPtr.Zero));
                // IsShortCut asks OnShortCut first; with H left false the menu shortcut runs as
                // well, adding the second "new".
                Assert.True(Form.IsShortCut(ref Key));
                Assert.Equal(new[] { "new", "shortcut 113", "new" }, Log);
                Handled = true;
                // With H true only the handler runs, adding one entry: 4 in all rather than 5.
                Assert.True(Form.IsShortCut(ref Key));
                Assert.Equal(4, Log.Count);
                Key = new TWMKey(new TMessage(0x100, (IntPtr) 0x72, IntPtr.Zero));
                Handled = false;
                // New is the only item and its shortcut does not match 0x72, and OnShortCut leaves
                // it unhandled, so IsShortCut returns false.
                Assert.False(Form.IsShortCut(ref Key));
            }
            finally
            {
                Form.Free();
            }
        }

        [Fact]
        public void MDIChildrenLiveInTheirFrame()
        {
            TCustomForm Created = null;
            // Made through CreateForm so the frame becomes the application's main form, which the
            // final assertion checks is cleared after it is freed.
            Forms.Application.CreateForm(TForm.MetaClass.Instance, ref Created);
            TForm Frame = (TForm) Created;
            try
            {
                Frame.FormStyle = TFormStyle.fsMDIForm;
                TMainMenu FrameMenu = new TMainMenu(Frame);
                TMenuItem Window = new TMenuItem(Frame);
                Window.Caption = "Window";
                FrameMenu.Items.Add(Window);
                Frame.WindowMenu = Window;
                Frame.Show();
                Assert.NotEqual(IntPtr.Zero, Frame.ClientHandle);

                TForm One = new TForm(Frame);
                One.Caption = "One";
                One.FormStyle = TFormStyle.fsMDIChild;
                TMainMenu ChildMenu = new TMainMenu(One);
                TMenuItem Edit = new TMenuItem(One);
                Edit.Caption = "Edit";
                Edit.GroupIndex = 1;
                ChildMenu.Items.Add(Edit);
                TForm Two = new TForm(Frame);
                Two.Caption = "Two";
                Two.FormStyle = TFormStyle.fsMDIChild;

                // An MDI child's window is parented to the frame's client window, not the frame
                // itself, and FormState marks it as created that way.
                Assert.Equal(Frame.ClientHandle, Windows.GetParent(One.Handle));
                Assert.NotEqual(0, (int) (One.FormState & TFormState.fsCreatedMDIChild));
                Assert.Equal(2, Frame.MDIChildCount);
                // The last child made, Two, is active; MDIChildren order is not pinned, so One is
                // looked for in either slot.
                Assert.Same(Two, Frame.ActiveMDIChild);
                Assert.Contains(One, new[] { Frame.get_MDIChildren(0), Frame.get_MDIChildren(1) });
                // An MDI child cannot be hidden.
                Assert.Throws<EInvalidOperation>(() => One.Hide());

                // The active child's menu is merged into the frame's; the window menu lists the
                // children after a separator.
                Assert.Equal(1, Windows.GetMenuItemCount(FrameMenu.Handle));
                // Activating One merges its Edit item into the frame menu, 1 to 2 items, and the
                // Window menu holds 3: separator, One and Two.
                One.Show();
                Assert.Same(One, Frame.ActiveMDIChild);
                Assert.Equal(2, Windows.GetMenuItemCount(FrameMenu.Handle));
                Assert.Equal(3, Windows.GetMenuItemCount(Window.Handle));

                // The frame closes only when every child agrees; a child's close minimises it.
                bool FrameAsked = false;
                bool ChildAgrees = false;
                Frame.OnCloseQuery += (object S, ref bool C) => FrameAsked = true;
                Two.OnCloseQuery += (object S, ref bool C) => C = ChildAgrees;
                // Two refuses, so the frame's own OnCloseQuery is never reached; the children are
                // asked first.
                Assert.False(Frame.CloseQuery());
                Assert.False(FrameAsked);
                ChildAgrees = true;
                Assert.True(Frame.CloseQuery());
                Assert.True(FrameAsked);
                Two.Close();
                Assert.Equal(TWindowState.wsMinimized, Two.WindowState);

                IntPtr TwoWindow = Two.Handle;
                // Freeing a child destroys its window, lowers the count and makes the remaining
                // child active.
                Two.Free();
                Assert.Equal(0, (int) Windows.IsWindow(TwoWindow));
                Assert.Equal(1, Frame.MDIChildCount);
                Assert.Same(One, Frame.ActiveMDIChild);
            }
            finally
            {
                Frame.Free();
            }
            // The application forgets the main form that went.
            Assert.Null(Forms.Application.MainForm);
        }

        [Fact]
        public void BorderStyleAndIconsBecomeWindowStyles()
        {
            TForm Form = new TForm(null);
            try
            {
                // Creates the window so GetWindowLong reads real styles.
                Form.HandleNeeded();
                // Under mask 0xCF0000, a new form's default border and icons set exactly these
                // bits.
                Assert.Equal(0xC40000u | 0x80000u | 0x30000u, Style(Form, GWL_STYLE) & 0xCF0000u);
                // AutoScroll is stored only when it differs from the border's default.
                Assert.False(Form.stored_AutoScroll());
                Form.AutoScroll = false;
                Assert.True(Form.stored_AutoScroll());

                Form.BorderIcons = TBorderIcons.biSystemMenu | TBorderIcons.biMinimize;
                // Without biMaximize only one of the two bits in 0x30000 stays set.
                Assert.Equal(0x20000u, Style(Form, GWL_STYLE) & 0x30000u);

                // The system menu's item count before the change, so the dialog border can be
                // shown to remove items.
                IntPtr SystemMenu = Windows.GetSystemMenu(Form.Handle, (LongBool) 0);
                int Items = Windows.GetMenuItemCount(SystemMenu);
                // bsDialog changes both the style and the extended style, and the system menu
                // loses items.
                Form.BorderStyle = TFormBorderStyle.bsDialog;
                Assert.Equal(0x80C80000u, Style(Form, GWL_STYLE) & 0x80CF0000u);
                Assert.Equal(1u, Style(Form, GWL_EXSTYLE) & 1u);
                Assert.True(Windows.GetMenuItemCount(Windows.GetSystemMenu(Form.Handle, (LongBool) 0)) < Items);

                Form.BorderStyle = TFormBorderStyle.bsToolWindow;
                Assert.Equal(0x80u, Style(Form, GWL_EXSTYLE) & 0x80u);

                Form.BorderStyle = TFormBorderStyle.bsSingle;
                // LoadIcon with a null module loads a predefined icon; once it is Form.Icon's
                // handle, the window must return that handle for message 0x7F with 1.
                IntPtr Icon = Windows.LoadIcon(IntPtr.Zero, 32512);
                Form.Icon.Handle = Icon;
                Assert.Equal(Icon, Windows.SendMessage(Form.Handle, 0x7F, (IntPtr) 1, IntPtr.Zero));
            }
            finally
            {
                Form.Free();
            }
        }

        [Fact]
        public void FormsScaleWithTheirControls()
        {
            TForm Form = new TForm(null);
            try
            {
                Form.ClientWidth = 400;
                Form.ClientHeight = 200;
                Assert.Equal(400, Form.ClientWidth);
                Assert.Equal(200, Form.ClientHeight);
                // ClientWidth excludes the frame, so the outer Width is larger.
                Assert.True(Form.Width > 400);
                TWinControl Child = Box(Form, 40);
                Form.Font.Size = 8;
                // A form that does not scroll keeps its client size in proportion.
                Form.AutoScroll = false;

                // ScaleBy(120, 96) multiplies by 1.25: client 400 to 500 and 200 to 250, Child's
                // Left 40 to 50 and Width 40 to 50, font size 8 to 10.
                Form.ScaleBy(120, 96);
                Assert.Equal(500, Form.ClientWidth);
                Assert.Equal(250, Form.ClientHeight);
                Assert.Equal(50, Child.Left);
                Assert.Equal(50, Child.Width);
                Assert.Equal(10, Form.Font.Size);

                Assert.True(Form.Scaled);
                Assert.Equal(Forms.Screen.PixelsPerInch, Form.PixelsPerInch);
                Form.Scaled = false;
                Assert.False(Form.Scaled);
            }
            finally
            {
                Form.Free();
            }
        }

        [Fact]
        public void LayeredGlassAndPopupOwners()
        {
            TForm Form = new TForm(null);
            TForm Popup = new TForm(null);
            try
            {
                Form.Color = TColor.clWhite;
                Form.Show();
                Form.AlphaBlendValue = 128;
                // AlphaBlend sets extended style bit 0x80000 while true and clears it when false.
                Form.AlphaBlend = true;
                Assert.Equal(0x80000u, Style(Form, GWL_EXSTYLE) & 0x80000u);
                Form.AlphaBlend = false;
                Assert.Equal(0u, Style(Form, GWL_EXSTYLE) & 0x80000u);

                Form.GlassFrame.Enabled = true;
                Form.GlassFrame.Top = 20;
                Form.TransparentColorValue = TColor.clFuchsia;
                // Turning on TransparentColor switches the glass frame off and sets the same
                // extended bit.
                Form.TransparentColor = true;
                Assert.False(Form.GlassFrame.Enabled);
                Assert.Equal(0x80000u, Style(Form, GWL_EXSTYLE) & 0x80000u);
                Form.TransparentColor = false;

                // Without composition the glass frame paints as plain client area.
                Form.GlassFrame.Enabled = true;
                // At (5, 5), within the 20-pixel glass top, the image holds the white form colour.
                TBitmap Image = Form.GetFormImage();
                Assert.Equal(TColor.clWhite, Image.Canvas[5, 5]);
                Image.Dispose();

                // The window GetWindow returns for index 4 starts as the application window;
                // PopupParent switches PopupMode to pmExplicit and makes it Form, and pmNone
                // brings back the application window.
                Assert.Equal(Forms.Application.Handle, Windows.GetWindow(Popup.Handle, 4));
                Popup.PopupParent = Form;
                Assert.Equal(TPopupMode.pmExplicit, Popup.PopupMode);
                Assert.Equal(Form.Handle, Windows.GetWindow(Popup.Handle, 4));
                Popup.PopupMode = TPopupMode.pmNone;
                Assert.Equal(Forms.Application.Handle, Windows.GetWindow(Popup.Handle, 4));
            }
            finally
            {
                Popup.Free();
                Form.Free();
            }
        }

        [Fact]
        public void OnPaintDrawsWhatGetFormImageReturns()
        {
            TForm Form = new TForm(null);
            try
            {
                Form.Color = TColor.clWhite;
                Form.ClientWidth = 60;
                Form.ClientHeight = 40;
                // Drawn through Form.Canvas; GetFormImage must return a 60 by 40 bitmap in which
                // (15, 15), inside the rectangle from (10, 10) to (30, 20), is red and (40, 30),
                // outside it, keeps the white background.
                Form.OnPaint += S =>
                {
                    Form.Canvas.Brush.Color = TColor.clRed;
                    Form.Canvas.FillRect(new TRect(10, 10, 30, 20));
                };
                Form.Show();
                TBitmap Image = Form.GetFormImage();
                Assert.Equal(60, Image.Width);
                Assert.Equal(40, Image.Height);
                Assert.Equal(TColor.clRed, Image.Canvas[15, 15]);
                Assert.Equal(TColor.clWhite, Image.Canvas[40, 30]);
                Image.Dispose();
            }
            finally
            {
                Form.Free();
            }
        }
    }
}
