/*
 * Wraps one graphic that the picture owns. Setting Graphic, or assigning a picture or graphic,
 * makes a fresh object of the source's class and copies the source into it, so the source stays
 * with its owner. The owned graphic's change event is routed to Changed, which raises OnChange
 * with the picture as sender. Every replacement raises OnChange as well. Dispose frees the owned
 * graphic.
 */
using System;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>Holds one graphic of any kind, its own copy of whatever is assigned to it, and tells OnChange when it changes.</summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public class TPicture : MarshalByRefObject, IPersistStream, IDisposable
	{
		internal TGraphic FGraphic;
		internal TNotifyEvent FOnChange;
		protected internal bool Disposed_;

		static TPicture()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Graphics).TypeHandle);
		}

		public TPicture()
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
				this.FGraphic.Free();
				this.FGraphic = null;
				this.Disposed_ = true;
			}
		}

		protected internal virtual void Changed(object Sender)
		{
			if (this.FOnChange != null)
			{
				this.FOnChange(this);
			}
		}

		/// <summary>Keeps a new graphic of Value's class, made by its class reference, with Value assigned to it.</summary>
		internal void SetGraphic(TGraphic Value)
		{
			TGraphic NewGraphic = null;
			if (Value != null)
			{
				// The copy is made before the old graphic is freed, so assigning the picture its
				// own Graphic still copies from a live object.
				NewGraphic = (TGraphic) ((TGraphic.MetaClass) Elrevia.Delphi.Units.System.ClassRefOf(Value)).Create();
				NewGraphic.Assign(Value);
			}
			this.FGraphic.Free();
			this.FGraphic = NewGraphic;
			if (this.FGraphic != null)
			{
				// Graphic changes reach OnChange through this hook; Changed ignores its sender and
				// passes the picture instead.
				this.FGraphic.set_OnChange(new TNotifyEvent(this.Changed));
			}
			this.Changed(this);
		}

		public virtual void Assign(MarshalByRefObject Source)
		{
			if (Source == null)
			{
				this.SetGraphic(null);
			}
			else if (Source is TPicture)
			{
				// A source picture with no graphic clears this one.
				this.SetGraphic(((TPicture) Source).FGraphic);
			}
			else if (Source is TGraphic)
			{
				this.SetGraphic((TGraphic) Source);
			}
			else
			{
				// Anything else goes to the source's AssignTo through IPersistStream, or fails
				// with EConvertError.
				TPersistentHelper.Assign(this, Source);
			}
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

		public TNotifyEvent get_OnChange()
		{
			TNotifyEvent Result = this.FOnChange;
			return Result;
		}

		public void set_OnChange(TNotifyEvent Value)
		{
			this.FOnChange = Value;
		}

		public TGraphic Graphic
		{
			get
			{
				TGraphic Result = this.FGraphic;
				return Result;
			}
			set
			{
				this.SetGraphic(value);
			}
		}

		public int Width
		{
			get
			{
				// An empty picture measures 0 by 0.
				int Result = this.FGraphic == null ? 0 : this.FGraphic.Width;
				return Result;
			}
		}

		public int Height
		{
			get
			{
				int Result = this.FGraphic == null ? 0 : this.FGraphic.Height;
				return Result;
			}
		}
	}
}
