/*
 * Exercises TBitmap through its public surface. The tests cover the size and pixel-format rules,
 * pixels drawn on Canvas and read back, saving and loading through streams and the length-prefixed
 * stored form, and image sharing after Assign. They also cover transparency and masks, scan-line
 * memory layout, dormant images, released handles and the clipboard format. Each test builds its
 * own bitmaps, and Fill leaves the canvas brush set to the colour it used. Windows calls read the
 * bitmaps' handles directly, and the assembly setting runs the tests one at a time because they
 * share process-wide window state.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Vcl;
using Elrevia.Vcl.Units;
using Xunit;

namespace XpsViewer.Tests
{
    public class BitmapTests
    {
        /// <summary>Reaches the stored form of a bitmap (the length-prefixed data a form file holds).</summary>
        private sealed class StoredBitmap : TBitmap
        {
            public void Write(TStream Stream) { WriteData(Stream); }
            public void Read(TStream Stream) { ReadData(Stream); }
        }

        /// <summary>
        /// FillRect leaves the right and bottom edges unpainted, so a fill from 5 to 15 colours
        /// pixels 5 through 14 on each axis.
        /// </summary>
        private static void Fill(TBitmap Bitmap, TColor Color, int Left, int Top, int Right, int Bottom)
        {
            Bitmap.Canvas.Brush.Color = Color;
            Bitmap.Canvas.FillRect(new TRect(Left, Top, Right, Bottom));
        }

        [Fact]
        public void SizeAndFormat()
        {
            // A new bitmap has no size, a DDB handle type and pfDevice format. Choosing pf24bit
            // switches it to a DIB but gives it no size, so it stays Empty.
            TBitmap B = new TBitmap();
            Assert.True(B.Empty);
            Assert.Equal(TBitmapHandleType.bmDDB, B.HandleType);
            Assert.Equal(TPixelFormat.pfDevice, B.PixelFormat);
            B.PixelFormat = TPixelFormat.pf24bit;
            Assert.Equal(TBitmapHandleType.bmDIB, B.HandleType);
            Assert.True(B.Empty);
            B.SetSize(30, 20);
            Assert.False(B.Empty);
            Assert.Equal(30, B.Width);
            Assert.Equal(20, B.Height);
            Assert.Equal(TPixelFormat.pf24bit, B.PixelFormat);
            B.Width = 40;
            B.Height = 10;
            Assert.Equal(40, B.Width);
            Assert.Equal(10, B.Height);
            // Monochrome true turns the format into pf1bit. Switching back to a DDB reports
            // pfDevice while the monochrome flag stays set.
            B.Monochrome = true;
            Assert.True(B.Monochrome);
            Assert.Equal(TPixelFormat.pf1bit, B.PixelFormat);
            B.HandleType = TBitmapHandleType.bmDDB;
            Assert.Equal(TPixelFormat.pfDevice, B.PixelFormat);
            Assert.True(B.Monochrome);
            B.Monochrome = false;
            Assert.False(B.Monochrome);
            // A zero size makes the bitmap Empty again.
            B.SetSize(0, 0);
            Assert.True(B.Empty);
            B.Dispose();
        }

        [Fact]
        public void DrawnPixelsReadBack()
        {
            TBitmap B = new TBitmap();
            B.SetSize(20, 20);
            Fill(B, TColor.clRed, 5, 5, 15, 15);
            Assert.Equal(TColor.clRed, B.Canvas[10, 10]);
            Assert.Equal(TColor.clRed, B.Canvas[5, 14]);
            Assert.Equal(TColor.clWhite, B.Canvas[2, 2]);
            // At (15,15), just outside the fill, the pixel keeps the white a new bitmap starts
            // with.
            Assert.Equal(TColor.clWhite, B.Canvas[15, 15]);
            // The pen line along row 18 leaves row 17 white, so it is one pixel thick.
            B.Canvas.Pen.Color = TColor.clBlue;
            B.Canvas.MoveTo(0, 18);
            B.Canvas.LineTo(20, 18);
            Assert.Equal(TColor.clBlue, B.Canvas[7, 18]);
            Assert.Equal(TColor.clWhite, B.Canvas[7, 17]);
            B.Dispose();
        }

        [Fact]
        public void SavedAndLoadedThroughStreams()
        {
            StoredBitmap B = new StoredBitmap();
            B.PixelFormat = TPixelFormat.pf24bit;
            B.SetSize(8, 6);
            Fill(B, TColor.clBlue, 2, 1, 5, 4);

            TMemoryStream S = new TMemoryStream();
            B.SaveToStream(S);
            // LoadFromStream reads from the current position, which sits at the end after the
            // save, so the stream is rewound first.
            S.Position = 0;
            TBitmap C = new TBitmap();
            C.LoadFromStream(S);
            Assert.Equal(8, C.Width);
            Assert.Equal(6, C.Height);
            Assert.Equal(TColor.clBlue, C.Canvas[3, 2]);
            Assert.Equal(TColor.clWhite, C.Canvas[0, 0]);

            // The stored form, written after other data: a 4-byte length, then the image.
            TMemoryStream D = new TMemoryStream();
            // Three filler bytes come before the stored form, so Read must start at the stream's
            // position and not at 0. At the end the position must equal the size, so Read consumed
            // the length prefix and exactly that many bytes.
            D.Write(new byte[] { 7, 7, 7 }, 3);
            B.Write(D);
            D.Position = 3;
            StoredBitmap E = new StoredBitmap();
            E.Read(D);
            Assert.Equal(8, E.Width);
            Assert.Equal(6, E.Height);
            Assert.Equal(TColor.clBlue, E.Canvas[4, 3]);
            Assert.Equal(TColor.clWhite, E.Canvas[7, 5]);
            Assert.Equal(D.Size, D.Position);

            TMemoryStream Junk = new TMemoryStream();
            // These ten bytes are not an image, so loading them throws. C still holds its 8-by-6
            // blue image afterwards, so a failed load keeps the previous contents.
            Junk.Write(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, 10);
            Junk.Position = 0;
            Assert.ThrowsAny<Exception>(() => C.LoadFromStream(Junk));
            Assert.Equal(8, C.Width);
            Assert.Equal(TColor.clBlue, C.Canvas[3, 2]);
        }

        [Fact]
        public void AssignSharesTheImageUntilAWrite()
        {
            TBitmap A = new TBitmap();
            // pf8bit gives the bitmap a palette, and its handle shows which image the bitmaps
            // hold.
            A.PixelFormat = TPixelFormat.pf8bit;
            A.SetSize(10, 10);
            Fill(A, TColor.clLime, 0, 0, 10, 10);
            TBitmap B = new TBitmap();
            B.Assign(A);
            // One image: the palette handle is the same one.
            Assert.NotEqual(IntPtr.Zero, B.Palette);
            Assert.Equal(A.Palette, B.Palette);
            Assert.Equal(TColor.clLime, B.Canvas[5, 5]);
            // Drawing on B makes it take its own copy first. A keeps lime, and B's palette handle
            // now differs from A's.
            Fill(B, TColor.clRed, 0, 0, 10, 10);
            Assert.Equal(TColor.clRed, B.Canvas[5, 5]);
            Assert.Equal(TColor.clLime, A.Canvas[5, 5]);
            Assert.NotEqual(A.Palette, B.Palette);

            // Assign also takes a System.Drawing.Bitmap, copying its size and mapping
            // Format24bppRgb to pf24bit.
            System.Drawing.Bitmap Source = new System.Drawing.Bitmap(4, 3, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            Source.SetPixel(1, 2, System.Drawing.Color.FromArgb(10, 20, 30));
            TBitmap C = new TBitmap();
            C.Assign(Source);
            Assert.Equal(4, C.Width);
            Assert.Equal(3, C.Height);
            Assert.Equal(TPixelFormat.pf24bit, C.PixelFormat);
            // TColor keeps red in the low byte, so FromArgb(10, 20, 30) reads back as 10 | 20<<8 |
            // 30<<16 = 0x1E140A.
            Assert.Equal((TColor) (10 | 20 << 8 | 30 << 16), C.Canvas[1, 2]);
        }

        [Fact]
        public void TransparencyAndMask()
        {
            TBitmap B = new TBitmap();
            B.PixelFormat = TPixelFormat.pf24bit;
            B.SetSize(10, 10);
            Fill(B, TColor.clFuchsia, 0, 0, 10, 10);
            Fill(B, TColor.clBlue, 2, 2, 8, 8);
            // Automatic: the bottom-left pixel, with the flag bit 0x02000000.
            Assert.Equal(TTransparentMode.tmAuto, B.TransparentMode);
            // The bottom-left pixel (0,9) lies outside the blue fill of 2 to 7, so auto mode
            // yields fuchsia 0xFF00FF with the flag, 0x02FF00FF.
            Assert.Equal((TColor) (0xFF00FF | 0x02000000), B.get_TransparentColor());
            // Setting an explicit colour switches the mode to tmFixed.
            B.set_TransparentColor(TColor.clBlue);
            Assert.Equal(TTransparentMode.tmFixed, B.TransparentMode);

            // Selected into a memory DC, the mask reads white where pixels match the transparent
            // blue, such as (5,5), and black at the fuchsia corner.
            IntPtr Mask = B.MaskHandle;
            IntPtr DC = Windows.CreateCompatibleDC(IntPtr.Zero);
            IntPtr Old = Windows.SelectObject(DC, Mask);
            Assert.Equal(0xFFFFFFu, Windows.GetPixel(DC, 5, 5));
            Assert.Equal(0u, Windows.GetPixel(DC, 0, 0));
            // The old object is selected back before DeleteDC, so the DC no longer holds the mask
            // bitmap.
            Windows.SelectObject(DC, Old);
            Windows.DeleteDC(DC);

            // Drawn transparently, the blue square lets the target show through.
            B.Transparent = true;
            TBitmap Target = new TBitmap();
            Target.SetSize(10, 10);
            Fill(Target, TColor.clYellow, 0, 0, 10, 10);
            // Draw skips the blue pixels, so (5,5) keeps the target's yellow while the fuchsia
            // border is copied over.
            Target.Canvas.Draw(0, 0, B);
            Assert.Equal(TColor.clYellow, Target.Canvas[5, 5]);
            Assert.Equal(TColor.clFuchsia, Target.Canvas[0, 0]);

            // Mask(clBlue) replaces the image itself with a monochrome one: white where it was
            // blue and black elsewhere.
            B.Mask(TColor.clBlue);
            Assert.True(B.Monochrome);
            Assert.Equal(TColor.clWhite, B.Canvas[5, 5]);
            Assert.Equal(TColor.clBlack, B.Canvas[0, 0]);
        }

        [Fact]
        public void ScanLinesOfPixelFormats()
        {
            TBitmap B = new TBitmap();
            B.PixelFormat = TPixelFormat.pf24bit;
            B.SetSize(4, 3);
            // In pf24bit, pixel 1 of row 0 occupies bytes 3 to 5 in blue, green, red order, so red
            // gives 0 at offset 3 and 255 at offset 5. Byte 2 is the red of pixel 0, which starts
            // white.
            B.Canvas[1, 0] = TColor.clRed;
            IntPtr Row = B[0];
            Assert.Equal(0, Marshal.ReadByte(Row, 3));
            Assert.Equal(255, Marshal.ReadByte(Row, 5));
            Assert.Equal(255, Marshal.ReadByte(Row, 2));

            // Converting to pf32bit keeps the pixels. Pixel 1 now starts at byte 4 and reads
            // 0x00FF0000 once the top byte is masked off.
            B.PixelFormat = TPixelFormat.pf32bit;
            Assert.Equal(TColor.clRed, B.Canvas[1, 0]);
            Assert.Equal(0x00FF0000, Marshal.ReadInt32(B[0], 4) & 0xFFFFFF);
            // 0x0000FF00 is green in blue, green, red order, so the canvas reports clLime for
            // pixel (0,2).
            Marshal.WriteInt32(B[2], 0, 0x0000FF00);
            Assert.Equal(TColor.clLime, B.Canvas[0, 2]);
            // A dormant bitmap gives the rows of its decoded image.
            B.Dormant();
            Assert.Equal(0x0000FF00, Marshal.ReadInt32(B[2], 0) & 0xFFFFFF);

            // Valid rows run from 0 to Height-1, so rows 3 and -1 both throw EInvalidOperation
            // with SScanLine.
            EInvalidOperation E = Assert.Throws<EInvalidOperation>(() => B[3]);
            Assert.Equal(Consts.SScanLine, E.Message);
            Assert.Throws<EInvalidOperation>(() => B[-1]);

            // A top-down DIB keeps its first row first.
            tagBITMAPINFO Info = new tagBITMAPINFO();
            Info.bmiHeader.biSize = 40;
            Info.bmiHeader.biWidth = 4;
            // A negative biHeight makes the DIB top-down, and index 0 must still give the row
            // holding canvas pixel (1,0).
            Info.bmiHeader.biHeight = -3;
            Info.bmiHeader.biPlanes = 1;
            Info.bmiHeader.biBitCount = 32;
            IntPtr Bits;
            TBitmap T = new TBitmap();
            T.Handle = Windows.CreateDIBSection(IntPtr.Zero, ref Info, 0, out Bits, IntPtr.Zero, 0);
            T.Canvas[1, 0] = TColor.clRed;
            Assert.Equal(0x00FF0000, Marshal.ReadInt32(T[0], 4) & 0xFFFFFF);
        }

        [Fact]
        public void HandlesAndClipboardFormat()
        {
            TBitmap B = new TBitmap();
            B.PixelFormat = TPixelFormat.pf24bit;
            B.SetSize(6, 4);
            Fill(B, TColor.clRed, 0, 0, 6, 4);

            // Dormant keeps only the encoded bytes; the pixels come back on demand.
            B.Dormant();
            // After Dormant no handle is allocated, yet the size and the pixels still read back.
            Assert.False(B.HandleAllocated());
            Assert.False(B.Empty);
            Assert.Equal(6, B.Width);
            Assert.Equal(TColor.clRed, B.Canvas[1, 1]);

            // FreeImage gives a bitmap that shares its image a copy of its own.
            TBitmap Shared = new TBitmap();
            Shared.PixelFormat = TPixelFormat.pf8bit;
            Shared.SetSize(3, 3);
            TBitmap Other = new TBitmap();
            Other.Assign(Shared);
            // After Assign both bitmaps report the same palette handle. FreeImage gives Other its
            // own copy, which shows as a new palette handle.
            Assert.Equal(Shared.Palette, Other.Palette);
            Other.FreeImage();
            Assert.NotEqual(Shared.Palette, Other.Palette);

            ushort Format = 0;
            IntPtr Data = IntPtr.Zero, Palette = IntPtr.Zero;
            // Format 2 is the standard bitmap clipboard format. Data receives a new bitmap handle,
            // which the test deletes itself further down.
            B.SaveToClipboardFormat(ref Format, ref Data, ref Palette);
            Assert.Equal(2, Format);
            Assert.NotEqual(IntPtr.Zero, Data);
            TBitmap C = new TBitmap();
            // Loading that format gives a DDB, while any other format, here 8, throws
            // EInvalidGraphic with SUnknownClipboardFormat.
            C.LoadFromClipboardFormat(Format, Data, Palette);
            Assert.Equal(TBitmapHandleType.bmDDB, C.HandleType);
            Assert.Equal(6, C.Width);
            Assert.Equal(TColor.clRed, C.Canvas[5, 3]);
            EInvalidGraphic E = Assert.Throws<EInvalidGraphic>(() => C.LoadFromClipboardFormat(8, Data, Palette));
            Assert.Equal(Consts.SUnknownClipboardFormat, E.Message);
            Windows.DeleteObject(Data);

            // ReleaseHandle hands the drawn bitmap over, out of the canvas: this TBitmap forgets it.
            Fill(B, TColor.clBlue, 0, 0, 6, 4);
            // After ReleaseHandle, B is Empty and the caller owns H. H still holds the blue fill,
            // which reads as 0xFF0000 in COLORREF order, and the caller must delete it, as the
            // nonzero DeleteObject result confirms.
            IntPtr H = B.ReleaseHandle();
            Assert.False(B.HandleAllocated());
            Assert.True(B.Empty);
            IntPtr DC = Windows.CreateCompatibleDC(IntPtr.Zero);
            IntPtr Old = Windows.SelectObject(DC, H);
            Assert.NotEqual(IntPtr.Zero, Old);
            Assert.Equal(0xFF0000u, Windows.GetPixel(DC, 1, 1));
            Windows.SelectObject(DC, Old);
            Windows.DeleteDC(DC);
            Assert.True((int) Windows.DeleteObject(H) != 0);
        }
    }
}
