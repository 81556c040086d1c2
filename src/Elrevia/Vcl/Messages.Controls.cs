using System;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

// The message records whose fields are types of the Controls, Forms and Graphics units. Those
// that carry objects are TCMObjectMsg records: the objects travel with the message's id in LParam.
namespace Elrevia.Vcl
{
	[TUnitName("Elrevia.Vcl.Messages")]
	public class TCMCancelMode : TCMObjectMsg
	{
		public TCMCancelMode()
		{
		}

		public TCMCancelMode(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>The control that cancels the mode.</summary>
		public TControl Sender
		{
			get { return Data as TControl; }
			set { Data = value; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TCMDrag : TCMObjectMsg
	{
		public TCMDrag()
		{
		}

		public TCMDrag(TMessageRecord Message) : base(Message)
		{
		}

		public TDragMessage DragMessage
		{
			get { return (TDragMessage) LoWord(WParam); }
			set { WParam = (IntPtr) (byte) value; }
		}

		/// <summary>The drag in progress; setting it changes it for the sender too.</summary>
		public TDragRec DragRec
		{
			get { return Data is TDragRec Rec ? Rec : default(TDragRec); }
			set { Data = value; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TCMMouseActivate : TCMObjectMsg
	{
		public TCMMouseActivate()
		{
		}

		public TCMMouseActivate(TMessageRecord Message) : base(Message)
		{
		}

		public TMouseActivateRec MouseActivateRec
		{
			get { return Data is TMouseActivateRec Rec ? Rec : default(TMouseActivateRec); }
			set { Data = value; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TCMParentFontChanged : TCMObjectMsg
	{
		public TCMParentFontChanged()
		{
		}

		public TCMParentFontChanged(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>The parent's font, when WParam is nonzero.</summary>
		public TFont Font
		{
			get { return Data as TFont; }
			set { Data = value; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TCMPopupHWndDestroy : TMessageRecord
	{
		public TCMPopupHWndDestroy(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>The popup form's info, which WParam points to.</summary>
		public TPopupFormInfo PopupFormInfo
		{
			get { return WParam == IntPtr.Zero ? default(TPopupFormInfo) : (TPopupFormInfo) Marshal.PtrToStructure(WParam, typeof(TPopupFormInfo)); }
		}

		[THandle]
		public IntPtr PopupControlWnd
		{
			get { return LParam; }
		}
	}
}
