using System;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// The image one or more TBitmaps share: its handles, palette and DIB description, and the
	/// encoded bytes it was read from. The last Release frees it all.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public class TBitmapImage
	{
		internal int FRefCount;
		[THandle] internal IntPtr FHandle;
		[THandle] internal IntPtr FMaskHandle;
		[THandle] internal IntPtr FPalette;
		[THandle] internal IntPtr FDIBHandle;
		internal tagDIBSECTION FDIB;
		internal bool FHalftone;
		internal ImageFormat FImageFormat;
		internal TMemoryStream FSaveStream;

		static TBitmapImage()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Graphics).TypeHandle);
		}

		internal void Reference()
		{
			lock (Elrevia.Vcl.Units.Graphics.BitmapImageLock)
			{
				this.FRefCount++;
			}
		}

		internal void Release()
		{
			lock (Elrevia.Vcl.Units.Graphics.BitmapImageLock)
			{
				this.FRefCount--;
				if (this.FRefCount == 0)
				{
					this.FreeHandle();
				}
			}
		}

		/// <summary>Deletes the handles (first taking them out of any bitmap canvas), the palette and the saved bytes.</summary>
		internal void FreeHandle()
		{
			if (this.FHandle != IntPtr.Zero && this.FHandle != this.FDIBHandle)
			{
				Elrevia.Vcl.Units.Graphics.DeselectBitmap(this.FHandle);
				Windows.DeleteObject(this.FHandle);
			}
			if (this.FMaskHandle != IntPtr.Zero)
			{
				Elrevia.Vcl.Units.Graphics.DeselectBitmap(this.FMaskHandle);
				Windows.DeleteObject(this.FMaskHandle);
			}
			if (this.FDIBHandle != IntPtr.Zero)
			{
				Elrevia.Vcl.Units.Graphics.DeselectBitmap(this.FDIBHandle);
				Windows.DeleteObject(this.FDIBHandle);
			}
			Elrevia.Vcl.Units.Graphics.InternalDeletePalette(this.FPalette);
			this.FHandle = IntPtr.Zero;
			this.FMaskHandle = IntPtr.Zero;
			this.FDIBHandle = IntPtr.Zero;
			this.FPalette = IntPtr.Zero;
			this.FSaveStream.Free();
			this.FSaveStream = null;
		}
	}
}
