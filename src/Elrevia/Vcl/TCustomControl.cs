using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>A windowed control that paints itself on its Canvas in Paint.</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public class TCustomControl : TWinControl
	{
		internal TCanvas FCanvas;

		static TCustomControl()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Controls).TypeHandle);
		}

		public TCustomControl(Component AOwner) : base(AOwner)
		{
			TControlCanvas LCanvas = new TControlCanvas();
			LCanvas.Control = this;
			FCanvas = LCanvas;
		}

		public override void Dispose()
		{
			if (!Disposed_)
			{
				FCanvas.Free();
				base.Dispose();
			}
		}

		/// <summary>The children and Paint are painted even when there are no children.</summary>
		[MessageMethod(15)]
		public override void WMPaint(ref TWMPaint Message)
		{
			FControlState |= TControlState.csCustomPaint;
			try
			{
				base.WMPaint(ref Message);
			}
			finally
			{
				FControlState &= ~TControlState.csCustomPaint;
			}
		}

		protected internal virtual void Paint()
		{
		}

		/// <summary>Paint draws on the canvas, which has the paint DC for the call.</summary>
		protected internal override void PaintWindow([THandle] IntPtr DC)
		{
			FCanvas.Lock();
			try
			{
				FCanvas.Handle = DC;
				try
				{
					Paint();
				}
				finally
				{
					FCanvas.Handle = IntPtr.Zero;
				}
			}
			finally
			{
				FCanvas.Unlock();
			}
		}

		[Browsable(false)]
		public TCanvas Canvas
		{
			get
			{
				TCanvas Result = FCanvas;
				return Result;
			}
		}

		/// <summary>The class reference of TCustomControl; CreateInstance makes the control through Create.</summary>
		[CLSCompliant(false)]
		[ComVisible(false)]
		public class MetaClass : TWinControl.MetaClass
		{
			public static TCustomControl.MetaClass Instance;

			static MetaClass()
			{
				Instance = new TCustomControl.MetaClass();
				RuntimeHelpers.RunClassConstructor(typeof(TCustomControl).TypeHandle);
			}

			public MetaClass()
			{
				FInstanceTypeHandle = typeof(TCustomControl).TypeHandle;
				FClassParent = TWinControl.MetaClass.Instance;
			}

			public override object CreateInstance(Component AOwner)
			{
				object Result = Create(AOwner);
				return Result;
			}

			public virtual object Create(Component AOwner)
			{
				object Result = new TCustomControl(AOwner);
				return Result;
			}
		}
	}

	/// <summary>
	/// A canvas on a control: its device context comes from the control when first drawn on,
	/// and goes back through FreeDeviceContexts after the message that used it.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public class TControlCanvas : TCanvas
	{
		internal TControl FControl;
		[THandle]
		internal IntPtr FDeviceContext;
		[THandle]
		internal IntPtr FWindowHandle;

		static TControlCanvas()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Controls).TypeHandle);
		}

		public TControlCanvas() : base()
		{
		}

		public override void Dispose()
		{
			FreeHandle();
			base.Dispose();
		}

		protected internal override void CreateHandle()
		{
			if (FControl == null)
				base.CreateHandle();
			else
			{
				if (FDeviceContext == IntPtr.Zero)
				{
					lock (Elrevia.Vcl.Units.Controls.CanvasList)
					{
						FDeviceContext = FControl.GetDeviceContext(ref FWindowHandle);
						Elrevia.Vcl.Units.Controls.CanvasList.Add(this);
					}
				}
				SetHandle(FDeviceContext);
			}
		}

		/// <summary>Gives the device context back to the control's window.</summary>
		public void FreeHandle()
		{
			if (FDeviceContext != IntPtr.Zero)
			{
				lock (Elrevia.Vcl.Units.Controls.CanvasList)
				{
					SetHandle(IntPtr.Zero);
					Elrevia.Vcl.Units.Windows.ReleaseDC(FWindowHandle, FDeviceContext);
					Elrevia.Vcl.Units.Controls.CanvasList.Remove(this);
					FDeviceContext = IntPtr.Zero;
				}
			}
		}

		public TControl Control
		{
			get
			{
				return FControl;
			}
			set
			{
				if (FControl != value)
				{
					FreeHandle();
					FControl = value;
				}
			}
		}
	}
}
