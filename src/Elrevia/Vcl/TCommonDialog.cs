using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// The base of the system's common dialogs. Execute runs the dialog under an owner window;
	/// a dialog that talks to its owner with messages hooks the owner's window procedure while it
	/// is up (HookOwner), and MessageHook sees each of the owner's messages first.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Dialogs")]
	public class TCommonDialog : Component, IDisposable
	{
		[CLSCompliant(false)]
		[ComVisible(false)]
		public class MetaClass : TMetaClass
		{
			public static MetaClass Instance = new MetaClass();

			public MetaClass()
			{
				FInstanceTypeHandle = typeof(TCommonDialog).TypeHandle;
			}

			static MetaClass()
			{
				RuntimeHelpers.RunClassConstructor(typeof(TCommonDialog).TypeHandle);
			}

			public virtual object Create(Component AOwner)
			{
				object Result = new TCommonDialog(AOwner);
				return Result;
			}
		}

		/// <summary>The owner's window procedure while the dialog hooks it; held here so it lives as long.</summary>
		internal TFNWndProc FObjectInstance;
		[THandle]
		internal IntPtr FOwnerWnd;
		[THandle]
		internal IntPtr FDefWndProc;
		protected internal bool Disposed_;

		static TCommonDialog()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Dialogs).TypeHandle);
		}

		public TCommonDialog(Component AOwner)
		{
			TComponentHelper.Create(this, AOwner);
		}

		public virtual void Dispose()
		{
			if (!Disposed_)
			{
				base.Dispose();
				Disposed_ = true;
			}
		}

		/// <summary>The system dialog itself; the base has none to show and reports failure.</summary>
		protected internal virtual LongBool LaunchDialog(IntPtr DialogData)
		{
			LongBool Result = (LongBool) 0;
			return Result;
		}

		/// <summary>The dialog's hook procedure; zero lets the dialog handle the message itself.</summary>
		[return: THandle]
		public virtual IntPtr DialogHook([THandle] IntPtr Wnd, uint Msg, [THandle] IntPtr WParam, [THandle] IntPtr LParam)
		{
			IntPtr Result = IntPtr.Zero;
			return Result;
		}

		/// <summary>
		/// Owned by the active form, else by the application's active form window, else by the
		/// application window.
		/// </summary>
		public virtual bool Execute()
		{
			IntPtr ParentWnd;
			if (Forms.Screen.ActiveForm != null)
			{
				ParentWnd = Forms.Screen.ActiveForm.Handle;
			}
			else
			{
				ParentWnd = Forms.Application.ActiveFormHandle;
				if (ParentWnd == IntPtr.Zero)
				{
					ParentWnd = Forms.Application.Handle;
				}
			}
			bool Result = Execute(ParentWnd);
			return Result;
		}

		public virtual bool Execute([THandle] IntPtr ParentWnd)
		{
			bool Result = LaunchDialog(IntPtr.Zero);
			return Result;
		}

		/// <summary>Puts WndProc in front of the owner's window procedure (GWL_WNDPROC) until UnhookOwner.</summary>
		protected internal void HookOwner([THandle] IntPtr Wnd)
		{
			FObjectInstance = WinUtils.MakeObjectInstance(new TWndMethod(WndProc));
			FOwnerWnd = Wnd;
			FDefWndProc = Windows.SetWindowLong(Wnd, -4, FObjectInstance);
		}

		/// <summary>Gives the owner its own window procedure back; the thunk itself is freed by whoever holds it.</summary>
		protected internal void UnhookOwner()
		{
			if (FOwnerWnd != IntPtr.Zero)
			{
				Windows.SetWindowLong(FOwnerWnd, -4, FDefWndProc);
				FOwnerWnd = IntPtr.Zero;
				FDefWndProc = IntPtr.Zero;
			}
		}

		/// <summary>The hooked owner's messages: MessageHook first, the owner's own procedure for the rest.</summary>
		internal void WndProc(ref TMessage Message)
		{
			IntPtr Wnd = FOwnerWnd;
			IntPtr DefWndProc = FDefWndProc;
			if (!MessageHook(ref Message))
			{
				Message.Result = Windows.CallWindowProc(DefWndProc, Wnd, (uint) Message.Msg, Message.WParam, Message.LParam);
			}
		}

		/// <summary>True when the dialog handled the owner's message; the base handles none.</summary>
		protected virtual bool MessageHook(ref TMessage Message)
		{
			bool Result = false;
			return Result;
		}
	}
}
