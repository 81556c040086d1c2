using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

// The enums, records, events, interfaces and small helper classes of the Forms unit.
namespace Elrevia.Vcl
{
	[TUnitName("Elrevia.Vcl.Forms")]
	public enum TFormStyle : byte
	{
		fsNormal = 0,
		fsMDIChild = 1,
		fsMDIForm = 2,
		fsStayOnTop = 3
	}

	[TUnitName("Elrevia.Vcl.Forms")]
	public enum TFormBorderStyle : byte
	{
		bsNone = 0,
		bsSingle = 1,
		bsSizeable = 2,
		bsDialog = 3,
		bsToolWindow = 4,
		bsSizeToolWin = 5
	}

	[TUnitName("Elrevia.Vcl.Forms")]
	[Flags]
	public enum TBorderIcons : byte
	{
		biSystemMenu = 1,
		biMinimize = 2,
		biMaximize = 4,
		biHelp = 8
	}

	[TUnitName("Elrevia.Vcl.Forms")]
	public enum TPosition : byte
	{
		poDesigned = 0,
		poDefault = 1,
		poDefaultPosOnly = 2,
		poDefaultSizeOnly = 3,
		poScreenCenter = 4,
		poDesktopCenter = 5,
		poMainFormCenter = 6,
		poOwnerFormCenter = 7
	}

	[TUnitName("Elrevia.Vcl.Forms")]
	public enum TWindowState : byte
	{
		wsNormal = 0,
		wsMinimized = 1,
		wsMaximized = 2
	}

	[TUnitName("Elrevia.Vcl.Forms")]
	public enum TDefaultMonitor : byte
	{
		dmDesktop = 0,
		dmPrimary = 1,
		dmMainForm = 2,
		dmActiveForm = 3
	}

	[TUnitName("Elrevia.Vcl.Forms")]
	public enum TPopupMode : byte
	{
		pmNone = 0,
		pmAuto = 1,
		pmExplicit = 2
	}

	[TUnitName("Elrevia.Vcl.Forms")]
	public enum TCloseAction : byte
	{
		caNone = 0,
		caHide = 1,
		caFree = 2,
		caMinimize = 3
	}

	/// <summary>What WM_SHOWWINDOW restores when the owner shows again.</summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	public enum TShowAction : byte
	{
		saIgnore = 0,
		saRestore = 1,
		saMinimize = 2,
		saMaximize = 3
	}

	[TUnitName("Elrevia.Vcl.Forms")]
	[Flags]
	public enum TFormState : byte
	{
		fsCreating = 1,
		fsVisible = 2,
		fsShowing = 4,
		fsModal = 8,
		fsCreatedMDIChild = 16,
		fsActivated = 32
	}

	[TUnitName("Elrevia.Vcl.Forms")]
	public enum TPrintScale : byte
	{
		poNone = 0,
		poProportional = 1,
		poPrintToFit = 2
	}

	[TUnitName("Elrevia.Vcl.Forms")]
	public enum TTileMode : byte
	{
		tbHorizontal = 0,
		tbVertical = 1
	}

	[TUnitName("Elrevia.Vcl.Forms")]
	public enum TScrollBarKind : byte
	{
		sbHorizontal = 0,
		sbVertical = 1
	}

	[TUnitName("Elrevia.Vcl.Forms")]
	public delegate void TCloseEvent(object Sender, ref TCloseAction Action);

	[TUnitName("Elrevia.Vcl.Forms")]
	public delegate void TCloseQueryEvent(object Sender, ref bool CanClose);

	[TUnitName("Elrevia.Vcl.Forms")]
	public delegate void TShortCutEvent(ref TWMKey Msg, ref bool Handled);

	[TUnitName("Elrevia.Vcl.Forms")]
	public delegate bool THelpEvent(ushort Command, int Data, ref bool CallHelp);

	[TUnitName("Elrevia.Vcl.Forms")]
	public delegate void TExceptionEvent(object Sender, Exception E);

	/// <summary>The user32 call that sets a layered window's colour key and opacity.</summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	public delegate LongBool TSetLayeredWindowAttributes([THandle] IntPtr Hwnd, uint crKey, byte bAlpha, uint dwFlags);

	/// <summary>An owner window that was told a popup form went away: the popup's id and where to report its new handle.</summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	public struct TPopupWnd
	{
		public int ID;
		[THandle]
		public IntPtr ControlWnd;
	}

	/// <summary>What a dying popup form tells its owner window (CM_POPUPHWNDDESTROY, passed by pointer).</summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	[StructLayout(LayoutKind.Sequential)]
	public struct TPopupFormInfo
	{
		public int PopupID;
		[THandle]
		public IntPtr PopupWnd;
		public bool IsPopup;
	}

	/// <summary>A form the application keeps by id until its owner window comes back.</summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	public struct TPopupForm
	{
		public int FormID;
		public TCustomForm Form;
		public bool WasPopup;
	}

	[TUnitName("Elrevia.Vcl.Forms")]
	public interface IMDIForm
	{
		TFormStyle GetFormStyle();
	}

	/// <summary>What an embedded OLE object hears from its form.</summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	public interface IOleForm
	{
		void OnDestroy();
		void OnResize();
	}

	/// <summary>The designer of a form, as the form calls it.</summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	public interface IDesignerHook : IDesignerNotify
	{
		void Notification(Component AComponent, TOperation Operation);
		void PaintGrid();
		void PaintMenu();
		void ValidateRename(Component AComponent, string CurName, string NewName);
		object GetService(Type AType);
	}

	/// <summary>SetFormStyle's z-order targets: not topmost, topmost.</summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	internal static class FormStyleZOrder
	{
		internal static readonly IntPtr[] HWND_STYLE = { (IntPtr) (-2), (IntPtr) (-1) };
	}

	/// <summary>SetWindowState's show commands by window state: normal, minimize, maximized.</summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	internal static class WindowStateShowCommands
	{
		internal static readonly int[] ShowCommands = { 1, 6, 3 };
	}

	/// <summary>WMShowWindow's show commands from saRestore on: no-activate, minimized no-activate, maximized.</summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	internal static class ShowActionCommands
	{
		internal static readonly int[] ShowCommands = { 4, 7, 3 };
	}

	/// <summary>SetLayeredAttribs' flags: LWA_ALPHA and LWA_COLORKEY when the option is on.</summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	internal static class LayeredAttribFlags
	{
		internal static readonly int[] cUseAlpha = { 0, 2 };
		internal static readonly int[] cUseColorKey = { 0, 1 };
	}

	/// <summary>ActionExecute's closure: the action being tried.</summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	internal struct ActionExecuteLocals
	{
		internal TBasicAction Action;
	}

	/// <summary>ActionUpdate's closure: the action being updated.</summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	internal struct ActionUpdateLocals
	{
		internal TBasicAction Action;
	}

	/// <summary>
	/// DestroyHandle's window enumeration: the thread's windows that the dying form owns go
	/// with it, as the system takes owned windows down with their owner. Forms among them
	/// queue themselves for recreation in their own WM_DESTROY.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	internal class PopupWindowDestroyer
	{
		[THandle]
		internal IntPtr FOwner;

		internal LongBool DestroyPopupWindow([THandle] IntPtr Window, IntPtr LParam)
		{
			if (Window != FOwner && Windows.GetWindow(Window, 4) == FOwner)
			{
				Windows.DestroyWindow(Window);
			}
			LongBool Result = (LongBool) 1;
			return Result;
		}
	}

	/// <summary>The MDI client window of an MDI frame, created beside the frame's own window.</summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	internal class TMDIClientWrapper : THwndWrapper
	{
		internal THwndWrapper FFrame;

		internal TMDIClientWrapper(THwndWrapper AFrame)
		{
			FFrame = AFrame;
		}
	}
}
