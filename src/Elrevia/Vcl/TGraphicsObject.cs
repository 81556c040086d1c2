/*
 * Describes fonts, pens and brushes as plain fields and turns each description into a GDI object
 * only when Handle is read. TGraphicsObject keeps the one handle slot: Handle calls the subclass's
 * CreateHandle when the slot is empty, and Changed empties it, deleting the old object, before
 * telling OnChange, so the next read builds an object from the new values. The property setters
 * call Changed only when a value differs (or, for a brush colour, when the brush is clear), while
 * Assign from the same class always calls it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// A font, pen or brush: a description that makes its GDI object when Handle is asked for,
	/// and drops it (telling OnChange) whenever the description changes.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public abstract class TGraphicsObject : MarshalByRefObject, IPersistStream, IDisposable
	{
		/// <summary>
		/// The GDI object built from the current description, or zero when none has been built
		/// since the last change; this object owns it and deletes it in FreeHandle.
		/// </summary>
		[THandle] internal IntPtr FHandle;
		/// <summary>
		/// One handler only: set_OnChange replaces any earlier one, and null means nobody is told.
		/// </summary>
		internal TNotifyEvent FOnChange;
		/// <summary>
		/// Set once Dispose has run, so a second Dispose does nothing.
		/// </summary>
		protected internal bool Disposed_;

		static TGraphicsObject()
		{
			// Runs the Graphics unit's static constructor first, so its static state is set up
			// before any graphics object exists.
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Graphics).TypeHandle);
		}

		protected TGraphicsObject()
		{
			TPersistentHelper.Create(this);
		}

		public void Free()
		{
			TObjectHelper.Free(this);
		}

		public virtual void Dispose()
		{
			if (!this.Disposed_)
			{
				this.FreeHandle();
				this.Disposed_ = true;
			}
		}

		[return: THandle]
		protected internal abstract IntPtr CreateHandle();

		internal void FreeHandle()
		{
			if (this.FHandle != IntPtr.Zero)
			{
				Windows.DeleteObject(this.FHandle);
				// Zeroing the field keeps a second call from deleting the same object, and lets
				// Handle build a new one.
				this.FHandle = IntPtr.Zero;
			}
		}

		protected internal virtual void Changed()
		{
			// The handle is dropped before the handler runs, so a handler that reads Handle
			// already gets an object made from the new values.
			this.FreeHandle();
			if (this.FOnChange != null)
			{
				this.FOnChange(this);
			}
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

		[THandle]
		public IntPtr Handle
		{
			get
			{
				// Until the next change, every read returns the same object; after a change, the
				// first read makes a fresh one from the fields.
				if (this.FHandle == IntPtr.Zero)
				{
					this.FHandle = this.CreateHandle();
				}
				IntPtr Result = this.FHandle;
				return Result;
			}
		}

		public virtual void Assign(MarshalByRefObject Source)
		{
			TPersistentHelper.Assign(this, Source);
		}

		protected internal virtual void AssignTo(MarshalByRefObject Dest)
		{
			TPersistentHelper.AssignTo(this, Dest);
		}

		void IPersistStream.AssignTo(MarshalByRefObject Dest)
		{
			this.AssignTo(Dest);
		}

		protected internal virtual void DefineProperties(TFiler Filer)
		{
			TPersistentHelper.DefineProperties(this, Filer);
		}

		void IPersistStream.DefineProperties(TFiler Filer)
		{
			this.DefineProperties(Filer);
		}

		protected internal virtual MarshalByRefObject GetOwner()
		{
			return TPersistentHelper.GetOwner(this);
		}

		MarshalByRefObject IPersistStream.GetOwner()
		{
			return this.GetOwner();
		}
	}

	/// <summary>A brush: a colour and a style (solid, clear, or one of the hatches).</summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public class TBrush : TGraphicsObject
	{
		internal TColor FColor;
		internal TBrushStyle FStyle;

		public TBrush() : base()
		{
			this.FColor = TColor.clWhite;
			this.FStyle = TBrushStyle.bsSolid;
		}

		[return: THandle]
		protected internal override IntPtr CreateHandle()
		{
			tagLOGBRUSH LogBrush = new tagLOGBRUSH();
			// The colour is set for every style, so a hatched brush draws its lines in this
			// colour.
			LogBrush.lbColor = (uint) Elrevia.Vcl.Units.Graphics.ColorToRGB(this.FColor);
			switch (this.FStyle)
			{
				case TBrushStyle.bsSolid:
					LogBrush.lbStyle = 0;
					break;
				case TBrushStyle.bsClear:
					LogBrush.lbStyle = 1;
					break;
				default:
					// The hatches follow bsClear in the order of the system's hatch styles.
					LogBrush.lbStyle = 2;
					// Example: bsHorizontal gives hatch 0, the style after it 1, and so on.
					LogBrush.lbHatch = new IntPtr((int) this.FStyle - (int) TBrushStyle.bsHorizontal);
					break;
			}
			IntPtr Result = Windows.CreateBrushIndirect(ref LogBrush);
			return Result;
		}

		public override void Assign(MarshalByRefObject Source)
		{
			// Both fields are copied and Changed fires even when they equal this brush's own; any
			// other source goes to the persistent helper.
			if (Source is TBrush)
			{
				this.FColor = ((TBrush) Source).FColor;
				this.FStyle = ((TBrush) Source).FStyle;
				this.Changed();
			}
			else
			{
				base.Assign(Source);
			}
		}

		/// <summary>Setting a colour on a clear brush makes it solid.</summary>
		public TColor Color
		{
			get
			{
				TColor Result = this.FColor;
				return Result;
			}
			set
			{
				// A clear brush takes the change even for its current colour: a clear white brush
				// set to white becomes a solid white one.
				if (value != this.FColor || this.FStyle == TBrushStyle.bsClear)
				{
					this.FColor = value;
					if (this.FStyle == TBrushStyle.bsClear)
					{
						this.FStyle = TBrushStyle.bsSolid;
					}
					this.Changed();
				}
			}
		}

		public TBrushStyle Style
		{
			get
			{
				TBrushStyle Result = this.FStyle;
				return Result;
			}
			set
			{
				if (value != this.FStyle)
				{
					this.FStyle = value;
					this.Changed();
				}
			}
		}
	}

	/// <summary>A pen: colour, width in pixels and line style.</summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public class TPen : TGraphicsObject
	{
		internal TColor FColor;
		internal int FWidth;
		internal TPenStyle FStyle;

		public TPen() : base()
		{
			this.FColor = TColor.clBlack;
			this.FWidth = 1;
			this.FStyle = TPenStyle.psSolid;
		}

		[return: THandle]
		protected internal override IntPtr CreateHandle()
		{
			// The TPenStyle value is passed directly as the system pen style, and the colour is
			// turned into an RGB value first.
			IntPtr Result = Windows.CreatePen((int) this.FStyle, this.FWidth, (uint) Elrevia.Vcl.Units.Graphics.ColorToRGB(this.FColor));
			return Result;
		}

		public override void Assign(MarshalByRefObject Source)
		{
			if (Source is TPen)
			{
				this.FColor = ((TPen) Source).FColor;
				this.FWidth = ((TPen) Source).FWidth;
				this.FStyle = ((TPen) Source).FStyle;
				this.Changed();
			}
			else
			{
				base.Assign(Source);
			}
		}

		public TColor Color
		{
			get
			{
				TColor Result = this.FColor;
				return Result;
			}
			set
			{
				if (value != this.FColor)
				{
					this.FColor = value;
					this.Changed();
				}
			}
		}

		public int Width
		{
			get
			{
				int Result = this.FWidth;
				return Result;
			}
			set
			{
				if (value != this.FWidth)
				{
					this.FWidth = value;
					this.Changed();
				}
			}
		}

		public TPenStyle Style
		{
			get
			{
				TPenStyle Result = this.FStyle;
				return Result;
			}
			set
			{
				if (value != this.FStyle)
				{
					this.FStyle = value;
					this.Changed();
				}
			}
		}
	}

	/// <summary>
	/// A font: name, height (negative: the character height in pixels, as the system's logical
	/// fonts have it), style and colour. Size is the height in points at PixelsPerInch.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public class TFont : TGraphicsObject
	{
		internal string FName;
		internal int FHeight;
		internal TFontStyles FStyle;
		internal TColor FColor;
		internal int FPixelsPerInch;

		public TFont() : base()
		{
			this.FName = "DejaVu Sans";
			// Height -11 is a character height of 11 pixels, which at 96 pixels per inch is a Size
			// of 8 (see Size).
			this.FHeight = -11;
			this.FColor = TColor.clWindowText;
			this.FPixelsPerInch = 96;
		}

		/// <summary>
		/// Multiplies before dividing, in double precision, and rounds halves away from zero:
		/// Scale(-11, 72, 96) is -8.25, giving -8; Scale(3, 1, 2) is 1.5, giving 2.
		/// </summary>
		private static int Scale(int Value, int Numerator, int Denominator)
		{
			int Result = (int) System.Math.Round((double) Value * Numerator / Denominator, MidpointRounding.AwayFromZero);
			return Result;
		}

		[return: THandle]
		protected internal override IntPtr CreateHandle()
		{
			tagLOGFONT LogFont = new tagLOGFONT();
			LogFont.lfHeight = this.FHeight;
			// Bold maps to weight 700 and anything else to 400; the other three styles are on/off
			// flags.
			LogFont.lfWeight = (this.FStyle & TFontStyles.fsBold) != 0 ? 700 : 400;
			LogFont.lfItalic = (byte) ((this.FStyle & TFontStyles.fsItalic) != 0 ? 1 : 0);
			LogFont.lfUnderline = (byte) ((this.FStyle & TFontStyles.fsUnderline) != 0 ? 1 : 0);
			LogFont.lfStrikeOut = (byte) ((this.FStyle & TFontStyles.fsStrikeOut) != 0 ? 1 : 0);
			LogFont.lfCharSet = 1;
			LogFont.lfFaceName = this.FName;
			IntPtr Result = Windows.CreateFontIndirect(ref LogFont);
			return Result;
		}

		public override void Assign(MarshalByRefObject Source)
		{
			if (Source is TFont)
			{
				TFont Font = (TFont) Source;
				this.FName = Font.FName;
				// Height is rescaled from the source's pixels per inch to this font's, so the
				// point size stays the same: -15 at 120 becomes -15 * 96 / 120 = -12 at 96.
				// FPixelsPerInch itself is not copied.
				this.FHeight = Scale(Font.FHeight, this.FPixelsPerInch, Font.FPixelsPerInch);
				this.FStyle = Font.FStyle;
				this.FColor = Font.FColor;
				this.Changed();
			}
			else
			{
				base.Assign(Source);
			}
		}

		public TColor Color
		{
			get
			{
				TColor Result = this.FColor;
				return Result;
			}
			set
			{
				if (value != this.FColor)
				{
					this.FColor = value;
					this.Changed();
				}
			}
		}

		public int Height
		{
			get
			{
				int Result = this.FHeight;
				return Result;
			}
			set
			{
				if (value != this.FHeight)
				{
					this.FHeight = value;
					this.Changed();
				}
			}
		}

		public int Size
		{
			get
			{
				// Points from pixels with the sign flipped: Height -11 at 96 gives -(-11 * 72 /
				// 96) = -(-8.25), rounded to 8.
				int Result = -Scale(this.FHeight, 72, this.FPixelsPerInch);
				return Result;
			}
			set
			{
				// Stored negative, as a character height: Size 8 at 96 gives -(8 * 96 / 72) =
				// -10.67, rounded to -11. Going through Height means Changed fires only when the
				// height differs.
				this.Height = -Scale(value, this.FPixelsPerInch, 72);
			}
		}

		public string Name
		{
			get
			{
				string Result = this.FName;
				return Result;
			}
			set
			{
				if (value != this.FName)
				{
					this.FName = value;
					this.Changed();
				}
			}
		}

		public TFontStyles Style
		{
			get
			{
				TFontStyles Result = this.FStyle;
				return Result;
			}
			set
			{
				if (value != this.FStyle)
				{
					this.FStyle = value;
					this.Changed();
				}
			}
		}
	}
}
