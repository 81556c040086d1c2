using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	public partial class TBitmap
	{
		/// <summary>
		/// Makes this bitmap the only user of a new image built from the given parts; the old
		/// image is released. A handle whose description has bits is the image's DIB section too.
		/// </summary>
		internal void NewImage([THandle] IntPtr NewHandle, [THandle] IntPtr NewPalette, tagDIBSECTION NewDIB, ImageFormat NewImageFormat, TMemoryStream NewSaveStream)
		{
			TBitmapImage Image = new TBitmapImage();
			Image.FHandle = NewHandle;
			Image.FPalette = NewPalette;
			Image.FDIB = NewDIB;
			Image.FImageFormat = NewImageFormat;
			Image.FSaveStream = NewSaveStream;
			if (NewDIB.dsBm.bmBits != IntPtr.Zero)
			{
				Image.FDIBHandle = NewHandle;
			}
			lock (Elrevia.Vcl.Units.Graphics.BitmapImageLock)
			{
				this.FImage.Release();
				this.FImage = Image;
				this.FImage.Reference();
			}
			this.FMaskValid = false;
		}

		/// <summary>
		/// Copies a System.Drawing bitmap into a new DIB section of the same depth (indexed
		/// images keep their colour table and get a palette of it; other depths become 24 or 32
		/// bits).
		/// </summary>
		internal void InternalLoadFromBitmap(Bitmap Bitmap, [THandle] ref IntPtr Handle, [THandle] ref IntPtr Palette, ref tagDIBSECTION DIB)
		{
			int Bits;
			switch (Bitmap.PixelFormat)
			{
				case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
					Bits = 1;
					break;
				case System.Drawing.Imaging.PixelFormat.Format4bppIndexed:
					Bits = 4;
					break;
				case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
					Bits = 8;
					break;
				case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
					Bits = 24;
					break;
				default:
					Bits = 32;
					break;
			}
			int Width = Bitmap.Width, Height = Bitmap.Height;
			tagBITMAPINFO Info = new tagBITMAPINFO();
			Info.bmiHeader.biSize = (uint) Marshal.SizeOf(typeof(tagBITMAPINFOHEADER));
			Info.bmiHeader.biWidth = Width;
			Info.bmiHeader.biHeight = Height;
			Info.bmiHeader.biPlanes = 1;
			Info.bmiHeader.biBitCount = (ushort) Bits;
			Info.bmiColors = new uint[256];
			Palette = IntPtr.Zero;
			if (Bits <= 8)
			{
				Color[] Entries = Bitmap.Palette.Entries;
				int Count = System.Math.Min(Entries.Length, 1 << Bits);
				tagLOGPALETTE LogPalette = Elrevia.Vcl.Units.Graphics.NewLogPalette(Count);
				for (int I = 0; I < Count; I++)
				{
					Info.bmiColors[I] = (uint) Entries[I].ToArgb() & 0xFFFFFF;
					LogPalette.palPalEntry[I].peRed = Entries[I].R;
					LogPalette.palPalEntry[I].peGreen = Entries[I].G;
					LogPalette.palPalEntry[I].peBlue = Entries[I].B;
				}
				Info.bmiHeader.biClrUsed = (uint) Count;
				if (Count > 0)
				{
					Palette = Windows.CreatePalette(ref LogPalette);
				}
			}
			IntPtr Pixels;
			Handle = new IntPtr(Elrevia.Vcl.Units.Graphics.GDICheck((int) Windows.CreateDIBSection(IntPtr.Zero, ref Info, 0, out Pixels, IntPtr.Zero, 0)));
			Windows.GetObject(Handle, Marshal.SizeOf(typeof(tagDIBSECTION)), out DIB);
			System.Drawing.Imaging.PixelFormat Format = Bits == 24 ? System.Drawing.Imaging.PixelFormat.Format24bppRgb : Bits == 32 ? System.Drawing.Imaging.PixelFormat.Format32bppArgb : Bitmap.PixelFormat;
			BitmapData Data = Bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, Format);
			try
			{
				int RowBytes = (Width * Bits + 7) / 8;
				byte[] Row = new byte[RowBytes];
				// System.Drawing rows run top-down, the DIB's bottom-up.
				for (int Y = 0; Y < Height; Y++)
				{
					Marshal.Copy(new IntPtr(Data.Scan0.ToInt64() + (long) Y * Data.Stride), Row, 0, RowBytes);
					Marshal.Copy(Row, 0, new IntPtr(Pixels.ToInt64() + (long) (Height - 1 - Y) * DIB.dsBm.bmWidthBytes), RowBytes);
				}
			}
			finally
			{
				Bitmap.UnlockBits(Data);
			}
		}

		/// <summary>Fills DIB's info header from its bitmap's size, with BitCount bits per pixel.</summary>
		private static void DIBHeader(ref tagDIBSECTION DIB, ushort BitCount)
		{
			DIB.dsBmih.biSize = (uint) Marshal.SizeOf(typeof(tagBITMAPINFOHEADER));
			DIB.dsBmih.biWidth = DIB.dsBm.bmWidth;
			DIB.dsBmih.biHeight = DIB.dsBm.bmHeight;
			DIB.dsBmih.biPlanes = 1;
			DIB.dsBmih.biBitCount = BitCount;
		}

		/// <summary>Gives a device bitmap its DIB section: a copy of its pixels in a DIB of the same depth.</summary>
		internal void DIBNeeded()
		{
			TBitmapImage Image = this.FImage;
			if (Image.FHandle == IntPtr.Zero || Image.FDIBHandle != IntPtr.Zero)
			{
				return;
			}
			tagDIBSECTION DIB = Image.FDIB;
			DIB.UnshareBitfields();
			DIBHeader(ref DIB, (ushort) (DIB.dsBm.bmBitsPixel * DIB.dsBm.bmPlanes));
			Image.FDIBHandle = Elrevia.Vcl.Units.Graphics.CopyBitmap(Image.FHandle, Image.FPalette, Image.FPalette, ref DIB, null);
			Image.FDIB = DIB;
		}

		/// <summary>Converts the image to 1 bit per pixel (black and white), or back to the device depth, keeping its kind (DIB or DDB).</summary>
		internal void SetMonochrome(bool Value)
		{
			if (Value == this.GetMonochrome())
			{
				return;
			}
			this.HandleNeeded();
			TBitmapImage Image = this.FImage;
			tagDIBSECTION DIB = Image.FDIB;
			DIB.UnshareBitfields();
			ushort Bits = (ushort) (Value ? 1 : Windows.GetDeviceCaps(IntPtr.Zero, 12));
			DIB.dsBm.bmBits = IntPtr.Zero;
			DIB.dsBm.bmPlanes = 1;
			DIB.dsBm.bmBitsPixel = Bits;
			if (DIB.dsBmih.biSize != 0)
			{
				DIB.dsBmih.biBitCount = Bits;
				DIB.dsBmih.biCompression = 0;
				DIB.dsBmih.biClrUsed = 0;
			}
			this.CopyImage(Image.FHandle, Value ? IntPtr.Zero : Image.FPalette, DIB);
			this.Changed(this);
		}

		internal TPixelFormat GetPixelFormat()
		{
			TPixelFormat Result = TPixelFormat.pfCustom;
			if (this.GetHandleType() == TBitmapHandleType.bmDDB)
			{
				Result = TPixelFormat.pfDevice;
			}
			else
			{
				tagBITMAPINFOHEADER Header = this.FImage.FDIB.dsBmih;
				switch (Header.biBitCount)
				{
					case 1:
						Result = TPixelFormat.pf1bit;
						break;
					case 4:
						Result = TPixelFormat.pf4bit;
						break;
					case 8:
						Result = TPixelFormat.pf8bit;
						break;
					case 16:
						uint[] Masks = this.FImage.FDIB.dsBitfields;
						// BI_BITFIELDS with a six-bit green mask is 5-6-5; anything else 5-5-5.
						if (Header.biCompression == 3 && Masks != null && Masks[1] == 0x07E0)
						{
							Result = TPixelFormat.pf16bit;
						}
						else
						{
							Result = TPixelFormat.pf15bit;
						}
						break;
					case 24:
						Result = TPixelFormat.pf24bit;
						break;
					case 32:
						if (Header.biCompression == 0)
						{
							Result = TPixelFormat.pf32bit;
						}
						break;
				}
			}
			return Result;
		}

		/// <summary>
		/// Converts the image to a DIB section of the format's depth (pfDevice: to a device
		/// bitmap). 4-bit images take the 16-colour system palette, 8-bit ones a halftone palette.
		/// An empty bitmap only records the format, for the size it gets later.
		/// </summary>
		internal void SetPixelFormat(TPixelFormat Value)
		{
			if (Value == this.GetPixelFormat())
			{
				return;
			}
			if (Value == TPixelFormat.pfDevice)
			{
				this.HandleType = TBitmapHandleType.bmDDB;
				return;
			}
			if (Value == TPixelFormat.pfCustom)
			{
				Elrevia.Vcl.Units.Graphics.InvalidGraphic(Elrevia.Delphi.Units.System.LoadResString(typeof(Elrevia.Vcl.Units.Consts), "Elrevia.Vcl.Consts:SInvalidPixelFormat"));
			}
			ushort[] BitCounts = { 0, 1, 4, 8, 16, 16, 24, 32 };
			IntPtr Source = this.Handle;
			tagDIBSECTION DIB = new tagDIBSECTION();
			DIB.dsBm = this.FImage.FDIB.dsBm;
			DIB.dsBm.bmBits = IntPtr.Zero;
			DIB.dsBm.bmPlanes = 1;
			DIB.dsBm.bmBitsPixel = BitCounts[(int) Value];
			DIBHeader(ref DIB, BitCounts[(int) Value]);
			if (Value == TPixelFormat.pf16bit)
			{
				DIB.dsBmih.biCompression = 3;
				DIB.dsBitfields = new uint[] { 0xF800, 0x07E0, 0x001F };
			}
			IntPtr Palette = IntPtr.Zero;
			bool OwnPalette = false;
			if (Value == TPixelFormat.pf4bit)
			{
				Palette = Elrevia.Vcl.Units.Graphics.SystemPalette16.Handle;
			}
			else if (Value == TPixelFormat.pf8bit)
			{
				IntPtr ScreenDC = new IntPtr(Elrevia.Vcl.Units.Graphics.GDICheck((int) Windows.GetDC(IntPtr.Zero)));
				Palette = Windows.CreateHalftonePalette(ScreenDC);
				Windows.ReleaseDC(IntPtr.Zero, ScreenDC);
				OwnPalette = true;
			}
			try
			{
				this.CopyImage(Source, Palette, DIB);
				this.PaletteModified = Palette != IntPtr.Zero;
			}
			finally
			{
				if (OwnPalette)
				{
					Windows.DeleteObject(Palette);
				}
			}
			this.Changed(this);
		}
	}
}
