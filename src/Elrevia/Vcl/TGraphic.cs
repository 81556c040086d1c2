/*
 * Abstract image type: descendants supply drawing, size, emptiness, and stream and clipboard I/O.
 * The public properties go through virtual Get/Set methods, so a descendant that overrides a
 * getter or setter changes what the property does. Changes are reported through Changed, which
 * calls the single FOnChange handler with this image as sender. The explicit IPersistStream
 * members forward to protected virtuals, so overrides also reach callers that use the interface.
 * By default ReadData and WriteData fall back to LoadFromStream and SaveToStream.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// An image of some kind (bitmap, icon) that can draw itself on a canvas, be read from and
	/// written to a stream, and tell its owner of changes.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public abstract class TGraphic : MarshalByRefObject, IPersistStream
	{
		/// <summary>The class reference of the image classes; Create makes an image of the class.</summary>
		[CLSCompliant(false), ComVisible(false)]
		public class MetaClass : TMetaClass
		{
			/// <summary>
			/// A static field initializer runs before the static constructor body below, so
			/// Instance already exists when TGraphic's type initializer is forced to run.
			/// </summary>
			public static TGraphic.MetaClass Instance = new TGraphic.MetaClass();

			public MetaClass() : base()
			{
				this.FInstanceTypeHandle = typeof(TGraphic).TypeHandle;
			}

			/// <summary>TGraphic itself is abstract: only the class references of its descendants make images.</summary>
			public virtual object Create()
			{
				throw new EInvalidGraphic(TObjectHelper.ClassName(this));
			}

			static MetaClass()
			{
				RuntimeHelpers.RunClassConstructor(typeof(TGraphic).TypeHandle);
			}
		}

		internal bool FTransparent;
		internal bool FPaletteModified;
		internal TNotifyEvent FOnChange;

		static TGraphic()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Graphics).TypeHandle);
		}

		protected TGraphic()
		{
			TPersistentHelper.Create(this);
		}

		/// <summary>
		/// Sender is ignored: the handler always receives this image. With no handler set, nothing
		/// happens.
		/// </summary>
		protected internal virtual void Changed(object Sender)
		{
			if (this.FOnChange != null)
			{
				this.FOnChange(this);
			}
		}

		protected internal abstract void Draw(TCanvas ACanvas, [In] TRect Rect);

		protected internal abstract bool GetEmpty();

		protected internal abstract int GetHeight();

		protected internal abstract int GetWidth();

		protected internal abstract void SetHeight(int Value);

		protected internal abstract void SetWidth(int Value);

		/// <summary>
		/// The default is a zero handle, meaning no palette, and the SetPalette below does nothing.
		/// Setting Palette has no effect unless a descendant overrides both.
		/// </summary>
		[return: THandle]
		protected internal virtual IntPtr GetPalette()
		{
			IntPtr Result = IntPtr.Zero;
			return Result;
		}

		protected internal virtual void SetPalette([THandle] IntPtr Value)
		{
		}

		protected internal virtual bool GetTransparent()
		{
			bool Result = this.FTransparent;
			return Result;
		}

		/// <summary>
		/// Changed fires only on a real change; setting the same value twice raises one
		/// notification, not two.
		/// </summary>
		protected internal virtual void SetTransparent(bool Value)
		{
			if (Value != this.FTransparent)
			{
				this.FTransparent = Value;
				this.Changed(this);
			}
		}

		/// <summary>The stored form of the image: what SaveToStream writes.</summary>
		protected internal virtual void ReadData(TStream Stream)
		{
			this.LoadFromStream(Stream);
		}

		protected internal virtual void WriteData(TStream Stream)
		{
			this.SaveToStream(Stream);
		}

		public abstract void LoadFromStream(TStream Stream);

		public abstract void SaveToStream(TStream Stream);

		public abstract void LoadFromClipboardFormat(ushort AFormat, [THandle] IntPtr AData, [THandle] IntPtr APalette);

		public abstract void SaveToClipboardFormat(ref ushort Format, [THandle] ref IntPtr Data, [THandle] ref IntPtr APalette);

		/// <summary>
		/// Width is set before height, each through the descendant's setter; any per-setter
		/// notifications come in that order.
		/// </summary>
		public virtual void SetSize(int AWidth, int AHeight)
		{
			this.SetWidth(AWidth);
			this.SetHeight(AHeight);
		}

		public virtual void Assign(MarshalByRefObject Source)
		{
			TPersistentHelper.Assign(this, Source);
		}

		protected internal virtual void AssignTo(MarshalByRefObject Dest)
		{
			TPersistentHelper.AssignTo(this, Dest);
		}

		/// <summary>
		/// The explicit interface members forward to the protected virtuals, so callers through
		/// IPersistStream get the descendant's overrides.
		/// </summary>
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

		public TNotifyEvent get_OnChange()
		{
			TNotifyEvent Result = this.FOnChange;
			return Result;
		}

		/// <summary>
		/// Holds a single handler: setting one replaces the last, and null clears it.
		/// </summary>
		public void set_OnChange(TNotifyEvent Value)
		{
			this.FOnChange = Value;
		}

		public bool Empty
		{
			get
			{
				bool Result = this.GetEmpty();
				return Result;
			}
		}

		public int Height
		{
			get
			{
				int Result = this.GetHeight();
				return Result;
			}
			set
			{
				this.SetHeight(value);
			}
		}

		public int Width
		{
			get
			{
				int Result = this.GetWidth();
				return Result;
			}
			set
			{
				this.SetWidth(value);
			}
		}

		[THandle]
		public IntPtr Palette
		{
			get
			{
				IntPtr Result = this.GetPalette();
				return Result;
			}
			set
			{
				this.SetPalette(value);
			}
		}

		/// <summary>Set when the palette changed since the owner last realized it; the owner clears it.</summary>
		public bool PaletteModified
		{
			get
			{
				bool Result = this.FPaletteModified;
				return Result;
			}
			set
			{
				this.FPaletteModified = value;
			}
		}

		public bool Transparent
		{
			get
			{
				bool Result = this.GetTransparent();
				return Result;
			}
			set
			{
				this.SetTransparent(value);
			}
		}
	}
}
