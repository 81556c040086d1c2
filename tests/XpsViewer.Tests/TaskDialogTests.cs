/*
 * Checks the task dialog component by running Execute and acting on the dialog from its
 * OnDialogConstructed handler, which runs while the window is open and Handle is set. Through
 * Shown, the handlers read what the window shows. They drive the dialog with Click, property
 * setters, posted messages and the CommCtrl click helpers. After Execute returns, the tests check
 * the results the component keeps: ModalResult, the selected radio button, flags, URL and
 * Expanded. Each test creates its dialog with no owner and frees it itself.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Elrevia.Delphi;
using Elrevia.Vcl;
using Elrevia.Vcl.Units;
using Xunit;

namespace XpsViewer.Tests
{
    public class TaskDialogTests
    {
        private const uint WM_COMMAND = 0x0111;

        /// <summary>What the open dialog shows (the stand-in's window), read while it is up.</summary>
        private static CommCtrl.TTaskDialogWindow Shown(TCustomTaskDialog D)
        {
            // Finds the window record for the dialog's handle. It is called only from handlers
            // that run while the dialog is open.
            return CommCtrl.FindDialog(D.Handle);
        }

        [Fact]
        public void ExecuteShowsTheDialogAndKeepsThePressedButton()
        {
            TCustomTaskDialog D = new TCustomTaskDialog(null);
            List<string> Order = new List<string>();
            IntPtr ConstructedHandle = IntPtr.Zero;
            string Shows = null;
            D.Caption = "Saving";
            D.Title = "Save the file?";
            D.Text = "It has changed.";
            D.CommonButtons = TTaskDialogCommonButtons.tcbYes | TTaskDialogCommonButtons.tcbNo;
            D.DefaultButton = TTaskDialogCommonButton.tcbNo;
            D.OnDialogCreated += S => Order.Add("created");
            D.OnDialogConstructed += S =>
            {
                Order.Add("constructed");
                // The handle is captured while the dialog is open so it can be checked against the
                // cleared handle after Execute.
                ConstructedHandle = D.Handle;
                Shows = Shown(D).MainInstruction + "|" + Shown(D).Content;
            };
            D.OnDialogDestroyed += S => Order.Add("destroyed");

            // Nobody clicks: the default button (No) is pressed.
            Assert.True(D.Execute());
            // OnDialogConstructed fires before OnDialogCreated, and OnDialogDestroyed comes last.
            Assert.Equal(new[] { "constructed", "created", "destroyed" }, Order);
            Assert.NotEqual(IntPtr.Zero, ConstructedHandle);
            Assert.Equal("Save the file?|It has changed.", Shows);
            Assert.Equal(IntPtr.Zero, D.Handle);
            Assert.Equal(TModalResult.mrNo, D.ModalResult);

            // A click on Yes (a WM_COMMAND queued for the open dialog) is the pressed button.
            D.OnDialogConstructed += S => Windows.PostMessage(D.Handle, WM_COMMAND, (IntPtr) 6, IntPtr.Zero);
            Assert.True(D.Execute());
            Assert.Equal(TModalResult.mrYes, D.ModalResult);
            D.Free();
        }

        [Fact]
        public void CustomAndRadioButtons()
        {
            TCustomTaskDialog D = new TCustomTaskDialog(null);
            // Command links are what make a button's hint part of its shown text.
            D.Flags = TTaskDialogFlags.tfUseCommandLinks;
            TTaskDialogButtonItem Save = (TTaskDialogButtonItem) D.Buttons.Add();
            Save.Caption = "Save";
            Save.CommandLinkHint = "Keep the changes";
            TTaskDialogButtonItem Discard = (TTaskDialogButtonItem) D.Buttons.Add();
            Discard.Caption = "Discard";
            // An explicit ModalResult replaces the numbered one; Discard shows with ID 200.
            Discard.ModalResult = (TModalResult) 200;
            TTaskDialogButtonItem Later = (TTaskDialogButtonItem) D.Buttons.Add();
            // A button with no caption set is named from its 1-based position.
            Assert.Equal("Button 3", Later.Caption);
            Later.Default = true;
            TTaskDialogBaseButtonItem One = D.RadioButtons.Add();
            One.Caption = "One";
            TTaskDialogBaseButtonItem Two = D.RadioButtons.Add();
            Two.Caption = "Two";
            // Custom buttons are numbered 100 plus their index unless set: Save at index 0 is 100
            // and Later at index 2 is 102. Radio buttons number the same way, so Two at index 1 is
            // 101.
            Assert.Equal((TModalResult) 100, Save.ModalResult);
            Assert.Equal((TModalResult) 102, Later.ModalResult);
            Assert.Equal((TModalResult) 101, Two.ModalResult);

            List<string> Texts = new List<string>();
            bool DiscardEnabled = true;
            D.OnDialogConstructed += S =>
            {
                foreach (CommCtrl.TTaskDialogItem Item in Shown(D).Buttons)
                {
                    Texts.Add(Item.ID + ":" + Item.Text);
                }
                // Disabled while open, so a click on it does nothing.
                Discard.Enabled = false;
                DiscardEnabled = Shown(D).Buttons[1].Enabled;
                Discard.Click();
                Two.Click();
            };
            // Nobody clicks: Later, the default, is pressed.
            Assert.True(D.Execute());
            // Each entry is ID:Text. With command links, the hint follows the caption after a
            // newline, and OK and Cancel with IDs 1 and 2 come after the custom buttons.
            Assert.Equal(new[] { "100:Save\nKeep the changes", "200:Discard", "102:Button 3", "1:OK", "2:Cancel" }, Texts);
            Assert.False(DiscardEnabled);
            Assert.Equal((TModalResult) 102, D.ModalResult);
            Assert.Same(Two, D.RadioButton);

            // Without a command-link flag the hint is not shown; Click presses the button.
            D.Flags = 0;
            Texts.Clear();
            // The earlier handler does not run in this Execute: Texts gets only Save and Two is
            // not clicked. So += here replaces the handler.
            D.OnDialogConstructed += S =>
            {
                Texts.Add(Shown(D).Buttons[0].Text);
                Save.Click();
            };
            Assert.True(D.Execute());
            Assert.Equal(new[] { "Save" }, Texts);
            Assert.Equal((TModalResult) 100, D.ModalResult);
            // No radio button was clicked in this run, and the first one, One, ends up selected.
            Assert.Same(One, D.RadioButton);

            // An empty caption is refused with the message from Consts, and the old caption is
            // kept.
            Exception E = Assert.ThrowsAny<Exception>(() => Save.Caption = "");
            Assert.Equal(Consts.SInvalidTaskDlgButtonCaption, E.Message);
            Assert.Equal("Save", Save.Caption);
            D.Free();
        }

        [Fact]
        public void EventsOfTheOpenDialog()
        {
            TCustomTaskDialog D = new TCustomTaskDialog(null);
            D.Flags = TTaskDialogFlags.tfEnableHyperlinks | TTaskDialogFlags.tfCallbackTimer | TTaskDialogFlags.tfAllowDialogCancellation;
            D.Text = "See <a href=\"http://example.org/help\">the help</a>.";
            D.ExpandedText = "More about it";
            D.VerificationText = "Do not ask again";
            D.RadioButtons.Add().Caption = "One";
            TTaskDialogBaseButtonItem Two = D.RadioButtons.Add();
            Two.Caption = "Two";
            List<string> Events = new List<string>();
            D.OnDialogConstructed += S =>
            {
                // The CommCtrl helpers act on the open window as a hyperlink click and an expand
                // click would.
                CommCtrl.ClickHyperlink(D.Handle, "http://example.org/help");
                CommCtrl.ClickExpandoButton(D.Handle);
                // Setting the verification flag while the dialog is open raises
                // OnVerificationClicked with the flag already set.
                D.Flags = D.Flags | TTaskDialogFlags.tfVerificationFlagChecked;
                Two.Click();
            };
            D.OnHyperlinkClicked += S => Events.Add("link " + D.URL);
            D.OnExpanded += S => Events.Add("expanded " + D.Expanded);
            D.OnVerificationClicked += S => Events.Add("verification " + D.Flags.HasFlag(TTaskDialogFlags.tfVerificationFlagChecked));
            D.OnRadioButtonClicked += S => Events.Add("radio " + D.RadioButton.Caption);
            List<uint> Ticks = new List<uint>();
            D.OnTimer += (object S, uint TickCount, ref bool Reset) =>
            {
                Ticks.Add(TickCount);
                if (Ticks.Count == 1)
                {
                    // A count started again is below the time spent here.
                    Thread.Sleep(200);
                    // Reset starts the count again, so the second tick reports less than 200 even
                    // though 200 ms passed during the first.
                    Reset = true;
                }
            };
            int Clicks = 0;
            D.OnButtonClicked += (object S, TModalResult ModalResult, ref bool CanClose) =>
            {
                Events.Add("clicked " + ModalResult);
                Clicks++;
                // The first press is refused and the dialog stays open; it closes only on the
                // second press, which gives two clicked mrOk entries.
                CanClose = Clicks > 1;
            };

            Assert.True(D.Execute());
            // The events arrive in the order the constructed handler raised them, with the button
            // presses last.
            Assert.Equal(new[] { "link http://example.org/help", "expanded True", "verification True", "radio Two", "clicked mrOk", "clicked mrOk" }, Events);
            Assert.Equal(2, Ticks.Count);
            Assert.True(Ticks[1] < 200);
            Assert.Equal(TModalResult.mrOk, D.ModalResult);
            // After closing, the dialog keeps the flag, URL, expanded state and radio choice set
            // while it was open.
            Assert.True(D.Flags.HasFlag(TTaskDialogFlags.tfVerificationFlagChecked));
            Assert.Equal("http://example.org/help", D.URL);
            Assert.True(D.Expanded);
            Assert.Same(Two, D.RadioButton);
            D.Free();
        }

        [Fact]
        public void TextsAndIconsSetWhileOpenAreSent()
        {
            TCustomTaskDialog D = new TCustomTaskDialog(null);
            D.Text = "Before";
            D.ExpandedText = "Details";
            string Shows = null;
            D.OnDialogConstructed += S =>
            {
                D.Text = "Text now";
                D.Title = "Title now";
                D.FooterText = "Footer now";
                D.ExpandedText = "Details now";
                D.MainIcon = TTaskDialogIcon.tdiError;
                D.FooterIcon = TTaskDialogIcon.tdiWarning;
                CommCtrl.TTaskDialogWindow W = Shown(D);
                Shows = W.Content + "|" + W.MainInstruction + "|" + W.Footer + "|" + W.ExpandedInformation + "|" + W.MainIcon.ToInt64().ToString("X") + "|" + W.FooterIcon.ToInt64().ToString("X");
            };
            Assert.True(D.Execute());
            // Values set while the dialog is open reach the window at once. The icons are compared
            // as the hex text of the window's icon values.
            Assert.Equal("Text now|Title now|Footer now|Details now|FFFE|FFFF", Shows);

            // Closed, they are only kept, and the next run shows them.
            D.Text = "Closed";
            D.MainIcon = TTaskDialogIcon.tdiShield;
            Assert.Equal(IntPtr.Zero, D.Handle);
            Assert.Equal("Closed", D.Text);
            D.OnDialogConstructed += S => Shows = Shown(D).Content + "|" + Shown(D).MainIcon.ToInt64().ToString("X");
            Assert.True(D.Execute());
            // The text and icon kept while the dialog was closed are shown by the next Execute.
            Assert.Equal("Closed|FFFC", Shows);
            D.Free();
        }

        [Fact]
        public void ProgressBar()
        {
            TCustomTaskDialog D = new TCustomTaskDialog(null);
            D.Flags = TTaskDialogFlags.tfShowProgressBar;
            D.ProgressBar.Max = 50;
            D.ProgressBar.Min = 10;
            D.ProgressBar.Position = 20;
            D.ProgressBar.State = TProgressBarState.pbsPaused;
            string Shows = null;
            D.OnDialogConstructed += S =>
            {
                CommCtrl.TTaskDialogWindow W = Shown(D);
                Shows = W.ProgressMin + ".." + W.ProgressMax + " " + W.ProgressPos + " " + W.ProgressState + " " + W.Marquee;
                D.ProgressBar.Position = 30;
                D.ProgressBar.State = TProgressBarState.pbsError;
                Shows += " / " + W.ProgressPos + " " + W.ProgressState;
            };
            Assert.True(D.Execute());
            // pbsPaused reads back from the window as 3 and pbsError as 2. The position and state
            // set while open reach the window at once.
            Assert.Equal("10..50 20 3 False / 30 2", Shows);

            D.Flags = TTaskDialogFlags.tfShowMarqueeProgressBar;
            D.ProgressBar.MarqueeSpeed = 25;
            D.OnDialogConstructed += S =>
            {
                CommCtrl.TTaskDialogWindow W = Shown(D);
                Shows = W.Marquee + " " + W.MarqueeRunning + " " + W.MarqueeSpeed;
                D.ProgressBar.MarqueeSpeed = 40;
                Shows += " / " + W.MarqueeSpeed;
            };
            Assert.True(D.Execute());
            // The marquee flag starts the marquee at the set speed 25, and a speed set while open
            // reaches the window.
            Assert.Equal("True True 25 / 40", Shows);

            // Max 5 would be below Min 10 and Min 60 above Max 50, so both are refused with the
            // range message.
            Exception E = Assert.ThrowsAny<Exception>(() => D.ProgressBar.Max = 5);
            Assert.Equal("TTaskDialogProgressBar property value out of range", E.Message);
            E = Assert.ThrowsAny<Exception>(() => D.ProgressBar.Min = 60);
            Assert.Equal("TTaskDialogProgressBar property value out of range", E.Message);
            // Position has its own 0..65535 check with a different message.
            E = Assert.ThrowsAny<Exception>(() => D.ProgressBar.Position = 70000);
            Assert.Equal("Value must lie between 0 and 65535", E.Message);
            // Refused sets leave the values as they were; Position 30 was set during the first
            // open run.
            Assert.Equal(10, D.ProgressBar.Min);
            Assert.Equal(50, D.ProgressBar.Max);
            Assert.Equal(30, D.ProgressBar.Position);
            D.Free();
        }

        [Fact]
        public void PositionedDialog()
        {
            TPositionedTaskDialog D = new TPositionedTaskDialog(null);
            TTaskDialogBaseButtonItem Help = D.Buttons.Add();
            Help.Caption = "Help";
            // With a ModalResult of -1, clicking Help leaves the dialog open, which OpenAfterHelp
            // confirms.
            Help.ModalResult = (TModalResult) (-1);
            D.Position = new TPoint(100, 50);
            TRect R = new TRect();
            bool OpenAfterHelp = false;
            D.OnDialogConstructed += S =>
            {
                Help.Click();
                OpenAfterHelp = (int) Windows.IsWindow(D.Handle) != 0;
            };
            // Read in OnDialogDestroyed while Handle is still set, the rectangle is where the
            // dialog was placed.
            D.OnDialogDestroyed += S => Windows.GetWindowRect(D.Handle, out R);
            Assert.True(D.Execute());
            Assert.True(OpenAfterHelp);
            Assert.Equal(TModalResult.mrOk, D.ModalResult);
            // The dialog's top-left corner is at Position.
            Assert.Equal(100, R.Left);
            Assert.Equal(50, R.Top);

            // Negative coordinates centre the dialog on the monitor.
            D.Position = new TPoint(-1, -1);
            Assert.True(D.Execute());
            int ScreenWidth = MultiMon.GetSystemMetrics(0);
            int ScreenHeight = MultiMon.GetSystemMetrics(1);
            // The screen width and height are read with GetSystemMetrics, and the centred left is
            // (ScreenWidth - dialog width) / 2 in integer division; the top is worked out the same
            // way.
            Assert.Equal((ScreenWidth - (R.Right - R.Left)) / 2, R.Left);
            Assert.Equal((ScreenHeight - (R.Bottom - R.Top)) / 2, R.Top);
            D.Free();
        }
    }
}
