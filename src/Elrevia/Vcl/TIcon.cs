/*
 * Wraps a system icon handle as a graphic that can be drawn on a canvas and read from or written
 * to a stream as an icon file. The handle belongs to the object: SetHandle, Assign and Dispose
 * destroy the old one before holding another, and Assign copies the source's handle so two icons
 * never share one. Width and height come from the handle's bitmaps once there is one; before that
 * they are the size LoadFromStream asks the file for. LoadFromStream builds colour and mask
 * bitmaps pixel by pixel and passes the new handle to SetHandle; SaveToStream reads the pixels
 * back out of the icon's bitmaps.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// An icon: a system icon handle that this object owns, or, before it has one, the size it
	/// should have. Assign gives it its own copy of the other icon.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public class TIcon : TGraphic, IDisposable
	{
		[CLSCompliant(false), ComVisible(false)]
		public class MetaClass : TGraphic.MetaClass
		{
			public static TIcon.MetaClass Instance = new TIcon.MetaClass();

			public MetaClass() : base()
			{
				this.FInstanceTypeHandle = typeof(TIcon).TypeHandle;
				this.FClassParent = TGraphic.MetaClass.Instance;
			}

			public override object Create()
			{
				// Create makes an empty icon, so code holding only the metaclass can make icons.
				object Result = new TIcon();
				return Result;
			}

			static MetaClass()
			{
				RuntimeHelpers.RunClassConstructor(typeof(TIcon).TypeHandle);
			}
		}

		/// <summary>
		/// Zero when there is no icon; GetEmpty reports exactly that.
		/// </summary>
		[THandle] internal IntPtr FHandle;
		internal int FWidth;
		internal int FHeight;
		protected internal bool Disposed_;

		static TIcon()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Graphics).TypeHandle);
		}

		public TIcon() : base()
		{
		}

		public virtual void Dispose()
		{
			if (!this.Disposed_)
			{
				this.FreeHandle();
				this.Disposed_ = true;
			}
		}

		internal void FreeHandle()
		{
			if (this.FHandle != IntPtr.Zero)
			{
				// DestroyIcon, since the handle is an icon; zeroing the field afterwards keeps
				// Dispose or a later SetHandle from destroying it twice.
				Windows.DestroyIcon(this.FHandle);
				this.FHandle = IntPtr.Zero;
			}
		}

		/// <summary>Takes Value as this icon's handle (to own and destroy); its size comes from its bitmaps.</summary>
		internal void SetHandle([THandle] IntPtr Value)
		{
			// Passing the current handle again does nothing, so it is not destroyed while still in
			// use.
			if (Value != this.FHandle)
			{
				this.FreeHandle();
				this.FHandle = Value;
				tagICONINFO Info;
				// A zero handle, or one GetIconInfo rejects, keeps the previous width and height.
				if (Value != IntPtr.Zero && (int) Windows.GetIconInfo(Value, out Info) != 0)
				{
					tagDIBSECTION Mask;
					Windows.GetObject(Info.hbmMask, Marshal.SizeOf(typeof(tagDIBSECTION)), out Mask);
					this.FWidth = Mask.dsBm.bmWidth;
					// Without a colour bitmap the icon is monochrome and its mask holds two images
					// stacked, so the height is halved: a 32x64 mask gives a 32x32 icon.
					this.FHeight = Info.hbmColor != IntPtr.Zero ? Mask.dsBm.bmHeight : Mask.dsBm.bmHeight / 2;
					// GetIconInfo hands back new bitmaps that the caller must delete; the icon
					// keeps its own.
					Windows.DeleteObject(Info.hbmMask);
					Windows.DeleteObject(Info.hbmColor);
				}
				this.Changed(this);
			}
		}

		public override void Assign(MarshalByRefObject Source)
		{
			if (Source == null || Source is TIcon)
			{
				if (Source != this)
				{
					TIcon Icon = (TIcon) Source;
					// The copy is taken before this icon's handle is freed; a null or empty source
					// leaves this icon empty with size 0x0.
					IntPtr Copy = Icon == null || Icon.FHandle == IntPtr.Zero ? IntPtr.Zero : Windows.CopyIcon(Icon.FHandle);
					this.FreeHandle();
					this.FHandle = Copy;
					this.FWidth = Icon == null ? 0 : Icon.FWidth;
					this.FHeight = Icon == null ? 0 : Icon.FHeight;
					this.Changed(this);
				}
			}
			else
			{
				base.Assign(Source);
			}
		}

		protected internal override void Draw(TCanvas ACanvas, [In] TRect Rect)
		{
			ACanvas.RequiredState(TCanvasState.csHandleValid);
			// Stretches the icon to fill Rect; the canvas is made to have a valid handle first
			// because its FHandle is used directly.
			Windows.DrawIconEx(ACanvas.FHandle, Rect.Left, Rect.Top, this.FHandle, Rect.Right - Rect.Left, Rect.Bottom - Rect.Top, 0, IntPtr.Zero, 3);
		}

		protected internal override bool GetEmpty()
		{
			bool Result = this.FHandle == IntPtr.Zero;
			return Result;
		}

		protected internal override int GetHeight()
		{
			int Result = this.FHeight;
			return Result;
		}

		protected internal override int GetWidth()
		{
			int Result = this.FWidth;
			return Result;
		}

		/// <summary>The size counts only until the icon has a handle; an icon is not resized.</summary>
		protected internal override void SetHeight(int Value)
		{
			// Once there is a handle the size comes from it, so the call is ignored.
			if (this.FHandle == IntPtr.Zero)
			{
				this.FHeight = Value;
			}
		}

		protected internal override void SetWidth(int Value)
		{
			if (this.FHandle == IntPtr.Zero)
			{
				this.FWidth = Value;
			}
		}

		/// <summary>Reads an icon file (its image of the size asked for, if set): the opaque pixels become the colour bitmap, the rest the mask.</summary>
		public override void LoadFromStream(TStream Stream)
		{
			// The preset size is used only when both width and height are positive.
			System.Drawing.Icon Source = this.FWidth > 0 && this.FHeight > 0 ? new System.Drawing.Icon(Stream, this.FWidth, this.FHeight) : new System.Drawing.Icon(Stream);
			using (Source)
			using (Bitmap Pixels = Source.ToBitmap())
			{
				int Width = Pixels.Width, Height = Pixels.Height;
				IntPtr ScreenDC = Windows.GetDC(IntPtr.Zero);
				// The colour bitmap matches the screen so it can hold colour; the mask has one bit
				// per pixel.
				IntPtr Color = Windows.CreateCompatibleBitmap(ScreenDC, Width, Height);
				Windows.ReleaseDC(IntPtr.Zero, ScreenDC);
				IntPtr Mask = Windows.CreateBitmap(Width, Height, 1, 1, IntPtr.Zero);
				IntPtr ColorDC = Windows.CreateCompatibleDC(IntPtr.Zero);
				IntPtr MaskDC = Windows.CreateCompatibleDC(IntPtr.Zero);
				IntPtr OldColor = Windows.SelectObject(ColorDC, Color);
				IntPtr OldMask = Windows.SelectObject(MaskDC, Mask);
				for (int Y = 0; Y < Height; Y++)
				{
					for (int X = 0; X < Width; X++)
					{
						System.Drawing.Color C = Pixels.GetPixel(X, Y);
						// Alpha becomes on/off at 128: alpha 200 is opaque, 100 transparent, so
						// partial transparency is lost.
						bool Opaque = C.A >= 128;
						// Red goes in the low byte, then green and blue. A transparent pixel is
						// black in the colour bitmap and set in the mask, which lets the
						// background show through.
						Windows.SetPixel(ColorDC, X, Y, Opaque ? (uint) (C.R | C.G << 8 | C.B << 16) : 0u);
						Windows.SetPixel(MaskDC, X, Y, Opaque ? 0u : 0xFFFFFFu);
					}
				}
				// The bitmaps are selected out before the DCs are deleted, so they can go into the
				// icon and be deleted afterwards.
				Windows.SelectObject(ColorDC, OldColor);
				Windows.SelectObject(MaskDC, OldMask);
				Windows.DeleteDC(ColorDC);
				Windows.DeleteDC(MaskDC);
				tagICONINFO Info = new tagICONINFO();
				Info.fIcon = (LongBool) 1;
				Info.hbmColor = Color;
				Info.hbmMask = Mask;
				IntPtr Handle = Windows.CreateIconIndirect(ref Info);
				// CreateIconIndirect copies the bitmaps, so these can be deleted at once;
				// SetHandle then takes the handle and reads the size from it.
				Windows.DeleteObject(Color);
				Windows.DeleteObject(Mask);
				this.SetHandle(Handle);
			}
		}

		/// <summary>Writes an icon file with one 32-bit image: the colours, their opacity from the mask, then the mask.</summary>
		public override void SaveToStream(TStream Stream)
		{
			tagICONINFO Info;
			// Nothing is written for an empty icon or when its bitmaps cannot be read.
			if (this.FHandle == IntPtr.Zero || (int) Windows.GetIconInfo(this.FHandle, out Info) == 0)
			{
				return;
			}
			int Width = this.FWidth, Height = this.FHeight;
			IntPtr ColorDC = Windows.CreateCompatibleDC(IntPtr.Zero);
			IntPtr MaskDC = Windows.CreateCompatibleDC(IntPtr.Zero);
			IntPtr OldColor = Windows.SelectObject(ColorDC, Info.hbmColor != IntPtr.Zero ? Info.hbmColor : Info.hbmMask);
			IntPtr OldMask = Windows.SelectObject(MaskDC, Info.hbmMask);
			// A monochrome icon keeps its colour image in the lower half of the mask bitmap, so
			// colour rows are read from Height onwards.
			int ColorTop = Info.hbmColor != IntPtr.Zero ? 0 : Height;
			// Mask rows are padded to whole 32-bit words: width 16 gives 4 bytes, width 48 gives
			// (48 + 31) / 32 * 4 = 8.
			int MaskStride = (Width + 31) / 32 * 4;
			byte[] Colors = new byte[Width * Height * 4];
			byte[] MaskBits = new byte[MaskStride * Height];
			for (int Y = 0; Y < Height; Y++)
			{
				// Both images are stored bottom-up.
				int Row = Height - 1 - Y;
				for (int X = 0; X < Width; X++)
				{
					uint C = Windows.GetPixel(ColorDC, X, ColorTop + Y);
					bool Transparent = Windows.GetPixel(MaskDC, X, Y) != 0;
					int At = (Row * Width + X) * 4;
					// GetPixel has red in the low byte, and the pixels are stored blue, green,
					// red, alpha: 0x00336699 gives the bytes 33, 66, 99 in that order.
					Colors[At] = (byte) (C >> 16);
					Colors[At + 1] = (byte) (C >> 8);
					Colors[At + 2] = (byte) C;
					Colors[At + 3] = (byte) (Transparent ? 0 : 255);
					if (Transparent)
					{
						// Bits run from the high bit of each byte: X = 10 sets bit 0x20 of byte 1
						// in its row.
						MaskBits[Row * MaskStride + X / 8] |= (byte) (0x80 >> (X % 8));
					}
				}
			}
			Windows.SelectObject(ColorDC, OldColor);
			Windows.SelectObject(MaskDC, OldMask);
			Windows.DeleteDC(ColorDC);
			Windows.DeleteDC(MaskDC);
			Windows.DeleteObject(Info.hbmColor);
			Windows.DeleteObject(Info.hbmMask);
			// The image is the 40-byte bitmap header, then the colour pixels, then the mask.
			int ImageSize = 40 + Colors.Length + MaskBits.Length;
			BinaryWriter Writer = new BinaryWriter(Stream);
			// File header: a reserved zero, type 1 for an icon, and a count of one image; the
			// 16-byte directory entry follows, with a size of 256 or more written as 0.
			Writer.Write((ushort) 0);
			Writer.Write((ushort) 1);
			Writer.Write((ushort) 1);
			Writer.Write((byte) (Width >= 256 ? 0 : Width));
			Writer.Write((byte) (Height >= 256 ? 0 : Height));
			Writer.Write((byte) 0);
			Writer.Write((byte) 0);
			Writer.Write((ushort) 1);
			Writer.Write((ushort) 32);
			Writer.Write(ImageSize);
			// The image starts right after the 6-byte header and the single 16-byte entry.
			Writer.Write(6 + 16);
			Writer.Write(40);
			Writer.Write(Width);
			// The bitmap header's height counts the colour image and the mask together, hence
			// twice the icon's height.
			Writer.Write(Height * 2);
			Writer.Write((ushort) 1);
			Writer.Write((ushort) 32);
			Writer.Write(0);
			Writer.Write(Colors.Length + MaskBits.Length);
			Writer.Write(0);
			Writer.Write(0);
			Writer.Write(0);
			Writer.Write(0);
			Writer.Write(Colors);
			Writer.Write(MaskBits);
			Writer.Flush();
		}

		/// <summary>Icons have no clipboard format.</summary>
		public override void LoadFromClipboardFormat(ushort AFormat, [THandle] IntPtr AData, [THandle] IntPtr APalette)
		{
			Elrevia.Vcl.Units.Graphics.InvalidGraphic(Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:SUnknownClipboardFormat"));
		}

		public override void SaveToClipboardFormat(ref ushort Format, [THandle] ref IntPtr Data, [THandle] ref IntPtr APalette)
		{
			Elrevia.Vcl.Units.Graphics.InvalidGraphic(Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:SUnknownClipboardFormat"));
		}

		[THandle]
		public IntPtr Handle
		{
			get
			{
				IntPtr Result = this.FHandle;
				return Result;
			}
			set
			{
				this.SetHandle(value);
			}
		}
	}
}
