/*
 * Manages a bitmap whose GDI image lives in a TBitmapImage that several TBitmap objects can share,
 * counted by FRefCount through Reference and Release. Methods that let callers modify the pixels
 * or handles run Changing first. Changing calls FreeImage, which gives this bitmap a private copy
 * while the image is shared and drops the saved stream bytes. The image can be held as a
 * device-dependent handle (FHandle), a DIB section (FDIBHandle), both at once, or only as encoded
 * bytes in FSaveStream, and HandleNeeded turns those bytes back into handles when needed. Most
 * loading paths build a handle, palette and tagDIBSECTION and install them through NewImage, then
 * call Changed, which also marks the transparency mask stale.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Security.Permissions;
using Elrevia.Delphi;
using Elrevia.Delphi.Units;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	[Elrevia.Delphi.TUnitName("Elrevia.Vcl.Graphics")]
	public partial class TBitmap :  TGraphic, System.IDisposable
	{
		/// <summary>
		/// Class reference object for TBitmap, giving the class's type handle and parent and
		/// creating instances without compile-time knowledge of the type.
		/// </summary>
		[CLSCompliant(false), ComVisible(false)]
		public new class MetaClass : TGraphic.MetaClass
		{
			public static TBitmap.MetaClass Instance = new TBitmap.MetaClass();
			
			/// <summary>
			/// Links this class reference to TBitmap's runtime type and to TGraphic's class
			/// reference as its parent.
			/// </summary>
			public MetaClass() : base()
			{
				this.FInstanceTypeHandle = typeof(TBitmap).TypeHandle;
				this.FClassParent = TGraphic.MetaClass.Instance;
			}
			
			public override System.Object Create()
			{
				TBitmap result =  new TBitmap();
				return result;
			}
			
			/// <summary>
			/// Forces TBitmap's static constructor to run first, which in turn runs the Graphics
			/// unit's class constructor, so shared graphics state exists before the first instance
			/// is made.
			/// </summary>
			static MetaClass()
			{
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TBitmap).TypeHandle);
			}
		}
		/// <summary>
		/// Image data that can be shared with other TBitmap objects after Assign; it must be copied
		/// before this bitmap changes it.
		/// </summary>
		internal TBitmapImage FImage;
		/// <summary>
		/// Created on first use by GetCanvas and freed by Dormant and Dispose.
		/// </summary>
		internal Elrevia.Vcl.TCanvas FCanvas;
		internal bool FIgnorePalette;
		/// <summary>
		/// Cleared by Changed whenever the image changes; MaskHandleNeeded rebuilds the mask when
		/// this flag or FMaskValid is false.
		/// </summary>
		internal bool FMaskBitsValid;
		internal bool FMaskValid;
		/// <summary>
		/// clDefault means the colour is taken from the image itself, as GetTransparentColor shows.
		/// </summary>
		internal Elrevia.Vcl.TColor FTransparentColor;
		internal Elrevia.Vcl.TTransparentMode FTransparentMode;
		protected internal bool Disposed_;
		
		/// <summary>
		/// Wired to the canvas's OnChanging event, so it runs before every canvas edit. FreeImage
		/// gives this bitmap an unshared image, and the colour counts and saved stream are reset
		/// because the encoded bytes no longer match the pixels about to be drawn.
		/// </summary>
		internal void Changing(System.Object Sender)
		{
			this.FreeImage();
			this.FImage.FDIB.dsBmih.biClrUsed = 0;
			this.FImage.FDIB.dsBmih.biClrImportant = 0;
			// FreeAndNil takes an object by reference, so the stream goes through an object local
			// and is cast back, which leaves the field null.
			System.Object SaveStream = this.FImage.FSaveStream;
			Elrevia.Vcl.Units.SysUtils.FreeAndNil(ref SaveStream);
			this.FImage.FSaveStream = SaveStream as Elrevia.Vcl.TMemoryStream;
		}
		
		/// <summary>
		/// Replaces the current image with a new bitmap built from AHandle and DIB, with a palette
		/// owned by the new image. DIB is a by-value copy that the caller has already set up, for
		/// example with a new size in SetSize or biSize 0 for a device-dependent result.
		/// </summary>
		internal void CopyImage(
			[Elrevia.Vcl.THandle] System.IntPtr AHandle, 
			[Elrevia.Vcl.THandle] System.IntPtr APalette, 
			tagDIBSECTION DIB)
		{
			DIB.UnshareBitfields();
			this.FreeContext();
			System.IntPtr Handle = System.IntPtr.Zero;
			System.IntPtr NewPalette = System.IntPtr.Zero;
			try
			{
				// The stock 16-colour system palette is reused as it is, and any other palette is
				// copied so the new image does not share the caller's palette.
				if (APalette == Elrevia.Vcl.Units.Graphics.SystemPalette16.Handle)
			{
				NewPalette = APalette;
			}
			else
			{
				NewPalette = Elrevia.Vcl.Units.Graphics.CopyPalette(APalette);
			}
				Handle = Elrevia.Vcl.Units.Graphics.CopyBitmap(AHandle, APalette, NewPalette, ref DIB, this.FCanvas);
				NewImage(Handle, NewPalette, DIB, this.FImage.FImageFormat, null);
			}
			catch (System.Exception E)
			{
				// Records the exception for the runtime layer, then frees the palette and bitmap
				// made so far before rethrowing, so a failed copy leaves no GDI objects behind.
				Elrevia.Delphi.Units.System.CurrentException = E;
				Elrevia.Vcl.Units.Graphics.InternalDeletePalette(NewPalette);
				if (! Handle.Equals((System.IntPtr) (0)))
				{
					Elrevia.Vcl.Units.Windows.DeleteObject(Handle);
				}
				throw;
			}
			
		}
		
		/// <summary>
		/// Asks the canvas, if one exists, to free its drawing context. Callers do this before the
		/// image handle is replaced, copied or handed out.
		/// </summary>
		internal void FreeContext()
		{
			if (this.FCanvas != null)
			{
				((Elrevia.Vcl.TBitmapCanvas) this.FCanvas).FreeContext();
			}
		}
		
		/// <summary>
		/// Creates the canvas on first use. HandleNeeded runs first so a dormant image is restored
		/// before anything draws on it.
		/// </summary>
		internal Elrevia.Vcl.TCanvas GetCanvas()
		{
			TCanvas result = default(Elrevia.Vcl.TCanvas);
			if (this.FCanvas == null)
			{
				this.HandleNeeded();
				// Checked again because HandleNeeded can reload the whole image from the save
				// stream.
				if (this.FCanvas == null)
				{
					this.FCanvas =  new Elrevia.Vcl.TBitmapCanvas(this);
					// Canvas edits call Changing before and Changed after, so a shared image is
					// copied before a write and listeners hear about it afterwards.
					this.FCanvas.set_OnChange(new Elrevia.Vcl.TNotifyEvent(this.Changed));
					this.FCanvas.set_OnChanging(new Elrevia.Vcl.TNotifyEvent(this.Changing));
				}
			}
			result = this.FCanvas;
			return result;
		}
		
		/// <summary>
		/// Returns a handle the caller may draw on. The order matters: the context is freed, the
		/// handle is made to exist, and Changing then unshares the image and drops the save stream,
		/// because the caller can modify pixels without any later notice.
		/// </summary>
		[return: Elrevia.Vcl.THandle]
		internal virtual System.IntPtr GetHandle()
		{
			System.IntPtr result = default(System.IntPtr);
			this.FreeContext();
			this.HandleNeeded();
			this.Changing(this);
			result = this.FImage.FHandle;
			return result;
		}
		
		/// <summary>
		/// Works out the image kind from the handles. When FHandle is zero or equals FDIBHandle,
		/// the image is DIB-backed. With no DIB handle either, the bitmap is empty and biSize
		/// records the preferred kind, where 0 means bmDDB. A FHandle that differs from FDIBHandle
		/// is a device-dependent bitmap.
		/// </summary>
		internal Elrevia.Vcl.TBitmapHandleType GetHandleType()
		{
			TBitmapHandleType result = default(Elrevia.Vcl.TBitmapHandleType);
			Elrevia.Vcl.TBitmapImage Image = this.FImage;
			if (Image.FHandle.Equals((System.IntPtr) (0)) || Image.FHandle == Image.FDIBHandle)
			{
				if (Image.FDIBHandle.Equals((System.IntPtr) (0)))
				{
					if (Image.FDIB.dsBmih.biSize == 0)
					{
						result = Elrevia.Vcl.TBitmapHandleType.bmDDB;
					}
					else
					{
						result = Elrevia.Vcl.TBitmapHandleType.bmDIB;
					}
				}
				else
				{
					result = Elrevia.Vcl.TBitmapHandleType.bmDIB;
				}
			}
			else
			{
				result = Elrevia.Vcl.TBitmapHandleType.bmDDB;
			}
			return result;
		}
		
		[return: Elrevia.Vcl.THandle]
		internal virtual System.IntPtr GetMaskHandle()
		{
			System.IntPtr result = default(System.IntPtr);
			this.MaskHandleNeeded();
			result = this.FImage.FMaskHandle;
			return result;
		}
		
		/// <summary>
		/// Monochrome only when the image has exactly one plane and one bit per pixel. An empty
		/// image has zeroes there and so reports false.
		/// </summary>
		internal unsafe bool GetMonochrome()
		{
			bool result = default(bool);
			fixed (tagBITMAP* Bm = &this.FImage.FDIB.dsBm)
			{
				if ((*Bm).bmPlanes != 1 || (*Bm).bmBitsPixel != 1)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}
		
		/// <summary>
		/// In auto mode a monochrome image uses white and any other image uses the bottom-left
		/// pixel. Reading that pixel goes through Canvas, which can create the canvas and restore a
		/// dormant image. A fixed colour goes through ColorToRGB to become a plain RGB value.
		/// </summary>
		internal Elrevia.Vcl.TColor GetTransparentColor()
		{
			TColor result = default(Elrevia.Vcl.TColor);
			if (this.FTransparentColor.Equals(TColor.clDefault))
			{
				if (this.Monochrome)
				{
					result = TColor.clWhite;
				}
				else
				{
					result = this.Canvas[0, this.Height - 1];
				}
			}
			else
			{
				result = (TColor) (Elrevia.Vcl.Units.Graphics.ColorToRGB(this.FTransparentColor));
			}
			// Every return path sets bit 25 (0x02000000) on the colour, including the value
			// SetTransparentMode stores when it freezes the current colour.
			result = result | (TColor) (33554432);
			return result;
		}
		
		/// <summary>
		/// Size is the number of encoded bytes to read from Stream. Zero installs an empty image
		/// whose zeroed DIB has biSize 0, so the empty bitmap reports bmDDB.
		/// </summary>
		internal void ReadStream(TStream Stream, int Size)
		{
			Elrevia.Vcl.TMemoryStream Buffer = default(Elrevia.Vcl.TMemoryStream);
			tagDIBSECTION DIB = default(tagDIBSECTION);
			this.FreeContext();
			if (Size == 0)
			{
				NewImage(System.IntPtr.Zero, System.IntPtr.Zero, DIB, null, null);
			}
			else
			{
				// ReadDIB takes the raw bytes as the last ImageSize bytes of its stream. That
				// holds directly only from position 0, so for other positions exactly Size bytes
				// are first copied into a buffer. For example, 800 bytes at position 200 of a
				// 1,500-byte stream become an 800-byte buffer, and ReadDIB then seeks to 800 - 800
				// = 0.
				if (Stream.Position == 0)
				{
					this.ReadDIB(Stream, (uint) Size);
				}
				else
				{
					Buffer =  new Elrevia.Vcl.TMemoryStream();
					Buffer.SetSize((long) (Size));
					Buffer.CopyFrom(Stream, Size);
					Buffer.Position = 0;
					this.ReadDIB(Buffer, (uint) Size);
				}
			}
		}
		
		/// <summary>
		/// Adopts Value as the image handle. Nothing happens when Value is already the current
		/// handle. The DIB description is read from the handle, and a zero handle gives an empty
		/// image.
		/// </summary>
		internal void SetHandle([Elrevia.Vcl.THandle] System.IntPtr Value)
		{
			Elrevia.Vcl.TBitmapImage Image = default(Elrevia.Vcl.TBitmapImage);
			tagDIBSECTION DIB = default(tagDIBSECTION);
			Image = this.FImage;
			if (Image.FHandle != Value)
			{
				this.FreeContext();
				if (! Value.Equals((System.IntPtr) (0)))
				{
					Elrevia.Vcl.Units.Windows.GetObject(Value, System.Runtime.InteropServices.Marshal.SizeOf(DIB.GetType()), out DIB);
				}
				System.IntPtr NewPalette = default(System.IntPtr);
				// A sole owner moves its palette into the new image and clears it from the old
				// one. A shared image keeps its palette, so the new image gets a copy, except for
				// the stock system palette.
				if (Image.FRefCount == 1)
				{
					NewPalette = Image.FPalette;
					Image.FPalette = System.IntPtr.Zero;
				}
				else
				{
					if (Image.FPalette == Elrevia.Vcl.Units.Graphics.SystemPalette16.Handle)
					{
						NewPalette = Elrevia.Vcl.Units.Graphics.SystemPalette16.Handle;
					}
					else
					{
						NewPalette = Elrevia.Vcl.Units.Graphics.CopyPalette(Image.FPalette);
					}
				}
				try
				{
					NewImage(Value, NewPalette, DIB, null, null);
				}
				catch (System.Exception E)
				{
					Elrevia.Delphi.Units.System.CurrentException = E;
					Elrevia.Vcl.Units.Graphics.InternalDeletePalette(NewPalette);
					throw;
				}
				
				this.Changed(this);
			}
		}
		
		/// <summary>
		/// Converts the image between a device-dependent bitmap and a DIB section. When no handle
		/// exists yet, only the preference is recorded in biSize, which is what GetHandleType reads
		/// back.
		/// </summary>
		internal virtual void SetHandleType(Elrevia.Vcl.TBitmapHandleType Value)
		{
			tagDIBSECTION DIB = default(tagDIBSECTION);
			if (! Value.Equals(GetHandleType()))
			{
				Elrevia.Vcl.TBitmapImage Image = this.FImage;
				if (Image.FHandle.Equals((System.IntPtr) (0)) && Image.FDIBHandle.Equals((System.IntPtr) (0)))
				{
					if (Value == Elrevia.Vcl.TBitmapHandleType.bmDDB)
					{
						Image.FDIB.dsBmih.biSize = 0;
					}
					else
					{
						unsafe
						{
							// A non-zero biSize equal to the header size marks the empty bitmap as
							// preferring bmDIB.
							Image.FDIB.dsBmih.biSize = (uint) (sizeof(tagBITMAPINFOHEADER));
						}
					}
				}
				else
				{
					System.IntPtr NewPalette = default(System.IntPtr);
					System.IntPtr Handle = default(System.IntPtr);
					switch (Value)
					{
						case Elrevia.Vcl.TBitmapHandleType.bmDIB: 
						{
							if (Image.FDIBHandle.Equals((System.IntPtr) (0)) == false && Image.FDIBHandle == Image.FHandle)
							{
								return;
							}
							// DIBNeeded makes sure a DIB section exists. A sole owner then moves
							// that DIB handle and its palette out of the image and into a new
							// image where it is the main handle. A shared image is copied instead,
							// so other bitmaps keep their handles.
							this.FreeContext();
							this.PaletteNeeded();
							this.DIBNeeded();
							if (Image.FRefCount == 1)
							{
								Handle = Image.FDIBHandle;
								Image.FDIBHandle = System.IntPtr.Zero;
								NewPalette = Image.FPalette;
								Image.FPalette = System.IntPtr.Zero;
								NewImage(Handle, NewPalette, Image.FDIB, Image.FImageFormat, null);
							}
							else
							{
								CopyImage(Image.FDIBHandle, Image.FPalette, Image.FDIB);
							}
						}
							break;
						
						default: 
						{
							if (Image.FHandle.Equals((System.IntPtr) (0)) == false && Image.FHandle != Image.FDIBHandle)
							{
								return;
							}
							this.FreeContext();
							this.PaletteNeeded();
							DIB = Image.FDIB;
							DIB.UnshareBitfields();
							// biSize 0 makes CopyBitmap produce a device-dependent bitmap from the
							// DIB section.
							DIB.dsBmih.biSize = 0;
							bool KeepPalette = Image.FRefCount == 1;
							if (KeepPalette)
							{
								NewPalette = Image.FPalette;
							}
							else
							{
								NewPalette = Elrevia.Vcl.Units.Graphics.CopyPalette(Image.FPalette);
							}
							Handle = Elrevia.Vcl.Units.Graphics.CopyBitmap(Image.FDIBHandle, Image.FPalette, NewPalette, ref DIB, null);
							// A sole owner keeps its palette and simply stores the new handle
							// beside the DIB handle, so FHandle then differs from FDIBHandle and
							// GetHandleType reports bmDDB. A shared image gets a whole new image
							// with a copied palette.
							if (KeepPalette)
							{
								Image.FHandle = Handle;
							}
							else
							{
								NewImage(Handle, NewPalette, DIB, Image.FImageFormat, null);
							}
						}
							break;
					}
					this.Changed(this);
				}
			}
		}
		
		/// <summary>
		/// Stores Value as the mask and marks it valid, so MaskHandleNeeded keeps it until the next
		/// Changed call clears FMaskBitsValid.
		/// </summary>
		internal void SetMaskHandle([Elrevia.Vcl.THandle] System.IntPtr Value)
		{
			Elrevia.Vcl.TBitmapImage Image = this.FImage;
			if (Image.FMaskHandle != Value)
			{
				Image.FMaskHandle = Value;
				this.FMaskValid = true;
				this.FMaskBitsValid = true;
			}
		}
		
		/// <summary>
		/// clDefault switches to auto mode and any other colour switches to fixed mode. The mask is
		/// stored in the image, so a shared image is copied first, and the mask built for the new
		/// colour then belongs to this bitmap alone.
		/// </summary>
		internal void SetTransparentColor(Elrevia.Vcl.TColor Value)
		{
			if (Value != this.FTransparentColor)
			{
				if (Value.Equals(TColor.clDefault))
				{
					this.FTransparentMode = Elrevia.Vcl.TTransparentMode.tmAuto;
				}
				else
				{
					this.FTransparentMode = Elrevia.Vcl.TTransparentMode.tmFixed;
				}
				this.FTransparentColor = Value;
				if (this.FImage.FRefCount > 1)
				{
					Elrevia.Vcl.TBitmapImage Image = this.FImage;
					this.HandleNeeded();
					this.CopyImage(Image.FHandle, Image.FPalette, Image.FDIB);
				}
				this.Changed(this);
			}
		}
		
		/// <summary>
		/// Switching to auto stores clDefault. Switching to fixed stores the colour auto mode would
		/// pick now, so the transparent colour stays the same through the switch.
		/// </summary>
		internal void SetTransparentMode(Elrevia.Vcl.TTransparentMode Value)
		{
			if (! Value.Equals(this.FTransparentMode))
			{
				if (Value == Elrevia.Vcl.TTransparentMode.tmAuto)
				{
					this.SetTransparentColor(TColor.clDefault);
				}
				else
				{
					this.SetTransparentColor(this.GetTransparentColor());
				}
			}
		}
		
		/// <summary>
		/// Only a fixed colour is written out; auto mode is rebuilt from the pixels when loaded.
		/// </summary>
		internal bool TransparentColorStored()
		{
			bool result = default(bool);
			result = this.FTransparentMode == Elrevia.Vcl.TTransparentMode.tmFixed;
			return result;
		}
		
		/// <summary>
		/// Writes the encoded image, with a 4-byte length first when WriteSize is true. Bytes kept
		/// from loading are written back unchanged. Otherwise the DIB section is encoded in its
		/// recorded format, or as BMP when none is set.
		/// </summary>
		internal void WriteStream(TStream Stream, bool WriteSize)
		{
			Elrevia.Vcl.TMemoryStream Buffer = default(Elrevia.Vcl.TMemoryStream);
			uint Size = default(uint);
			if (this.FImage.FSaveStream != null)
			{
				Size = (uint) (this.FImage.FSaveStream.Size);
				if (WriteSize)
				{
					Stream.WriteBuffer(Size, 4);
				}
				Stream.Write(this.FImage.FSaveStream.Memory, (int) (this.FImage.FSaveStream.Size));
			}
			else
			{
				// When there is still no DIB handle after DIBNeeded, nothing is written at all,
				// not even the length.
				this.DIBNeeded();
				if (this.FImage.FDIBHandle.Equals((System.IntPtr) (0)) == false)
				{
					System.Drawing.Image Graphic = Elrevia.Vcl.Units.Windows.FromHbitmap(this.FImage.FDIBHandle);
					System.Drawing.Imaging.ImageFormat Format = default(System.Drawing.Imaging.ImageFormat);
					if (this.FImage.FImageFormat == null)
					{
						Format = System.Drawing.Imaging.ImageFormat.Bmp;
					}
					else
					{
						Format = this.FImage.FImageFormat;
					}
					// The length must be known before the data is written, so the image is encoded
					// into a memory buffer first. Without a length it is encoded straight into
					// Stream.
					if (WriteSize)
					{
						Buffer =  new Elrevia.Vcl.TMemoryStream();
						Graphic.Save(Buffer, Format);
						Size = (uint) (Buffer.Size);
						Stream.WriteBuffer(Size, 4);
						Stream.Write(Buffer.Memory, (int) (Buffer.Size));
					}
					else
					{
						Graphic.Save(Stream, Format);
					}
					Graphic.Dispose();
				}
			}
		}
		
		internal System.Drawing.Imaging.ImageFormat GetImageFormat()
		{
			System.Drawing.Imaging.ImageFormat result = default(System.Drawing.Imaging.ImageFormat);
			result = this.FImage.FImageFormat;
			return result;
		}
		
		/// <summary>
		/// Returns a pointer to the pixel memory of a row, counted from the top, that the caller
		/// may write through.
		/// </summary>
		internal unsafe System.IntPtr GetScanline(int Row)
		{
			System.IntPtr result = default(System.IntPtr);
			// Changing runs before the pointer is returned, so a shared image is copied and the
			// save stream is dropped. Otherwise writes through the pointer would reach other
			// bitmaps or a stale saved copy. A dormant image is decoded from that stream first,
			// as GetHandle does, or dropping the stream would lose it.
			this.HandleNeeded();
			this.Changing(this);
			fixed (tagBITMAP* Bm = &this.FImage.FDIB.dsBm)
			{
				if (Row < 0 || Row >= (*Bm).bmHeight)
				{
					// Rows outside 0 to height-1 are rejected before any pointer is worked out.
					Elrevia.Vcl.Units.Graphics.InvalidOperation(Elrevia.Delphi.Units.System.LoadResString(typeof(Elrevia.Vcl.Units.Consts), "Elrevia.Vcl.Consts:SScanLine"));
				}
				// DIBNeeded makes sure bmBits points at DIB section memory, and GdiFlush finishes
				// pending GDI drawing so the bytes read are current.
				this.DIBNeeded();
				Elrevia.Vcl.Units.Windows.GdiFlush();
				// Rows are counted from the top for callers. A bottom-up DIB (positive biHeight)
				// stores them the other way, so the row is flipped. For example, with a height of
				// 100, row 0 maps to stored row 99 and row 99 maps to stored row 0.
				if (this.FImage.FDIB.dsBmih.biHeight > 0)
				{
					Row = ((*Bm).bmHeight - Row) - 1;
				}
				// Each stored row takes BytesPerScanline bytes, with rows padded to 32 bits. For
				// example, a 10-pixel row at 24 bits needs 30 bytes and takes 32, so row 3 starts
				// 96 bytes after bmBits.
				result = new System.IntPtr(((long) ((*Bm).bmBits) + Row * Elrevia.Vcl.Units.Graphics.BytesPerScanline((*Bm).bmWidth, (*Bm).bmBitsPixel, 32)));
			}
			return result;
		}
		
		/// <summary>
		/// Decodes the image with System.Drawing, turns it into a GDI handle, palette and DIB
		/// description, and remembers the decoded format.
		/// </summary>
		internal void ReadDIB(TStream Stream, uint ImageSize)
		{
			System.Drawing.Bitmap Graphic = default(System.Drawing.Bitmap);
			Elrevia.Vcl.TMemoryStream ImageData = default(Elrevia.Vcl.TMemoryStream);
			System.Drawing.Imaging.ImageFormat Format = default(System.Drawing.Imaging.ImageFormat);
			System.IntPtr Handle = default(System.IntPtr), Palette = default(System.IntPtr);
			tagDIBSECTION DIB = default(tagDIBSECTION);
			Graphic = System.Drawing.Image.FromStream(Stream) as System.Drawing.Bitmap;
			InternalLoadFromBitmap(Graphic, ref Handle, ref Palette, ref DIB);
			Format = Graphic.RawFormat;
			Graphic.Dispose();

			ImageData =  new Elrevia.Vcl.TMemoryStream();
			
			// Takes the encoded bytes again from the end of the stream and keeps them as the save
			// stream, so WriteStream can write the same bytes back without encoding again. This
			// needs the image to take up the last ImageSize bytes, which ReadStream arranges.
			Stream.Position = (Stream.Size - (long) (ImageSize));
			ImageData.SetSize((long) (ImageSize));
			ImageData.CopyFrom(Stream, (long) (ImageSize));
			NewImage(Handle, Palette, DIB, Format, ImageData);
			this.Changed(this);
		}
		
		/// <summary>
		/// A new format drops the saved bytes, so the next save encodes the pixels in Value instead
		/// of repeating the old encoding. Object.Equals treats two nulls as equal.
		/// </summary>
		internal void SetImageFormat(System.Drawing.Imaging.ImageFormat Value)
		{
			Elrevia.Vcl.TBitmapImage Image = this.FImage;
			if (! System.Object.Equals(Value, Image.FImageFormat))
			{
				Image.FImageFormat = Value;
				System.Object SaveStream = this.FImage.FSaveStream;
				Elrevia.Vcl.Units.SysUtils.FreeAndNil(ref SaveStream);
				this.FImage.FSaveStream = SaveStream as Elrevia.Vcl.TMemoryStream;
			}
		}
		
		/// <summary>
		/// Any change makes the cached mask stale before listeners are told.
		/// </summary>
		protected internal override void Changed(System.Object Sender)
		{
			this.FMaskBitsValid = false;
			base.Changed(Sender);
		}
		
		/// <summary>
		/// Stretches the whole bitmap into Rect on ACanvas, through the transparency mask when
		/// Transparent is set.
		/// </summary>
		protected internal override void Draw(Elrevia.Vcl.TCanvas ACanvas, [In] Elrevia.Vcl.TRect Rect)
		{
			Elrevia.Vcl.TBitmapImage Image = this.FImage;
			ACanvas.RequiredState(Elrevia.Vcl.TCanvasState.csHandleValid | Elrevia.Vcl.TCanvasState.csFontValid | Elrevia.Vcl.TCanvasState.csPenValid | Elrevia.Vcl.TCanvasState.csBrushValid);
			this.PaletteNeeded();
			bool OldPal = false;
			System.IntPtr APalette = System.IntPtr.Zero;
			// The image palette is selected into the target as a background palette and realized.
			// The previous palette is put back in the finally block below.
			if (Image.FPalette.Equals((System.IntPtr) (0)) == false)
			{
				APalette = Elrevia.Vcl.Units.Windows.SelectPalette(ACanvas.FHandle, Image.FPalette, (LongBool) (-1));
				Elrevia.Vcl.Units.Windows.RealizePalette(ACanvas.FHandle);
				OldPal = true;
			}
			// ScreenDepth multiplies two device capabilities of the target and is compared with
			// the bitmap's bits per pixel times planes. For example, a target of 8 against a
			// 24-bit image gives 8 > 8 false and 8 >= 24 false, so the first stretch mode is used;
			// a 32-bit target takes the other branch.
			int ScreenDepth = Elrevia.Vcl.Units.Windows.GetDeviceCaps(ACanvas.FHandle, 12) * Elrevia.Vcl.Units.Windows.GetDeviceCaps(ACanvas.FHandle, 14);
			bool StretchBltMode = ! (ScreenDepth > 8 || ScreenDepth >= (Image.FDIB.dsBm.bmBitsPixel * Image.FDIB.dsBm.bmPlanes));
			if (StretchBltMode)
			{
				Elrevia.Vcl.TPoint BrushOrigin;
				// The brush origin is read before the stretch mode is set and written back
				// afterwards, because the mode change can move it.
				Elrevia.Vcl.Units.Windows.GetBrushOrgEx(ACanvas.FHandle, out BrushOrigin);
				Elrevia.Vcl.Units.Windows.SetStretchBltMode(ACanvas.FHandle, 4);
				Elrevia.Vcl.Units.Windows.SetBrushOrgEx(ACanvas.FHandle, BrushOrigin.X, BrushOrigin.Y, out BrushOrigin);
			}
			else
			{
				if (this.Monochrome == false)
				{
					Elrevia.Vcl.Units.Windows.SetStretchBltMode(ACanvas.Handle, 3);
				}
			}
			try
			{
				if (this.Transparent)
				{
					this.MaskHandleNeeded();
				}
				// The bitmap's own canvas is the source DC for both blit paths, so it must have a
				// valid handle.
				this.Canvas.RequiredState(Elrevia.Vcl.TCanvasState.csHandleValid | Elrevia.Vcl.TCanvasState.csFontValid | Elrevia.Vcl.TCanvasState.csPenValid | Elrevia.Vcl.TCanvasState.csBrushValid);
				if (this.Transparent)
				{
					System.IntPtr MaskDC = System.IntPtr.Zero;
					System.IntPtr OldBitmap = System.IntPtr.Zero;
					try
					{
						// A screen-compatible DC holds the mask during the transparent blit. The
						// finally block selects the old bitmap back and deletes the DC even when
						// the blit fails.
						MaskDC = new System.IntPtr((int) (Elrevia.Vcl.Units.Graphics.GDICheck((int) (Elrevia.Vcl.Units.Windows.CreateCompatibleDC(System.IntPtr.Zero)))));
						OldBitmap = Elrevia.Vcl.Units.Windows.SelectObject(MaskDC, Image.FMaskHandle);
						Elrevia.Vcl.Units.Graphics.TransparentStretchBlt(ACanvas.FHandle, Rect.Left, Rect.Top, Rect.Right - Rect.Left, Rect.Bottom - Rect.Top, Canvas.FHandle, 0, 0, Image.FDIB.dsBm.bmWidth, Image.FDIB.dsBm.bmHeight, MaskDC, 0, 0);
					}
					finally
					{
						if (! OldBitmap.Equals((System.IntPtr) (0)))
						{
							Elrevia.Vcl.Units.Windows.SelectObject(MaskDC, OldBitmap);
						}
						if (! MaskDC.Equals((System.IntPtr) (0)))
						{
							Elrevia.Vcl.Units.Windows.DeleteDC(MaskDC);
						}
					}
					
				}
				else
				{
					Elrevia.Vcl.Units.Windows.StretchBlt(ACanvas.FHandle, Rect.Left, Rect.Top, Rect.Right - Rect.Left, Rect.Bottom - Rect.Top, Canvas.FHandle, 0, 0, Image.FDIB.dsBm.bmWidth, Image.FDIB.dsBm.bmHeight, (uint) (ACanvas.CopyMode));
				}
			}
			finally
			{
				if (OldPal)
				{
					Elrevia.Vcl.Units.Windows.SelectPalette(ACanvas.FHandle, APalette, (LongBool) (-1));
				}
			}
		}
		
		/// <summary>
		/// A dormant image, with only saved bytes, counts as not empty.
		/// </summary>
		protected internal override bool GetEmpty()
		{
			bool result = default(bool);
			Elrevia.Vcl.TBitmapImage Image = this.FImage;
			if (! Image.FHandle.Equals((System.IntPtr) (0)) || ! Image.FDIBHandle.Equals((System.IntPtr) (0)) || Image.FSaveStream != null)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
		
		protected internal override int GetHeight()
		{
			int result = default(int);
			// Top-down DIBs record a negative height, so the absolute value is reported.
			result = System.Math.Abs(this.FImage.FDIB.dsBm.bmHeight);
			return result;
		}
		
		[return: Elrevia.Vcl.THandle]
		protected internal override System.IntPtr GetPalette()
		{
			System.IntPtr result = default(System.IntPtr);
			this.PaletteNeeded();
			result = this.FImage.FPalette;
			return result;
		}
		
		protected internal override int GetWidth()
		{
			int result = default(int);
			result = this.FImage.FDIB.dsBm.bmWidth;
			return result;
		}
		
		/// <summary>
		/// Restores a dormant image by reading its saved bytes back through LoadFromStream.
		/// OnChange is switched off meanwhile, because the content does not change, and is put back
		/// in the finally block. Afterwards a missing FHandle is set to the DIB handle, which marks
		/// the image as DIB-backed.
		/// </summary>
		protected internal void HandleNeeded()
		{
			Elrevia.Vcl.TBitmapImage Image = default(Elrevia.Vcl.TBitmapImage);
			if (this.FImage.FHandle.Equals((System.IntPtr) (0)) && this.FImage.FDIBHandle.Equals((System.IntPtr) (0)) && this.FImage.FSaveStream != null)
			{
				this.FImage.FSaveStream.Position = 0;
				Elrevia.Vcl.TNotifyEvent SaveOnChange = this.get_OnChange();
				try
				{
					this.set_OnChange(null);
					this.LoadFromStream(this.FImage.FSaveStream);
				}
				finally
				{
					this.set_OnChange(SaveOnChange);
				}
			}
			Image = this.FImage;
			if (Image.FHandle.Equals((System.IntPtr) (0)))
			{
				Image.FHandle = Image.FDIBHandle;
			}
		}
		
		/// <summary>
		/// Rebuilds the mask when it was never made or the image changed since. The old mask is
		/// deselected and deleted first, and a new one is made from the current transparent colour.
		/// </summary>
		protected internal void MaskHandleNeeded()
		{
			if (! this.FMaskValid || ! this.FMaskBitsValid)
			{
				Elrevia.Vcl.TBitmapImage OldImage = this.FImage;
				if (OldImage.FMaskHandle.Equals((System.IntPtr) (0)) == false)
				{
					Elrevia.Vcl.Units.Graphics.DeselectBitmap(OldImage.FMaskHandle);
					Elrevia.Vcl.Units.Windows.DeleteObject(OldImage.FMaskHandle);
					OldImage.FMaskHandle = System.IntPtr.Zero;
				}
				this.FreeContext();
				this.HandleNeeded();
				// FImage is read again because HandleNeeded may have put a new image in place.
				Elrevia.Vcl.TBitmapImage MaskImage = this.FImage;
				MaskImage.FMaskHandle = Elrevia.Vcl.Units.Graphics.CopyBitmapAsMask(MaskImage.FHandle, MaskImage.FPalette, (uint) (this.GetTransparentColor()));
				this.FMaskValid = true;
				this.FMaskBitsValid = true;
			}
		}
		
		/// <summary>
		/// Builds a palette only when palettes are not ignored, no palette exists yet, and a DIB
		/// section exists.
		/// </summary>
		protected internal void PaletteNeeded()
		{
			Elrevia.Vcl.TBitmapImage Image = this.FImage;
			if (this.FIgnorePalette || ! Image.FPalette.Equals((System.IntPtr) (0)) || Image.FDIBHandle.Equals((System.IntPtr) (0)))
			{
			}
			else
			{
				// The DIB is deselected from any DC before its colour table is read.
				if (Image.FHandle == Image.FDIBHandle)
				{
					Elrevia.Vcl.Units.Graphics.DeselectBitmap(Image.FDIBHandle);
				}
				System.IntPtr DIBHandle = Image.FDIBHandle;
				uint[] ColorTable = new uint[0];
				// Up to 1 << biBitCount entries are read: 256 for 8 bits and 2 for 1 bit.
				Image.FPalette = Elrevia.Vcl.Units.Graphics.PaletteFromDIBColorTable(DIBHandle, ColorTable, 1 << Image.FDIB.dsBmih.biBitCount);
				if (! Image.FPalette.Equals((System.IntPtr) (0)))
				{
				}
				else
				{
					// With no colour table, a halftone palette is made when the screen depth is
					// below the bitmap depth or the image already uses halftone. For example, an
					// 8-bit screen with a 24-bit image uses halftone, while a 32-bit screen with
					// it gets no palette.
					System.IntPtr ScreenDC = new System.IntPtr((int) (Elrevia.Vcl.Units.Graphics.GDICheck((int) (Elrevia.Vcl.Units.Windows.GetDC(System.IntPtr.Zero)))));
					if (! Image.FHalftone && Elrevia.Vcl.Units.Windows.GetDeviceCaps(ScreenDC, 12) * Elrevia.Vcl.Units.Windows.GetDeviceCaps(ScreenDC, 14) >= ((Image.FDIB.dsBm.bmBitsPixel) * (Image.FDIB.dsBm.bmPlanes)))
					{
						Image.FHalftone = false;
					}
					else
					{
						Image.FHalftone = true;
					}
					if (Image.FHalftone)
					{
						Image.FPalette = Elrevia.Vcl.Units.Windows.CreateHalftonePalette(ScreenDC);
					}
					Elrevia.Vcl.Units.Windows.ReleaseDC(System.IntPtr.Zero, ScreenDC);
					if (Image.FPalette.Equals((System.IntPtr) (0)))
					{
						// Once no palette could be made, palettes are ignored, so later calls skip
						// this work.
						this.IgnorePalette = true;
					}
				}
			}
		}
		
		/// <summary>
		/// Reads the 4-byte length that WriteData writes, then that many bytes of image.
		/// </summary>
		protected internal override void ReadData(TStream Stream)
		{
			int ImageSize = default(int);
			Stream.Read(ref ImageSize, 4);
			this.ReadStream(Stream, ImageSize);
		}
		
		protected internal override void SetHeight(int Value)
		{
			this.SetSize(this.FImage.FDIB.dsBm.bmWidth, Value);
		}
		
		/// <summary>
		/// Installs Value as the palette. When Value is zero and this bitmap is the sole owner, the
		/// palette is just deleted. Otherwise the pixels are copied and remapped to Value, and
		/// Value itself, not a copy of it, goes into the new image.
		/// </summary>
		protected internal override void SetPalette([Elrevia.Vcl.THandle] System.IntPtr Value)
		{
			tagDIBSECTION DIB = default(tagDIBSECTION);
			if (this.FImage.FPalette != Value)
			{
				Elrevia.Vcl.TBitmapImage Image = this.FImage;
				if (Value.Equals((System.IntPtr) (0)) && Image.FRefCount == 1)
				{
					Elrevia.Vcl.Units.Graphics.InternalDeletePalette(Image.FPalette);
					Image.FPalette = System.IntPtr.Zero;
				}
				else
				{
					this.FreeContext();
					this.HandleNeeded();
					DIB = Image.FDIB;
					DIB.UnshareBitfields();
					System.IntPtr Handle = Elrevia.Vcl.Units.Graphics.CopyBitmap(Image.FHandle, Image.FPalette, Value, ref DIB, null);
					try
					{
						NewImage(Handle, Value, DIB, null, null);
					}
					catch (System.Exception E)
					{
						// If NewImage fails, the remapped bitmap is deleted before rethrowing.
						Elrevia.Delphi.Units.System.CurrentException = E;
						Elrevia.Vcl.Units.Windows.DeleteObject(Handle);
						throw;
					}
					
				}
				// The DIB colour table is brought into line with the new palette before listeners
				// are told.
				Elrevia.Vcl.Units.Graphics.UpdateDIBColorTable(this.FImage.FDIBHandle, Value, this.FImage.FDIB);
				this.PaletteModified = true;
				this.Changed(this);
			}
		}
		
		protected internal override void SetWidth(int Value)
		{
			this.SetSize(Value, this.FImage.FDIB.dsBm.bmHeight);
		}
		
		protected internal override void WriteData(TStream Stream)
		{
			this.WriteStream(Stream, true);
		}
		
		/// <summary>
		/// Starts in auto transparency with a fresh image referenced once by this bitmap. When
		/// DDBsOnly is set, the empty image is marked to prefer device-dependent handles.
		/// </summary>
		public TBitmap() : base()
		{
			this.FTransparentColor = TColor.clDefault;
			this.FImage =  new Elrevia.Vcl.TBitmapImage();
			this.FImage.Reference();
			if (Elrevia.Vcl.Units.Graphics.DDBsOnly)
			{
				this.HandleType = Elrevia.Vcl.TBitmapHandleType.bmDDB;
			}
		}
		
		/// <summary>
		/// Runs only once. It gives up this bitmap's reference to the shared image, so other
		/// bitmaps sharing it keep their data.
		/// </summary>
		public virtual void Dispose()
		{
			if (! this.Disposed_)
			{
				this.FreeContext();
				this.FImage.Release();
				this.FCanvas.Free();
				this.Disposed_ = true;
			}
		}
		
		/// <summary>
		/// Another TBitmap is shared rather than copied, and the later Changing call makes the
		/// copy. A null source clears the image. A System.Drawing.Bitmap is converted, and other
		/// sources go to TGraphic.Assign.
		/// </summary>
		public override void Assign(System.MarshalByRefObject Source)
		{
			tagDIBSECTION DIB = default(tagDIBSECTION);
			System.IntPtr Handle = default(System.IntPtr), Palette = default(System.IntPtr);
			if (Source == null || Source is TBitmap)
			{
				this.FreeContext();
				lock (Elrevia.Vcl.Units.Graphics.BitmapImageLock)
				{
					if (Source != null)
					{
						((Elrevia.Vcl.TBitmap) Source).FImage.Reference();
						this.FImage.Release();
						this.FImage = ((Elrevia.Vcl.TBitmap) Source).FImage;
						this.FTransparent = ((Elrevia.Vcl.TBitmap) Source).FTransparent;
						this.FTransparentColor = ((Elrevia.Vcl.TBitmap) Source).FTransparentColor;
						this.FTransparentMode = ((Elrevia.Vcl.TBitmap) Source).FTransparentMode;
					}
					else
					{
						NewImage(System.IntPtr.Zero, System.IntPtr.Zero, DIB, null, null);
					}
				}
				// Reading Palette can build a palette through PaletteNeeded, so PaletteModified
				// reflects the palette as it is after the assignment.
				this.PaletteModified = ! this.Palette.Equals((System.IntPtr) (0));
				this.Changed(this);
			}
			else
			{
				if (Source is System.Drawing.Bitmap)
				{
					this.FreeContext();
					InternalLoadFromBitmap(Source as System.Drawing.Bitmap, ref Handle, ref Palette, ref DIB);
					NewImage(Handle, Palette, DIB, (Source as System.Drawing.Bitmap).RawFormat, null);
					this.PaletteModified = ! this.Palette.Equals((System.IntPtr) (0));
					this.Changed(this);
				}
				else
				{
					base.Assign(Source);
				}
			}
		}
		
		/// <summary>
		/// Turns the image into encoded bytes and frees its handles and canvas. The DIB description
		/// is kept with bmBits cleared, so the size and format still report, and HandleNeeded
		/// restores the pixels when they are next needed.
		/// </summary>
		public void Dormant()
		{
			Elrevia.Vcl.TMemoryStream Stream = new Elrevia.Vcl.TMemoryStream();
			SaveToStream(Stream);
			Stream.Size = Stream.Size;
			tagDIBSECTION DIB = this.FImage.FDIB;
			DIB.UnshareBitfields();
			DIB.dsBm.bmBits = System.IntPtr.Zero;
			this.FreeContext();
			System.Object OldCanvas = this.FCanvas;
			Elrevia.Vcl.Units.SysUtils.FreeAndNil(ref OldCanvas);
			FCanvas = OldCanvas as Elrevia.Vcl.TCanvas;
			NewImage(System.IntPtr.Zero, System.IntPtr.Zero, DIB, this.FImage.FImageFormat, Stream);
		}
		
		/// <summary>
		/// A shared image is copied so this bitmap owns one, without a halftone palette. A sole
		/// owner holding both a device-dependent handle and a separate DIB section deletes the DIB
		/// section, and a failed delete raises a GDI error.
		/// </summary>
		public void FreeImage()
		{
			Elrevia.Vcl.TBitmapImage Image = this.FImage;
			if (Image.FRefCount > 1)
			{
				this.HandleNeeded();
				System.IntPtr APalette = default(System.IntPtr);
				if (Image.FHalftone)
				{
					APalette = System.IntPtr.Zero;
				}
				else
				{
					APalette = Image.FPalette;
				}
				this.CopyImage(Image.FHandle, APalette, Image.FDIB);
			}
			else
			{
				if (Image.FHandle.Equals((System.IntPtr) (0)) == false && Image.FHandle != Image.FDIBHandle)
				{
					if (! Image.FDIBHandle.Equals((System.IntPtr) (0)) && (int) Elrevia.Vcl.Units.Windows.DeleteObject(Image.FDIBHandle) == 0)
					{
						Elrevia.Vcl.Units.Graphics.GDIError();
					}
					Image.FDIBHandle = System.IntPtr.Zero;
					Image.FDIB.dsBm.bmBits = System.IntPtr.Zero;
				}
			}
		}
		
		/// <summary>
		/// True only when a main handle exists. A dormant image, or one with only a DIB handle that
		/// HandleNeeded has not yet promoted, reports false.
		/// </summary>
		public bool HandleAllocated()
		{
			bool result = default(bool);
			if (this.FImage == null || this.FImage.FHandle.Equals((System.IntPtr) (0)))
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
		
		[UIPermissionAttribute(SecurityAction.LinkDemand, Clipboard = UIPermissionClipboard.AllClipboard)]
		public override void LoadFromClipboardFormat(ushort AFormat, [Elrevia.Vcl.THandle] System.IntPtr AData, [Elrevia.Vcl.THandle] System.IntPtr APalette)
		{
			tagDIBSECTION DIB = default(tagDIBSECTION);
 		// Only clipboard format 2 with a non-zero handle is accepted; anything else raises an
 		// invalid-graphic error.
 		if (AFormat != 2 || AData.Equals((System.IntPtr) (0)))
			{
				Elrevia.Vcl.Units.Graphics.InvalidGraphic(Elrevia.Delphi.Units.System.LoadResString(typeof(Elrevia.Vcl.Units.Consts), "Elrevia.Vcl.Consts:SUnknownClipboardFormat"));
			}
			this.FreeContext();
			Elrevia.Vcl.Units.Windows.GetObject(AData, System.Runtime.InteropServices.Marshal.SizeOf(DIB.GetType()), out DIB);
			// A handle without pixel memory is a device-dependent bitmap, so biSize is cleared to
			// keep that kind. The clipboard's bitmap and palette are copied rather than adopted.
			if (DIB.dsBm.bmBits == System.IntPtr.Zero)
			{
				DIB.dsBmih.biSize = 0;
			}
			CopyImage(AData, APalette, DIB);
			this.PaletteModified = ! this.Palette.Equals((System.IntPtr) (0));
			this.Changed(this);
		}
		
		/// <summary>
		/// Reads from the current position to the end of the stream.
		/// </summary>
		public override void LoadFromStream(TStream Stream)
		{
			this.ReadStream(Stream, (int) (Stream.Size - Stream.Position));
		}
		
		/// <summary>
		/// Replaces the image with a mask made by matching TransparentColor. The palette is copied
		/// unless it is the stock system palette, and on failure the new palette and bitmap are
		/// deleted before rethrowing.
		/// </summary>
		public void Mask(Elrevia.Vcl.TColor TransparentColor)
		{
			System.IntPtr Copy = System.IntPtr.Zero, Palette = System.IntPtr.Zero;
			tagDIBSECTION DIB = default(tagDIBSECTION);
			try
			{
				this.FreeContext();
				this.HandleNeeded();
				Copy = Elrevia.Vcl.Units.Graphics.CopyBitmapAsMask(this.FImage.FHandle, this.FImage.FPalette, (uint) (Elrevia.Vcl.Units.Graphics.ColorToRGB(TransparentColor)));
				Elrevia.Vcl.Units.Windows.GetObject(Copy, System.Runtime.InteropServices.Marshal.SizeOf(DIB.GetType()), out DIB);
				if (this.FImage.FPalette == Elrevia.Vcl.Units.Graphics.SystemPalette16.Handle)
				{
					Palette = this.FImage.FPalette;
				}
				else
				{
					Palette = Elrevia.Vcl.Units.Graphics.CopyPalette(this.FImage.FPalette);
				}
				NewImage(Copy, Palette, DIB, null, null);
			}
			catch (System.Exception E)
			{
				Elrevia.Delphi.Units.System.CurrentException = E;
				Elrevia.Vcl.Units.Graphics.InternalDeletePalette(Palette);
				if (! Copy.Equals((System.IntPtr) (0)))
				{
					Elrevia.Vcl.Units.Windows.DeleteObject(Copy);
				}
				throw;
			}
			
			this.Changed(this);
		}
		
		/// <summary>
		/// Gives the caller the main handle and removes it from the image. Changing runs first, so
		/// a shared image is copied and other bitmaps keep theirs. When that handle was the DIB
		/// section, the DIB fields are cleared too, so the image no longer refers to it.
		/// </summary>
		[return: Elrevia.Vcl.THandle]
		public System.IntPtr ReleaseHandle()
		{
			System.IntPtr result = default(System.IntPtr);
			this.FreeContext();
			this.HandleNeeded();
			this.Changing(this);
			Elrevia.Vcl.TBitmapImage Image = this.FImage;
			result = Image.FHandle;
			if (Image.FHandle == Image.FDIBHandle)
			{
				Image.FDIBHandle = System.IntPtr.Zero;
				Image.FDIB.dsBm.bmBits = System.IntPtr.Zero;
			}
			Image.FHandle = System.IntPtr.Zero;
			return result;
		}
		
		/// <summary>
		/// Makes sure the mask exists, then hands it to the caller and clears it from the image.
		/// </summary>
		[return: Elrevia.Vcl.THandle]
		public System.IntPtr ReleaseMaskHandle()
		{
			System.IntPtr result = default(System.IntPtr);
			result = this.GetMaskHandle();
			this.FImage.FMaskHandle = System.IntPtr.Zero;
			return result;
		}
		
		/// <summary>
		/// Unshares the image, then gives the caller the palette and clears it from the image.
		/// </summary>
		[return: Elrevia.Vcl.THandle]
		public System.IntPtr ReleasePalette()
		{
			System.IntPtr result = default(System.IntPtr);
			this.HandleNeeded();
			this.Changing(this);
			result = this.FImage.FPalette;
			this.FImage.FPalette = System.IntPtr.Zero;
			return result;
		}
		
		/// <summary>
		/// Returns a device-dependent copy of the image as format 2, with a copy of its palette.
		/// With biSize and bmBits cleared, CopyBitmap makes a DDB. If the palette copy fails, the
		/// bitmap copy is deleted.
		/// </summary>
		public override void SaveToClipboardFormat(ref ushort Format, [Elrevia.Vcl.THandle] ref System.IntPtr Data, [Elrevia.Vcl.THandle] ref System.IntPtr APalette)
		{
			Elrevia.Vcl.TBitmapImage Image = default(Elrevia.Vcl.TBitmapImage);
			tagDIBSECTION DIB = default(tagDIBSECTION);
			Format = 2;
			this.HandleNeeded();
			Image = this.FImage;
			DIB = Image.FDIB;
			DIB.UnshareBitfields();
			DIB.dsBmih.biSize = 0;
			DIB.dsBm.bmBits = System.IntPtr.Zero;
			Data = Elrevia.Vcl.Units.Graphics.CopyBitmap(Image.FHandle, Image.FPalette, Image.FPalette, ref DIB, this.FCanvas);
			try
			{
				APalette = Elrevia.Vcl.Units.Graphics.CopyPalette(this.FImage.FPalette);
			}
			catch (System.Exception E)
			{
				Elrevia.Delphi.Units.System.CurrentException = E;
				Elrevia.Vcl.Units.Windows.DeleteObject(Data);
				throw;
			}
			
		}
		
		/// <summary>
		/// Writes only the encoded image, with no length first, which is what LoadFromStream reads
		/// back.
		/// </summary>
		public override void SaveToStream(TStream Stream)
		{
			this.WriteStream(Stream, false);
		}
		
		/// <summary>
		/// Does nothing when the size is unchanged. Otherwise a new bitmap of the new size is built
		/// from the current one through CopyImage. biHeight is set to AHeight as given, so a
		/// positive height gives a bottom-up DIB.
		/// </summary>
		public override void SetSize(int AWidth, int AHeight)
		{
			Elrevia.Vcl.TBitmapImage Image = this.FImage;
			if (Image.FDIB.dsBm.bmWidth != AWidth || Image.FDIB.dsBm.bmHeight != AHeight)
			{
				this.HandleNeeded();
				tagDIBSECTION DIB = Image.FDIB;
				DIB.UnshareBitfields();
				DIB.dsBm.bmWidth = AWidth;
				DIB.dsBm.bmHeight = AHeight;
				DIB.dsBmih.biWidth = AWidth;
				DIB.dsBmih.biHeight = AHeight;
				CopyImage(Image.FHandle, Image.FPalette, DIB);
				this.Changed(this);
			}
		}
		
		public override int GetHashCode()
		{
			// Combines the base hash with the shared image and, when one exists, the canvas.
			int Result = base.GetHashCode() ^ this.FImage.GetHashCode() << 1;
			if (this.FCanvas != null)
			{
				Result = Result ^ this.FCanvas.GetHashCode() << 2;
			}
			return Result;
		}
		
		/// <summary>
		/// Converts a System.Drawing bitmap and keeps its format for later saves. No save stream is
		/// kept, so the next save encodes the pixels again.
		/// </summary>
		public void LoadFromBitmap(System.Drawing.Bitmap Bitmap)
		{
			tagDIBSECTION DIB = default(tagDIBSECTION);
			System.IntPtr Handle = default(System.IntPtr), Palette = default(System.IntPtr);
			InternalLoadFromBitmap(Bitmap, ref Handle, ref Palette, ref DIB);
			NewImage(Handle, Palette, DIB, Bitmap.RawFormat, null);
			this.Changed(this);
		}
		
		public void LoadFromResourceName([In] string ResName, [In] string BaseName, System.Reflection.Assembly ResourceAssembly, [Optional, DefaultParameterValue(null)] System.Globalization.CultureInfo Culture)
		{
			System.Resources.ResourceManager Manager = new System.Resources.ResourceManager(BaseName, ResourceAssembly);
			// Resources that are missing or are not a Bitmap come back as null from the as cast
			// and are passed on to LoadFromBitmap. A null Culture makes ResourceManager use the
			// current UI culture.
			LoadFromBitmap(Manager.GetObject(ResName, Culture) as System.Drawing.Bitmap);
		}
		
		public void LoadFromResourceName([In] string ResName, [In] string BaseName, System.Reflection.Assembly ResourceAssembly, System.Type ResourceSet, [Optional, DefaultParameterValue(null)] System.Globalization.CultureInfo Culture)
		{
			System.Resources.ResourceManager Manager = new System.Resources.ResourceManager(BaseName, ResourceAssembly, ResourceSet);
			LoadFromBitmap(Manager.GetObject(ResName, Culture) as System.Drawing.Bitmap);
		}
		
		public void LoadFromResourceName([In] string ResName, System.Type AType, [Optional, DefaultParameterValue(null)] System.Globalization.CultureInfo Culture)
		{
			System.Resources.ResourceManager Manager = new System.Resources.ResourceManager(AType);
			LoadFromBitmap(Manager.GetObject(ResName, Culture) as System.Drawing.Bitmap);
		}
		
		public void LoadFromResourceName([Elrevia.Vcl.THandle] System.IntPtr Instance, [In] string ResName)
		{
			tagDIBSECTION DIB = default(tagDIBSECTION);
			// Loads a native bitmap resource from the module Instance as a handle and installs it
			// with its DIB description and no palette.
			System.IntPtr Handle = Elrevia.Vcl.Units.Windows.LoadImage(Instance, ResName, 0, 0, 0, 8256);
			Elrevia.Vcl.Units.Windows.GetObject(Handle, System.Runtime.InteropServices.Marshal.SizeOf(DIB.GetType()), out DIB);
			NewImage(Handle, System.IntPtr.Zero, DIB, null, null);
			this.Changed(this);
		}
		
		public void LoadFromResourceID([Elrevia.Vcl.THandle] System.IntPtr Instance, int ResID)
		{
			tagDIBSECTION DIB = default(tagDIBSECTION);
			System.IntPtr Handle = Elrevia.Vcl.Units.Windows.LoadImage(Instance, ResID, 0, 0, 0, 8256);
			Elrevia.Vcl.Units.Windows.GetObject(Handle, System.Runtime.InteropServices.Marshal.SizeOf(DIB.GetType()), out DIB);
			NewImage(Handle, System.IntPtr.Zero, DIB, null, null);
			this.Changed(this);
		}
		
		[System.ComponentModel.Browsable(false)]
		public Elrevia.Vcl.TCanvas Canvas
		{
			get
			{
				TCanvas result = default(Elrevia.Vcl.TCanvas);
				result = this.GetCanvas();
				return result;
			}
		}
		
		/// <summary>
		/// Reading hands out a private, writable handle through GetHandle; writing adopts the
		/// handle through SetHandle.
		/// </summary>
		[System.ComponentModel.Browsable(false), Elrevia.Vcl.THandle]
		public System.IntPtr Handle
		{
			[return: Elrevia.Vcl.THandle]
			get
			{
				System.IntPtr result = default(System.IntPtr);
				result = this.GetHandle();
				return result;
			}
			[param: Elrevia.Vcl.THandle]
			set
			{
				this.SetHandle(value);
			}
		}
		
		[System.ComponentModel.Browsable(false)]
		public Elrevia.Vcl.TBitmapHandleType HandleType
		{
			get
			{
				TBitmapHandleType result = default(Elrevia.Vcl.TBitmapHandleType);
				result = this.GetHandleType();
				return result;
			}
			set
			{
				this.SetHandleType(value);
			}
		}
		
		[System.ComponentModel.Browsable(false)]
		public bool IgnorePalette
		{
			get
			{
				bool result = default(bool);
				result = this.FIgnorePalette;
				return result;
			}
			set
			{
				this.FIgnorePalette = value;
			}
		}
		
		[System.ComponentModel.Browsable(false), Elrevia.Vcl.THandle]
		public System.IntPtr MaskHandle
		{
			[return: Elrevia.Vcl.THandle]
			get
			{
				System.IntPtr result = default(System.IntPtr);
				result = this.GetMaskHandle();
				return result;
			}
			[param: Elrevia.Vcl.THandle]
			set
			{
				this.SetMaskHandle(value);
			}
		}
		
		[System.ComponentModel.Browsable(false)]
		public bool Monochrome
		{
			get
			{
				bool result = default(bool);
				result = this.GetMonochrome();
				return result;
			}
			set
			{
				this.SetMonochrome(value);
			}
		}
		
		[System.ComponentModel.Browsable(false)]
		public Elrevia.Vcl.TPixelFormat PixelFormat
		{
			get
			{
				TPixelFormat result = default(Elrevia.Vcl.TPixelFormat);
				result = this.GetPixelFormat();
				return result;
			}
			set
			{
				this.SetPixelFormat(value);
			}
		}

		/// <summary>
		/// Auto mode returns a colour worked out from the pixels, not clDefault.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public Elrevia.Vcl.TColor get_TransparentColor()
		{
			TColor result = default(Elrevia.Vcl.TColor);
			result = this.GetTransparentColor();
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_TransparentColor(Elrevia.Vcl.TColor Value)
		{
			this.SetTransparentColor(Value);
		}

		public bool stored_TransparentColor()
		{
			bool result = default(bool);
			result = this.TransparentColorStored();
			return result;
		}
		
		[System.ComponentModel.Browsable(false)]
		public Elrevia.Vcl.TTransparentMode TransparentMode
		{
			get
			{
				TTransparentMode result = default(Elrevia.Vcl.TTransparentMode);
				result = this.FTransparentMode;
				return result;
			}
			set
			{
				this.SetTransparentMode(value);
			}
		}
		
		/// <summary>
		/// The ScanLine indexer: each read unshares the image and returns a pointer to the
		/// requested row.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ScanLine"), System.ComponentModel.Browsable(false)]
		public System.IntPtr this[int Row]
		{
			get
			{
				System.IntPtr result = default(System.IntPtr);
				result = this.GetScanline(Row);
				return result;
			}
		}
		
		[System.ComponentModel.Browsable(false)]
		public System.Drawing.Imaging.ImageFormat ImageFormat
		{
			get
			{
				System.Drawing.Imaging.ImageFormat result = default(System.Drawing.Imaging.ImageFormat);
				result = this.GetImageFormat();
				return result;
			}
			set
			{
				this.SetImageFormat(value);
			}
		}
		/// <summary>
		/// Makes sure the Graphics unit's class constructor, and the shared graphics state it sets
		/// up, has run before TBitmap is used.
		/// </summary>
		static TBitmap()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Graphics).TypeHandle);
		}
	}
}
