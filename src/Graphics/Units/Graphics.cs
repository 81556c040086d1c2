using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	/// <summary>The Graphics unit: colours, palettes, bitmap copies and masks, and the bitmap canvases in use.</summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public sealed class Graphics
	{
		/// <summary>The 16-colour system palette, shared and never deleted.</summary>
		public static HandleRef SystemPalette16;
		/// <summary>When set, new bitmaps start as device bitmaps rather than DIB sections.</summary>
		public static bool DDBsOnly;
		/// <summary>Guards the reference counts of shared bitmap images.</summary>
		public static readonly object BitmapImageLock = new object();
		/// <summary>The bitmap canvases that hold a memory DC.</summary>
		internal static readonly List<TBitmapCanvas> BitmapCanvasList = new List<TBitmapCanvas>();

		static Graphics()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Classes).TypeHandle);
			Initialize();
		}

		public static void Initialize()
		{
			uint[] Colors = {
				0x000000, 0x000080, 0x008000, 0x008080, 0x800000, 0x800080, 0x808000, 0xC0C0C0,
				0x808080, 0x0000FF, 0x00FF00, 0x00FFFF, 0xFF0000, 0xFF00FF, 0xFFFF00, 0xFFFFFF };
			tagLOGPALETTE LogPalette = NewLogPalette(16);
			for (int I = 0; I < 16; I++)
			{
				LogPalette.palPalEntry[I].peRed = (byte) Colors[I];
				LogPalette.palPalEntry[I].peGreen = (byte) (Colors[I] >> 8);
				LogPalette.palPalEntry[I].peBlue = (byte) (Colors[I] >> 16);
			}
			SystemPalette16 = new HandleRef(null, Windows.CreatePalette(ref LogPalette));
		}

		/// <summary>A logical palette (version 0x300) of Count entries, all black.</summary>
		internal static tagLOGPALETTE NewLogPalette(int Count)
		{
			tagLOGPALETTE Result = new tagLOGPALETTE();
			Result.palVersion = 0x300;
			Result.palNumEntries = (ushort) Count;
			Result.palPalEntry = new tagPALETTEENTRY[Count];
			return Result;
		}

		/// <summary>The RGB value of a colour: a system colour is looked up, any other value returned as it is.</summary>
		public static int ColorToRGB(TColor Color)
		{
			int Result = (int) Color;
			if (Result < 0)
			{
				Result = (int) Windows.GetSysColor(Result & 0xFF);
			}
			return Result;
		}

		public static void InvalidOperation(string Str)
		{
			throw new EInvalidOperation(Str);
		}

		public static void InvalidGraphic(string Str)
		{
			throw new EInvalidGraphic(Str);
		}

		public static void GDIError()
		{
			throw new EOutOfResources(Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:SOutOfResources"));
		}

		/// <summary>A handle that a GDI call returned, or GDIError's exception when it is 0.</summary>
		public static int GDICheck(int Value)
		{
			if (Value == 0)
			{
				GDIError();
			}
			return Value;
		}

		/// <summary>The bytes in a row of pixels, rounded up to a multiple of Alignment bits.</summary>
		public static int BytesPerScanline(int PixelsPerScanline, int BitsPerPixel, int Alignment)
		{
			int Result = (PixelsPerScanline * BitsPerPixel + Alignment - 1) / Alignment * Alignment / 8;
			return Result;
		}

		/// <summary>Frees the memory DC of every bitmap canvas that has Handle selected, so the bitmap can be selected elsewhere or deleted.</summary>
		public static void DeselectBitmap([THandle] IntPtr Handle)
		{
			if (Handle == IntPtr.Zero)
			{
				return;
			}
			lock (BitmapCanvasList)
			{
				foreach (TBitmapCanvas Canvas in BitmapCanvasList.ToArray())
				{
					if (Canvas.FSelected == Handle)
					{
						Canvas.FreeContext();
					}
				}
			}
		}

		/// <summary>Frees the memory DCs of the bitmap canvases that nobody holds locked.</summary>
		public static void FreeMemoryContexts()
		{
			lock (BitmapCanvasList)
			{
				foreach (TBitmapCanvas Canvas in BitmapCanvasList.ToArray())
				{
					if (Canvas.LockCount == 0)
					{
						Canvas.FreeContext();
					}
				}
			}
		}

		/// <summary>
		/// The system colours or palette changed: the bitmap canvases give up their DCs, so that
		/// the next drawing selects and realizes palettes anew.
		/// </summary>
		public static void PaletteChanged()
		{
			FreeMemoryContexts();
		}

		[return: THandle]
		public static IntPtr CopyPalette([THandle] IntPtr Palette)
		{
			IntPtr Result = IntPtr.Zero;
			if (Palette == IntPtr.Zero)
			{
				return Result;
			}
			uint Count = Windows.GetPaletteEntries(Palette, 0, 0, null);
			if (Count == 0)
			{
				return Result;
			}
			tagLOGPALETTE LogPalette = NewLogPalette((int) Count);
			Windows.GetPaletteEntries(Palette, 0, Count, LogPalette.palPalEntry);
			Result = Windows.CreatePalette(ref LogPalette);
			return Result;
		}

		/// <summary>Deletes a palette unless it is none or the shared 16-colour one.</summary>
		public static void InternalDeletePalette([THandle] IntPtr Palette)
		{
			if (Palette != IntPtr.Zero && Palette != SystemPalette16.Handle)
			{
				Windows.DeleteObject(Palette);
			}
		}

		/// <summary>
		/// A palette of a DIB's colour table (read from the DIB section when DIBHandle is given,
		/// else the first ColorCount entries of ColorTable, as 0x00RRGGBB); 0 when there is none.
		/// </summary>
		[return: THandle]
		public static IntPtr PaletteFromDIBColorTable([THandle] IntPtr DIBHandle, uint[] ColorTable, int ColorCount)
		{
			IntPtr Result = IntPtr.Zero;
			if (DIBHandle != IntPtr.Zero)
			{
				ColorTable = new uint[256];
				IntPtr DC = new IntPtr(GDICheck((int) Windows.CreateCompatibleDC(IntPtr.Zero)));
				IntPtr OldBitmap = Windows.SelectObject(DC, DIBHandle);
				ColorCount = (int) Windows.GetDIBColorTable(DC, 0, 256, ColorTable);
				Windows.SelectObject(DC, OldBitmap);
				Windows.DeleteDC(DC);
			}
			ColorCount = System.Math.Min(ColorCount, ColorTable == null ? 0 : ColorTable.Length);
			if (ColorCount <= 0)
			{
				return Result;
			}
			tagLOGPALETTE LogPalette = NewLogPalette(ColorCount);
			for (int I = 0; I < ColorCount; I++)
			{
				LogPalette.palPalEntry[I].peRed = (byte) (ColorTable[I] >> 16);
				LogPalette.palPalEntry[I].peGreen = (byte) (ColorTable[I] >> 8);
				LogPalette.palPalEntry[I].peBlue = (byte) ColorTable[I];
			}
			Result = Windows.CreatePalette(ref LogPalette);
			return Result;
		}

		/// <summary>Writes a palette's colours into the colour table of a DIB section of 8 bits or fewer.</summary>
		public static void UpdateDIBColorTable([THandle] IntPtr DIBHandle, [THandle] IntPtr Pal, tagDIBSECTION DIB)
		{
			if (DIBHandle == IntPtr.Zero || Pal == IntPtr.Zero || DIB.dsBmih.biBitCount > 8)
			{
				return;
			}
			uint[] Colors = PaletteColors(Pal, 1 << DIB.dsBmih.biBitCount);
			DeselectBitmap(DIBHandle);
			IntPtr DC = new IntPtr(GDICheck((int) Windows.CreateCompatibleDC(IntPtr.Zero)));
			IntPtr OldBitmap = Windows.SelectObject(DC, DIBHandle);
			Windows.SetDIBColorTable(DC, 0, (uint) Colors.Length, Colors);
			Windows.SelectObject(DC, OldBitmap);
			Windows.DeleteDC(DC);
		}

		/// <summary>Up to MaxCount colours of a palette, as 0x00RRGGBB.</summary>
		private static uint[] PaletteColors(IntPtr Pal, int MaxCount)
		{
			uint Count = System.Math.Min(Windows.GetPaletteEntries(Pal, 0, 0, null), (uint) MaxCount);
			tagPALETTEENTRY[] Entries = new tagPALETTEENTRY[Count];
			Windows.GetPaletteEntries(Pal, 0, Count, Entries);
			uint[] Result = new uint[Count];
			for (int I = 0; I < Count; I++)
			{
				Result[I] = (uint) (Entries[I].peRed << 16 | Entries[I].peGreen << 8 | Entries[I].peBlue);
			}
			return Result;
		}

		/// <summary>
		/// A new bitmap of the size and kind DIB describes (a DDB when biSize is 0, else a DIB
		/// section of biBitCount bits with NewPalette's colours), filled with the canvas brush
		/// colour (white without a canvas), with Handle's pixels copied to its top-left corner.
		/// DIB is updated to describe the new bitmap. A zero size gives 0 and leaves DIB as it is.
		/// When Canvas has Handle selected, its DC is the source.
		/// </summary>
		[return: THandle]
		public static IntPtr CopyBitmap([THandle] IntPtr Handle, [THandle] IntPtr OldPalette, [THandle] IntPtr NewPalette, ref tagDIBSECTION DIB, TCanvas Canvas)
		{
			IntPtr Result = IntPtr.Zero;
			int Width = DIB.dsBm.bmWidth, Height = System.Math.Abs(DIB.dsBm.bmHeight);
			if (Width == 0 || Height == 0)
			{
				DIB.dsBm.bmBits = IntPtr.Zero;
				return Result;
			}
			IntPtr ScreenDC = new IntPtr(GDICheck((int) Windows.GetDC(IntPtr.Zero)));
			IntPtr NewImageDC = IntPtr.Zero;
			try
			{
				if (DIB.dsBmih.biSize == 0)
				{
					if (DIB.dsBm.bmPlanes * DIB.dsBm.bmBitsPixel == 1)
					{
						Result = Windows.CreateBitmap(Width, Height, 1, 1, IntPtr.Zero);
					}
					else
					{
						Result = Windows.CreateCompatibleBitmap(ScreenDC, Width, Height);
					}
				}
				else
				{
					tagBITMAPINFO Info = new tagBITMAPINFO();
					Info.bmiHeader = DIB.dsBmih;
					Info.bmiHeader.biSize = (uint) Marshal.SizeOf(typeof(tagBITMAPINFOHEADER));
					Info.bmiHeader.biWidth = Width;
					Info.bmiHeader.biHeight = Height;
					Info.bmiHeader.biPlanes = 1;
					if (Info.bmiHeader.biBitCount == 0)
					{
						Info.bmiHeader.biBitCount = (ushort) Windows.GetDeviceCaps(ScreenDC, 12);
					}
					Info.bmiHeader.biSizeImage = 0;
					Info.bmiHeader.biClrUsed = 0;
					Info.bmiHeader.biClrImportant = 0;
					Info.bmiColors = new uint[256];
					if (Info.bmiHeader.biBitCount == 1 && NewPalette == IntPtr.Zero)
					{
						Info.bmiColors[1] = 0xFFFFFF;
						Info.bmiHeader.biClrUsed = 2;
					}
					else if (Info.bmiHeader.biBitCount <= 8 && NewPalette != IntPtr.Zero)
					{
						uint[] Colors = PaletteColors(NewPalette, 1 << Info.bmiHeader.biBitCount);
						Colors.CopyTo(Info.bmiColors, 0);
						Info.bmiHeader.biClrUsed = (uint) Colors.Length;
					}
					else if (Info.bmiHeader.biCompression == 3 && DIB.dsBitfields != null)
					{
						DIB.dsBitfields.CopyTo(Info.bmiColors, 0);
					}
					else
					{
						Info.bmiColors = null;
					}
					IntPtr Bits;
					Result = Windows.CreateDIBSection(ScreenDC, ref Info, 0, out Bits, IntPtr.Zero, 0);
				}
				GDICheck((int) Result);
				NewImageDC = new IntPtr(GDICheck((int) Windows.CreateCompatibleDC(ScreenDC)));
				IntPtr OldBitmap = Windows.SelectObject(NewImageDC, Result);
				IntPtr OldPal = IntPtr.Zero;
				if (NewPalette != IntPtr.Zero)
				{
					OldPal = Windows.SelectPalette(NewImageDC, NewPalette, (LongBool) 0);
					Windows.RealizePalette(NewImageDC);
				}
				TRect Whole = new TRect(0, 0, Width, Height);
				if (Canvas != null)
				{
					Windows.FillRect(NewImageDC, ref Whole, Canvas.Brush.Handle);
				}
				else
				{
					Windows.PatBlt(NewImageDC, 0, 0, Width, Height, 0xFF0062);
				}
				if (Handle != IntPtr.Zero)
				{
					tagDIBSECTION Old;
					Windows.GetObject(Handle, Marshal.SizeOf(typeof(tagDIBSECTION)), out Old);
					// Monochrome sources copy black as black and white as white.
					Windows.SetTextColor(NewImageDC, 0);
					Windows.SetBkColor(NewImageDC, 0xFFFFFF);
					IntPtr SourceDC;
					IntPtr OldSource = IntPtr.Zero;
					bool OwnDC = !(Canvas is TBitmapCanvas && ((TBitmapCanvas) Canvas).FSelected == Handle && Canvas.FHandle != IntPtr.Zero);
					if (OwnDC)
					{
						DeselectBitmap(Handle);
						SourceDC = new IntPtr(GDICheck((int) Windows.CreateCompatibleDC(ScreenDC)));
						OldSource = Windows.SelectObject(SourceDC, Handle);
					}
					else
					{
						SourceDC = Canvas.FHandle;
					}
					IntPtr OldSourcePal = IntPtr.Zero;
					if (OldPalette != IntPtr.Zero)
					{
						OldSourcePal = Windows.SelectPalette(SourceDC, OldPalette, (LongBool) (-1));
						Windows.RealizePalette(SourceDC);
					}
					Windows.SetBkColor(SourceDC, 0xFFFFFF);
					Windows.BitBlt(NewImageDC, 0, 0, System.Math.Min(Width, Old.dsBm.bmWidth), System.Math.Min(Height, System.Math.Abs(Old.dsBm.bmHeight)), SourceDC, 0, 0, 0xCC0020);
					if (OldSourcePal != IntPtr.Zero)
					{
						Windows.SelectPalette(SourceDC, OldSourcePal, (LongBool) (-1));
					}
					if (OwnDC)
					{
						Windows.SelectObject(SourceDC, OldSource);
						Windows.DeleteDC(SourceDC);
					}
				}
				if (OldPal != IntPtr.Zero)
				{
					Windows.SelectPalette(NewImageDC, OldPal, (LongBool) 0);
				}
				Windows.SelectObject(NewImageDC, OldBitmap);
			}
			catch
			{
				if (Result != IntPtr.Zero)
				{
					Windows.DeleteObject(Result);
				}
				throw;
			}
			finally
			{
				if (NewImageDC != IntPtr.Zero)
				{
					Windows.DeleteDC(NewImageDC);
				}
				Windows.ReleaseDC(IntPtr.Zero, ScreenDC);
			}
			Windows.GetObject(Result, Marshal.SizeOf(typeof(tagDIBSECTION)), out DIB);
			return Result;
		}

		/// <summary>
		/// A monochrome copy of a bitmap: white where it has TransparentColor (its flag bits are
		/// ignored), black elsewhere.
		/// </summary>
		[return: THandle]
		public static IntPtr CopyBitmapAsMask([THandle] IntPtr Handle, [THandle] IntPtr Palette, uint TransparentColor)
		{
			IntPtr Result = IntPtr.Zero;
			if (Handle == IntPtr.Zero)
			{
				return Result;
			}
			tagDIBSECTION DIB;
			Windows.GetObject(Handle, Marshal.SizeOf(typeof(tagDIBSECTION)), out DIB);
			int Width = DIB.dsBm.bmWidth, Height = System.Math.Abs(DIB.dsBm.bmHeight);
			Result = new IntPtr(GDICheck((int) Windows.CreateBitmap(Width, Height, 1, 1, IntPtr.Zero)));
			DeselectBitmap(Handle);
			IntPtr SourceDC = new IntPtr(GDICheck((int) Windows.CreateCompatibleDC(IntPtr.Zero)));
			IntPtr MaskDC = new IntPtr(GDICheck((int) Windows.CreateCompatibleDC(IntPtr.Zero)));
			try
			{
				IntPtr OldSource = Windows.SelectObject(SourceDC, Handle);
				IntPtr OldMask = Windows.SelectObject(MaskDC, Result);
				IntPtr OldPal = IntPtr.Zero;
				if (Palette != IntPtr.Zero)
				{
					OldPal = Windows.SelectPalette(SourceDC, Palette, (LongBool) 0);
					Windows.RealizePalette(SourceDC);
				}
				uint Transparent = TransparentColor & 0xFFFFFF;
				// Into monochrome, the background colour becomes white; a monochrome source is
				// copied as it is, inverted when black is the transparent colour.
				Windows.SetBkColor(SourceDC, Transparent);
				uint Rop = DIB.dsBm.bmBitsPixel == 1 && Transparent == 0 ? 0x330008u : 0xCC0020u;
				Windows.BitBlt(MaskDC, 0, 0, Width, Height, SourceDC, 0, 0, Rop);
				if (OldPal != IntPtr.Zero)
				{
					Windows.SelectPalette(SourceDC, OldPal, (LongBool) 0);
				}
				Windows.SelectObject(MaskDC, OldMask);
				Windows.SelectObject(SourceDC, OldSource);
			}
			finally
			{
				Windows.DeleteDC(MaskDC);
				Windows.DeleteDC(SourceDC);
			}
			return Result;
		}

		/// <summary>
		/// Stretches the source onto the target except where the monochrome mask is white: there
		/// the target keeps its pixels.
		/// </summary>
		public static void TransparentStretchBlt([THandle] IntPtr DstDC, int DstX, int DstY, int DstW, int DstH, [THandle] IntPtr SrcDC, int SrcX, int SrcY, int SrcW, int SrcH, [THandle] IntPtr MaskDC, int MaskX, int MaskY)
		{
			IntPtr BackDC = new IntPtr(GDICheck((int) Windows.CreateCompatibleDC(IntPtr.Zero)));
			IntPtr InkDC = new IntPtr(GDICheck((int) Windows.CreateCompatibleDC(IntPtr.Zero)));
			IntPtr ScreenDC = new IntPtr(GDICheck((int) Windows.GetDC(IntPtr.Zero)));
			IntPtr BackBitmap = Windows.CreateCompatibleBitmap(ScreenDC, DstW, DstH);
			IntPtr InkBitmap = Windows.CreateCompatibleBitmap(ScreenDC, DstW, DstH);
			Windows.ReleaseDC(IntPtr.Zero, ScreenDC);
			IntPtr OldBack = Windows.SelectObject(BackDC, BackBitmap);
			IntPtr OldInk = Windows.SelectObject(InkDC, InkBitmap);
			try
			{
				// The mask stretched onto colour: black where opaque, white where transparent.
				Windows.SetTextColor(BackDC, 0);
				Windows.SetBkColor(BackDC, 0xFFFFFF);
				Windows.SetTextColor(InkDC, 0);
				Windows.SetBkColor(InkDC, 0xFFFFFF);
				// Back: the target, cleared where the image is opaque.
				Windows.BitBlt(BackDC, 0, 0, DstW, DstH, DstDC, DstX, DstY, 0xCC0020);
				Windows.StretchBlt(BackDC, 0, 0, DstW, DstH, MaskDC, MaskX, MaskY, SrcW, SrcH, 0x8800C6);
				// Ink: the image, cleared where it is transparent (D and not S).
				Windows.StretchBlt(InkDC, 0, 0, DstW, DstH, SrcDC, SrcX, SrcY, SrcW, SrcH, 0xCC0020);
				Windows.StretchBlt(InkDC, 0, 0, DstW, DstH, MaskDC, MaskX, MaskY, SrcW, SrcH, 0x220326);
				Windows.BitBlt(BackDC, 0, 0, DstW, DstH, InkDC, 0, 0, 0xEE0086);
				Windows.BitBlt(DstDC, DstX, DstY, DstW, DstH, BackDC, 0, 0, 0xCC0020);
			}
			finally
			{
				Windows.SelectObject(InkDC, OldInk);
				Windows.SelectObject(BackDC, OldBack);
				Windows.DeleteObject(InkBitmap);
				Windows.DeleteObject(BackBitmap);
				Windows.DeleteDC(InkDC);
				Windows.DeleteDC(BackDC);
			}
		}
	}
}
