using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>
	/// A radio button of the task dialog: its ModalResult is the id the dialog knows it by, so a
	/// click and the enabled state go to the dialog's radio buttons.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Dialogs")]
	public class TTaskDialogRadioButtonItem : TTaskDialogBaseButtonItem
	{
		[CLSCompliant(false)]
		[ComVisible(false)]
		public class MetaClass : TTaskDialogBaseButtonItem.MetaClass
		{
			public static MetaClass Instance = new MetaClass();

			public MetaClass()
			{
				FInstanceTypeHandle = typeof(TTaskDialogRadioButtonItem).TypeHandle;
				FClassParent = TTaskDialogBaseButtonItem.MetaClass.Instance;
			}

			static MetaClass()
			{
				RuntimeHelpers.RunClassConstructor(typeof(TTaskDialogRadioButtonItem).TypeHandle);
			}

			public override object Create(TCollection Collection)
			{
				object Result = new TTaskDialogRadioButtonItem(Collection);
				return Result;
			}
		}

		static TTaskDialogRadioButtonItem()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Dialogs).TypeHandle);
		}

		public TTaskDialogRadioButtonItem(TCollection Collection) : base(Collection)
		{
		}

		/// <summary>Selects this radio button of the open dialog (TDM_CLICK_RADIO_BUTTON); with no handle nothing happens.</summary>
		protected override void DoButtonClick()
		{
			if (Client.Handle != IntPtr.Zero)
			{
				Elrevia.Vcl.Units.Windows.SendMessage(Client.Handle, 0x46E, (IntPtr) (int) ModalResult, IntPtr.Zero);
			}
		}

		/// <summary>Sends the enabled state (TDM_ENABLE_RADIO_BUTTON), true as -1; before the dialog exists SetInitialState replays it.</summary>
		protected override void DoSetEnabled()
		{
			if (Client.Handle != IntPtr.Zero)
			{
				Elrevia.Vcl.Units.Windows.SendMessage(Client.Handle, 0x470, (IntPtr) (int) ModalResult, (IntPtr) (Enabled ? -1 : 0));
			}
		}
	}
}
