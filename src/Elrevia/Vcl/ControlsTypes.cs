/*
 * Declares the Controls unit's plain data types, and none of them carries behaviour. Flag enums
 * give each member its own bit, so a set of states or styles is the bitwise OR of its members. The
 * range enums only name their MinValue and MaxValue bounds. The structs carry data for alignment,
 * window creation, dragging and mouse activation. The delegates give the event signatures: a ref
 * parameter lets a handler hand back a changed value, while a by-value one is only information.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

// The enums, records, events and small classes of the Controls unit.
namespace Elrevia.Vcl
{
	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TAlign : byte
	{
		alNone = 0,
		alTop = 1,
		alBottom = 2,
		alLeft = 3,
		alRight = 4,
		alClient = 5,
		alCustom = 6
	}

	/// <summary>
	/// Each anchor is one bit, so anchoring to the left and top edges is akLeft | akTop = 3, and
	/// all four edges together give 15.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	[Flags]
	public enum TAnchors : byte
	{
		akLeft = 1,
		akTop = 2,
		akRight = 4,
		akBottom = 8
	}

	/// <summary>
	/// A control can be in several of these states at once, so test one with (state &amp;
	/// csFocusing) != 0 rather than with ==.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	[Flags]
	public enum TControlState : uint
	{
		csLButtonDown = 1,
		csClicked = 2,
		csPalette = 4,
		csReadingState = 8,
		csAlignmentNeeded = 16,
		csFocusing = 32,
		csCreating = 64,
		csPaintCopy = 128,
		csCustomPaint = 256,
		csDestroyingHandle = 512,
		csDocking = 1024,
		csDesignerHide = 2048,
		csPanning = 4096,
		csRecreating = 8192,
		csAligning = 16384
	}

	/// <summary>
	/// Twenty-one single-bit members reach 1048576 (bit 20), which is past a ushort's 65535, so the
	/// set needs a 32-bit type.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	[Flags]
	public enum TControlStyle : uint
	{
		csAcceptsControls = 1,
		csCaptureMouse = 2,
		csDesignInteractive = 4,
		csClickEvents = 8,
		csFramed = 16,
		csSetCaption = 32,
		csOpaque = 64,
		csDoubleClicks = 128,
		csFixedWidth = 256,
		csFixedHeight = 512,
		csNoDesignVisible = 1024,
		csReplicatable = 2048,
		csNoStdEvents = 4096,
		csDisplayDragImage = 8192,
		csReflector = 16384,
		csActionClient = 32768,
		csMenuEvents = 65536,
		csNeedsBorderPaint = 131072,
		csParentBackground = 262144,
		csPannable = 524288,
		csAlignWithMargins = 1048576
	}

	/// <summary>
	/// The six bits reach only 32, so a byte holds every combination, which is at most 63.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	[Flags]
	public enum TScalingFlags : byte
	{
		sfLeft = 1,
		sfTop = 2,
		sfWidth = 4,
		sfHeight = 8,
		sfFont = 16,
		sfDesignSize = 32
	}

	[TUnitName("Elrevia.Vcl.Controls")]
	[Flags]
	public enum TBevelEdges : byte
	{
		beLeft = 1,
		beTop = 2,
		beRight = 4,
		beBottom = 8
	}

	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TBevelCut : byte
	{
		bvNone = 0,
		bvLowered = 1,
		bvRaised = 2,
		bvSpace = 3
	}

	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TBevelKind : byte
	{
		bkNone = 0,
		bkTile = 1,
		bkSoft = 2,
		bkFlat = 3
	}

	/// <summary>1..MaxInt.</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TBevelWidth : uint
	{
		/// <summary>
		/// The two members are only bounds: a valid width w keeps 1 &lt;= w &lt;= 2147483647, and a
		/// width of 0 is outside the range.
		/// </summary>
		MinValue = 1,
		MaxValue = int.MaxValue
	}

	/// <summary>0..MaxInt.</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TBorderWidth : uint
	{
		/// <summary>
		/// Unlike TBevelWidth, zero is in range here, so a border can be absent.
		/// </summary>
		MinValue = 0,
		MaxValue = int.MaxValue
	}

	/// <summary>-1..32767.</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TTabOrder : short
	{
		/// <summary>
		/// The range starts at -1, one below the first real position 0, and ends at 32767.
		/// </summary>
		MinValue = -1,
		MaxValue = short.MaxValue
	}

	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TImeMode : byte
	{
		imDisable = 0,
		imClose = 1,
		imOpen = 2,
		imDontCare = 3,
		imSAlpha = 4,
		imAlpha = 5,
		imHira = 6,
		imSKata = 7,
		imKata = 8,
		imChinese = 9,
		imSHanguel = 10,
		imHanguel = 11
	}

	/// <summary>A cursor index: 0 is the default, negative values the stock cursors.</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TCursor : short
	{
		/// <summary>
		/// Only a few stock cursors are named, and their values are not contiguous (crHourGlass is
		/// -11 and crDrag is -12). Any other short can still be cast to TCursor.
		/// </summary>
		crDefault = 0,
		crNone = -1,
		crArrow = -2,
		crCross = -3,
		crIBeam = -4,
		crDrag = -12,
		crHourGlass = -11
	}

	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TBiDiMode : byte
	{
		bdLeftToRight = 0,
		bdRightToLeft = 1,
		bdRightToLeftNoAlign = 2,
		bdRightToLeftReadingOnly = 3
	}

	[TUnitName("Elrevia.Vcl.Controls")]
	public enum THelpType : byte
	{
		htKeyword = 0,
		htContext = 1
	}

	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TMouseButton : byte
	{
		mbLeft = 0,
		mbRight = 1,
		mbMiddle = 2
	}

	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TMouseActivate : byte
	{
		maDefault = 0,
		maActivate = 1,
		maActivateAndEat = 2,
		maNoActivate = 3,
		maNoActivateAndEat = 4
	}

	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TDragMode : byte
	{
		dmManual = 0,
		dmAutomatic = 1
	}

	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TDragState : byte
	{
		dsDragEnter = 0,
		dsDragLeave = 1,
		dsDragMove = 2
	}

	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TDragKind : byte
	{
		dkDrag = 0,
		dkDock = 1
	}

	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TDragMessage : byte
	{
		dmDragEnter = 0,
		dmDragLeave = 1,
		dmDragMove = 2,
		dmDragDrop = 3,
		dmDragCancel = 4,
		dmFindTarget = 5
	}

	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TDockOrientation : byte
	{
		doNoOrient = 0,
		doHorizontal = 1,
		doVertical = 2
	}

	/// <summary>The result of a modal form: mrNone (0) keeps it open.</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public enum TModalResult
	{
		/// <summary>
		/// The named results run from 0 to 11 with no gaps, and the underlying type is int.
		/// </summary>
		mrNone = 0,
		mrOk = 1,
		mrCancel = 2,
		mrAbort = 3,
		mrRetry = 4,
		mrIgnore = 5,
		mrYes = 6,
		mrNo = 7,
		mrAll = 8,
		mrNoToAll = 9,
		mrYesToAll = 10,
		mrClose = 11
	}

	/// <summary>Marks a string as a control caption (the Controls unit's TCaption type).</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class TCaption : Attribute
	{
	}

	/// <summary>Marks a string as the name of an input method (the Controls unit's TImeName type).</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class TImeName : Attribute
	{
	}

	/// <summary>One child's place in an alignment pass.</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public struct TAlignInfo
	{
		public TList AlignList;
		public int ControlIndex;
		public TAlign Align;
		public int Scratch;
	}

	/// <summary>What CreateWnd needs to register the class and create the window.</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public struct TCreateParams
	{
		/// <summary>
		/// The TCaption attribute marks this string as a control caption, in the same way THandle
		/// marks handle fields below.
		/// </summary>
		[TCaption]
		public string Caption;
		public uint Style;
		public uint ExStyle;
		public int X;
		public int Y;
		public int Width;
		public int Height;
		/// <summary>
		/// The THandle attribute marks this IntPtr as a window handle rather than an ordinary
		/// pointer.
		/// </summary>
		[THandle]
		public IntPtr WndParent;
		public IntPtr Param;
		public TWndClassInfo WindowClass;
		public string WinClassName;
		public TFNWndProc WndProc;
	}

	/// <summary>A drag in progress: the screen point, the drag object, the target control.</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public struct TDragRec
	{
		public TPoint Pos;
		public TDragDockObject Source;
		/// <summary>
		/// The target is typed as object, so it can hold any kind of drop target.
		/// </summary>
		public object Target;
		public bool Docking;
	}

	/// <summary>What CM_MOUSEACTIVATE tells a control about the click that activates its window.</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public struct TMouseActivateRec
	{
		public TPoint MousePos;
		public int HitTest;
		public TMouseButton Button;
		public TShiftState ShiftState;
		/// <summary>
		/// This is the handle of the top-level window, marked with THandle like the other handle
		/// fields.
		/// </summary>
		[THandle]
		public IntPtr TopLevel;
	}

	/// <summary>Where an input method shows its composition window (the Imm32 struct).</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public struct tagCOMPOSITIONFORM
	{
		/// <summary>
		/// The fields follow the native COMPOSITIONFORM in order. A C# struct lays out its fields
		/// sequentially by default, so reordering them would change what native code reads.
		/// </summary>
		public uint dwStyle;
		public TPoint ptCurrentPos;
		public TRect rcArea;
	}

	[TUnitName("Elrevia.Vcl.Controls")]
	public delegate void TMouseEvent(object Sender, TMouseButton Button, TShiftState Shift, int X, int Y);

	[TUnitName("Elrevia.Vcl.Controls")]
	public delegate void TMouseMoveEvent(object Sender, TShiftState Shift, int X, int Y);

	[TUnitName("Elrevia.Vcl.Controls")]
	public delegate void TMouseActivateEvent(object Sender, TMouseButton Button, TShiftState Shift, int X, int Y, int HitTest, ref TMouseActivate MouseActivate);

	/// <summary>
	/// Key is passed by ref, so a handler can replace the key code that the caller goes on with.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public delegate void TKeyEvent(object Sender, ref ushort Key, TShiftState Shift);

	/// <summary>
	/// The character is passed by ref for the same reason: the handler's value is the one that is
	/// kept.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public delegate void TKeyPressEvent(object Sender, ref char Key);

	/// <summary>
	/// The handler can shrink or grow NewWidth and NewHeight, or clear Resize, and the caller then
	/// sees those values.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public delegate void TCanResizeEvent(object Sender, ref int NewWidth, ref int NewHeight, ref bool Resize);

	[TUnitName("Elrevia.Vcl.Controls")]
	public delegate void TDragDropEvent(object Sender, object Source, int X, int Y);

	/// <summary>
	/// Accept comes back through ref, so the handler, not the caller, decides whether the drop is
	/// allowed.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public delegate void TDragOverEvent(object Sender, object Source, int X, int Y, TDragState State, ref bool Accept);

	[TUnitName("Elrevia.Vcl.Controls")]
	public delegate void TDockDropEvent(object Sender, TDragDockObject Source, int X, int Y);

	[TUnitName("Elrevia.Vcl.Controls")]
	public delegate void TDockOverEvent(object Sender, TDragDockObject Source, int X, int Y, TDragState State, ref bool Accept);

	/// <summary>
	/// Clearing Allow through ref is how a handler vetoes the undock.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public delegate void TUnDockEvent(object Sender, TControl Client, TWinControl NewTarget, ref bool Allow);

	/// <summary>
	/// InfluenceRect and CanDock are ref and can be changed. MousePos is passed by value, so
	/// changing it has no effect on the caller.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public delegate void TGetSiteInfoEvent(object Sender, TControl DockClient, ref TRect InfluenceRect, TPoint MousePos, ref bool CanDock);

	/// <summary>
	/// This is the only event here that returns a value: a bool saying whether C1 goes before C2.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public delegate bool TAlignInsertBeforeEvent(TWinControl Sender, TControl C1, TControl C2);

	/// <summary>
	/// The four new bounds and AlignRect are ref and can be overridden. AlignInfo is a struct
	/// passed by value, so any change a handler makes to it is not seen by the caller.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public delegate void TAlignPositionEvent(TWinControl Sender, TControl Control, ref int NewLeft, ref int NewTop, ref int NewWidth, ref int NewHeight, ref TRect AlignRect, TAlignInfo AlignInfo);

	/// <summary>
	/// The window of a windowed control: its handle and the window procedure that leads to
	/// the control's MainWndProc.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public class THwndWrapper
	{
		[THandle]
		public IntPtr Handle;
		/// <summary>
		/// This holds the window procedure, kept in the same object as the handle it serves.
		/// </summary>
		public TFNWndProc FObjInstance;
	}

	/// <summary>What a windowed control offers through an interface.</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public interface IWinControl
	{
		/// <summary>
		/// Params is passed by ref, so an implementation fills in the caller's own TCreateParams
		/// rather than a copy.
		/// </summary>
		void CreateParams(ref TCreateParams Params);
		void SelectNext(TWinControl CurControl, bool GoForward, bool CheckTabStop);
		void FocusChanged(TWinControl NewFocusControl);
	}

	/// <summary>Lays out the clients of a dock site.</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public interface IDockManager
	{
		void InsertControl(TControl Control, TAlign InsertAt, TControl DropCtl);
		void RemoveControl(TControl Control);
		void ResetBounds(bool Force);
		/// <summary>
		/// DockRect is ref: the manager adjusts the caller's rectangle in place for the given
		/// client, drop control and alignment.
		/// </summary>
		void PositionDockRect(TControl Client, TControl DropCtl, TAlign DropAlign, ref TRect DockRect);
	}
}
