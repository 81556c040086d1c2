// Stand-in for the Windows system libraries: the gdi32 part (device contexts, bitmaps, brushes,
// pens, fonts, palettes, regions) and the user32 calls that draw (FillRect, DrawEdge, icons).
// Objects live in a handle table; pixels are real, kept in DIB layout (rows bottom-up, 32-bit
// aligned) and drawn here or, for text, through System.Drawing. 96 dpi, 32 bits per pixel.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	[StructLayout(LayoutKind.Sequential)]
	public struct tagBITMAP
	{
		public int bmType;
		public int bmWidth;
		public int bmHeight;
		public int bmWidthBytes;
		public ushort bmPlanes;
		public ushort bmBitsPixel;
		public IntPtr bmBits;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagBITMAPINFOHEADER
	{
		public uint biSize;
		public int biWidth;
		public int biHeight;
		public ushort biPlanes;
		public ushort biBitCount;
		public uint biCompression;
		public uint biSizeImage;
		public int biXPelsPerMeter;
		public int biYPelsPerMeter;
		public uint biClrUsed;
		public uint biClrImportant;
	}

	/// <summary>A header and its colour table (RGBQUADs as 0x00RRGGBB), or the three masks of BI_BITFIELDS.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct tagBITMAPINFO
	{
		public tagBITMAPINFOHEADER bmiHeader;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public uint[] bmiColors;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagDIBSECTION
	{
		public tagBITMAP dsBm;
		public tagBITMAPINFOHEADER dsBmih;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public uint[] dsBitfields;
		public IntPtr dshSection;
		public uint dsOffset;

		/// <summary>Gives this copy its own bit-field array, so it no longer shares the one it was copied from.</summary>
		public void UnshareBitfields()
		{
			if (dsBitfields != null)
			{
				dsBitfields = (uint[]) dsBitfields.Clone();
			}
		}
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct tagLOGFONT
	{
		public int lfHeight;
		public int lfWidth;
		public int lfEscapement;
		public int lfOrientation;
		public int lfWeight;
		public byte lfItalic;
		public byte lfUnderline;
		public byte lfStrikeOut;
		public byte lfCharSet;
		public byte lfOutPrecision;
		public byte lfClipPrecision;
		public byte lfQuality;
		public byte lfPitchAndFamily;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string lfFaceName;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagLOGBRUSH
	{
		public uint lbStyle;
		public uint lbColor;
		public IntPtr lbHatch;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagPALETTEENTRY
	{
		public byte peRed;
		public byte peGreen;
		public byte peBlue;
		public byte peFlags;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagLOGPALETTE
	{
		public ushort palVersion;
		public ushort palNumEntries;
		public tagPALETTEENTRY[] palPalEntry;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagSIZE
	{
		public int cx;
		public int cy;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagICONINFO
	{
		public LongBool fIcon;
		public uint xHotspot;
		public uint yHotspot;
		public IntPtr hbmMask;
		public IntPtr hbmColor;
	}
}

namespace Elrevia.Vcl.Units
{
	public sealed partial class Windows
	{
		public const uint BDR_RAISEDINNER = 4;
		public const uint BF_RECT = 15;
		public const int RGN_COPY = 5;

		private const uint CLR_INVALID = 0xFFFFFFFF;

		private class GdiObject
		{
			public bool Stock;
		}

		/// <summary>Pixels in DIB layout: rows bottom-up (or top-down when TopDown), each 32-bit aligned.</summary>
		private sealed class GdiBitmap : GdiObject
		{
			public int Width;
			public int Height;
			public int BitsPixel;
			public int Stride;
			public IntPtr Bits;
			public bool IsDIB;
			public bool TopDown;
			public uint Compression;
			public uint[] Masks;
			/// <summary>The colour table of a 1, 4 or 8 bit bitmap, as 0x00RRGGBB.</summary>
			public uint[] Colors;
			public GdiDC SelectedIn;
			public bool Surface;
			public Dictionary<uint, int> Nearest;
		}

		private sealed class GdiBrush : GdiObject
		{
			public uint Style;
			public uint Color;
			public int Hatch;
		}

		private sealed class GdiPen : GdiObject
		{
			public int Style;
			public int Width;
			public uint Color;
		}

		private sealed class GdiFont : GdiObject
		{
			public tagLOGFONT Log;
		}

		private sealed class GdiPalette : GdiObject
		{
			public tagPALETTEENTRY[] Entries;
		}

		private sealed class GdiRegion : GdiObject
		{
			public Region Region;
		}

		private sealed class GdiIcon : GdiObject
		{
			public bool IsIcon;
			public uint HotX;
			public uint HotY;
			public IntPtr Mask;
			public IntPtr Color;
		}

		private sealed class GdiDCState
		{
			public IntPtr Bitmap, Brush, Pen, Font, Palette;
			public uint TextColor, BkColor;
			public int BkMode, StretchMode;
			public Point BrushOrg, PenPos, Origin, WindowOrg;
			public Region Clip;
		}

		private sealed class GdiDC : GdiObject
		{
			public IntPtr Bitmap, Brush, Pen, Font, Palette;
			public uint TextColor = 0;
			public uint BkColor = 0xFFFFFF;
			public int BkMode = 2;
			public int StretchMode = 1;
			public Point BrushOrg, PenPos, Origin, WindowOrg;
			/// <summary>The clip region in device coordinates; null clips nothing.</summary>
			public Region Clip;
			public GraphicsPath Path;
			public bool PathOpen;
			public List<GdiDCState> Saved = new List<GdiDCState>();
			public bool IsWindow;
		}

		private static readonly Dictionary<IntPtr, GdiObject> FGdiTable = new Dictionary<IntPtr, GdiObject>();
		private static readonly Dictionary<IntPtr, IntPtr> FWindowSurfaces = new Dictionary<IntPtr, IntPtr>();
		private static int FNextGdiHandle = 0x00A00000;
		private static readonly IntPtr[] FStockObjects = new IntPtr[20];
		private static IntPtr FStockBitmap;
		private static readonly uint[] FSysColors = {
			0xC8C8C8, 0x000000, 0x99B4D1, 0xBFCDDB, 0xF0F0F0, 0xFFFFFF, 0x646464, 0x000000,
			0x000000, 0x000000, 0xB4B4B4, 0xF4F7FC, 0xABABAB, 0x3399FF, 0xFFFFFF, 0xF0F0F0,
			0xA0A0A0, 0x6D6D6D, 0x000000, 0x434E54, 0xFFFFFF, 0x696969, 0xE3E3E3, 0x000000,
			0xFFFFE1, 0x000000, 0x0066CC, 0xB9D1EA, 0xD7E4F2, 0x3399FF, 0xF0F0F0 };

		// ---- the handle table ----

		private static IntPtr GdiAdd(GdiObject AObject)
		{
			lock (FGdiTable)
			{
				FNextGdiHandle += 4;
				IntPtr Result = new IntPtr(FNextGdiHandle);
				FGdiTable[Result] = AObject;
				return Result;
			}
		}

		private static T GdiFind<T>(IntPtr AHandle) where T : GdiObject
		{
			EnsureStock();
			lock (FGdiTable)
			{
				GdiObject Result;
				FGdiTable.TryGetValue(AHandle, out Result);
				return Result as T;
			}
		}

		private static void EnsureStock()
		{
			if (FStockBitmap != IntPtr.Zero)
			{
				return;
			}
			lock (FGdiTable)
			{
				if (FStockBitmap != IntPtr.Zero)
				{
					return;
				}
				uint[] BrushColors = { 0xFFFFFF, 0xC0C0C0, 0x808080, 0x404040, 0x000000 };
				for (int I = 0; I < 5; I++)
				{
					FStockObjects[I] = GdiAdd(new GdiBrush { Stock = true, Style = 0, Color = BrushColors[I] });
				}
				FStockObjects[5] = GdiAdd(new GdiBrush { Stock = true, Style = 1 });
				FStockObjects[6] = GdiAdd(new GdiPen { Stock = true, Style = 0, Width = 1, Color = 0xFFFFFF });
				FStockObjects[7] = GdiAdd(new GdiPen { Stock = true, Style = 0, Width = 1, Color = 0 });
				FStockObjects[8] = GdiAdd(new GdiPen { Stock = true, Style = 5, Width = 1 });
				for (int I = 10; I <= 17; I++)
				{
					if (I == 15)
					{
						continue;
					}
					tagLOGFONT Log = new tagLOGFONT { lfHeight = -11, lfWeight = 400, lfFaceName = "DejaVu Sans" };
					if (I == 10 || I == 11 || I == 16)
					{
						Log.lfFaceName = "DejaVu Sans Mono";
					}
					FStockObjects[I] = GdiAdd(new GdiFont { Stock = true, Log = Log });
				}
				tagPALETTEENTRY[] Default = new tagPALETTEENTRY[20];
				for (int I = 0; I < 20; I++)
				{
					uint C = I < 16 ? Vga16[I] : FSysColors[I];
					Default[I] = PaletteEntry(C);
				}
				FStockObjects[15] = GdiAdd(new GdiPalette { Stock = true, Entries = Default });
				FStockObjects[18] = FStockObjects[0];
				FStockObjects[19] = FStockObjects[7];
				GdiBitmap Mono = NewBitmap(1, 1, 1, false);
				Mono.Stock = true;
				FStockBitmap = GdiAdd(Mono);
			}
		}

		private static readonly uint[] Vga16 = {
			0x000000, 0x800000, 0x008000, 0x808000, 0x000080, 0x800080, 0x008080, 0xC0C0C0,
			0x808080, 0xFF0000, 0x00FF00, 0xFFFF00, 0x0000FF, 0xFF00FF, 0x00FFFF, 0xFFFFFF };

		/// <summary>COLORREF (0x00BBGGRR) to 0x00RRGGBB and back.</summary>
		private static uint Swap(uint C)
		{
			return ((C & 0xFF) << 16) | (C & 0xFF00) | ((C >> 16) & 0xFF);
		}

		private static tagPALETTEENTRY PaletteEntry(uint Rgb)
		{
			return new tagPALETTEENTRY { peRed = (byte) (Rgb >> 16), peGreen = (byte) (Rgb >> 8), peBlue = (byte) Rgb };
		}

		// ---- pixels ----

		private static GdiBitmap NewBitmap(int AWidth, int AHeight, int ABits, bool ADIB)
		{
			GdiBitmap Result = new GdiBitmap { Width = AWidth, Height = AHeight, BitsPixel = ABits, IsDIB = ADIB };
			Result.Stride = ((AWidth * ABits + 31) / 32) * 4;
			int Size = System.Math.Max(1, Result.Stride * AHeight);
			Result.Bits = Marshal.AllocHGlobal(Size);
			unsafe
			{
				byte* P = (byte*) Result.Bits;
				for (int I = 0; I < Size; I++)
				{
					P[I] = 0;
				}
			}
			if (ABits == 1)
			{
				Result.Colors = new uint[] { 0x000000, 0xFFFFFF };
			}
			else if (ABits == 4)
			{
				Result.Colors = (uint[]) Vga16.Clone();
			}
			else if (ABits == 8)
			{
				Result.Colors = HalftoneColors();
			}
			return Result;
		}

		private static void FreeBitmap(GdiBitmap B)
		{
			if (B.Bits != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(B.Bits);
				B.Bits = IntPtr.Zero;
			}
		}

		private static uint[] HalftoneColors()
		{
			uint[] Result = new uint[256];
			int N = 0;
			for (int R = 0; R < 6; R++)
				for (int G = 0; G < 6; G++)
					for (int B = 0; B < 6; B++)
						Result[N++] = (uint) ((R * 51) << 16 | (G * 51) << 8 | B * 51);
			for (int I = 0; N < 256; I++)
			{
				uint V = (uint) (8 + I * 6);
				Result[N++] = V << 16 | V << 8 | V;
			}
			return Result;
		}

		private static unsafe byte* RowOf(GdiBitmap B, int Y)
		{
			return (byte*) B.Bits + (long) (B.TopDown ? Y : B.Height - 1 - Y) * B.Stride;
		}

		/// <summary>The colour (0x00RRGGBB) of a pixel; X and Y must lie inside.</summary>
		private static unsafe uint GetRgb(GdiBitmap B, int X, int Y)
		{
			byte* Row = RowOf(B, Y);
			switch (B.BitsPixel)
			{
				case 1:
					return B.Colors[(Row[X >> 3] >> (7 - (X & 7))) & 1];
				case 4:
					return B.Colors[((X & 1) == 0 ? Row[X >> 1] >> 4 : Row[X >> 1]) & 15];
				case 8:
					return B.Colors[Row[X] % B.Colors.Length];
				case 16:
				{
					uint V = ((ushort*) Row)[X];
					bool Is565 = B.Masks != null && B.Masks[1] == 0x07E0;
					uint R = Is565 ? (V >> 11) & 31 : (V >> 10) & 31;
					uint G = Is565 ? ((V >> 5) & 63) * 255 / 63 : ((V >> 5) & 31) * 255 / 31;
					uint Bl = V & 31;
					return (R * 255 / 31) << 16 | G << 8 | Bl * 255 / 31;
				}
				case 24:
					return (uint) (Row[X * 3 + 2] << 16 | Row[X * 3 + 1] << 8 | Row[X * 3]);
				default:
					return ((uint*) Row)[X] & 0xFFFFFF;
			}
		}

		private static unsafe void SetRgb(GdiBitmap B, int X, int Y, uint Rgb)
		{
			Rgb &= 0xFFFFFF;
			byte* Row = RowOf(B, Y);
			switch (B.BitsPixel)
			{
				case 1:
				{
					int Bit = 7 - (X & 7);
					if (NearestIndex(B, Rgb) != 0)
					{
						Row[X >> 3] = (byte) (Row[X >> 3] | (1 << Bit));
					}
					else
					{
						Row[X >> 3] = (byte) (Row[X >> 3] & ~(1 << Bit));
					}
					break;
				}
				case 4:
				{
					int Index = NearestIndex(B, Rgb);
					if ((X & 1) == 0)
					{
						Row[X >> 1] = (byte) ((Row[X >> 1] & 0x0F) | (Index << 4));
					}
					else
					{
						Row[X >> 1] = (byte) ((Row[X >> 1] & 0xF0) | Index);
					}
					break;
				}
				case 8:
					Row[X] = (byte) NearestIndex(B, Rgb);
					break;
				case 16:
				{
					uint R = (Rgb >> 16) & 0xFF, G = (Rgb >> 8) & 0xFF, Bl = Rgb & 0xFF;
					bool Is565 = B.Masks != null && B.Masks[1] == 0x07E0;
					uint V = Is565 ? (R >> 3) << 11 | (G >> 2) << 5 | Bl >> 3 : (R >> 3) << 10 | (G >> 3) << 5 | Bl >> 3;
					((ushort*) Row)[X] = (ushort) V;
					break;
				}
				case 24:
					Row[X * 3] = (byte) Rgb;
					Row[X * 3 + 1] = (byte) (Rgb >> 8);
					Row[X * 3 + 2] = (byte) (Rgb >> 16);
					break;
				default:
					((uint*) Row)[X] = Rgb;
					break;
			}
		}

		private static int NearestIndex(GdiBitmap B, uint Rgb)
		{
			if (B.Nearest == null)
			{
				B.Nearest = new Dictionary<uint, int>();
			}
			int Result;
			if (B.Nearest.TryGetValue(Rgb, out Result))
			{
				return Result;
			}
			int Best = int.MaxValue;
			for (int I = 0; I < B.Colors.Length; I++)
			{
				int DR = (int) ((B.Colors[I] >> 16) & 0xFF) - (int) ((Rgb >> 16) & 0xFF);
				int DG = (int) ((B.Colors[I] >> 8) & 0xFF) - (int) ((Rgb >> 8) & 0xFF);
				int DB = (int) (B.Colors[I] & 0xFF) - (int) (Rgb & 0xFF);
				int D = DR * DR + DG * DG + DB * DB;
				if (D < Best)
				{
					Best = D;
					Result = I;
				}
			}
			B.Nearest[Rgb] = Result;
			return Result;
		}

		private static GdiBitmap BitmapOf(GdiDC DC)
		{
			return DC == null ? null : GdiFind<GdiBitmap>(DC.Bitmap);
		}

		/// <summary>The parts of a device rectangle that lie on the bitmap and inside the clip region.</summary>
		private static List<Rectangle> Visible(GdiDC DC, GdiBitmap B, Rectangle R)
		{
			List<Rectangle> Result = new List<Rectangle>();
			R.Intersect(new Rectangle(0, 0, B.Width, B.Height));
			if (R.Width <= 0 || R.Height <= 0)
			{
				return Result;
			}
			if (DC.Clip == null)
			{
				Result.Add(R);
				return Result;
			}
			foreach (RectangleF F in DC.Clip.GetRegionScans(new Matrix()))
			{
				Rectangle Piece = System.Drawing.Rectangle.Round(F);
				Piece.Intersect(R);
				if (Piece.Width > 0 && Piece.Height > 0)
				{
					Result.Add(Piece);
				}
			}
			return Result;
		}

		private static bool IsVisible(List<Rectangle> Rects, int X, int Y)
		{
			foreach (Rectangle R in Rects)
			{
				if (R.Contains(X, Y))
				{
					return true;
				}
			}
			return false;
		}

		private static Rectangle DeviceRect(GdiDC DC, int Left, int Top, int Right, int Bottom)
		{
			return System.Drawing.Rectangle.FromLTRB(System.Math.Min(Left, Right) + DC.Origin.X, System.Math.Min(Top, Bottom) + DC.Origin.Y, System.Math.Max(Left, Right) + DC.Origin.X, System.Math.Max(Top, Bottom) + DC.Origin.Y);
		}

		private static uint SysColor(int Index)
		{
			return Index >= 0 && Index < FSysColors.Length ? FSysColors[Index] : 0;
		}

		/// <summary>The brush colour (0x00RRGGBB) at a device pixel, or null where the brush leaves it alone.</summary>
		private static uint? BrushAt(GdiDC DC, IntPtr Brush, int X, int Y)
		{
			long Value = Brush.ToInt64();
			if (Value > 0 && Value <= 31)
			{
				return SysColor((int) Value - 1);
			}
			GdiBrush B = GdiFind<GdiBrush>(Brush);
			if (B == null || B.Style == 1)
			{
				return null;
			}
			if (B.Style == 2)
			{
				int PX = ((X - DC.BrushOrg.X) % 8 + 8) % 8, PY = ((Y - DC.BrushOrg.Y) % 8 + 8) % 8;
				bool H = PY == 0, V = PX == 0, F = PX == PY, BD = (PX + PY) % 8 == 7;
				bool[] Hit = { H, V, F, BD, H || V, F || BD };
				if (B.Hatch >= 0 && B.Hatch < 6 && Hit[B.Hatch])
				{
					return Swap(B.Color);
				}
				return DC.BkMode == 2 ? Swap(DC.BkColor) : (uint?) null;
			}
			return Swap(B.Color);
		}

		private static void FillDevice(GdiDC DC, GdiBitmap B, Rectangle R, IntPtr Brush)
		{
			foreach (Rectangle Piece in Visible(DC, B, R))
			{
				for (int Y = Piece.Top; Y < Piece.Bottom; Y++)
				{
					for (int X = Piece.Left; X < Piece.Right; X++)
					{
						uint? C = BrushAt(DC, Brush, X, Y);
						if (C.HasValue)
						{
							SetRgb(B, X, Y, C.Value);
						}
					}
				}
			}
		}

		/// <summary>Draws a line in device coordinates with the DC's pen, leaving out the last point.</summary>
		private static void PenLine(GdiDC DC, GdiBitmap B, List<Rectangle> Rects, int X0, int Y0, int X1, int Y1)
		{
			GdiPen Pen = GdiFind<GdiPen>(DC.Pen);
			if (Pen == null || Pen.Style == 5)
			{
				return;
			}
			uint Color = Swap(Pen.Color);
			int[] Pattern;
			switch (Pen.Style)
			{
				case 1: Pattern = new[] { 18, 6 }; break;
				case 2: Pattern = new[] { 3, 3 }; break;
				case 3: Pattern = new[] { 9, 6, 3, 6 }; break;
				case 4: Pattern = new[] { 9, 3, 3, 3, 3, 3 }; break;
				default: Pattern = null; break;
			}
			int Width = System.Math.Max(1, Pen.Width);
			int DX = System.Math.Abs(X1 - X0), DY = -System.Math.Abs(Y1 - Y0);
			int SX = X0 < X1 ? 1 : -1, SY = Y0 < Y1 ? 1 : -1;
			int Err = DX + DY, Step = 0;
			int X = X0, Y = Y0;
			while (X != X1 || Y != Y1)
			{
				bool On = true;
				if (Pattern != null)
				{
					int Pos = Step % 24, Seg = 0;
					while (Pos >= Pattern[Seg])
					{
						Pos -= Pattern[Seg];
						Seg = (Seg + 1) % Pattern.Length;
					}
					On = Seg % 2 == 0;
				}
				if (On || DC.BkMode == 2)
				{
					uint C = On ? Color : Swap(DC.BkColor);
					for (int WY = Y - (Width - 1) / 2; WY < Y - (Width - 1) / 2 + Width; WY++)
					{
						for (int WX = X - (Width - 1) / 2; WX < X - (Width - 1) / 2 + Width; WX++)
						{
							if (IsVisible(Rects, WX, WY))
							{
								SetRgb(B, WX, WY, C);
							}
						}
					}
				}
				Step++;
				int E2 = 2 * Err;
				if (E2 >= DY)
				{
					Err += DY;
					X += SX;
				}
				if (E2 <= DX)
				{
					Err += DX;
					Y += SY;
				}
			}
		}

		private static List<Rectangle> AllVisible(GdiDC DC, GdiBitmap B)
		{
			return Visible(DC, B, new Rectangle(0, 0, B.Width, B.Height));
		}

		private static int RegionType(Region R)
		{
			if (R == null)
			{
				return 2;
			}
			int Count = R.GetRegionScans(new Matrix()).Length;
			return Count == 0 ? 1 : Count == 1 ? 2 : 3;
		}

		private static int Rop3(int Index, uint P, uint S, uint D)
		{
			if (Index == 0xCC)
			{
				return (int) S;
			}
			uint Result = 0;
			for (int I = 0; I < 8; I++)
			{
				if (((Index >> I) & 1) != 0)
				{
					Result |= ((I & 4) != 0 ? P : ~P) & ((I & 2) != 0 ? S : ~S) & ((I & 1) != 0 ? D : ~D);
				}
			}
			return (int) (Result & 0xFFFFFF);
		}

		/// <summary>
		/// The block transfer behind BitBlt, StretchBlt and PatBlt: nearest-pixel scaling, any
		/// ternary raster operation, and the monochrome rules (a monochrome bitmap's black takes the
		/// target's text colour and white its background colour; into monochrome, the source's
		/// background colour becomes white and every other colour black).
		/// </summary>
		private static bool Transfer(IntPtr DestDC, int X, int Y, int W, int H, IntPtr SrcDC, int SX, int SY, int SW, int SH, uint Rop)
		{
			GdiDC Dst = GdiFind<GdiDC>(DestDC);
			GdiBitmap DB = BitmapOf(Dst);
			if (DB == null)
			{
				return false;
			}
			int Index = (int) ((Rop >> 16) & 0xFF);
			bool UsesSource = ((Index >> 2) & 0x33) != (Index & 0x33);
			GdiDC Src = null;
			GdiBitmap SB = null;
			if (UsesSource)
			{
				Src = GdiFind<GdiDC>(SrcDC);
				SB = BitmapOf(Src);
				if (SB == null)
				{
					return false;
				}
			}
			bool MirrorX = false, MirrorY = false;
			if (W < 0) { X += W; W = -W; MirrorX = !MirrorX; }
			if (H < 0) { Y += H; H = -H; MirrorY = !MirrorY; }
			if (SW < 0) { SX += SW; SW = -SW; MirrorX = !MirrorX; }
			if (SH < 0) { SY += SH; SH = -SH; MirrorY = !MirrorY; }
			if (W == 0 || H == 0)
			{
				return true;
			}
			// The source block is read first, so a transfer within one bitmap sees the old pixels.
			uint[] Source = null;
			bool[] Present = null;
			if (UsesSource)
			{
				Source = new uint[W * H];
				Present = new bool[W * H];
				uint SrcBk = Swap(Src.BkColor);
				bool SrcMono = SB.BitsPixel == 1, DstMono = DB.BitsPixel == 1;
				for (int J = 0; J < H; J++)
				{
					int SJ = (int) ((long) J * SH / H);
					if (MirrorY) SJ = SH - 1 - SJ;
					int PY = SY + SJ + Src.Origin.Y;
					for (int I = 0; I < W; I++)
					{
						int SI = (int) ((long) I * SW / W);
						if (MirrorX) SI = SW - 1 - SI;
						int PX = SX + SI + Src.Origin.X;
						if (PX < 0 || PY < 0 || PX >= SB.Width || PY >= SB.Height)
						{
							continue;
						}
						uint C = GetRgb(SB, PX, PY);
						if (SrcMono && !DstMono && !SB.IsDIB)
						{
							C = C == SB.Colors[0] ? Swap(Dst.TextColor) : Swap(Dst.BkColor);
						}
						else if (!SrcMono && DstMono)
						{
							C = C == SrcBk ? 0xFFFFFFu : 0u;
						}
						Source[J * W + I] = C;
						Present[J * W + I] = true;
					}
				}
			}
			bool UsesPattern = ((Index >> 4) & 0x0F) != (Index & 0x0F);
			Rectangle Target = new Rectangle(X + Dst.Origin.X, Y + Dst.Origin.Y, W, H);
			foreach (Rectangle Piece in Visible(Dst, DB, Target))
			{
				for (int PY = Piece.Top; PY < Piece.Bottom; PY++)
				{
					for (int PX = Piece.Left; PX < Piece.Right; PX++)
					{
						int K = (PY - Target.Top) * W + (PX - Target.Left);
						if (UsesSource && !Present[K])
						{
							continue;
						}
						uint P = 0;
						if (UsesPattern)
						{
							uint? BC = BrushAt(Dst, Dst.Brush, PX, PY);
							if (!BC.HasValue)
							{
								continue;
							}
							P = BC.Value;
						}
						uint S = UsesSource ? Source[K] : 0;
						uint D = GetRgb(DB, PX, PY);
						SetRgb(DB, PX, PY, (uint) Rop3(Index, P, S, D));
					}
				}
			}
			return true;
		}

		// ---- device contexts ----

		private static GdiDC NewDC(IntPtr Bitmap)
		{
			EnsureStock();
			return new GdiDC { Bitmap = Bitmap, Brush = FStockObjects[0], Pen = FStockObjects[7], Font = FStockObjects[13], Palette = FStockObjects[15] };
		}

		/// <summary>
		/// A DC that draws onto the window's own pixel surface (one per window, grown to the given
		/// size and never shrunk), with its origin moved by the given offset. The screen is window 0.
		/// </summary>
		internal static IntPtr GdiWindowDC(IntPtr hWnd, int surfaceWidth, int surfaceHeight, int originX, int originY)
		{
			EnsureStock();
			IntPtr Surface;
			GdiBitmap B;
			lock (FGdiTable)
			{
				if (!FWindowSurfaces.TryGetValue(hWnd, out Surface))
				{
					B = NewBitmap(System.Math.Max(1, surfaceWidth), System.Math.Max(1, surfaceHeight), 32, false);
					B.Surface = true;
					Fill(B, 0xFFFFFF);
					Surface = GdiAdd(B);
					FWindowSurfaces[hWnd] = Surface;
				}
			}
			B = GdiFind<GdiBitmap>(Surface);
			if (surfaceWidth > B.Width || surfaceHeight > B.Height)
			{
				GdiBitmap Grown = NewBitmap(System.Math.Max(surfaceWidth, B.Width), System.Math.Max(surfaceHeight, B.Height), 32, false);
				Fill(Grown, 0xFFFFFF);
				for (int Y = 0; Y < B.Height; Y++)
				{
					for (int X = 0; X < B.Width; X++)
					{
						SetRgb(Grown, X, Y, GetRgb(B, X, Y));
					}
				}
				FreeBitmap(B);
				B.Width = Grown.Width;
				B.Height = Grown.Height;
				B.Stride = Grown.Stride;
				B.Bits = Grown.Bits;
			}
			GdiDC DC = NewDC(Surface);
			DC.IsWindow = true;
			DC.Origin = new Point(originX, originY);
			return GdiAdd(DC);
		}

		internal static void GdiReleaseDC(IntPtr dc)
		{
			GdiDC DC = GdiFind<GdiDC>(dc);
			if (DC != null)
			{
				lock (FGdiTable)
				{
					FGdiTable.Remove(dc);
				}
			}
		}

		/// <summary>hWnd is gone (called after its WM_NCDESTROY): its pixel surface goes too.</summary>
		internal static void GdiWindowDestroyed(IntPtr hWnd)
		{
			lock (FGdiTable)
			{
				IntPtr Surface;
				if (FWindowSurfaces.TryGetValue(hWnd, out Surface))
				{
					FWindowSurfaces.Remove(hWnd);
					GdiObject B;
					if (FGdiTable.TryGetValue(Surface, out B))
					{
						FreeBitmap((GdiBitmap) B);
						FGdiTable.Remove(Surface);
					}
				}
			}
		}

		private static void Fill(GdiBitmap B, uint Rgb)
		{
			for (int Y = 0; Y < B.Height; Y++)
			{
				for (int X = 0; X < B.Width; X++)
				{
					SetRgb(B, X, Y, Rgb);
				}
			}
		}

		public static IntPtr CreateCompatibleDC(IntPtr DC)
		{
			EnsureStock();
			return GdiAdd(NewDC(FStockBitmap));
		}

		public static LongBool DeleteDC(IntPtr DC)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			if (D == null)
			{
				return (LongBool) 0;
			}
			GdiBitmap B = BitmapOf(D);
			if (B != null && B.SelectedIn == D)
			{
				B.SelectedIn = null;
			}
			lock (FGdiTable)
			{
				FGdiTable.Remove(DC);
			}
			return (LongBool) 1;
		}

		public static int SaveDC(IntPtr DC)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			if (D == null)
			{
				return 0;
			}
			D.Saved.Add(new GdiDCState { Bitmap = D.Bitmap, Brush = D.Brush, Pen = D.Pen, Font = D.Font, Palette = D.Palette, TextColor = D.TextColor, BkColor = D.BkColor, BkMode = D.BkMode, StretchMode = D.StretchMode, BrushOrg = D.BrushOrg, PenPos = D.PenPos, Origin = D.Origin, WindowOrg = D.WindowOrg, Clip = D.Clip == null ? null : D.Clip.Clone() });
			return D.Saved.Count;
		}

		public static LongBool RestoreDC(IntPtr DC, int SavedDC)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			int Level = SavedDC < 0 ? (D == null ? 0 : D.Saved.Count + SavedDC + 1) : SavedDC;
			if (D == null || Level < 1 || Level > D.Saved.Count)
			{
				return (LongBool) 0;
			}
			GdiDCState S = D.Saved[Level - 1];
			D.Saved.RemoveRange(Level - 1, D.Saved.Count - Level + 1);
			if (S.Bitmap != D.Bitmap)
			{
				SelectObject(DC, S.Bitmap);
			}
			D.Brush = S.Brush;
			D.Pen = S.Pen;
			D.Font = S.Font;
			D.Palette = S.Palette;
			D.TextColor = S.TextColor;
			D.BkColor = S.BkColor;
			D.BkMode = S.BkMode;
			D.StretchMode = S.StretchMode;
			D.BrushOrg = S.BrushOrg;
			D.PenPos = S.PenPos;
			D.Origin = S.Origin;
			D.WindowOrg = S.WindowOrg;
			D.Clip = S.Clip;
			return (LongBool) 1;
		}

		public static int GetDeviceCaps(IntPtr DC, int Index)
		{
			switch (Index)
			{
				case 12: return 32;     // BITSPIXEL
				case 14: return 1;      // PLANES
				case 88: return 96;     // LOGPIXELSX
				case 90: return 96;     // LOGPIXELSY
				// Every other index gives 0 in this stub, whatever the DC. Windows reports the
				// device's real values, such as its width in pixels for HORZRES.
				default: return 0;
			}
		}

		public static LongBool GdiFlush()
		{
			return (LongBool) 1;
		}

		public static IntPtr GetStockObject(int Index)
		{
			EnsureStock();
			return Index >= 0 && Index < FStockObjects.Length ? FStockObjects[Index] : IntPtr.Zero;
		}

		/// <summary>
		/// Selects a bitmap, brush, pen or font and returns the one it replaces; a region becomes the
		/// clip region and its type is returned. A bitmap can be selected into one memory DC only.
		/// </summary>
		public static IntPtr SelectObject(IntPtr DC, IntPtr Obj)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			GdiObject O = GdiFind<GdiObject>(Obj);
			if (D == null || O == null)
			{
				return IntPtr.Zero;
			}
			IntPtr Result = IntPtr.Zero;
			if (O is GdiBitmap B)
			{
				if (D.IsWindow || B.Surface || (B.SelectedIn != null && B.SelectedIn != D))
				{
					return IntPtr.Zero;
				}
				GdiBitmap Old = BitmapOf(D);
				if (Old != null && Old.SelectedIn == D)
				{
					Old.SelectedIn = null;
				}
				if (!B.Stock)
				{
					B.SelectedIn = D;
				}
				Result = D.Bitmap;
				D.Bitmap = Obj;
			}
			else if (O is GdiBrush)
			{
				Result = D.Brush;
				D.Brush = Obj;
			}
			else if (O is GdiPen)
			{
				Result = D.Pen;
				D.Pen = Obj;
			}
			else if (O is GdiFont)
			{
				Result = D.Font;
				D.Font = Obj;
			}
			else if (O is GdiRegion R)
			{
				D.Clip = R.Region.Clone();
				Result = new IntPtr(RegionType(D.Clip));
			}
			return Result;
		}

		public static LongBool DeleteObject(IntPtr Obj)
		{
			GdiObject O = GdiFind<GdiObject>(Obj);
			if (O == null || O is GdiDC)
			{
				return (LongBool) 0;
			}
			if (O.Stock)
			{
				return (LongBool) 1;
			}
			if (O is GdiBitmap B)
			{
				if (B.SelectedIn != null || B.Surface)
				{
					return (LongBool) 0;
				}
				FreeBitmap(B);
			}
			lock (FGdiTable)
			{
				FGdiTable.Remove(Obj);
			}
			return (LongBool) 1;
		}

		/// <summary>
		/// Reads a bitmap: a DDB fills dsBm only and returns the size of a tagBITMAP, a DIB section
		/// fills the whole record (header, bit fields) and returns its size.
		/// </summary>
		public static int GetObject(IntPtr Obj, int Size, out tagDIBSECTION DIB)
		{
			DIB = default(tagDIBSECTION);
			GdiBitmap B = GdiFind<GdiBitmap>(Obj);
			if (B == null)
			{
				return 0;
			}
			DIB.dsBm.bmWidth = B.Width;
			DIB.dsBm.bmHeight = B.Height;
			DIB.dsBm.bmPlanes = 1;
			DIB.dsBm.bmBitsPixel = (ushort) B.BitsPixel;
			if (!B.IsDIB)
			{
				DIB.dsBm.bmWidthBytes = ((B.Width * B.BitsPixel + 15) / 16) * 2;
				return Marshal.SizeOf(typeof(tagBITMAP));
			}
			DIB.dsBm.bmWidthBytes = B.Stride;
			DIB.dsBm.bmBits = B.Bits;
			if (Size < Marshal.SizeOf(typeof(tagDIBSECTION)))
			{
				return Marshal.SizeOf(typeof(tagBITMAP));
			}
			DIB.dsBmih.biSize = (uint) Marshal.SizeOf(typeof(tagBITMAPINFOHEADER));
			DIB.dsBmih.biWidth = B.Width;
			DIB.dsBmih.biHeight = B.TopDown ? -B.Height : B.Height;
			DIB.dsBmih.biPlanes = 1;
			DIB.dsBmih.biBitCount = (ushort) B.BitsPixel;
			DIB.dsBmih.biCompression = B.Compression;
			DIB.dsBmih.biSizeImage = (uint) (B.Stride * B.Height);
			DIB.dsBmih.biClrUsed = B.Colors == null ? 0 : (uint) B.Colors.Length;
			DIB.dsBitfields = B.Masks == null ? new uint[3] : (uint[]) B.Masks.Clone();
			return Marshal.SizeOf(typeof(tagDIBSECTION));
		}

		public static int GetObject(IntPtr Obj, int Size, out tagLOGFONT LogFont)
		{
			GdiFont F = GdiFind<GdiFont>(Obj);
			LogFont = F == null ? default(tagLOGFONT) : F.Log;
			return F == null ? 0 : Marshal.SizeOf(typeof(tagLOGFONT));
		}

		// ---- bitmaps ----

		/// <summary>A bitmap in the format of the bitmap selected into DC (monochrome for a fresh memory DC), else 32 bits.</summary>
		public static IntPtr CreateCompatibleBitmap(IntPtr DC, int Width, int Height)
		{
			if (Width <= 0 || Height <= 0)
			{
				return GdiAdd(NewBitmap(1, 1, 1, false));
			}
			GdiDC D = GdiFind<GdiDC>(DC);
			GdiBitmap Selected = BitmapOf(D);
			bool Mono = D != null && !D.IsWindow && Selected != null && Selected.BitsPixel == 1;
			return GdiAdd(NewBitmap(Width, Height, Mono ? 1 : 32, false));
		}

		/// <summary>A device bitmap: 1 bit per pixel, else 32. Bits, when given, are rows of 16-bit aligned width, top row first.</summary>
		public static IntPtr CreateBitmap(int Width, int Height, uint Planes, uint BitCount, IntPtr Bits)
		{
			if (Width <= 0 || Height <= 0)
			{
				return GdiAdd(NewBitmap(1, 1, 1, false));
			}
			int Depth = Planes * BitCount == 1 ? 1 : 32;
			GdiBitmap B = NewBitmap(Width, Height, Depth, false);
			if (Bits != IntPtr.Zero)
			{
				int SrcStride = ((Width * Depth + 15) / 16) * 2;
				unsafe
				{
					for (int Y = 0; Y < Height; Y++)
					{
						byte* From = (byte*) Bits + (long) Y * SrcStride;
						byte* To = RowOf(B, Y);
						for (int I = 0; I < System.Math.Min(SrcStride, B.Stride); I++)
						{
							To[I] = From[I];
						}
					}
				}
			}
			return GdiAdd(B);
		}

		/// <summary>
		/// A DIB section: 1, 4, 8, 16, 24 or 32 bits, bottom-up unless biHeight is negative. The
		/// colour table or bit masks come from bmiColors; Bits points at the pixels.
		/// </summary>
		public static IntPtr CreateDIBSection(IntPtr DC, ref tagBITMAPINFO BitmapInfo, uint Usage, out IntPtr Bits, IntPtr Section, uint Offset)
		{
			// Usage, Section and Offset are ignored in this stub. The colour table is always read
			// as RGB values and the pixels always get fresh memory. Windows reads palette indices
			// for DIB_PAL_COLORS and places the pixels in the given file mapping at Offset.
			Bits = IntPtr.Zero;
			tagBITMAPINFOHEADER H = BitmapInfo.bmiHeader;
			int Depth = H.biBitCount;
			if (H.biWidth <= 0 || H.biHeight == 0 || (Depth != 1 && Depth != 4 && Depth != 8 && Depth != 16 && Depth != 24 && Depth != 32))
			{
				return IntPtr.Zero;
			}
			GdiBitmap B = NewBitmap(H.biWidth, System.Math.Abs(H.biHeight), Depth, true);
			B.TopDown = H.biHeight < 0;
			B.Compression = H.biCompression;
			uint[] Colors = BitmapInfo.bmiColors ?? new uint[0];
			if (Depth <= 8)
			{
				int Count = H.biClrUsed != 0 ? (int) H.biClrUsed : 1 << Depth;
				Count = System.Math.Min(Count, 1 << Depth);
				if (Colors.Length > 0)
				{
					B.Colors = new uint[Count];
					for (int I = 0; I < Count; I++)
					{
						B.Colors[I] = I < Colors.Length ? Colors[I] & 0xFFFFFF : 0;
					}
				}
			}
			else if (H.biCompression == 3 && Colors.Length >= 3)
			{
				B.Masks = new[] { Colors[0], Colors[1], Colors[2] };
			}
			Bits = B.Bits;
			return GdiAdd(B);
		}

		/// <summary>The DIB section selected into the DC, when it has a colour table; else null.</summary>
		private static GdiBitmap ColorTableBitmap(IntPtr DC)
		{
			GdiBitmap B = BitmapOf(GdiFind<GdiDC>(DC));
			return B == null || !B.IsDIB || B.Colors == null ? null : B;
		}

		public static uint GetDIBColorTable(IntPtr DC, uint Start, uint Count, uint[] Colors)
		{
			GdiBitmap B = ColorTableBitmap(DC);
			if (B == null)
			{
				return 0;
			}
			uint N = 0;
			for (uint I = Start; I < B.Colors.Length && N < Count && N < Colors.Length; I++, N++)
			{
				Colors[N] = B.Colors[I];
			}
			return N;
		}

		public static uint SetDIBColorTable(IntPtr DC, uint Start, uint Count, uint[] Colors)
		{
			GdiBitmap B = ColorTableBitmap(DC);
			if (B == null)
			{
				return 0;
			}
			uint N = 0;
			for (uint I = Start; I < B.Colors.Length && N < Count && N < Colors.Length; I++, N++)
			{
				B.Colors[I] = Colors[N] & 0xFFFFFF;
			}
			B.Nearest = null;
			return N;
		}

		public static LongBool BitBlt(IntPtr DestDC, int X, int Y, int Width, int Height, IntPtr SrcDC, int XSrc, int YSrc, uint Rop)
		{
			return (LongBool) (Transfer(DestDC, X, Y, Width, Height, SrcDC, XSrc, YSrc, Width, Height, Rop) ? 1 : 0);
		}

		public static LongBool StretchBlt(IntPtr DestDC, int X, int Y, int Width, int Height, IntPtr SrcDC, int XSrc, int YSrc, int SrcWidth, int SrcHeight, uint Rop)
		{
			return (LongBool) (Transfer(DestDC, X, Y, Width, Height, SrcDC, XSrc, YSrc, SrcWidth, SrcHeight, Rop) ? 1 : 0);
		}

		public static LongBool PatBlt(IntPtr DC, int X, int Y, int Width, int Height, uint Rop)
		{
			return (LongBool) (Transfer(DC, X, Y, Width, Height, IntPtr.Zero, 0, 0, Width, Height, Rop) ? 1 : 0);
		}

		public static int SetStretchBltMode(IntPtr DC, int Mode)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			if (D == null)
			{
				return 0;
			}
			int Result = D.StretchMode;
			// The mode is only stored here. Transfer always scales by nearest pixel, whatever mode
			// is set. Windows instead averages blocks of source pixels in HALFTONE mode.
			D.StretchMode = Mode;
			return Result;
		}

		/// <summary>
		/// The DC's bitmap when the logical point (made a device point in X, Y) lies on it and
		/// inside the clip region; else null.
		/// </summary>
		private static GdiBitmap PixelBitmap(IntPtr DC, ref int X, ref int Y)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			GdiBitmap B = BitmapOf(D);
			if (B == null)
			{
				return null;
			}
			X += D.Origin.X;
			Y += D.Origin.Y;
			if (X < 0 || Y < 0 || X >= B.Width || Y >= B.Height || (D.Clip != null && !D.Clip.IsVisible(X, Y)))
			{
				return null;
			}
			return B;
		}

		public static uint GetPixel(IntPtr DC, int X, int Y)
		{
			GdiBitmap B = PixelBitmap(DC, ref X, ref Y);
			if (B == null)
			{
				return CLR_INVALID;
			}
			return Swap(GetRgb(B, X, Y));
		}

		public static uint SetPixel(IntPtr DC, int X, int Y, uint Color)
		{
			GdiBitmap B = PixelBitmap(DC, ref X, ref Y);
			if (B == null)
			{
				return CLR_INVALID;
			}
			SetRgb(B, X, Y, Swap(Color));
			return Swap(GetRgb(B, X, Y));
		}

		/// <summary>
		/// What System.Drawing's Image.FromHbitmap does on Windows (gdiplus reading a GDI bitmap): a
		/// System.Drawing copy of the bitmap's pixels, indexed for 1, 4 and 8 bits. Here
		/// System.Drawing cannot read the stand-in's handles, so the stand-in makes the copy.
		/// </summary>
		public static Bitmap FromHbitmap(IntPtr Bitmap)
		{
			GdiBitmap B = GdiFind<GdiBitmap>(Bitmap);
			if (B == null)
			{
				throw new ArgumentException("Bitmap");
			}
			PixelFormat Format = B.BitsPixel == 1 ? PixelFormat.Format1bppIndexed : B.BitsPixel == 4 ? PixelFormat.Format4bppIndexed : B.BitsPixel == 8 ? PixelFormat.Format8bppIndexed : B.BitsPixel == 24 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppRgb;
			Bitmap Result = new Bitmap(B.Width, B.Height, Format);
			if (B.Colors != null)
			{
				ColorPalette Palette = Result.Palette;
				for (int I = 0; I < B.Colors.Length && I < Palette.Entries.Length; I++)
				{
					Palette.Entries[I] = System.Drawing.Color.FromArgb((int) (0xFF000000 | B.Colors[I]));
				}
				Result.Palette = Palette;
			}
			BitmapData Data = Result.LockBits(new System.Drawing.Rectangle(0, 0, B.Width, B.Height), ImageLockMode.WriteOnly, Format);
			try
			{
				unsafe
				{
					for (int Y = 0; Y < B.Height; Y++)
					{
						byte* From = RowOf(B, Y);
						byte* To = (byte*) Data.Scan0 + (long) Y * Data.Stride;
						if (B.BitsPixel <= 8 || B.BitsPixel == 24)
						{
							for (int I = 0; I < (B.Width * B.BitsPixel + 7) / 8; I++)
							{
								To[I] = From[I];
							}
						}
						else
						{
							for (int X = 0; X < B.Width; X++)
							{
								((uint*) To)[X] = 0xFF000000 | GetRgb(B, X, Y);
							}
						}
					}
				}
			}
			finally
			{
				Result.UnlockBits(Data);
			}
			return Result;
		}

		// ---- palettes ----

		public static IntPtr CreatePalette(ref tagLOGPALETTE LogPalette)
		{
			int Count = System.Math.Min(LogPalette.palNumEntries, LogPalette.palPalEntry == null ? 0 : LogPalette.palPalEntry.Length);
			if (Count == 0)
			{
				return IntPtr.Zero;
			}
			tagPALETTEENTRY[] Entries = new tagPALETTEENTRY[Count];
			Array.Copy(LogPalette.palPalEntry, Entries, Count);
			return GdiAdd(new GdiPalette { Entries = Entries });
		}

		public static IntPtr CreateHalftonePalette(IntPtr DC)
		{
			// The entries here are a 6 x 6 x 6 colour cube followed by a grey ramp. The Windows
			// halftone palette also keeps the static system colours among its 256 entries, so
			// entries and order differ from it.
			uint[] Colors = HalftoneColors();
			tagPALETTEENTRY[] Entries = new tagPALETTEENTRY[Colors.Length];
			for (int I = 0; I < Colors.Length; I++)
			{
				Entries[I] = PaletteEntry(Colors[I]);
			}
			return GdiAdd(new GdiPalette { Entries = Entries });
		}

		/// <summary>Copies entries out of a palette; with no array it returns the number of entries.</summary>
		public static uint GetPaletteEntries(IntPtr Palette, uint Start, uint Count, tagPALETTEENTRY[] Entries)
		{
			GdiPalette P = GdiFind<GdiPalette>(Palette);
			if (P == null)
			{
				return 0;
			}
			if (Entries == null)
			{
				return (uint) P.Entries.Length;
			}
			uint N = 0;
			for (uint I = Start; I < P.Entries.Length && N < Count && N < Entries.Length; I++, N++)
			{
				Entries[N] = P.Entries[I];
			}
			return N;
		}

		public static IntPtr SelectPalette(IntPtr DC, IntPtr Palette, LongBool ForceBackground)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			if (D == null || GdiFind<GdiPalette>(Palette) == null)
			{
				return IntPtr.Zero;
			}
			IntPtr Result = D.Palette;
			D.Palette = Palette;
			return Result;
		}

		public static uint RealizePalette(IntPtr DC)
		{
			return 0;
		}

		// ---- brushes, pens, fonts, colours ----

		public static IntPtr CreateBrushIndirect(ref tagLOGBRUSH LogBrush)
		{
			// Only the solid, hollow and hatched styles are drawn differently. Any other style,
			// such as BS_PATTERN, paints solid in lbColor in this stub, unlike Windows, which
			// tiles the bitmap that lbHatch names.
			return GdiAdd(new GdiBrush { Style = LogBrush.lbStyle, Color = LogBrush.lbColor & 0xFFFFFF, Hatch = (int) LogBrush.lbHatch });
		}

		public static IntPtr CreatePen(int Style, int Width, uint Color)
		{
			return GdiAdd(new GdiPen { Style = Style & 0xF, Width = Width, Color = Color & 0xFFFFFF });
		}

		public static IntPtr CreateFontIndirect(ref tagLOGFONT LogFont)
		{
			return GdiAdd(new GdiFont { Log = LogFont });
		}

		/// <summary>The system colours as the classic desktop scheme has them.</summary>
		public static uint GetSysColor(int Index)
		{
			return Swap(SysColor(Index));
		}

		public static uint SetBkColor(IntPtr DC, uint Color)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			if (D == null)
			{
				return CLR_INVALID;
			}
			uint Result = D.BkColor;
			D.BkColor = Color & 0xFFFFFF;
			return Result;
		}

		public static uint SetTextColor(IntPtr DC, uint Color)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			if (D == null)
			{
				return CLR_INVALID;
			}
			uint Result = D.TextColor;
			D.TextColor = Color & 0xFFFFFF;
			return Result;
		}

		public static int SetBkMode(IntPtr DC, int Mode)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			if (D == null)
			{
				return 0;
			}
			int Result = D.BkMode;
			D.BkMode = Mode;
			return Result;
		}

		public static LongBool GetBrushOrgEx(IntPtr DC, out TPoint Point)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			Point = D == null ? default(TPoint) : new TPoint(D.BrushOrg.X, D.BrushOrg.Y);
			return (LongBool) (D == null ? 0 : 1);
		}

		public static LongBool SetBrushOrgEx(IntPtr DC, int X, int Y, out TPoint OldPoint)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			OldPoint = D == null ? default(TPoint) : new TPoint(D.BrushOrg.X, D.BrushOrg.Y);
			if (D == null)
			{
				return (LongBool) 0;
			}
			D.BrushOrg = new Point(X, Y);
			return (LongBool) 1;
		}

		public static LongBool GetWindowOrgEx(IntPtr DC, out TPoint Point)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			Point = D == null ? default(TPoint) : new TPoint(D.WindowOrg.X, D.WindowOrg.Y);
			return (LongBool) (D == null ? 0 : 1);
		}

		/// <summary>Makes the logical point (X, Y) map to the DC's device origin; OldPoint, when not zero, gets the previous one.</summary>
		public static LongBool SetWindowOrgEx(IntPtr DC, int X, int Y, IntPtr OldPoint)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			if (D == null)
			{
				return (LongBool) 0;
			}
			if (OldPoint != IntPtr.Zero)
			{
				Marshal.StructureToPtr(new TPoint(D.WindowOrg.X, D.WindowOrg.Y), OldPoint, false);
			}
			D.Origin = new Point(D.Origin.X + D.WindowOrg.X - X, D.Origin.Y + D.WindowOrg.Y - Y);
			D.WindowOrg = new Point(X, Y);
			return (LongBool) 1;
		}

		// ---- drawing ----

		/// <summary>Fills the rectangle (right and bottom edges excluded); Brush may also be a system colour index plus one.</summary>
		public static int FillRect(IntPtr DC, ref TRect Rect, IntPtr Brush)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			GdiBitmap B = BitmapOf(D);
			if (B == null)
			{
				return 0;
			}
			if (Rect.Right <= Rect.Left || Rect.Bottom <= Rect.Top)
			{
				return 1;
			}
			FillDevice(D, B, DeviceRect(D, Rect.Left, Rect.Top, Rect.Right, Rect.Bottom), Brush);
			return 1;
		}

		public static LongBool MoveToEx(IntPtr DC, int X, int Y, IntPtr OldPoint)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			if (D == null)
			{
				return (LongBool) 0;
			}
			// OldPoint is ignored in this stub. Windows stores the previous current position there
			// when it is not null.
			D.PenPos = new Point(X, Y);
			if (D.PathOpen)
			{
				D.Path.StartFigure();
			}
			return (LongBool) 1;
		}

		public static LongBool LineTo(IntPtr DC, int X, int Y)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			GdiBitmap B = BitmapOf(D);
			if (B == null)
			{
				return (LongBool) 0;
			}
			Point From = D.PenPos;
			D.PenPos = new Point(X, Y);
			if (D.PathOpen)
			{
				D.Path.AddLine(From.X + D.Origin.X, From.Y + D.Origin.Y, X + D.Origin.X, Y + D.Origin.Y);
			}
			else
			{
				PenLine(D, B, AllVisible(D, B), From.X + D.Origin.X, From.Y + D.Origin.Y, X + D.Origin.X, Y + D.Origin.Y);
			}
			return (LongBool) 1;
		}

		public static LongBool Polyline(IntPtr DC, TPoint[] Points, int Count)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			GdiBitmap B = BitmapOf(D);
			if (B == null || Count < 2)
			{
				return (LongBool) 0;
			}
			if (D.PathOpen)
			{
				D.Path.StartFigure();
			}
			List<Rectangle> Rects = D.PathOpen ? null : AllVisible(D, B);
			for (int I = 1; I < Count; I++)
			{
				int X0 = Points[I - 1].X + D.Origin.X, Y0 = Points[I - 1].Y + D.Origin.Y;
				int X1 = Points[I].X + D.Origin.X, Y1 = Points[I].Y + D.Origin.Y;
				if (D.PathOpen)
				{
					D.Path.AddLine(X0, Y0, X1, Y1);
				}
				else
				{
					PenLine(D, B, Rects, X0, Y0, X1, Y1);
				}
			}
			return (LongBool) 1;
		}

		private static Font FontOf(GdiDC D)
		{
			GdiFont F = GdiFind<GdiFont>(D.Font) ?? GdiFind<GdiFont>(FStockObjects[13]);
			// lfWidth, lfEscapement, lfOrientation, lfCharSet and lfQuality are not used here, so
			// text always comes out upright at its natural width. Windows rotates text by
			// lfEscapement and stretches it to a nonzero lfWidth.
			tagLOGFONT L = F.Log;
			float Size = L.lfHeight < 0 ? -L.lfHeight : L.lfHeight > 0 ? L.lfHeight * 0.8f : 11f;
			FontStyle Style = FontStyle.Regular;
			if (L.lfWeight >= 600) Style |= FontStyle.Bold;
			if (L.lfItalic != 0) Style |= FontStyle.Italic;
			if (L.lfUnderline != 0) Style |= FontStyle.Underline;
			if (L.lfStrikeOut != 0) Style |= FontStyle.Strikeout;
			string Face = string.IsNullOrEmpty(L.lfFaceName) ? "DejaVu Sans" : L.lfFaceName;
			return new Font(Face, System.Math.Max(1f, Size), Style, GraphicsUnit.Pixel);
		}

		private static Size MeasureText(Font F, string Text)
		{
			using (Bitmap Scratch = new Bitmap(1, 1))
			using (System.Drawing.Graphics G = System.Drawing.Graphics.FromImage(Scratch))
			{
				SizeF S = G.MeasureString(Text, F, PointF.Empty, StringFormat.GenericTypographic);
				return new Size((int) System.Math.Ceiling(S.Width), (int) System.Math.Ceiling(F.GetHeight(96f)));
			}
		}

		public static LongBool GetTextExtentPoint32(IntPtr DC, string Text, int Count, out tagSIZE Extent)
		{
			Extent = default(tagSIZE);
			GdiDC D = GdiFind<GdiDC>(DC);
			if (D == null)
			{
				return (LongBool) 0;
			}
			using (Font F = FontOf(D))
			{
				Size S = MeasureText(F, (Text ?? "").Substring(0, System.Math.Min(Count, (Text ?? "").Length)));
				Extent.cx = S.Width;
				Extent.cy = S.Height;
			}
			return (LongBool) 1;
		}

		/// <summary>Writes text in the text colour with its top-left at X, Y; an opaque background mode fills its box with the background colour.</summary>
		public static LongBool TextOut(IntPtr DC, int X, int Y, string Text, int Count)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			GdiBitmap B = BitmapOf(D);
			if (B == null)
			{
				return (LongBool) 0;
			}
			string S = (Text ?? "").Substring(0, System.Math.Min(Count, (Text ?? "").Length));
			using (Font F = FontOf(D))
			{
				Size Box = MeasureText(F, S);
				if (Box.Width <= 0 || Box.Height <= 0)
				{
					return (LongBool) 1;
				}
				// The text box is always placed with its top-left at X, Y, and the current
				// position is never moved. Windows follows the DC's text alignment instead, such
				// as TA_BASELINE, TA_RIGHT or TA_UPDATECP.
				System.Drawing.Rectangle Target = new System.Drawing.Rectangle(X + D.Origin.X, Y + D.Origin.Y, Box.Width, Box.Height);
				List<System.Drawing.Rectangle> Rects = Visible(D, B, Target);
				using (Bitmap Ink = new Bitmap(Box.Width, Box.Height, PixelFormat.Format32bppArgb))
				{
					using (System.Drawing.Graphics G = System.Drawing.Graphics.FromImage(Ink))
					using (SolidBrush Brush = new SolidBrush(Color.Black))
					{
						G.Clear(Color.Transparent);
						G.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
						G.DrawString(S, F, Brush, 0, 0, StringFormat.GenericTypographic);
					}
					uint Fore = Swap(D.TextColor), Back = Swap(D.BkColor);
					foreach (System.Drawing.Rectangle Piece in Rects)
					{
						for (int PY = Piece.Top; PY < Piece.Bottom; PY++)
						{
							for (int PX = Piece.Left; PX < Piece.Right; PX++)
							{
								if (Ink.GetPixel(PX - Target.Left, PY - Target.Top).A >= 128)
								{
									SetRgb(B, PX, PY, Fore);
								}
								else if (D.BkMode == 2)
								{
									SetRgb(B, PX, PY, Back);
								}
							}
						}
					}
				}
			}
			return (LongBool) 1;
		}

		/// <summary>
		/// Draws the edges BF_LEFT/TOP/RIGHT/BOTTOM (1, 2, 4, 8) of a 3-D frame: the outer ring
		/// (BDR_RAISEDOUTER 1, BDR_SUNKENOUTER 2), then the inner (BDR_RAISEDINNER 4,
		/// BDR_SUNKENINNER 8). BF_MIDDLE (0x800) fills the rest, BF_ADJUST (0x2000) shrinks Rect by
		/// the rings drawn.
		/// </summary>
		public static LongBool DrawEdge(IntPtr DC, ref TRect Rect, uint Edge, uint Flags)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			GdiBitmap B = BitmapOf(D);
			if (B == null)
			{
				return (LongBool) 0;
			}
			TRect R = Rect;
			// Only the flags named above take effect in this stub. BF_DIAGONAL, BF_SOFT, BF_FLAT
			// and BF_MONO are ignored. Windows draws diagonal, soft, flat or monochrome edges for
			// them.
			uint[] Rings = { Edge & 3, (Edge >> 2) & 3 };
			for (int Ring = 0; Ring < 2; Ring++)
			{
				if (Rings[Ring] == 0)
				{
					continue;
				}
				bool Raised = Rings[Ring] == 1;
				uint Light = Ring == 0 ? (Raised ? SysColor(22) : SysColor(16)) : (Raised ? SysColor(20) : SysColor(21));
				uint Dark = Ring == 0 ? (Raised ? SysColor(21) : SysColor(20)) : (Raised ? SysColor(16) : SysColor(22));
				if ((Flags & 2) != 0) EdgeLine(D, B, R.Left, R.Top, R.Right, R.Top + 1, Light);
				if ((Flags & 1) != 0) EdgeLine(D, B, R.Left, R.Top, R.Left + 1, R.Bottom, Light);
				if ((Flags & 8) != 0) EdgeLine(D, B, R.Left, R.Bottom - 1, R.Right, R.Bottom, Dark);
				if ((Flags & 4) != 0) EdgeLine(D, B, R.Right - 1, R.Top, R.Right, R.Bottom, Dark);
				if ((Flags & 1) != 0) R.Left++;
				if ((Flags & 2) != 0) R.Top++;
				if ((Flags & 4) != 0) R.Right--;
				if ((Flags & 8) != 0) R.Bottom--;
			}
			if ((Flags & 0x800) != 0 && R.Right > R.Left && R.Bottom > R.Top)
			{
				FillDevice(D, B, DeviceRect(D, R.Left, R.Top, R.Right, R.Bottom), new IntPtr(16));
			}
			if ((Flags & 0x2000) != 0)
			{
				Rect = R;
			}
			return (LongBool) 1;
		}

		private static void EdgeLine(GdiDC D, GdiBitmap B, int Left, int Top, int Right, int Bottom, uint Rgb)
		{
			foreach (System.Drawing.Rectangle Piece in Visible(D, B, DeviceRect(D, Left, Top, Right, Bottom)))
			{
				for (int Y = Piece.Top; Y < Piece.Bottom; Y++)
				{
					for (int X = Piece.Left; X < Piece.Right; X++)
					{
						SetRgb(B, X, Y, Rgb);
					}
				}
			}
		}

		// ---- clipping, regions, paths ----

		private static Region ClipOrAll(GdiDC D)
		{
			if (D.Clip != null)
			{
				return D.Clip;
			}
			GdiBitmap B = BitmapOf(D);
			return new Region(new System.Drawing.Rectangle(0, 0, B == null ? 0 : B.Width, B == null ? 0 : B.Height));
		}

		/// <summary>Cuts the clip region down to the rectangle, or (Exclude) cuts the rectangle out of it.</summary>
		private static int CombineClipRect(IntPtr DC, int Left, int Top, int Right, int Bottom, bool Exclude)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			if (D == null)
			{
				return 0;
			}
			Region R = ClipOrAll(D);
			if (Exclude)
			{
				R.Exclude(DeviceRect(D, Left, Top, Right, Bottom));
			}
			else
			{
				R.Intersect(DeviceRect(D, Left, Top, Right, Bottom));
			}
			D.Clip = R;
			return RegionType(R);
		}

		public static int IntersectClipRect(IntPtr DC, int Left, int Top, int Right, int Bottom)
		{
			return CombineClipRect(DC, Left, Top, Right, Bottom, false);
		}

		public static int ExcludeClipRect(IntPtr DC, int Left, int Top, int Right, int Bottom)
		{
			return CombineClipRect(DC, Left, Top, Right, Bottom, true);
		}

		public static int GetRgnBox(IntPtr Rgn, out TRect Rect)
		{
			Rect = default(TRect);
			GdiRegion R = GdiFind<GdiRegion>(Rgn);
			if (R == null)
			{
				return 0;
			}
			RectangleF[] Scans = R.Region.GetRegionScans(new Matrix());
			if (Scans.Length > 0)
			{
				RectangleF Box = Scans[0];
				foreach (RectangleF S in Scans)
				{
					Box = RectangleF.Union(Box, S);
				}
				System.Drawing.Rectangle Bounds = System.Drawing.Rectangle.Round(Box);
				Rect = new TRect(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom);
			}
			return RegionType(R.Region);
		}

		public static LongBool BeginPath(IntPtr DC)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			if (D == null)
			{
				return (LongBool) 0;
			}
			D.Path = new GraphicsPath();
			D.PathOpen = true;
			return (LongBool) 1;
		}

		public static LongBool EndPath(IntPtr DC)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			if (D == null || !D.PathOpen)
			{
				return (LongBool) 0;
			}
			D.PathOpen = false;
			return (LongBool) 1;
		}

		/// <summary>
		/// The pixels inside a path, as a region of rectangles: System.Drawing here lists no
		/// rectangles for a region made from a path, so the pixels are tested one by one.
		/// </summary>
		private static Region RegionFromPath(GraphicsPath Path)
		{
			Region Inside = new Region(Path);
			RectangleF Bounds = Path.GetBounds();
			Region Result = new Region();
			Result.MakeEmpty();
			for (int Y = (int) System.Math.Floor(Bounds.Top); Y <= (int) System.Math.Ceiling(Bounds.Bottom); Y++)
			{
				int Start = int.MinValue;
				for (int X = (int) System.Math.Floor(Bounds.Left); X <= (int) System.Math.Ceiling(Bounds.Right) + 1; X++)
				{
					bool In = Inside.IsVisible(X, Y);
					if (In && Start == int.MinValue)
					{
						Start = X;
					}
					else if (!In && Start != int.MinValue)
					{
						Result.Union(new System.Drawing.Rectangle(Start, Y, X - Start, 1));
						Start = int.MinValue;
					}
				}
			}
			return Result;
		}

		/// <summary>Combines the closed path with the clip region: RGN_AND 1, RGN_OR 2, RGN_XOR 3, RGN_DIFF 4, RGN_COPY 5.</summary>
		public static LongBool SelectClipPath(IntPtr DC, int Mode)
		{
			GdiDC D = GdiFind<GdiDC>(DC);
			if (D == null || D.Path == null || D.PathOpen)
			{
				return (LongBool) 0;
			}
			Region P = RegionFromPath(D.Path);
			D.Path = null;
			Region R = ClipOrAll(D);
			switch (Mode)
			{
				case 1: R.Intersect(P); break;
				case 2: R.Union(P); break;
				case 3: R.Xor(P); break;
				case 4: R.Exclude(P); break;
				default: R = P; break;
			}
			D.Clip = R;
			return (LongBool) 1;
		}

		// ---- icons ----

		/// <summary>An icon from copies of the given colour bitmap and AND mask.</summary>
		public static IntPtr CreateIconIndirect(ref tagICONINFO IconInfo)
		{
			GdiBitmap Mask = GdiFind<GdiBitmap>(IconInfo.hbmMask);
			if (Mask == null)
			{
				return IntPtr.Zero;
			}
			GdiIcon Icon = new GdiIcon { IsIcon = (int) IconInfo.fIcon != 0, HotX = IconInfo.xHotspot, HotY = IconInfo.yHotspot };
			Icon.Mask = CopyBitmapObject(IconInfo.hbmMask);
			Icon.Color = IconInfo.hbmColor == IntPtr.Zero ? IntPtr.Zero : CopyBitmapObject(IconInfo.hbmColor);
			return GdiAdd(Icon);
		}

		private static IntPtr CopyBitmapObject(IntPtr Bitmap)
		{
			GdiBitmap From = GdiFind<GdiBitmap>(Bitmap);
			GdiBitmap To = NewBitmap(From.Width, From.Height, From.BitsPixel, false);
			for (int Y = 0; Y < From.Height; Y++)
			{
				for (int X = 0; X < From.Width; X++)
				{
					SetRgb(To, X, Y, GetRgb(From, X, Y));
				}
			}
			return GdiAdd(To);
		}

		/// <summary>Fills IconInfo with new copies of the icon's bitmaps, which the caller deletes.</summary>
		public static LongBool GetIconInfo(IntPtr Icon, out tagICONINFO IconInfo)
		{
			IconInfo = default(tagICONINFO);
			GdiIcon I = GdiFind<GdiIcon>(Icon);
			if (I == null)
			{
				return (LongBool) 0;
			}
			IconInfo.fIcon = (LongBool) (I.IsIcon ? 1 : 0);
			IconInfo.xHotspot = I.HotX;
			IconInfo.yHotspot = I.HotY;
			IconInfo.hbmMask = CopyBitmapObject(I.Mask);
			IconInfo.hbmColor = I.Color == IntPtr.Zero ? IntPtr.Zero : CopyBitmapObject(I.Color);
			return (LongBool) 1;
		}

		public static IntPtr CopyIcon(IntPtr Icon)
		{
			tagICONINFO Info;
			if ((int) GetIconInfo(Icon, out Info) == 0)
			{
				return IntPtr.Zero;
			}
			IntPtr Result = CreateIconIndirect(ref Info);
			DeleteObject(Info.hbmMask);
			DeleteObject(Info.hbmColor);
			return Result;
		}

		public static LongBool DestroyIcon(IntPtr Icon)
		{
			GdiIcon I = GdiFind<GdiIcon>(Icon);
			if (I == null)
			{
				return (LongBool) 0;
			}
			DeleteObject(I.Mask);
			DeleteObject(I.Color);
			lock (FGdiTable)
			{
				FGdiTable.Remove(Icon);
			}
			return (LongBool) 1;
		}

		public static LongBool DrawIcon(IntPtr DC, int X, int Y, IntPtr Icon)
		{
			return DrawIconEx(DC, X, Y, Icon, 0, 0, 0, IntPtr.Zero, 3);
		}

		/// <summary>Draws an icon through its mask (DI_MASK 1 ANDs the mask, DI_IMAGE 2 XORs the colours), stretched to Width x Height when given.</summary>
		public static LongBool DrawIconEx(IntPtr DC, int X, int Y, IntPtr Icon, int Width, int Height, uint Step, IntPtr FlickerFreeBrush, uint Flags)
		{
			GdiIcon I = GdiFind<GdiIcon>(Icon);
			GdiBitmap Mask = I == null ? null : GdiFind<GdiBitmap>(I.Mask);
			if (Mask == null || GdiFind<GdiDC>(DC) == null)
			{
				return (LongBool) 0;
			}
			GdiBitmap Color = GdiFind<GdiBitmap>(I.Color);
			int IconHeight = Color != null ? Color.Height : Mask.Height / 2;
			// Step and FlickerFreeBrush are ignored here, and the alpha bytes of a 32-bit colour
			// bitmap are dropped rather than blended. For a non-null FlickerFreeBrush, Windows
			// draws the icon onto an offscreen bitmap filled with that brush and then copies it.
			// Windows also alpha-blends icons that carry an alpha channel.
			int W = Width != 0 ? Width : Mask.Width, H = Height != 0 ? Height : IconHeight;
			IntPtr Mem = CreateCompatibleDC(DC);
			GdiDC MemDC = GdiFind<GdiDC>(Mem);
			try
			{
				if ((Flags & 1) != 0)
				{
					MemDC.Bitmap = I.Mask;
					Transfer(DC, X, Y, W, H, Mem, 0, 0, Mask.Width, IconHeight, 0x8800C6);
				}
				if ((Flags & 2) != 0)
				{
					MemDC.Bitmap = Color != null ? I.Color : I.Mask;
					Transfer(DC, X, Y, W, H, Mem, 0, Color != null ? 0 : IconHeight, Mask.Width, IconHeight, 0x660046);
				}
			}
			finally
			{
				MemDC.Bitmap = FStockBitmap;
				DeleteDC(Mem);
			}
			return (LongBool) 1;
		}
	}
}
