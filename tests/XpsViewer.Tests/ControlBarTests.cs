using System;
using Elrevia.Vcl;
using Elrevia.Vcl.Units;
using Xunit;

namespace XpsViewer.Tests
{
	public class ControlBarTests
	{
		private const uint CN_KEYDOWN = 0xBD00;
		private const uint WM_MOUSEMOVE = 0x0200;
		private const uint WM_LBUTTONDOWN = 0x0201;
		private const uint WM_LBUTTONUP = 0x0202;

		private static TForm NewForm()
		{
			TForm F = new TForm(null);
			F.SetBounds(20, 20, 400, 300);
			F.Show();
			return F;
		}

		private static TCustomControlBar NewBar(TForm F)
		{
			TCustomControlBar Bar = new TCustomControlBar(F);
			Bar.SetBounds(0, 0, 300, 120);
			Bar.Parent = F;
			return Bar;
		}

		private static TWinControl AddBand(TForm F, TWinControl Parent, int Left, int Top, int Width)
		{
			TWinControl C = new TWinControl(F);
			C.SetBounds(Left, Top, Width, 22);
			C.Parent = Parent;
			return C;
		}

		private static IntPtr At(int X, int Y)
		{
			return (IntPtr) ((Y << 16) | (X & 0xFFFF));
		}

		private static void Mouse(TWinControl Control, uint Msg, int X, int Y)
		{
			Windows.SendMessage(Control.Handle, Msg, (IntPtr) (Msg == WM_LBUTTONUP ? 0 : 1), At(X, Y));
		}

		private static int Pixel(TWinControl Control, int X, int Y)
		{
			IntPtr DC = Windows.GetDC(Control.Handle);
			try
			{
				return (int) Windows.GetPixel(DC, X, Y);
			}
			finally
			{
				Windows.ReleaseDC(Control.Handle, DC);
			}
		}

		private static int Red(int Color) { return Color & 0xFF; }
		private static int Blue(int Color) { return (Color >> 16) & 0xFF; }

		[Fact]
		public void BandsAreArrangedInRows()
		{
			TForm F = NewForm();
			try
			{
				TCustomControlBar Bar = NewBar(F);
				Bar.RowSize = (TRowSize) 30;
				TWinControl A = AddBand(F, Bar, 0, 0, 60);
				TWinControl B = AddBand(F, Bar, 50, 3, 50);
				TWinControl C = AddBand(F, Bar, 0, 40, 40);
				// Each control sits right of its band's grabber. B overlaps A's right half, so it goes after
				// A and is pushed right of A's band; C, lower down, opens the second row, 30 high.
				Assert.Equal(new[] { 11, 2 }, new[] { A.Left, A.Top });
				Assert.Equal(new[] { 11 + 60 + 2 + 11, 2 }, new[] { B.Left, B.Top });
				Assert.Equal(new[] { 11, 32 }, new[] { C.Left, C.Top });
				// AutoSize: down to the last band's bottom edge.
				Bar.AutoSize = true;
				Assert.Equal(30 + 26, Bar.ClientHeight);
				// Without RowSnap a new row is as high as its band (22 + 2 + 2), and the bar follows.
				Bar.RowSnap = false;
				TWinControl D = AddBand(F, Bar, 0, 70, 40);
				Assert.Equal(new[] { 11, 62 }, new[] { D.Left, D.Top });
				Assert.Equal(60 + 26, Bar.ClientHeight);
			}
			finally
			{
				F.Free();
			}
		}

		[Fact]
		public void DraggingTheGrabberMovesTheBand()
		{
			TForm F = NewForm();
			try
			{
				TCustomControlBar Bar = NewBar(F);
				TWinControl A = AddBand(F, Bar, 0, 0, 60);
				TWinControl B = AddBand(F, Bar, 100, 0, 50);
				TWinControl C = AddBand(F, Bar, 0, 30, 40);
				string Log = "";
				Bar.set_OnBeginBandMove((object Sender, TControl Control, ref bool AllowMove) => Log += "begin " + (Control == A) + ";");
				Bar.set_OnBandMove((object Sender, TControl Control, ref TRect ARect) => Log += "move;");
				Bar.set_OnEndBandMove((object Sender, TControl Control) => Log += "end " + (Control == A) + ";");
				// A's grabber, left of A, dragged 175 to the right: A goes after B on the first row.
				Mouse(Bar, WM_LBUTTONDOWN, 5, 7);
				Mouse(Bar, WM_MOUSEMOVE, 180, 7);
				Mouse(Bar, WM_LBUTTONUP, 180, 7);
				Assert.StartsWith("begin True;move;", Log);
				Assert.EndsWith("end True;", Log);
				Assert.Equal(new[] { 100, 186, 2 }, new[] { B.Left, A.Left, A.Top });
				// Dragged down a row and 100 to the left: A goes after C on the second row.
				Mouse(Bar, WM_LBUTTONDOWN, 180, 7);
				Mouse(Bar, WM_MOUSEMOVE, 80, 33);
				Mouse(Bar, WM_LBUTTONUP, 80, 33);
				Assert.Equal(new[] { 11, 86, 28 }, new[] { C.Left, A.Left, A.Top });
				// With Ctrl pressed during a move the band is dragged out instead.
				bool Dragged = false;
				Bar.set_OnBandDrag((object Sender, TControl Control, ref bool Drag) => Dragged = Control == C);
				Mouse(Bar, WM_LBUTTONDOWN, 5, 33);
				Bar.Perform(CN_KEYDOWN, (IntPtr) Windows.VK_CONTROL, IntPtr.Zero);
				Assert.True(Dragged);
				Assert.True(C.Dragging());
				Mouse(C, WM_LBUTTONUP, 0, 0);
				// The next press moves the band under the cursor, not the one dragged out.
				TRect Dropped = C.BoundsRect;
				Mouse(Bar, WM_LBUTTONDOWN, 95, 7);
				Mouse(Bar, WM_MOUSEMOVE, 135, 7);
				Mouse(Bar, WM_LBUTTONUP, 135, 7);
				Assert.Equal(140, B.Left);
				Assert.Equal(Dropped, C.BoundsRect);
			}
			finally
			{
				F.Free();
			}
		}

		[Fact]
		public void BandsArePaintedIntoTheBar()
		{
			TForm F = NewForm();
			try
			{
				TCustomControlBar Bar = NewBar(F);
				TWinControl A = AddBand(F, Bar, 0, 0, 60);
				TWinControl B = AddBand(F, Bar, 0, 30, 60);
				int Painted = 0;
				string Bands = "";
				Bar.set_OnPaint(Sender => Painted++);
				Bar.set_OnBandPaint((object Sender, TControl Control, TCanvas Canvas, ref TRect ARect, ref TBandPaintOptions Options) => Bands += (Control == A ? "A" : "B"));
				Bar.Repaint();
				Assert.True(Painted > 0);
				Assert.Contains("A", Bands);
				Assert.Contains("B", Bands);
				// The raised frame: light left edge, dark right edge; the face colour outside the bands.
				Assert.Equal(Graphics.ColorToRGB(TColor.clBtnHighlight), Pixel(Bar, 0, 10));
				Assert.Equal(Graphics.ColorToRGB(TColor.clBtnShadow), Pixel(Bar, 11 + 60 + 1, 10));
				Assert.Equal(Graphics.ColorToRGB(Bar.Color), Pixel(Bar, 200, 10));
				// A vertical gradient from red to blue.
				Bar.GradientStartColor = TColor.clRed;
				Bar.GradientEndColor = TColor.clBlue;
				Bar.DrawingStyle = TBandDrawingStyle.dsGradient;
				Bar.Repaint();
				int Top = Pixel(Bar, 9, 3);
				int Bottom = Pixel(Bar, 9, 22);
				Assert.True(Red(Top) > Blue(Top));
				Assert.True(Blue(Bottom) > Red(Bottom));
				// The picture is tiled under the bands.
				TBitmap Tile = new TBitmap();
				Tile.SetSize(8, 8);
				Tile.Canvas.Brush.Color = TColor.clLime;
				Tile.Canvas.FillRect(new TRect(0, 0, 8, 8));
				Bar.Picture.Graphic = Tile;
				Bar.Repaint();
				Assert.Equal(0x00FF00, Pixel(Bar, 250, 100));
			}
			finally
			{
				F.Free();
			}
		}

		[Fact]
		public void ADroppedControlBecomesABandAndLeavesAgain()
		{
			TForm F = NewForm();
			try
			{
				TCustomControlBar Bar = NewBar(F);
				TWinControl A = AddBand(F, Bar, 0, 0, 60);
				TWinControl B = AddBand(F, Bar, 0, 30, 60);
				TWinControl X = AddBand(F, F, 10, 200, 50);
				X.DragKind = TDragKind.dkDock;
				bool Over = false;
				Bar.set_OnDockOver((object Sender, TDragDockObject Source, int PX, int PY, TDragState State, ref bool Accept) => Over = Source.Control == X);
				// Dragged by the mouse onto the bar, right of B: it lands where the mouse lets go.
				X.BeginDrag(true);
				TPoint P = X.ScreenToClient(Bar.ClientToScreen(new TPoint(150, 30)));
				Mouse(X, WM_MOUSEMOVE, P.X, P.Y);
				Mouse(X, WM_LBUTTONUP, P.X, P.Y);
				Assert.True(Over);
				Assert.Same(Bar, X.Parent);
				Assert.Equal(new[] { 150, 28 }, new[] { X.Left, X.Top });
				// Released over a band's control, a control is offered to the bar too.
				TWinControl Y = AddBand(F, F, 10, 240, 40);
				Y.DragKind = TDragKind.dkDock;
				Y.BeginDrag(true);
				P = Y.ScreenToClient(B.ClientToScreen(new TPoint(30, 10)));
				Mouse(Y, WM_MOUSEMOVE, P.X, P.Y);
				Mouse(Y, WM_LBUTTONUP, P.X, P.Y);
				Assert.Same(Bar, Y.Parent);
				// It lands where the mouse lets go, pushing the bands of that row right.
				Assert.Equal(new[] { 41, 28, 94, 167 }, new[] { Y.Left, Y.Top, B.Left, X.Left });
				// A leaves the bar: the second row moves up.
				A.Parent = F;
				Assert.Equal(new[] { 41, 2, 94, 2, 167, 2 }, new[] { Y.Left, Y.Top, B.Left, B.Top, X.Left, X.Top });
			}
			finally
			{
				F.Free();
			}
		}

		[Fact]
		public void BandInfoSetsInsetsWidthAndRows()
		{
			TForm F = NewForm();
			try
			{
				TCustomControlBar Bar = NewBar(F);
				TWinControl A = null;
				int Asked = 0;
				Bar.set_OnBandInfo((object Sender, TControl Control, ref TRect Insets, ref int PreferredSize, ref int RowCount) =>
				{
					Asked++;
					if (Control == A)
					{
						Insets = new TRect(20, 4, 4, 0);
						PreferredSize = 80;
						RowCount = 2;
					}
				});
				A = new TWinControl(F);
				A.SetBounds(0, 0, 50, 22);
				A.Parent = Bar;
				TWinControl C = AddBand(F, Bar, 70, 30, 40);
				Assert.Equal(new[] { 20, 4, 80 }, new[] { A.Left, A.Top, A.Width });
				// C's row is A's second row, so C goes right of A's band.
				Assert.Equal(28, C.Top);
				Assert.Equal(20 + 80 + 4 + 11, C.Left);
				// A press on C's grabber keeps the bands as they are: none is docked again.
				Asked = 0;
				Mouse(Bar, WM_LBUTTONDOWN, C.Left - 6, 30);
				Mouse(Bar, WM_LBUTTONUP, C.Left - 6, 30);
				Assert.Equal(0, Asked);
				TRect Insets = ExtCtrls.DefaultInsets;
				int Preferred = 50;
				int Rows = 1;
				Bar.GetControlInfo(A, ref Insets, ref Preferred, ref Rows);
				Assert.Equal(new[] { 20, 4, 4, 0, 80, 2 }, new[] { Insets.Left, Insets.Top, Insets.Right, Insets.Bottom, Preferred, Rows });
			}
			finally
			{
				F.Free();
			}
		}
	}
}
