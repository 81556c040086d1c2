using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// A surface to draw on: a device context with a font, a pen and a brush that are selected
	/// into it when a drawing call needs them. Drawing calls announce themselves through
	/// OnChanging before and OnChange after.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public class TCanvas : MarshalByRefObject, IDisposable
	{
		[THandle] internal IntPtr FHandle;
		internal TCanvasState State;
		internal TFont FFont;
		internal TPen FPen;
		internal TBrush FBrush;
		internal int FCopyMode;
		internal TNotifyEvent FOnChange;
		internal TNotifyEvent FOnChanging;
		internal readonly object FLock = new object();
		internal int FLockCount;
		protected internal bool Disposed_;

		static TCanvas()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Graphics).TypeHandle);
		}

		public TCanvas()
		{
			this.FFont = new TFont();
			this.FFont.set_OnChange(new TNotifyEvent(this.FontChanged));
			this.FPen = new TPen();
			this.FPen.set_OnChange(new TNotifyEvent(this.PenChanged));
			this.FBrush = new TBrush();
			this.FBrush.set_OnChange(new TNotifyEvent(this.BrushChanged));
			this.FCopyMode = 0xCC0020;
		}

		public virtual void Dispose()
		{
			if (!this.Disposed_)
			{
				this.SetHandle(IntPtr.Zero);
				this.FFont.Free();
				this.FPen.Free();
				this.FBrush.Free();
				this.Disposed_ = true;
			}
		}

		/// <summary>Makes the DC when a descendant can (a bitmap's or a control's canvas); a plain canvas gets its DC from outside.</summary>
		protected internal virtual void CreateHandle()
		{
		}

		protected internal virtual void Changing()
		{
			if (this.FOnChanging != null)
			{
				this.FOnChanging(this);
			}
		}

		protected internal virtual void Changed()
		{
			if (this.FOnChange != null)
			{
				this.FOnChange(this);
			}
		}

		/// <summary>Makes sure the DC exists and the font, pen and brush asked for are selected into it.</summary>
		public void RequiredState(TCanvasState ReqState)
		{
			TCanvasState NeededState = ReqState & ~this.State;
			if (NeededState != 0)
			{
				if ((NeededState & TCanvasState.csHandleValid) != 0)
				{
					this.CreateHandle();
					if (this.FHandle == IntPtr.Zero)
					{
						throw new EInvalidOperation(Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:SNoCanvasHandle"));
					}
				}
				if ((NeededState & TCanvasState.csFontValid) != 0)
				{
					Windows.SelectObject(this.FHandle, this.FFont.Handle);
					Windows.SetTextColor(this.FHandle, (uint) Elrevia.Vcl.Units.Graphics.ColorToRGB(this.FFont.Color));
				}
				if ((NeededState & TCanvasState.csPenValid) != 0)
				{
					Windows.SelectObject(this.FHandle, this.FPen.Handle);
				}
				if ((NeededState & TCanvasState.csBrushValid) != 0)
				{
					Windows.SelectObject(this.FHandle, this.FBrush.Handle);
					// Text and hatch gaps take the brush's colour on a solid brush, and are left
					// alone on a clear one.
					if (this.FBrush.Style == TBrushStyle.bsSolid)
					{
						Windows.SetBkColor(this.FHandle, (uint) Elrevia.Vcl.Units.Graphics.ColorToRGB(this.FBrush.Color));
						Windows.SetBkMode(this.FHandle, 2);
					}
					else if (this.FBrush.Style == TBrushStyle.bsClear)
					{
						Windows.SetBkMode(this.FHandle, 1);
					}
					else
					{
						Windows.SetBkMode(this.FHandle, 2);
					}
				}
				this.State = this.State | NeededState;
			}
		}

		/// <summary>Takes the canvas's font, pen and brush out of its DC, putting stock objects in their place.</summary>
		internal void DeselectHandles()
		{
			if (this.FHandle != IntPtr.Zero && (this.State & (TCanvasState.csFontValid | TCanvasState.csPenValid | TCanvasState.csBrushValid)) != 0)
			{
				Windows.SelectObject(this.FHandle, Windows.GetStockObject(7));
				Windows.SelectObject(this.FHandle, Windows.GetStockObject(5));
				Windows.SelectObject(this.FHandle, Windows.GetStockObject(13));
				this.State = this.State & ~(TCanvasState.csFontValid | TCanvasState.csPenValid | TCanvasState.csBrushValid);
			}
		}

		internal void SetHandle([THandle] IntPtr Value)
		{
			if (this.FHandle != Value)
			{
				if (this.FHandle != IntPtr.Zero)
				{
					this.DeselectHandles();
					this.FHandle = IntPtr.Zero;
					this.State = this.State & ~TCanvasState.csHandleValid;
				}
				if (Value != IntPtr.Zero)
				{
					this.State = this.State | TCanvasState.csHandleValid;
					this.FHandle = Value;
				}
			}
		}

		/// <summary>A font, pen or brush that changed is no longer selected: the stock object takes its place.</summary>
		private void ObjectChanged(TCanvasState AState, int StockObject)
		{
			if ((this.State & AState) != 0)
			{
				this.State = this.State & ~AState;
				Windows.SelectObject(this.FHandle, Windows.GetStockObject(StockObject));
			}
		}

		internal void FontChanged(object AFont)
		{
			this.ObjectChanged(TCanvasState.csFontValid, 13);
		}

		internal void PenChanged(object APen)
		{
			this.ObjectChanged(TCanvasState.csPenValid, 7);
		}

		internal void BrushChanged(object ABrush)
		{
			this.ObjectChanged(TCanvasState.csBrushValid, 5);
		}

		/// <summary>Serialises drawing from several threads; the count tells FreeMemoryContexts to keep the DC.</summary>
		public void Lock()
		{
			Monitor.Enter(this.FLock);
			Interlocked.Increment(ref this.FLockCount);
		}

		public void Unlock()
		{
			Interlocked.Decrement(ref this.FLockCount);
			Monitor.Exit(this.FLock);
		}

		public void FillRect([In] TRect Rect)
		{
			this.Changing();
			this.RequiredState(TCanvasState.csHandleValid | TCanvasState.csBrushValid);
			Windows.FillRect(this.FHandle, ref Rect, this.FBrush.Handle);
			this.Changed();
		}

		public void MoveTo(int X, int Y)
		{
			this.RequiredState(TCanvasState.csHandleValid);
			Windows.MoveToEx(this.FHandle, X, Y, IntPtr.Zero);
		}

		/// <summary>A line with the pen from the pen position to X, Y (the end point left out), which becomes the pen position.</summary>
		public void LineTo(int X, int Y)
		{
			this.Changing();
			this.RequiredState(TCanvasState.csHandleValid | TCanvasState.csPenValid | TCanvasState.csBrushValid);
			Windows.LineTo(this.FHandle, X, Y);
			this.Changed();
		}

		public void Polyline(TPoint[] Points)
		{
			this.Changing();
			this.RequiredState(TCanvasState.csHandleValid | TCanvasState.csPenValid | TCanvasState.csBrushValid);
			Windows.Polyline(this.FHandle, Points, Points.Length);
			this.Changed();
		}

		/// <summary>Draws the graphic at its own size with its top-left corner at X, Y.</summary>
		public void Draw(int X, int Y, TGraphic Graphic)
		{
			if (Graphic != null && !Graphic.Empty)
			{
				this.Changing();
				this.RequiredState(TCanvasState.csHandleValid);
				Graphic.Draw(this, new TRect(X, Y, X + Graphic.Width, Y + Graphic.Height));
				this.Changed();
			}
		}

		/// <summary>Writes text in the font with its top-left corner at X, Y, on the brush colour unless the brush is clear.</summary>
		public void TextOut(int X, int Y, string Text)
		{
			this.Changing();
			this.RequiredState(TCanvasState.csHandleValid | TCanvasState.csFontValid | TCanvasState.csBrushValid);
			Windows.TextOut(this.FHandle, X, Y, Text, Text.Length);
			this.Changed();
		}

		internal tagSIZE TextExtent(string Text)
		{
			tagSIZE Result;
			this.RequiredState(TCanvasState.csHandleValid | TCanvasState.csFontValid);
			Windows.GetTextExtentPoint32(this.FHandle, Text, Text.Length, out Result);
			return Result;
		}

		public int TextHeight(string Text)
		{
			int Result = this.TextExtent(Text).cy;
			return Result;
		}

		public int TextWidth(string Text)
		{
			int Result = this.TextExtent(Text).cx;
			return Result;
		}

		public TNotifyEvent get_OnChange()
		{
			TNotifyEvent Result = this.FOnChange;
			return Result;
		}

		public void set_OnChange(TNotifyEvent Value)
		{
			this.FOnChange = Value;
		}

		public TNotifyEvent get_OnChanging()
		{
			TNotifyEvent Result = this.FOnChanging;
			return Result;
		}

		public void set_OnChanging(TNotifyEvent Value)
		{
			this.FOnChanging = Value;
		}

		/// <summary>The DC, with everything selected; whoever takes it is about to draw, so OnChanging runs first.</summary>
		[THandle]
		public IntPtr Handle
		{
			get
			{
				this.Changing();
				this.RequiredState(TCanvasState.csHandleValid | TCanvasState.csFontValid | TCanvasState.csPenValid | TCanvasState.csBrushValid);
				IntPtr Result = this.FHandle;
				return Result;
			}
			set
			{
				this.SetHandle(value);
			}
		}

		public int LockCount
		{
			get
			{
				int Result = this.FLockCount;
				return Result;
			}
		}

		/// <summary>The raster operation Draw uses (a BitBlt code; SRCCOPY by default).</summary>
		public int CopyMode
		{
			get
			{
				int Result = this.FCopyMode;
				return Result;
			}
			set
			{
				this.FCopyMode = value;
			}
		}

		public TBrush Brush
		{
			get
			{
				TBrush Result = this.FBrush;
				return Result;
			}
			set
			{
				this.FBrush.Assign(value);
			}
		}

		public TFont Font
		{
			get
			{
				TFont Result = this.FFont;
				return Result;
			}
			set
			{
				this.FFont.Assign(value);
			}
		}

		public TPen Pen
		{
			get
			{
				TPen Result = this.FPen;
				return Result;
			}
			set
			{
				this.FPen.Assign(value);
			}
		}

		/// <summary>The colour of a pixel; reading outside the DC's bitmap gives -1.</summary>
		[IndexerName("Pixels")]
		public TColor this[int X, int Y]
		{
			get
			{
				this.RequiredState(TCanvasState.csHandleValid);
				TColor Result = (TColor) Windows.GetPixel(this.FHandle, X, Y);
				return Result;
			}
			set
			{
				this.Changing();
				this.RequiredState(TCanvasState.csHandleValid);
				Windows.SetPixel(this.FHandle, X, Y, (uint) Elrevia.Vcl.Units.Graphics.ColorToRGB(value));
				this.Changed();
			}
		}
	}

	/// <summary>
	/// The canvas of a TBitmap: a memory DC, made when a drawing call needs it, with the
	/// bitmap's handle and palette selected. FreeContext gives the DC up again, so that the
	/// bitmap can be changed, selected elsewhere or deleted.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public class TBitmapCanvas : TCanvas
	{
		internal TBitmap FBitmap;
		/// <summary>The bitmap handle selected into the DC, and what it replaced.</summary>
		[THandle] internal IntPtr FSelected;
		[THandle] internal IntPtr FOldBitmap;
		[THandle] internal IntPtr FOldPalette;

		static TBitmapCanvas()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Graphics).TypeHandle);
		}

		public TBitmapCanvas(TBitmap ABitmap) : base()
		{
			this.FBitmap = ABitmap;
		}

		public override void Dispose()
		{
			this.FreeContext();
			base.Dispose();
		}

		protected internal override void CreateHandle()
		{
			if (this.FBitmap == null)
			{
				return;
			}
			lock (Elrevia.Vcl.Units.Graphics.BitmapCanvasList)
			{
				this.FBitmap.HandleNeeded();
				TBitmapImage Image = this.FBitmap.FImage;
				// A bitmap is selected into one DC at a time.
				Elrevia.Vcl.Units.Graphics.DeselectBitmap(Image.FHandle);
				Elrevia.Vcl.Units.Graphics.DeselectBitmap(Image.FMaskHandle);
				this.FBitmap.PaletteNeeded();
				IntPtr DC = new IntPtr(Elrevia.Vcl.Units.Graphics.GDICheck((int) Windows.CreateCompatibleDC(IntPtr.Zero)));
				if (Image.FHandle != IntPtr.Zero)
				{
					this.FOldBitmap = Windows.SelectObject(DC, Image.FHandle);
					this.FSelected = Image.FHandle;
				}
				else
				{
					this.FOldBitmap = IntPtr.Zero;
					this.FSelected = IntPtr.Zero;
				}
				if (Image.FPalette != IntPtr.Zero)
				{
					this.FOldPalette = Windows.SelectPalette(DC, Image.FPalette, (LongBool) (-1));
					Windows.RealizePalette(DC);
				}
				else
				{
					this.FOldPalette = IntPtr.Zero;
				}
				this.SetHandle(DC);
				Elrevia.Vcl.Units.Graphics.BitmapCanvasList.Add(this);
			}
		}

		public void FreeContext()
		{
			if (this.FHandle == IntPtr.Zero)
			{
				return;
			}
			lock (Elrevia.Vcl.Units.Graphics.BitmapCanvasList)
			{
				IntPtr DC = this.FHandle;
				if (this.FOldBitmap != IntPtr.Zero)
				{
					Windows.SelectObject(DC, this.FOldBitmap);
				}
				if (this.FOldPalette != IntPtr.Zero)
				{
					Windows.SelectPalette(DC, this.FOldPalette, (LongBool) (-1));
				}
				this.SetHandle(IntPtr.Zero);
				Windows.DeleteDC(DC);
				this.FSelected = IntPtr.Zero;
				Elrevia.Vcl.Units.Graphics.BitmapCanvasList.Remove(this);
			}
		}
	}
}
