/*
 * Drives windowed controls through their properties and through raw window messages, then checks
 * the native windows with Win32 calls. NewForm and NewChild build a 400 by 300 form and plain
 * windowed children in its client coordinates. TextOf, Stack and RectIn read back a window's text,
 * its children's Z order and its rectangle in the parent. MousePos and DragTo build mouse messages
 * and play a left-button drag. Most tests end by freeing only the form and rely on it to take its
 * children and their windows with it, as the first test checks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Elrevia.Delphi;
using Elrevia.Vcl;
using Elrevia.Vcl.Units;
using Xunit;

namespace XpsViewer.Tests
{
    public class WinControlTests
    {
        /// <summary>A control that paints itself in its colour and counts its paints.</summary>
        private sealed class TPaintBox : TCustomControl
        {
            /// <summary>
            /// Paints counts calls to Paint; the paint test compares it before and after each call
            /// to tell which ones paint at once.
            /// </summary>
            public int Paints;

            public TPaintBox(System.ComponentModel.Component AOwner) : base(AOwner)
            {
            }

            /// <summary>
            /// Paint fills the whole client area with Color, so sampling any pixel of the box shows
            /// whether the box was drawn there.
            /// </summary>
            protected internal override void Paint()
            {
                Paints++;
                Canvas.Brush.Color = Color;
                Canvas.FillRect(ClientRect);
            }
        }

        private static TForm NewForm()
        {
            TForm Form = new TForm(null);
            Form.SetBounds(100, 100, 400, 300);
            return Form;
        }

        private static TWinControl NewChild(TWinControl Parent, string Name, int Left, int Top, int Width, int Height)
        {
            TWinControl Result = new TWinControl(null);
            Result.Name = Name;
            Result.SetBounds(Left, Top, Width, Height);
            // The name and bounds are set before Parent. Assigning Parent creates no window by
            // itself: A has no handle until the form is shown.
            Result.Parent = Parent;
            return Result;
        }

        private static string TextOf(IntPtr Wnd)
        {
            // A text longer than the 255 characters the buffer holds with its terminator would
            // come back cut; the tests use shorter ones.
            StringBuilder S = new StringBuilder(256);
            Windows.GetWindowText(Wnd, S, S.Capacity);
            return S.ToString();
        }

        /// <summary>The names of the child windows, top first.</summary>
        private static string Stack(TWinControl Parent)
        {
            string Result = "";
            // The walk starts at the parent's first child window, the top of the Z order, and
            // follows each next sibling downward. It maps every handle back to its control's name.
            for (IntPtr W = Windows.GetWindow(Parent.Handle, 5); W != IntPtr.Zero; W = Windows.GetWindow(W, 2))
                Result += Controls.FindControl(W).Name;
            return Result;
        }

        private static TRect RectIn(IntPtr Wnd, IntPtr Parent)
        {
            TRect R;
            // GetWindowRect gives screen coordinates. Mapping its two corner points from the
            // desktop (handle zero) into Parent gives the rectangle in Parent's client
            // coordinates, the same frame that SetBounds uses.
            Windows.GetWindowRect(Wnd, out R);
            Windows.MapWindowPoints(IntPtr.Zero, Parent, ref R, 2u);
            return R;
        }

        [Fact]
        public void HandleIsMadeUnderTheParentAndRecreatedAndDestroyed()
        {
            TForm Form = NewForm();
            TWinControl Panel = NewChild(Form, "Panel", 10, 20, 150, 60);
            Panel.Caption = "Hello";
            Panel.TabStop = true;
            IntPtr Wnd = Panel.Handle;
            Assert.Equal(Form.Handle, Windows.GetParent(Wnd));
            // Bounds of 10,20 with a width of 150 and a height of 60 come back as the rectangle
            // 10,20 to 160,80.
            Assert.Equal(new TRect(10, 20, 160, 80), RectIn(Wnd, Form.Handle));
            Assert.Equal("Hello", TextOf(Wnd));
            // WS_CHILD, WS_CLIPSIBLINGS, WS_TABSTOP
            long Style = (long) Windows.GetWindowLong(Wnd, -16);
            // The mask keeps only the three expected bits, so other style bits on the window don't
            // affect the check.
            Assert.Equal(0x44010000L, Style & 0x44010000L);

            // RecreateWnd destroys the window and makes a new one with the same bounds. The
            // control keeps the caption, so the caption outlives the old window.
            Panel.RecreateWnd();
            IntPtr Wnd2 = Panel.Handle;
            Assert.NotEqual(Wnd, Wnd2);
            Assert.Equal(0, (int) Windows.IsWindow(Wnd));
            Assert.Equal(new TRect(10, 20, 160, 80), RectIn(Wnd2, Form.Handle));
            Assert.Equal("Hello", Panel.Caption);

            TWinControl Inner = NewChild(Panel, "Inner", 5, 5, 20, 20);
            IntPtr InnerWnd = Inner.Handle;
            // Destroying the panel's handle also destroys the child's window, though Inner stays
            // the panel's child; the caption stays readable with no window.
            Panel.DestroyHandle();
            Assert.False(Panel.HandleAllocated());
            Assert.Equal(0, (int) Windows.IsWindow(Wnd2));
            Assert.Equal(0, (int) Windows.IsWindow(InnerWnd));
            Assert.Equal("Hello", Panel.Caption);

            // Freeing the form frees the controls on it, owned or not.
            Panel.HandleNeeded();
            // The panel gets a window again before the form is freed. Neither Panel nor Inner has
            // an owner, so their set Disposed_ flags show that freeing goes down the parent chain.
            IntPtr FormWnd = Form.Handle;
            Form.Free();
            Assert.Equal(0, (int) Windows.IsWindow(FormWnd));
            Assert.True(Panel.Disposed_);
            Assert.True(Inner.Disposed_);
        }

        [Fact]
        public void CreateParentedMakesTheAskedClassInAForeignWindow()
        {
            TForm Form = NewForm();
            IntPtr Foreign = Form.Handle;
            // The control is made from a class reference inside a raw window handle. It has no
            // Parent control, only ParentWindow, and its window's parent is that handle.
            TWinControl C = TWinControl.CreateParentedControl(TCustomControl.MetaClass.Instance, Foreign);
            Assert.IsType<TCustomControl>(C);
            Assert.Null(C.Parent);
            Assert.Equal(Foreign, C.ParentWindow);
            Assert.Equal(Foreign, Windows.GetParent(C.Handle));
            // The next control made gets no foreign parent.
            TWinControl Other = new TWinControl(null);
            // The foreign handle applies to that one creation only; a control made afterwards
            // starts with no ParentWindow.
            Assert.Equal(IntPtr.Zero, Other.ParentWindow);
            Other.Free();
            // Destroying the foreign window takes the control's window with it.
            IntPtr Wnd = C.Handle;
            Form.Free();
            Assert.Equal(0, (int) Windows.IsWindow(Wnd));
            // Once the foreign window is gone, HandleAllocated is false, but the control object
            // still needs its own Free.
            Assert.False(C.HandleAllocated());
            C.Free();
        }

        [Fact]
        public void ChildWindowWithoutParentIsRefused()
        {
            TWinControl C = new TWinControl(null);
            C.Name = "Lonely";
            // A windowed control with neither Parent nor ParentWindow refuses to make its window.
            // It names itself in the error and stays without a handle.
            EInvalidOperation E = Assert.Throws<EInvalidOperation>(() => C.HandleNeeded());
            Assert.Contains("Lonely", E.Message);
            Assert.False(C.HandleAllocated());
            C.Free();
        }

        [Fact]
        public void ChildrenAreListedFoundAndStacked()
        {
            TForm Form = NewForm();
            TWinControl Panel = NewChild(Form, "Panel", 0, 0, 300, 200);
            TWinControl A = NewChild(Panel, "A", 10, 10, 50, 50);
            TWinControl B = NewChild(Panel, "B", 40, 40, 50, 50);
            TWinControl C = NewChild(Panel, "C", 150, 100, 50, 50);
            TControl G = new TControl(null);
            G.Name = "G";
            G.SetBounds(200, 10, 30, 30);
            G.Parent = Panel;
            // Showing the form creates the windows, so the Z-order checks below read real windows.
            Form.Show();

            // Graphic children come first, then the windowed ones from the bottom up.
            Assert.Equal(4, Panel.ControlCount);
            // G, the graphic control, is at index 0 though it was added last; A, B and C follow in
            // the order they were parented.
            Assert.Same(G, Panel.get_Controls(0));
            Assert.Same(A, Panel.get_Controls(1));
            Assert.Same(C, Panel.get_Controls(3));
            // Each new window goes on top, so from the top down the stack reads C, B, A.
            Assert.Equal("CBA", Stack(Panel));
            Assert.True(Form.ContainsControl(A));
            Assert.False(A.ContainsControl(Panel));
            // Only windowed children are found by name.
            Assert.Same(B, Panel.FindChildControl("b"));
            // "b" finds B in spite of the case, but G is not found by its name.
            Assert.Null(Panel.FindChildControl("G"));

            // B lies over A where they overlap; a graphic child is found without asking for windows.
            Assert.Same(B, Panel.ControlAtPos(new TPoint(45, 45), false, true));
            Assert.Same(G, Panel.ControlAtPos(new TPoint(210, 20), false));
            // Without windowed controls allowed, the point inside A and B finds nothing.
            Assert.Null(Panel.ControlAtPos(new TPoint(45, 45), false));
            // With all levels searched, the form finds A through the panel. The panel sits at 0,0,
            // so 15,15 is the same point in both.
            Assert.Same(A, Form.ControlAtPos(new TPoint(15, 15), false, true, true));
            // Over all levels, the child of B is found in B's own coordinates, though A lies under it.
            TWinControl Deep = NewChild(B, "Deep", 2, 2, 10, 10);
            // 45,45 is 5,5 in B's client area, and Deep covers 2 to 12 there, so Deep is the
            // deepest control at that point.
            Assert.Same(Deep, Form.ControlAtPos(new TPoint(45, 45), false, true, true));

            // BringToFront moves A both to the end of the Controls list and to the top of the
            // windows, so A now wins at 45,45.
            A.BringToFront();
            Assert.Same(A, Panel.get_Controls(3));
            Assert.Same(A, Panel.ControlAtPos(new TPoint(45, 45), false, true));
            Assert.Equal("ACB", Stack(Panel));
            // A form file puts A back between B and C (index 2 counts the graphic child).
            Panel.SetChildOrder(A, 2);
            // After SetChildOrder the list reads G, B, A, C, and the windows follow it: from the
            // top down, C, A, B.
            Assert.Same(A, Panel.get_Controls(2));
            Assert.Equal("CAB", Stack(Panel));

            IntPtr BWnd = B.Handle;
            // Clearing Parent takes B out of the list and destroys its window, but B itself lives
            // until its own Free.
            B.Parent = null;
            Assert.Equal(3, Panel.ControlCount);
            Assert.Null(B.Parent);
            Assert.Equal(0, (int) Windows.IsWindow(BWnd));
            B.Free();
            Form.Free();
        }

        [Fact]
        public void AlignedChildrenShareTheClientAreaLessPadding()
        {
            TForm Form = NewForm();
            TWinControl Panel = NewChild(Form, "Panel", 0, 0, 300, 200);
            Panel.Padding.Left = 5;
            Panel.Padding.Top = 5;
            Panel.Padding.Right = 5;
            Panel.Padding.Bottom = 5;
            Panel.HandleNeeded();
            // The layout waits until alignment is enabled again.
            Panel.DisableAlign();
            // Setting Align moves nothing until EnableAlign: just before that call, Top still has
            // the bounds it was given.
            TWinControl Top = NewChild(Panel, "Top", 0, 0, 10, 20);
            Top.Align = TAlign.alTop;
            TWinControl Bottom = NewChild(Panel, "Bottom", 0, 0, 10, 30);
            Bottom.Align = TAlign.alBottom;
            TWinControl Left = NewChild(Panel, "Left", 0, 0, 40, 10);
            Left.Align = TAlign.alLeft;
            TWinControl Right = NewChild(Panel, "Right", 0, 0, 50, 10);
            Right.Align = TAlign.alRight;
            TWinControl Client = NewChild(Panel, "Client", 0, 0, 10, 10);
            Client.Align = TAlign.alClient;
            Assert.Equal(new TRect(0, 0, 10, 20), Top.BoundsRect);
            Panel.EnableAlign();

            // The 300 by 200 client area less 5 on each side leaves 5,5 to 295,195. Top takes 20
            // of height (5 to 25) and Bottom 30 (165 to 195). In the band between, Left takes 40
            // (5 to 45) and Right 50 (245 to 295). Client fills the rest, 45,25 to 245,165.
            Assert.Equal(new TRect(5, 5, 295, 25), Top.BoundsRect);
            Assert.Equal(new TRect(5, 165, 295, 195), Bottom.BoundsRect);
            Assert.Equal(new TRect(5, 25, 45, 165), Left.BoundsRect);
            Assert.Equal(new TRect(245, 25, 295, 165), Right.BoundsRect);
            Assert.Equal(new TRect(45, 25, 245, 165), Client.BoundsRect);
            Assert.Equal(new TRect(45, 25, 245, 165), RectIn(Client.Handle, Panel.Handle));

            // The client child cannot grow past its constraint, and the right child keeps its place.
            Client.Constraints.MaxWidth = 150;
            Panel.Width = 400;
            // At width 400 the padded area ends at 395, so Right moves to 345..395. Client keeps
            // its left edge of 45 and is cut to 150 wide, ending at 195.
            Assert.Equal(new TRect(45, 25, 195, 165), Client.BoundsRect);
            Assert.Equal(new TRect(345, 25, 395, 165), Right.BoundsRect);

            // Scaling by 3/2 scales the sizes and the constraint; the layout follows.
            Panel.ScaleBy(3, 2);
            // ScaleBy(3, 2) multiplies sizes by 3/2. The panel goes from 400 by 200 to 600 by 300,
            // and Top's height from 20 to 30. Bottom's height goes from 30 to 45, Left's width
            // from 40 to 60, and Right's from 50 to 75 (595 - 75 = 520). Client's maximum goes
            // from 150 to 225, so Client runs from 65 to 290. The padding stays 5.
            Assert.Equal(new TRect(0, 0, 600, 300), Panel.BoundsRect);
            Assert.Equal(new TRect(5, 5, 595, 35), Top.BoundsRect);
            Assert.Equal(new TRect(65, 35, 290, 250), Client.BoundsRect);
            Assert.Equal(new TRect(520, 35, 595, 250), Right.BoundsRect);
            Form.Free();
        }

        [Fact]
        public void AnchoredChildKeepsItsGapsAndLimitsItsParent()
        {
            TForm Form = NewForm();
            TWinControl Panel = NewChild(Form, "Panel", 0, 0, 300, 200);
            // In the 300 by 200 panel, Stretch starts 10 from the left and the top, 40 from the
            // right and 170 from the bottom; with all four anchors set, these gaps are kept.
            TWinControl Stretch = NewChild(Panel, "Stretch", 10, 10, 250, 20);
            Stretch.Anchors = TAnchors.akLeft | TAnchors.akTop | TAnchors.akRight | TAnchors.akBottom;
            TWinControl Corner = NewChild(Panel, "Corner", 220, 150, 60, 30);
            Corner.Anchors = TAnchors.akRight | TAnchors.akBottom;
            Form.Show();
            Panel.SetBounds(0, 0, 400, 250);
            // At 400 by 250, Stretch's right edge is 400 - 40 = 360 and its bottom is 250 - 170 =
            // 80. Corner keeps its 60 by 30 size and its 20-pixel gaps, so it lands at 320,200.
            Assert.Equal(new TRect(10, 10, 360, 80), Stretch.BoundsRect);
            Assert.Equal(new TRect(320, 200, 380, 230), Corner.BoundsRect);

            // The parent keeps the size at which the stretched child stays within its limits:
            // the child's gaps (50 across, 180 down) plus its minimum or maximum.
            Stretch.Constraints.MinWidth = 200;
            Stretch.Constraints.MinHeight = 40;
            Stretch.Constraints.MaxWidth = 380;
            Stretch.Constraints.MaxHeight = 100;
            // 100 by 100 would shrink Stretch below 200 by 40. So the panel stops at 50 + 200 =
            // 250 wide and 180 + 40 = 220 high.
            Panel.SetBounds(0, 0, 100, 100);
            Assert.Equal(new TRect(0, 0, 250, 220), Panel.BoundsRect);
            Assert.Equal(new TRect(10, 10, 210, 50), Stretch.BoundsRect);
            Panel.Constraints.MaxWidth = 1000;
            Panel.Constraints.MaxHeight = 1000;
            // The panel's own maxima are 1000, so Stretch's maxima cut the 600 by 600 request
            // instead: 50 + 380 = 430 wide and 180 + 100 = 280 high.
            Panel.SetBounds(0, 0, 600, 600);
            Assert.Equal(new TRect(0, 0, 430, 280), Panel.BoundsRect);
            Assert.Equal(new TRect(10, 10, 390, 110), Stretch.BoundsRect);
            Form.Free();
        }

        [Fact]
        public void ShowingFollowsTheParentAndTheWindow()
        {
            TForm Form = NewForm();
            TWinControl Panel = NewChild(Form, "Panel", 0, 0, 300, 200);
            TWinControl A = NewChild(Panel, "A", 10, 10, 50, 50);
            // Before the form shows, A neither reports Showing nor has a window.
            Assert.False(A.Showing);
            Assert.False(A.HandleAllocated());
            Form.Show();
            Assert.True(A.Showing);
            Assert.NotEqual(0, (int) Windows.IsWindowVisible(A.Handle));

            // Hiding the panel also hides A's window, though A.Visible stays true.
            Panel.Visible = false;
            Assert.False(Panel.Showing);
            Assert.Equal(0, (int) Windows.IsWindowVisible(Panel.Handle));
            Assert.Equal(0, (int) Windows.IsWindowVisible(A.Handle));
            // A child made visible under a hidden parent does not show.
            A.Visible = false;
            A.Visible = true;
            // A.Visible is true again, yet Showing stays false while the panel is hidden.
            Assert.False(A.Showing);
            Panel.Visible = true;
            Assert.True(A.Showing);
            Assert.NotEqual(0, (int) Windows.IsWindowVisible(A.Handle));

            A.Visible = false;
            Assert.False(A.Showing);
            Assert.Equal(0, (int) Windows.IsWindowVisible(A.Handle));
            Assert.True(Panel.Showing);
            // Hiding the form makes the panel's window invisible as well.
            Form.Hide();
            Assert.Equal(0, (int) Windows.IsWindowVisible(Panel.Handle));
            Form.Free();
        }

        [Fact]
        public void FocusMovesInTabOrderAndSkipsWhatCannotTakeIt()
        {
            TForm Form = NewForm();
            TWinControl A = NewChild(Form, "A", 10, 10, 50, 20);
            TWinControl B = NewChild(Form, "B", 10, 40, 50, 20);
            TWinControl C = NewChild(Form, "C", 10, 70, 50, 20);
            TWinControl D = NewChild(Form, "D", 10, 100, 50, 20);
            foreach (TWinControl X in new[] { A, B, C, D })
                X.TabStop = true;
            // Tab order D, A, B, C
            D.TabOrder = (TTabOrder) 0;
            List<string> Log = new List<string>();
            A.OnEnter += S => Log.Add("enter A");
            A.OnExit += S => Log.Add("exit A");
            D.OnEnter += S => Log.Add("enter D");
            Form.Show();
            // Showing the form focuses the first control in tab order.
            Assert.True(D.Focused());

            A.SetFocus();
            Assert.True(A.Focused());
            Assert.Equal(A.Handle, Windows.GetFocus());
            Assert.Same(A, Form.ActiveControl);

            B.Enabled = false;
            Assert.False(B.CanFocus());
            C.Visible = false;
            Assert.False(C.CanFocus());
            // B is disabled and C hidden, so the control after A in the order D, A, B, C wraps
            // round to D. SelectNext then moves the focus there, which fires A's OnExit and D's
            // OnEnter.
            Assert.Same(D, Form.FindNextControl(A, true, true, false));
            Form.SelectNext(A, true, true);
            Assert.True(D.Focused());
            Assert.Equal(new[] { "enter D", "enter A", "exit A", "enter D" }, Log);
            Assert.Same(A, Form.FindNextControl(D, true, true, false));
            B.TabStop = false;
            B.Enabled = true;
            // With the third argument true, controls whose TabStop is off are skipped, so B is
            // passed over although it is enabled. With it false, B comes right after A.
            Assert.Same(A, Form.FindNextControl(D, true, true, false));
            Assert.Same(B, Form.FindNextControl(A, true, false, false));

            // Focus cannot go to a hidden control.
            Assert.Throws<EInvalidOperation>(() => C.SetFocus());
            // The refused SetFocus leaves the focus on D.
            Assert.True(D.Focused());
            // A new window for the focused control takes the focus back.
            IntPtr Old = D.Handle;
            D.RecreateWnd();
            Assert.NotEqual(Old, D.Handle);
            Assert.True(D.Focused());
            Form.Free();
        }

        [Fact]
        public void KeysReachTheFocusedControlAfterThePreviewingForm()
        {
            TForm Form = NewForm();
            TWinControl A = NewChild(Form, "A", 10, 10, 50, 20);
            TWinControl B = NewChild(Form, "B", 10, 40, 50, 20);
            A.TabStop = true;
            B.TabStop = true;
            List<string> Log = new List<string>();
            A.OnKeyDown += (object S, ref ushort Key, TShiftState Shift) => Log.Add("down " + Key + " " + Shift);
            A.OnKeyPress += (object S, ref char Key) => Log.Add("press " + Key);
            A.OnKeyUp += (object S, ref ushort Key, TShiftState Shift) => Log.Add("up " + Key + " " + Shift);
            Form.Show();
            A.SetFocus();

            // Alt is bit 29 of the key data.
            Windows.SendMessage(A.Handle, 0x100, (IntPtr) 65, IntPtr.Zero);
            Windows.SendMessage(A.Handle, 0x102, (IntPtr) 'a', IntPtr.Zero);
            Windows.SendMessage(A.Handle, 0x101, (IntPtr) 65, (IntPtr) 0x20000000);
            // An empty shift state prints as 0. The Alt bit in the key-up's data becomes ssAlt,
            // and the character message becomes the key press.
            Assert.Equal(new[] { "down 65 0", "press a", "up 65 ssAlt" }, Log);

            // The form sees the key first and may eat it.
            Log.Clear();
            Form.KeyPreview = true;
            // Setting Key to 0 for 66 keeps that key from A: the form logs 65 and 66, but A logs
            // only 65.
            Form.OnKeyDown += (object S, ref ushort Key, TShiftState Shift) => { Log.Add("form " + Key); if (Key == 66) Key = 0; };
            Windows.SendMessage(A.Handle, 0x100, (IntPtr) 65, IntPtr.Zero);
            Windows.SendMessage(A.Handle, 0x100, (IntPtr) 66, IntPtr.Zero);
            Assert.Equal(new[] { "form 65", "down 65 0", "form 66" }, Log);

            // Tab and the arrows, posted as the keyboard would, move the focus.
            Windows.PostMessage(A.Handle, 0x100, (IntPtr) 9, IntPtr.Zero);
            // Pumping the queue lets the posted key pass through the application's message loop,
            // and the focus moves from A to B. The key posted to B then moves it back to A.
            Forms.Application.ProcessMessages();
            Assert.True(B.Focused());
            Windows.PostMessage(B.Handle, 0x100, (IntPtr) 38, IntPtr.Zero);
            Forms.Application.ProcessMessages();
            Assert.True(A.Focused());
            Form.Free();
        }

        [Fact]
        public void MouseMessagesReachTheControlUnderThePoint()
        {
            TForm Form = NewForm();
            TWinControl Panel = NewChild(Form, "Panel", 0, 0, 300, 200);
            TControl G = new TControl(null);
            G.SetBounds(100, 50, 40, 30);
            G.Parent = Panel;
            List<string> Log = new List<string>();
            Panel.OnMouseDown += (S, Button, Shift, X, Y) => Log.Add("panel down " + Button + " " + X + "," + Y);
            Panel.OnMouseUp += (S, Button, Shift, X, Y) => Log.Add("panel up " + X + "," + Y);
            Panel.OnClick += S => Log.Add("panel click");
            G.OnMouseDown += (S, Button, Shift, X, Y) => Log.Add("g down " + Button + " " + Shift + " " + X + "," + Y);
            G.OnMouseMove += (S, Shift, X, Y) => Log.Add("g move " + X + "," + Y);
            G.OnMouseEnter += S => Log.Add("g enter");
            G.OnMouseLeave += S => Log.Add("g leave");
            Form.Show();
            IntPtr Wnd = Panel.Handle;

            // lParam holds y in the high word and x in the low word, so (20 << 16) | 10 is the
            // point 10,20; wParam 1 marks the left button as down.
            Windows.SendMessage(Wnd, 0x201, (IntPtr) 1, (IntPtr) ((20 << 16) | 10));
            Windows.SendMessage(Wnd, 0x202, IntPtr.Zero, (IntPtr) ((20 << 16) | 10));
            // The click is reported before the button-up event.
            Assert.Equal(new[] { "panel down mbLeft 10,20", "panel click", "panel up 10,20" }, Log);

            // A button let go outside the control is no click.
            Log.Clear();
            Windows.SendMessage(Wnd, 0x201, (IntPtr) 1, (IntPtr) ((20 << 16) | 10));
            // x = 500 is past the panel's 300-pixel width, so the release gives an up event at
            // 500,20 but no click.
            Windows.SendMessage(Wnd, 0x202, IntPtr.Zero, (IntPtr) ((20 << 16) | 500));
            Assert.Equal(new[] { "panel down mbLeft 10,20", "panel up 500,20" }, Log);

            // The graphic child gets its messages in its own coordinates, and enter and leave.
            Log.Clear();
            // 110,60 lies inside G, which covers 100..139 by 50..79, so G gets enter, a move and
            // the right button at its own 10,10. The move to 10,20 is outside G and ends in G's
            // leave while the panel keeps the mouse.
            Windows.SendMessage(Wnd, 0x200, IntPtr.Zero, (IntPtr) ((60 << 16) | 110));
            Windows.SendMessage(Wnd, 0x204, (IntPtr) 2, (IntPtr) ((60 << 16) | 110));
            Windows.SendMessage(Wnd, 0x200, IntPtr.Zero, (IntPtr) ((20 << 16) | 10));
            Assert.Equal(new[] { "g enter", "g move 10,10", "g down mbRight ssRight 10,10", "g leave" }, Log);
            Assert.True(Panel.MouseInClient);
            Log.Clear();
            Windows.SendMessage(Wnd, 0x200, IntPtr.Zero, (IntPtr) ((60 << 16) | 110));
            // This message, sent with the pointer back over G, makes G leave and clears the
            // panel's MouseInClient.
            Windows.SendMessage(Wnd, 0x2A3, IntPtr.Zero, IntPtr.Zero);
            Assert.Equal(new[] { "g enter", "g move 10,10", "g leave" }, Log);
            Assert.False(Panel.MouseInClient);
            Form.Free();
        }

        [Fact]
        public void TextGoesToTheWindowAndComesBack()
        {
            TForm Form = NewForm();
            TWinControl A = NewChild(Form, "A", 10, 10, 50, 20);
            A.Text = "before";
            // Before any window exists, the text and its length of 6 come from the control.
            Assert.Equal(6, A.GetTextLen());
            IntPtr Wnd = A.Handle;
            Assert.Equal("before", TextOf(Wnd));
            A.Caption = "after the window";
            Assert.Equal("after the window", TextOf(Wnd));
            // Text set directly on the window is what the control reports from then on, with
            // length 5.
            Windows.SetWindowText(Wnd, "typed");
            Assert.Equal("typed", A.Text);
            Assert.Equal(5, A.GetTextLen());
            Form.Free();
        }

        [Fact]
        public void PaintingRunsPaintAndPaintToDrawsTheChildren()
        {
            TForm Form = NewForm();
            TPaintBox Box = new TPaintBox(null);
            Box.SetBounds(0, 0, 100, 80);
            Box.Color = (TColor) 0x00FF00;
            Box.Parent = Form;
            TWinControl Red = NewChild(Box, "Red", 20, 10, 30, 20);
            Red.Color = (TColor) 0x0000FF;
            Form.Show();
            // UpdateWindow flushes pending paints, so Before starts from a settled count.
            // Invalidate alone paints nothing yet, Update paints at once, and Repaint paints again
            // at once.
            Windows.UpdateWindow(Form.Handle);
            int Before = Box.Paints;
            Box.Invalidate();
            Assert.Equal(Before, Box.Paints);
            Box.Update();
            Assert.Equal(Before + 1, Box.Paints);
            Box.Repaint();
            Assert.Equal(Before + 2, Box.Paints);

            TBitmap B = new TBitmap();
            B.SetSize(200, 200);
            B.Canvas.Brush.Color = (TColor) 0xFFFFFF;
            B.Canvas.FillRect(new TRect(0, 0, 200, 200));
            // PaintTo draws the box with its top-left at 50,40, so it covers 50..149 by 40..119.
            // 49,39 and 150,120 fall just outside and stay white. Red, at 20,10 in the box, covers
            // 70..99 by 50..69, so 75,55 is its colour and 100,75 is the box's.
            Box.PaintTo(B.Canvas, 50, 40);
            IntPtr DC = B.Canvas.Handle;
            Assert.Equal(0xFFFFFFu, Windows.GetPixel(DC, 49, 39));
            Assert.Equal(0x00FF00u, Windows.GetPixel(DC, 55, 45));
            Assert.Equal(0x0000FFu, Windows.GetPixel(DC, 75, 55));
            Assert.Equal(0x00FF00u, Windows.GetPixel(DC, 100, 75));
            Assert.Equal(0xFFFFFFu, Windows.GetPixel(DC, 150, 120));
            B.Free();
            Form.Free();
        }

        private static IntPtr MousePos(TPoint P)
        {
            // Each coordinate is masked to 16 bits so a negative x cannot spill into the y word,
            // and y goes in the high word.
            return (IntPtr) (((P.Y & 0xFFFF) << 16) | (P.X & 0xFFFF));
        }

        /// <summary>The user drags Control with the left button and lets go at a point of Target.</summary>
        private static void DragTo(TWinControl Control, TWinControl Target, TPoint At)
        {
            // The drag starts at 5,5 in Control's client area. The real cursor moves with each
            // message, so code that reads the cursor finds the same point.
            TPoint Start = Control.ClientToScreen(new TPoint(5, 5));
            Windows.SetCursorPos(Start.X, Start.Y);
            Windows.SendMessage(Control.Handle, 0x201, (IntPtr) 1, MousePos(new TPoint(5, 5)));
            TPoint Screen = Target.ClientToScreen(At);
            Windows.SetCursorPos(Screen.X, Screen.Y);
            // The move and the release go to Control, where the drag began, with the target point
            // in Control's client coordinates, even when that point lies outside Control.
            Windows.SendMessage(Control.Handle, 0x200, (IntPtr) 1, MousePos(Control.ScreenToClient(Screen)));
            Windows.SendMessage(Control.Handle, 0x202, IntPtr.Zero, MousePos(Control.ScreenToClient(Screen)));
        }

        [Fact]
        public void DockSiteTakesAndLetsGoOfADraggedClient()
        {
            TForm Form = NewForm();
            TWinControl Site = NewChild(Form, "Site", 0, 0, 150, 200);
            Site.DockSite = true;
            TWinControl Other = NewChild(Form, "Other", 160, 0, 150, 200);
            Other.DockSite = true;
            TWinControl Client = NewChild(Form, "Client", 320, 0, 50, 40);
            Client.DragKind = TDragKind.dkDock;
            Client.DragMode = TDragMode.dmAutomatic;
            List<string> Log = new List<string>();
            // One flag, Refuse, drives both Site's OnDockOver and Other's OnGetSiteInfo, so it
            // turns docking on or off for both sites at once.
            bool Refuse = true;
            Site.OnDockOver += (object S, TDragDockObject Source, int X, int Y, TDragState State, ref bool Accept) => { Log.Add("over " + State); Accept = !Refuse; };
            Site.OnDockDrop += (S, Source, X, Y) => Log.Add("drop " + Source.Control.Name + " " + X + "," + Y);
            Site.OnUnDock += (object S, TControl C, TWinControl Target, ref bool Allow) => Log.Add("undock " + C.Name + " to " + Target.Name);
            Other.OnGetSiteInfo += (object S, TControl C, ref TRect Influence, TPoint Pos, ref bool CanDock) => CanDock = !Refuse;
            Form.Show();

            // Refused in OnDockOver, or by OnGetSiteInfo, the drop does not happen.
            DragTo(Client, Site, new TPoint(20, 30));
            // The refused drag only enters and leaves Site, and no drop is logged.
            Assert.Equal(new[] { "over dsDragEnter", "over dsDragLeave" }, Log);
            DragTo(Client, Other, new TPoint(20, 30));
            // Other's site info refused the dock, so Client stays on the form at its old left of
            // 320 and nothing is added to the log.
            Assert.Same(Form, Client.Parent);
            Assert.Equal(320, Client.Left);
            Assert.Equal(2, Log.Count);
            Refuse = false;
            Log.Clear();

            DragTo(Client, Site, new TPoint(20, 30));
            Assert.False(Client.Dragging());
            Assert.Same(Site, Client.Parent);
            Assert.Same(Site, Client.HostDockSite);
            // Docked at 20,30 in Site's coordinates, Client keeps its 50 by 40 size.
            Assert.Equal(new TRect(20, 30, 70, 70), Client.BoundsRect);
            Assert.Equal(1, Site.DockClientCount);
            Assert.Same(Client, Site[0]);
            Assert.Equal(new[] { "over dsDragEnter", "drop Client 20,30" }, Log);

            // Docking to Other first undocks Client from Site, whose OnUnDock names the new
            // target; this is the third log entry, after the two from the drop.
            DragTo(Client, Other, new TPoint(10, 10));
            Assert.Equal(0, Site.DockClientCount);
            Assert.Equal(1, Other.DockClientCount);
            Assert.Same(Other, Client.Parent);
            Assert.Equal("undock Client to Other", Log[2]);

            // With the dock manager the client fills the site; one dropped on the left half of a client goes left of it.
            Site.UseDockManager = true;
            Assert.NotNull(Site.DockManager);
            DragTo(Client, Site, new TPoint(20, 30));
            Assert.Equal(1, Site.DockClientCount);
            // With a dock manager, the drop point no longer places Client, which takes Site's
            // whole client area.
            Assert.Equal(Site.ClientRect, Client.BoundsRect);
            TWinControl Second = NewChild(Form, "Second", 320, 100, 50, 40);
            Second.DragKind = TDragKind.dkDock;
            Second.DragMode = TDragMode.dmAutomatic;
            // 20,100 lies in the left half of Client, which covers 0..150. So Second goes to its
            // left and each gets half: Second 0..75, Client 75..150.
            DragTo(Second, Site, new TPoint(20, 100));
            Assert.Equal(2, Site.DockClientCount);
            Assert.Equal(new TRect(0, 0, 75, 200), Second.BoundsRect);
            Assert.Equal(new TRect(75, 0, 150, 200), Client.BoundsRect);
            TWinControl Third = NewChild(Form, "Third", 320, 150, 50, 40);
            Third.DragKind = TDragKind.dkDock;
            Third.DragMode = TDragMode.dmAutomatic;
            // 85,100 lies in Client's left half (75 to 112), so Third goes between Second and
            // Client. The three then share 150 as 50 each, at lefts 0, 50 and 100.
            DragTo(Third, Site, new TPoint(85, 100));
            Assert.Equal(new[] { 0, 50, 100 }, new[] { Second.Left, Third.Left, Client.Left });

            // A plain drag that the target refuses is not dropped.
            Second.DragKind = TDragKind.dkDrag;
            Other.OnDragOver += (object S, object Source, int X, int Y, TDragState State, ref bool Accept) => Accept = !Refuse;
            Other.OnDragDrop += (S, Source, X, Y) => Log.Add("dropped");
            Refuse = true;
            // With dkDrag the drop goes through OnDragOver and OnDragDrop. The refused attempt
            // drops nothing, so the log holds exactly one "dropped".
            DragTo(Second, Other, new TPoint(10, 10));
            Refuse = false;
            DragTo(Second, Other, new TPoint(10, 10));
            Assert.Single(Log, L => L == "dropped");
            Form.Free();
        }

        [Fact]
        public void NotificationsAreReflectedAndBroadcastsReachChildren()
        {
            TForm Form = NewForm();
            TWinControl Panel = NewChild(Form, "Panel", 0, 0, 300, 200);
            TWinControl A = NewChild(Panel, "A", 10, 10, 50, 20);
            TWinControl B = NewChild(Panel, "B", 10, 40, 50, 20);
            List<string> Log = new List<string>();
            foreach (TWinControl X in new[] { A, B })
            {
                // The current window procedure is read before it is replaced, and the new one
                // calls it, so the control still handles every message.
                TWinControl Ctl = X;
                TWndMethod Old = Ctl.get_WindowProc();
                Ctl.set_WindowProc((ref TMessage M) =>
                {
                    // Only the messages under test are logged: the one a colour change sends, the
                    // two broadcast ones, and any value from 0xBC00 up.
                    if (M.Msg == 0xB009 || M.Msg == 0xB123 || M.Msg == 0xB124 || M.Msg >= 0xBC00)
                        Log.Add(Ctl.Name + " " + M.Msg.ToString("X"));
                    Old(ref M);
                    // These results are set after the original procedure has run, so they replace
                    // its result: 7 for the reflected notification, 1 to answer the second
                    // broadcast.
                    if (M.Msg == 0xBD11)
                        M.Result = (IntPtr) 7;
                    if (M.Msg == 0xB124)
                        M.Result = (IntPtr) 1;
                });
            }
            Panel.HandleNeeded();
            B.HandleNeeded();
            // Clearing the log here drops whatever window creation sent.
            Log.Clear();

            // The command goes to the panel with B's window in lParam. The panel passes it on to B
            // as 0xBC00 + 0x111 = 0xBD11, and B's 7 comes back as SendMessage's result.
            IntPtr R = Windows.SendMessage(Panel.Handle, 0x111, (IntPtr) 0x10005, B.Handle);
            Assert.Equal(new[] { "B BD11" }, Log);
            Assert.Equal((IntPtr) 7, R);

            Log.Clear();
            // Changing the panel's colour notifies A and then B, and A takes on the colour.
            Panel.Color = (TColor) 0x123456;
            Assert.Equal(new[] { "A B009", "B B009" }, Log);
            Assert.Equal((TColor) 0x123456, A.Color);

            Log.Clear();
            object Msg = new TMessage(0xB123, IntPtr.Zero, IntPtr.Zero);
            // Broadcast hands the message to each child in turn, A and then B.
            Panel.Broadcast(ref Msg);
            Assert.Equal(new[] { "A B123", "B B123" }, Log);
            // The first child that answers ends the broadcast.
            Log.Clear();
            Msg = new TMessage(0xB124, IntPtr.Zero, IntPtr.Zero);
            Panel.Broadcast(ref Msg);
            Assert.Equal(new[] { "A B124" }, Log);
            Form.Free();
        }
    }
}
