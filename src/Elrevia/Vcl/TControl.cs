/*
 * Defines the base control type, which a control with no window of its own uses directly. Messages
 * enter through the replaceable WindowProc delegate, which starts out as WndProc, and are routed
 * by number to the MessageMethod handlers; those handlers turn raw mouse messages into capture,
 * click, double-click and mouse events. Every size change goes through SetBounds, where
 * OnCanResize, auto size and the constraints may alter the request before the old and new
 * rectangles are invalidated on the parent's window and the parent is asked to realign. Colour,
 * font and BiDi mode follow the parent while their Parent flags are set, and setting any of them
 * directly clears that flag. Docking, dragging, actions and streaming sit on the same fields, and
 * the component plumbing is forwarded to TComponentHelper.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// The base of every control: bounds, parent, visibility, alignment and anchors, text, colour
	/// and font, the mouse, and docking. A control without a window is painted by its parent.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public class TControl : Component, IDisposable, IVclComponent, IPersistStream
	{
		/// <summary>
		/// The windowed control whose client area holds this one; Left and Top are relative to it.
		/// No method of this class assigns it: SetParent only calls the parent's RemoveControl and
		/// InsertControl.
		/// </summary>
		internal TWinControl FParent;
		/// <summary>
		/// Every Perform overload calls this delegate. It starts as WndProc; a replacement set
		/// through WindowProc that does not pass messages on to WndProc turns off all the handling
		/// in this class.
		/// </summary>
		internal TWndMethod FWindowProc;
		internal int FLeft;
		internal int FTop;
		internal int FWidth;
		internal int FHeight;
		/// <summary>
		/// The width and height last set by the program rather than by alignment;
		/// UpdateExplicitBounds refreshes them except while reading or during an anchor move.
		/// </summary>
		internal int FExplicitWidth;
		internal int FExplicitHeight;
		/// <summary>
		/// Capability flags such as csCaptureMouse, csClickEvents, csOpaque and csNoStdEvents; the
		/// message handlers below consult them on each message.
		/// </summary>
		internal TControlStyle FControlStyle;
		/// <summary>
		/// Transient flags: csLButtonDown and csClicked between a press and its release, csDocking
		/// inside DoDock, and csReadingState inside ReadState.
		/// </summary>
		internal TControlState FControlState;
		/// <summary>
		/// Chooses which parts ChangeScale scales while loading; ChangeScale clears it on every
		/// call.
		/// </summary>
		internal TScalingFlags FScalingFlags;
		internal bool FVisible;
		internal bool FEnabled;
		/// <summary>
		/// While true the font follows the parent; FontChanged clears it on any change to FFont.
		/// </summary>
		internal bool FParentFont;
		/// <summary>
		/// While true the colour follows the parent; SetColor clears it.
		/// </summary>
		internal bool FParentColor;
		/// <summary>
		/// While true the BiDi mode follows the parent; SetBiDiMode clears it.
		/// </summary>
		internal bool FParentBiDiMode;
		internal bool FAutoSize;
		internal bool FIsControl;
		// Set while the parent aligns this control, so the move does not redo the anchor rules.
		internal bool FAnchorMove;
		internal TAlign FAlign;
		internal TAnchors FAnchors;
		/// <summary>
		/// The parent's client size at the time the anchor rules were recorded, filled in by the
		/// parent; it is zeroed when only the left and top anchors are set.
		/// </summary>
		internal TPoint FOriginalParentSize;
		/// <summary>
		/// For each axis, the value the anchors keep: the size when both sides are anchored, the
		/// near edge when only the far side is, and the centre when neither is.
		/// </summary>
		internal TPoint FAnchorRules;
		/// <summary>
		/// The centre of the control at the time the anchor rules were recorded.
		/// </summary>
		internal TPoint FAnchorOrigin;
		internal TSizeConstraints FConstraints;
		internal TMargins FMargins;
		[TCaption]
		internal string FText;
		internal string FHint;
		internal TFont FFont;
		internal TColor FColor;
		internal TCursor FCursor;
		internal TBiDiMode FBiDiMode;
		internal THelpType FHelpType;
		internal THelpContext FHelpContext;
		internal string FHelpKeyword;
		internal TPopupMenu FPopupMenu;
		internal TControlActionLink FActionLink;
		internal TDragMode FDragMode;
		internal TDragKind FDragKind;
		internal TWinControl FHostDockSite;
		/// <summary>
		/// The class a parent must have for GetFloating to count the control as floating; with none
		/// set, the control never floats.
		/// </summary>
		internal TWinControl.MetaClass FFloatingDockSiteClass;
		internal TNotifyEvent FOnClick;
		internal TNotifyEvent FOnDblClick;
		internal TNotifyEvent FOnResize;
		internal TNotifyEvent FOnMouseEnter;
		internal TNotifyEvent FOnMouseLeave;
		internal TCanResizeEvent FOnCanResize;
		internal TMouseEvent FOnMouseDown;
		internal TMouseEvent FOnMouseUp;
		internal TMouseMoveEvent FOnMouseMove;
		internal TMouseActivateEvent FOnMouseActivate;
		internal TDragDropEvent FOnDragDrop;
		internal TDragOverEvent FOnDragOver;
		/// <summary>
		/// Set at the end of Dispose so that a second call does nothing.
		/// </summary>
		protected internal bool Disposed_;

		static TControl()
		{
			// Runs the class constructor of the Controls unit, so that its shared state (capture
			// control, drag control, the AnchorAlign table) is initialised before any control uses
			// it.
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Controls).TypeHandle);
		}

		public TControl(Component AOwner)
		{
			TComponentHelper.Create(this, AOwner);
			// Messages go to this object's own WndProc until a caller replaces the delegate.
			FWindowProc = new TWndMethod(WndProc);
			// Mouse capture, clicks, double clicks and caption-follows-name are on by default;
			// descendants clear flags they do not want.
			FControlStyle = TControlStyle.csCaptureMouse | TControlStyle.csClickEvents | TControlStyle.csSetCaption | TControlStyle.csDoubleClicks;
			FVisible = true;
			FEnabled = true;
			FParentFont = true;
			FParentColor = true;
			FParentBiDiMode = true;
			FAnchors = TAnchors.akLeft | TAnchors.akTop;
			FFont = new TFont();
			// Any later change to the font, including Assign, raises this handler, which clears
			// ParentFont and repaints.
			FFont.set_OnChange(new TNotifyEvent(FontChanged));
			// clWindow
			FColor = (TColor) unchecked((int) 0xFF000005);
			FCursor = TCursor.crDefault;
			FHelpType = THelpType.htContext;
			// Changing a constraint re-applies the size through AdjustSize.
			FConstraints = new TSizeConstraints(this);
			FConstraints.set_OnChange(new TNotifyEvent(DoConstraintsChange));
			// Changing a margin asks the parent to realign.
			FMargins = new TMargins(this);
			FMargins.set_OnChange(new TNotifyEvent(DoMarginChange));
		}

		/// <summary>Leaves the parent, drops the action link and frees what the constructor made.</summary>
		public virtual void Dispose()
		{
			// The guard makes repeated Dispose calls harmless; Disposed_ is set only after all the
			// steps below.
			if (!Disposed_)
			{
				Destroying();
				// A control being freed must not keep the mouse capture, or the shared capture
				// would point at a dead object.
				if (Elrevia.Vcl.Units.Controls.CaptureControl == this)
					Elrevia.Vcl.Units.Controls.SetCaptureControl(null);
				// Removes the control from its dock site's client list, so the site no longer
				// lists it.
				if (FHostDockSite != null && FHostDockSite.FDockClients != null)
					FHostDockSite.FDockClients.Remove(this);
				// Leaves the parent's child list before the font, constraints and margins are
				// freed.
				if (FParent != null)
					FParent.RemoveControl(this);
				FActionLink.Free();
				FActionLink = null;
				FFont.Free();
				FConstraints.Free();
				FMargins.Free();
				// Component-level teardown runs after the control-specific cleanup.
				base.Dispose();
				Disposed_ = true;
			}
		}

		#region Messages

		/// <summary>Sends a message straight to the control's WindowProc and returns its result.</summary>
		public IntPtr Perform(uint Msg, IntPtr WParam, IntPtr LParam)
		{
			// The message is built on the stack and handed by reference, so the handler's Result
			// comes back in it.
			TMessage LMessage = new TMessage(Msg, WParam, LParam);
			get_WindowProc().Invoke(ref LMessage);
			IntPtr Result = LMessage.Result;
			return Result;
		}

		/// <summary>LParam carries the text as a null-terminated UTF-16 string for the call.</summary>
		public IntPtr Perform(uint Msg, IntPtr WParam, string LParam)
		{
			// A null string is sent as empty text. The unmanaged copy lives only for the duration
			// of the call, so a handler must not keep the pointer.
			IntPtr LText = Marshal.StringToHGlobalUni(LParam ?? "");
			try
			{
				IntPtr Result = Perform(Msg, WParam, LText);
				return Result;
			}
			finally
			{
				// Freed in finally, so an exception from the handler does not leak the copy.
				Marshal.FreeHGlobal(LText);
			}
		}

		/// <summary>
		/// LParam is a buffer of BufLen characters that the message fills. The text read back ends
		/// at the result when ResultIsLen, else at the first null.
		/// </summary>
		public IntPtr Perform(uint Msg, IntPtr WParam, ref string LParam, uint BufLen, bool ResultIsLen)
		{
			// Room for BufLen characters plus a terminating null, two bytes each; for BufLen 10
			// that is 22 bytes.
			IntPtr LBuffer = Marshal.AllocHGlobal((int) (BufLen + 1) * 2);
			try
			{
				// Zeroing the first character makes the null-terminated read return an empty
				// string when the handler writes nothing.
				Marshal.WriteInt16(LBuffer, 0);
				IntPtr Result = Perform(Msg, WParam, LBuffer);
				if (ResultIsLen)
				{
					// The result is taken as a character count and clamped to 0..BufLen; for
					// example, BufLen 10 and a result of 25 read back 10 characters, and a
					// negative result reads back none.
					int LLen = (int) (long) Result;
					if (LLen < 0)
						LLen = 0;
					if (LLen > (int) BufLen)
						LLen = (int) BufLen;
					LParam = Marshal.PtrToStringUni(LBuffer, LLen);
				}
				else
					LParam = Marshal.PtrToStringUni(LBuffer);
				return Result;
			}
			finally
			{
				Marshal.FreeHGlobal(LBuffer);
			}
		}

		/// <summary>A message that carries an object: the handler gets the object itself.</summary>
		public IntPtr Perform(uint Msg, TCMObjectMsg Message)
		{
			// The message number is stored in the object before it is unwrapped into the plain
			// TMessage the handlers receive.
			Message.Msg = Msg;
			TMessage LMessage = Elrevia.Vcl.Units.Messages.UnwrapMessage(Message);
			get_WindowProc().Invoke(ref LMessage);
			IntPtr Result = LMessage.Result;
			return Result;
		}

		public TWndMethod get_WindowProc()
		{
			TWndMethod Result = FWindowProc;
			return Result;
		}

		public void set_WindowProc(TWndMethod Value)
		{
			FWindowProc = Value;
		}

		[Browsable(false)]
		public event TWndMethod WindowProc
		{
			// Adding a handler replaces the current one outright instead of chaining, and removing
			// does nothing, so the only way back is to set a new delegate.
			add { set_WindowProc(value); }
			remove { }
		}

		/// <summary>
		/// Double clicks become plain button downs unless the control asks for them; a left button
		/// down starts an automatic drag. The message then goes to its handler.
		/// </summary>
		protected internal virtual void WndProc(ref TMessage Message)
		{
			int LMsg = (int) Message.Msg;
			// The mouse range handled by the message methods below, from 512 (WMMouseMove) to 522
			// (WMMouseWheel).
			if (LMsg >= 512 && LMsg <= 522)
			{
				// Without csDoubleClicks, each double-click message (515, 518, 521) is lowered by
				// 2 to the matching button-down message (513, 516, 519), so the control sees two
				// presses instead of a double click.
				if ((FControlStyle & TControlStyle.csDoubleClicks) == 0 && (LMsg == 515 || LMsg == 518 || LMsg == 521))
					Message.Msg -= 2;
				switch (Message.Msg)
				{
				case 513:
				case 515:
					// In automatic drag mode a left press only starts the drag; returning here
					// means WMLButtonDown never runs for it, so there is no capture, no csClicked
					// and no OnMouseDown.
					if (FDragMode == TDragMode.dmAutomatic)
					{
						BeginAutoDrag();
						return;
					}
					// Records that the left button is down until the matching 514 (WMLButtonUp)
					// clears it.
					FControlState |= TControlState.csLButtonDown;
					break;
				case 514:
					FControlState &= ~TControlState.csLButtonDown;
					break;
				}
				// During this control's own drag, moves and left releases drive the drag instead
				// of reaching the handlers.
				if (Dragging() && (Message.Msg == 512 || Message.Msg == 514))
				{
					// The low and high words of LParam are the client X and Y, cast to short so
					// that positions left of or above the control stay negative; for example
					// 0x0014000A gives (10, 20), and a low word of 0xFFFF gives -1.
					TPoint LPos = ClientToScreen(new TPoint((short) ((long) Message.LParam & 0xFFFF), (short) (((long) Message.LParam >> 16) & 0xFFFF)));
					if (Message.Msg == 512)
						Elrevia.Vcl.Units.Controls.DragTo(LPos);
					else
						Elrevia.Vcl.Units.Controls.DragDone(LPos, true);
					return;
				}
			}
			// The message is boxed so that Dispatch can find the handler for its number, then
			// copied back so that the handler's Result reaches the caller of Perform.
			object LBoxed = Message;
			Dispatch(ref LBoxed);
			Message = Elrevia.Vcl.Units.Messages.UnwrapMessage(LBoxed);
		}

		/// <summary>A control without a window has no default handling.</summary>
		public virtual void DefaultHandler(ref object Message)
		{
		}

		public void Dispatch(ref object Message)
		{
			TObjectHelper.Dispatch(this, ref Message);
		}

		/// <summary>
		/// Passes a message on to DefaultHandler, boxing it and casting it back so that changes
		/// made there are seen by the caller.
		/// </summary>
		private void Inherited<T>(ref T Message) where T : class
		{
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as T;
		}

		/// <summary>
		/// Converts the button and key bits of a mouse message: 1 left, 2 right, 4 Shift, 8 Ctrl,
		/// 16 middle; Keys 5, for example, gives ssShift and ssLeft.
		/// </summary>
		private static TShiftState KeysToShiftState(int Keys)
		{
			TShiftState Result = 0;
			if ((Keys & 4) != 0)
				Result |= TShiftState.ssShift;
			if ((Keys & 8) != 0)
				Result |= TShiftState.ssCtrl;
			if ((Keys & 1) != 0)
				Result |= TShiftState.ssLeft;
			if ((Keys & 2) != 0)
				Result |= TShiftState.ssRight;
			if ((Keys & 16) != 0)
				Result |= TShiftState.ssMiddle;
			// Alt has no bit in Keys, so its state is read from the keyboard; a negative result
			// from GetKeyState means the key is down.
			if (Elrevia.Vcl.Units.Windows.GetKeyState(18) < 0)
				Result |= TShiftState.ssAlt;
			return Result;
		}

		/// <summary>
		/// csNoStdEvents turns off the mouse events while the rest of the handling still runs;
		/// Shift adds ssDouble for double clicks.
		/// </summary>
		private void DoMouseDown(ref TWMMouse Message, TMouseButton Button, TShiftState Shift)
		{
			if ((FControlStyle & TControlStyle.csNoStdEvents) == 0)
				MouseDown(Button, KeysToShiftState((int) (long) Message.Keys) | Shift, Message.XPos, Message.YPos);
		}

		private void DoMouseUp(ref TWMMouse Message, TMouseButton Button)
		{
			if ((FControlStyle & TControlStyle.csNoStdEvents) == 0)
				MouseUp(Button, KeysToShiftState((int) (long) Message.Keys), Message.XPos, Message.YPos);
		}

		[MessageMethod(513)]
		public virtual void WMLButtonDown(ref TWMMouse Message)
		{
			Inherited(ref Message);
			// Capturing the mouse makes the release arrive here even when it happens outside the
			// control.
			if ((FControlStyle & TControlStyle.csCaptureMouse) != 0)
				MouseCapture = true;
			// Marks a possible click that WMLButtonUp completes.
			if ((FControlStyle & TControlStyle.csClickEvents) != 0)
				FControlState |= TControlState.csClicked;
			DoMouseDown(ref Message, TMouseButton.mbLeft, 0);
		}

		[MessageMethod(515)]
		public virtual void WMLButtonDblClk(ref TWMMouse Message)
		{
			Inherited(ref Message);
			if ((FControlStyle & TControlStyle.csCaptureMouse) != 0)
				MouseCapture = true;
			// DblClick fires before OnMouseDown, and only when the control takes click events.
			if ((FControlStyle & TControlStyle.csClickEvents) != 0)
				DblClick();
			DoMouseDown(ref Message, TMouseButton.mbLeft, TShiftState.ssDouble);
		}

		/// <summary>A click is a left down and up both inside the control.</summary>
		[MessageMethod(514)]
		public virtual void WMLButtonUp(ref TWMMouse Message)
		{
			Inherited(ref Message);
			// Releases the capture taken at the press.
			if ((FControlStyle & TControlStyle.csCaptureMouse) != 0)
				MouseCapture = false;
			// Fires a click only when a press on this control set csClicked and the release is
			// still inside the client rectangle, so dragging off before releasing cancels it.
			if ((FControlState & TControlState.csClicked) != 0)
			{
				FControlState &= ~TControlState.csClicked;
				if (Elrevia.Vcl.Units.Types.PtInRect(ClientRect, new TPoint(Message.XPos, Message.YPos)))
					Click();
			}
			DoMouseUp(ref Message, TMouseButton.mbLeft);
		}

		[MessageMethod(516)]
		public virtual void WMRButtonDown(ref TWMMouse Message)
		{
			Inherited(ref Message);
			DoMouseDown(ref Message, TMouseButton.mbRight, 0);
		}

		[MessageMethod(518)]
		public virtual void WMRButtonDblClk(ref TWMMouse Message)
		{
			Inherited(ref Message);
			DoMouseDown(ref Message, TMouseButton.mbRight, TShiftState.ssDouble);
		}

		[MessageMethod(517)]
		public virtual void WMRButtonUp(ref TWMMouse Message)
		{
			Inherited(ref Message);
			DoMouseUp(ref Message, TMouseButton.mbRight);
		}

		[MessageMethod(519)]
		public virtual void WMMButtonDown(ref TWMMouse Message)
		{
			Inherited(ref Message);
			DoMouseDown(ref Message, TMouseButton.mbMiddle, 0);
		}

		[MessageMethod(521)]
		public virtual void WMMButtonDblClk(ref TWMMouse Message)
		{
			Inherited(ref Message);
			DoMouseDown(ref Message, TMouseButton.mbMiddle, TShiftState.ssDouble);
		}

		[MessageMethod(520)]
		public virtual void WMMButtonUp(ref TWMMouse Message)
		{
			Inherited(ref Message);
			DoMouseUp(ref Message, TMouseButton.mbMiddle);
		}

		[MessageMethod(512)]
		public virtual void WMMouseMove(ref TWMMouse Message)
		{
			Inherited(ref Message);
			if ((FControlStyle & TControlStyle.csNoStdEvents) == 0)
				MouseMove(KeysToShiftState((int) (long) Message.Keys), Message.XPos, Message.YPos);
		}

		[MessageMethod(522)]
		public virtual void WMMouseWheel(ref TMessage Message)
		{
			// A nonzero Result means some handler took the wheel; only otherwise is the default
			// handling run.
			MouseWheelHandler(ref Message);
			if (Message.Result == IntPtr.Zero)
				Inherited(ref Message);
		}

		/// <summary>The wheel goes to the parent form first, else to this control as CM_MOUSEWHEEL.</summary>
		public virtual void MouseWheelHandler(ref TMessage Message)
		{
			TCustomForm LForm = Elrevia.Vcl.Units.Forms.GetParentForm(this, true);
			// The form gets the wheel first so it can redirect it; when this control is the form,
			// or has none, it goes to this control as a message.
			if (LForm != null && LForm != this)
				LForm.MouseWheelHandler(ref Message);
			else
				Message.Result = Perform(45123u, Message.WParam, Message.LParam);
		}

		/// <summary>
		/// A message not yet answered shows the popup menu of the control, else gets the default
		/// handling.
		/// </summary>
		[MessageMethod(123)]
		public virtual void WMContextMenu(ref TWMContextMenu Message)
		{
			// A message already answered by a child is not shown twice.
			if (Message.Result != IntPtr.Zero)
				return;
			TSmallPoint LSmallPos = Message.Pos;
			TPoint LPos = new TPoint(LSmallPos.X, LSmallPos.Y);
			// A position of (-1, -1) carries no point; the menu then opens at the control's
			// top-left corner on screen.
			bool LInvalid = LPos.X == -1 && LPos.Y == -1;
			TPopupMenu LMenu = GetPopupMenu();
			if (LMenu != null && LMenu.AutoPopup)
			{
				if (LInvalid)
					LPos = ClientToScreen(new TPoint(0, 0));
				LMenu.Popup(LPos.X, LPos.Y);
				// Marking the message answered stops the default handling below.
				Message.Result = (IntPtr) 1;
			}
			if (Message.Result == IntPtr.Zero)
				Inherited(ref Message);
		}

		[MessageMethod(71)]
		public virtual void WMWindowPosChanged(ref TWMWindowPosMsg Message)
		{
			Inherited(ref Message);
		}

		/// <summary>Graphic children answer the hit test for any point inside them.</summary>
		[MessageMethod(45066)]
		public virtual void CMHitTest(ref TMessage Message)
		{
			// Answering 1 for every point means the whole bounding rectangle counts as the
			// control.
			Message.Result = (IntPtr) 1;
		}

		[MessageMethod(45084)]
		public virtual void CMDesignHitTest(ref TWMMouse Message)
		{
			Inherited(ref Message);
		}

		[MessageMethod(45067)]
		public virtual void CMVisibleChanged(ref TMessage Message)
		{
			// Always invalidated as visible so that hiding also repaints the area; the background
			// is kept only when the control is now visible and opaque.
			InvalidateControl(true, FVisible && (FControlStyle & TControlStyle.csOpaque) != 0);
		}

		[MessageMethod(45068)]
		public virtual void CMEnabledChanged(ref TMessage Message)
		{
			Invalidate();
		}

		[MessageMethod(45069)]
		public virtual void CMColorChanged(ref TMessage Message)
		{
			Invalidate();
		}

		[MessageMethod(45070)]
		public virtual void CMFontChanged(ref TMessage Message)
		{
			Invalidate();
		}

		[MessageMethod(45109)]
		public virtual void CMSysFontChanged(ref TMessage Message)
		{
		}

		[MessageMethod(45116)]
		public virtual void CMBiDiModeChanged(ref TMessage Message)
		{
			// Repaints only on a Middle East locale and when WParam is nonzero; SetBiDiMode sends
			// zero.
			if (Elrevia.Vcl.Units.SysUtils.SysLocale.MiddleEast && Message.WParam != IntPtr.Zero)
				Invalidate();
		}

		[MessageMethod(45074)]
		public virtual void CMTextChanged(ref TMessage Message)
		{
		}

		/// <summary>WParam nonzero: the colour is in LParam; otherwise the parent's colour.</summary>
		[MessageMethod(45065)]
		public virtual void CMParentColorChanged(ref TMessage Message)
		{
			// Ignored once the control has its own colour.
			if (FParentColor)
			{
				// For example, a parent that broadcasts with WParam 1 and a colour in LParam sets
				// that colour here without the control reading its parent's field.
				if (Message.WParam != IntPtr.Zero)
					SetColor((TColor) (int) (long) Message.LParam);
				else if (FParent != null)
					SetColor(FParent.FColor);
				// SetColor cleared FParentColor; the colour still comes from the parent, so the
				// flag is restored.
				FParentColor = true;
			}
		}

		[MessageMethod(45320)]
		public virtual void CMParentFontChanged(ref TCMParentFontChanged Message)
		{
			if (FParentFont)
			{
				// As with colour: nonzero WParam carries the font in the message, zero copies the
				// parent's font.
				if (Message.WParam != IntPtr.Zero)
					SetFont(Message.Font);
				else if (FParent != null)
					SetFont(FParent.FFont);
				// Assigning the font raises FontChanged, which clears FParentFont; it is restored
				// here.
				FParentFont = true;
			}
		}

		[MessageMethod(45117)]
		public virtual void CMParentBiDiModeChanged(ref TMessage Message)
		{
			if (FParentBiDiMode && FParent != null)
			{
				// The BiDiMode setter clears FParentBiDiMode, which the next line sets again.
				BiDiMode = FParent.BiDiMode;
				FParentBiDiMode = true;
			}
		}

		/// <summary>
		/// WParam zero: the mouse entered this control itself; the event fires and the parent is
		/// told. A nonzero WParam is such a notice from a child.
		/// </summary>
		[MessageMethod(45075)]
		public virtual void CMMouseEnter(ref TMessage Message)
		{
			// Notices from children (nonzero WParam) are ignored here, so OnMouseEnter fires only
			// for the control the mouse actually entered.
			if (Message.WParam == IntPtr.Zero)
			{
				if (FOnMouseEnter != null)
					FOnMouseEnter(this);
				// The parent hears of it through DoMouseEnter.
				if (FParent != null)
					DoMouseEnter();
			}
		}

		[MessageMethod(45076)]
		public virtual void CMMouseLeave(ref TMessage Message)
		{
			if (Message.WParam == IntPtr.Zero)
			{
				if (FOnMouseLeave != null)
					FOnMouseLeave(this);
				if (FParent != null)
					DoMouseLeave();
			}
		}

		[MessageMethod(45131)]
		public virtual void CMMouseActivate(ref TCMMouseActivate Message)
		{
			TMouseActivateRec LRec = Message.MouseActivateRec;
			// The event's answer becomes the message result.
			Message.Result = (IntPtr) (int) MouseActivate(LRec.Button, LRec.ShiftState, LRec.MousePos.X, LRec.MousePos.Y, LRec.HitTest);
		}

		/// <summary>Without an answer of its own, the control asks its parent.</summary>
		protected internal virtual TMouseActivate MouseActivate(TMouseButton Button, TShiftState Shift, int X, int Y, int HitTest)
		{
			TMouseActivate Result = TMouseActivate.maDefault;
			if (FOnMouseActivate != null)
				FOnMouseActivate(this, Button, Shift, X, Y, HitTest, ref Result);
			// X and Y are shifted into the parent's client coordinates; a control at Left 100 that
			// was clicked at X 5 passes 105.
			if (Result == TMouseActivate.maDefault && FParent != null)
				Result = FParent.MouseActivate(Button, Shift, X + FLeft, Y + FTop, HitTest);
			return Result;
		}

		/// <summary>The parent is told with WParam 1 and the index among its graphic children.</summary>
		protected internal virtual void DoMouseEnter()
		{
			// The index is -1 when the parent keeps no list of graphic children.
			FParent.Perform(45075u, (IntPtr) 1, (IntPtr) (FParent.FControls != null ? FParent.FControls.IndexOf(this) : -1));
		}

		protected internal virtual void DoMouseLeave()
		{
			FParent.Perform(45076u, (IntPtr) 1, (IntPtr) (FParent.FControls != null ? FParent.FControls.IndexOf(this) : -1));
		}

		/// <summary>
		/// Tells the host dock site (CM_DOCKNOTIFICATION) of a message this control got: WParam is
		/// the message, LParam its LParam. Not while dragging, loading or destroying.
		/// </summary>
		protected internal void SendDockNotification(uint Msg, IntPtr WParam, IntPtr LParam)
		{
			// Skipped while any drag is running and while this control is loading or being
			// destroyed. The message number travels in WParam; the WParam argument is not sent.
			if (FHostDockSite != null && Elrevia.Vcl.Units.Controls.DragControl == null && (TComponentHelper.get_ComponentState(this) & (TComponentState.csLoading | TComponentState.csDestroying)) == 0)
				FHostDockSite.Perform(45135u, (IntPtr) Msg, LParam);
		}

		#endregion Messages

		#region Mouse, keyboard and click

		protected internal virtual void MouseDown(TMouseButton Button, TShiftState Shift, int X, int Y)
		{
			if (FOnMouseDown != null)
				FOnMouseDown(this, Button, Shift, X, Y);
		}

		protected internal virtual void MouseMove(TShiftState Shift, int X, int Y)
		{
			if (FOnMouseMove != null)
				FOnMouseMove(this, Shift, X, Y);
		}

		protected internal virtual void MouseUp(TMouseButton Button, TShiftState Shift, int X, int Y)
		{
			if (FOnMouseUp != null)
				FOnMouseUp(this, Button, Shift, X, Y);
		}

		/// <summary>OnClick, or the action's execution when there is no handler.</summary>
		public virtual void Click()
		{
			// An OnClick handler takes priority over the action, and actions run only at run time.
			if (FOnClick != null)
				FOnClick(this);
			else if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0 && FActionLink != null)
				FActionLink.Execute(this);
		}

		protected internal virtual void DblClick()
		{
			if (FOnDblClick != null)
				FOnDblClick(this);
		}

		protected internal virtual TPopupMenu GetPopupMenu()
		{
			TPopupMenu Result = FPopupMenu;
			return Result;
		}

		[Browsable(false)]
		public bool MouseCapture
		{
			get
			{
				// True only while the shared capture control is this one.
				bool Result = Elrevia.Vcl.Units.Controls.GetCaptureControl() == this;
				return Result;
			}
			set
			{
				// Setting false releases the capture only when this control held it, so another
				// control's capture is left alone.
				if (MouseCapture != value)
					Elrevia.Vcl.Units.Controls.SetCaptureControl(value ? this : null);
			}
		}

		#endregion Mouse, keyboard and click

		#region Bounds, alignment and anchors

		/// <summary>
		/// The size first passes the resize checks and the constraints; the parent then realigns
		/// its children and the control repaints at its new place.
		/// </summary>
		public virtual void SetBounds(int ALeft, int ATop, int AWidth, int AHeight)
		{
			// CheckNewSize may change the width and height; a refused size, or bounds equal to the
			// current ones, changes nothing.
			if (CheckNewSize(ref AWidth, ref AHeight) && (ALeft != FLeft || ATop != FTop || AWidth != FWidth || AHeight != FHeight))
			{
				// The old rectangle is invalidated before the fields change, and the new one
				// after, so both areas are repainted.
				InvalidateControl(Visible, false);
				FLeft = ALeft;
				FTop = ATop;
				FWidth = AWidth;
				FHeight = AHeight;
				// The anchor rules are recorded from the new bounds before the parent realigns,
				// since the realignment works from them.
				UpdateAnchorRules();
				UpdateExplicitBounds();
				Invalidate();
				RequestAlign();
				// OnResize does not fire during streaming.
				if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)
					Resize();
			}
		}

		/// <summary>
		/// Lets OnCanResize and the constraints have their say: false keeps the old size; the
		/// size may come back changed.
		/// </summary>
		protected internal bool CheckNewSize(ref int NewWidth, ref int NewHeight)
		{
			// Working on copies means a refusal leaves the caller's values untouched.
			int W = NewWidth;
			int H = NewHeight;
			bool Result = CanResize(ref W, ref H);
			if (Result)
			{
				// The auto size is kept only when CanAutoSize agrees; the base version always
				// agrees and leaves the size unchanged.
				if (FAutoSize)
				{
					int W2 = W;
					int H2 = H;
					if (CanAutoSize(ref W2, ref H2))
					{
						W = W2;
						H = H2;
					}
				}
				// The constraints come last, so they win over both OnCanResize and the auto size;
				// a width of 50 with MinWidth 80 becomes 80.
				DoConstrainedResize(ref W, ref H);
				NewWidth = W;
				NewHeight = H;
			}
			return Result;
		}

		protected internal virtual bool CanResize(ref int NewWidth, ref int NewHeight)
		{
			bool Result = true;
			if (FOnCanResize != null)
				FOnCanResize(this, ref NewWidth, ref NewHeight, ref Result);
			return Result;
		}

		protected internal virtual bool CanAutoSize(ref int NewWidth, ref int NewHeight)
		{
			bool Result = true;
			return Result;
		}

		/// <summary>A limit of 0 means none.</summary>
		private void DoConstrainedResize(ref int NewWidth, ref int NewHeight)
		{
			int MinWidth = FConstraints.MinWidth;
			int MinHeight = FConstraints.MinHeight;
			int MaxWidth = FConstraints.MaxWidth;
			int MaxHeight = FConstraints.MaxHeight;
			// Descendants may tighten or loosen the limits for this one call without changing
			// Constraints.
			ConstrainedResize(ref MinWidth, ref MinHeight, ref MaxWidth, ref MaxHeight);
			// When the size is above the maximum the minimum is not checked; MaxWidth 100 with a
			// new width of 150 gives 100.
			if (MaxWidth > 0 && NewWidth > MaxWidth)
				NewWidth = MaxWidth;
			else if (MinWidth > 0 && NewWidth < MinWidth)
				NewWidth = MinWidth;
			// Heights follow the same rule as widths.
			if (MaxHeight > 0 && NewHeight > MaxHeight)
				NewHeight = MaxHeight;
			else if (MinHeight > 0 && NewHeight < MinHeight)
				NewHeight = MinHeight;
		}

		/// <summary>
		/// The hook that lets descendants change the limits; the base version keeps them.
		/// </summary>
		protected internal virtual void ConstrainedResize(ref int MinWidth, ref int MinHeight, ref int MaxWidth, ref int MaxHeight)
		{
		}

		internal void DoConstraintsChange(object Sender)
		{
			AdjustSize();
		}

		internal void DoMarginChange(object Sender)
		{
			RequestAlign();
		}

		/// <summary>Applies the constraints and auto size again at the current bounds.</summary>
		protected internal virtual void AdjustSize()
		{
			// Skipped while loading; Loaded and later changes apply the size afterwards.
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)
			{
				int W = FWidth;
				int H = FHeight;
				// SetBounds runs the same checks once more on the adjusted size.
				if (CheckNewSize(ref W, ref H))
					SetBounds(FLeft, FTop, W, H);
			}
		}

		protected internal virtual void Resize()
		{
			if (FOnResize != null)
				FOnResize(this);
		}

		protected internal virtual void Resizing(TWindowState State)
		{
		}

		/// <summary>The parent lays out its children again, starting from this one.</summary>
		protected internal virtual void RequestAlign()
		{
			// Without a parent there is nothing to lay out.
			if (FParent != null)
				FParent.AlignControl(this);
		}

		/// <summary>
		/// Records where the control stands against its parent's client size, for the anchors to
		/// keep: the width (or left) when anchored right, the centre when anchored on neither side.
		/// </summary>
		protected internal void UpdateAnchorRules()
		{
			// Skipped while the parent itself moves the control and while loading; Loaded records
			// the rules afterwards.
			if (!FAnchorMove && (TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)
			{
				TAnchors LAnchors = FAnchors;
				// With only the left and top anchors the control keeps its position, so no rules
				// are needed.
				if (LAnchors == (TAnchors.akLeft | TAnchors.akTop))
				{
					FOriginalParentSize.X = 0;
					FOriginalParentSize.Y = 0;
					return;
				}
				// Example with Left 10 and Width 40: anchored left and right stores 40, right only
				// stores 10, and neither stores 10 + 40 / 2 = 30.
				if ((LAnchors & TAnchors.akRight) != 0)
				{
					if ((LAnchors & TAnchors.akLeft) != 0)
						FAnchorRules.X = FWidth;
					else
						FAnchorRules.X = FLeft;
				}
				else
					FAnchorRules.X = FLeft + FWidth / 2;
				if ((LAnchors & TAnchors.akBottom) != 0)
				{
					if ((LAnchors & TAnchors.akTop) != 0)
						FAnchorRules.Y = FHeight;
					else
						FAnchorRules.Y = FTop;
				}
				else
					FAnchorRules.Y = FTop + FHeight / 2;
				FAnchorOrigin.X = FLeft + FWidth / 2;
				FAnchorOrigin.Y = FTop + FHeight / 2;
				// The parent fills in its current client size, which later layouts compare
				// against.
				if (FParent != null)
					FParent.UpdateControlOriginalParentSize(this, ref FOriginalParentSize);
			}
		}

		/// <summary>The bounds the program set, kept apart from those alignment gives.</summary>
		protected internal void UpdateExplicitBounds()
		{
			// During reading and anchor moves the size does not come from the program, so it is
			// not recorded.
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csReading) == 0 && !FAnchorMove)
			{
				FExplicitWidth = FWidth;
				FExplicitHeight = FHeight;
			}
		}

		protected internal void SetAlign(TAlign Value)
		{
			if (FAlign != Value)
			{
				TAlign LOldAlign = FAlign;
				FAlign = Value;
				// The anchors are replaced by the table entry for the new alignment, overwriting
				// any anchors set earlier.
				FAnchors = Elrevia.Vcl.Units.Controls.AnchorAlign[(int) Value];
				if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0 && (TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0 && FParent != null)
				{
					// Moving between an edge pair across the axes (for example alTop to alLeft)
					// swaps width and height, so a 200 by 30 bar becomes 30 by 200; None, Client
					// and Custom never swap, nor do top/bottom or left/right changes.
					if ((LOldAlign == TAlign.alTop || LOldAlign == TAlign.alBottom) == (Value == TAlign.alRight || Value == TAlign.alLeft) && LOldAlign != TAlign.alNone && LOldAlign != TAlign.alClient && LOldAlign != TAlign.alCustom && Value != TAlign.alNone && Value != TAlign.alClient && Value != TAlign.alCustom)
						SetBounds(FLeft, FTop, FHeight, FWidth);
				}
				// alNone keeps the old rules; any other alignment records them again.
				if (Value != TAlign.alNone)
					UpdateAnchorRules();
				RequestAlign();
			}
		}

		protected internal void SetAnchors(TAnchors Value)
		{
			if (FAnchors != Value)
			{
				FAnchors = Value;
				// The rules are recorded against the current bounds with the new anchors.
				UpdateAnchorRules();
			}
		}

		/// <summary>Scales position, size and font when M and D differ.</summary>
		protected internal virtual void ChangeScale(int M, int D)
		{
			if (M != D)
			{
				TScalingFlags LFlags;
				// While loading, only the parts named by ScalingFlags are scaled; otherwise all of
				// them are.
				if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) != 0)
					LFlags = FScalingFlags;
				else
					LFlags = TScalingFlags.sfLeft | TScalingFlags.sfTop | TScalingFlags.sfWidth | TScalingFlags.sfHeight | TScalingFlags.sfFont;
				int X = (LFlags & TScalingFlags.sfLeft) != 0 ? Elrevia.Vcl.Units.Windows.MulDiv(FLeft, M, D) : FLeft;
				int Y = (LFlags & TScalingFlags.sfTop) != 0 ? Elrevia.Vcl.Units.Windows.MulDiv(FTop, M, D) : FTop;
				int W;
				int H;
				// The width is the scaled right edge minus the scaled left edge, so two controls
				// that touch still touch; for Left 10, Width 30, M 3 and D 2: X = 15, right = 60,
				// W = 45.
				if ((LFlags & TScalingFlags.sfWidth) != 0 && (FControlStyle & TControlStyle.csFixedWidth) == 0)
					W = Elrevia.Vcl.Units.Windows.MulDiv(FLeft + FWidth, M, D) - X;
				else
					W = FWidth;
				// csFixedHeight keeps the height, as csFixedWidth does the width.
				if ((LFlags & TScalingFlags.sfHeight) != 0 && (FControlStyle & TControlStyle.csFixedHeight) == 0)
					H = Elrevia.Vcl.Units.Windows.MulDiv(FTop + FHeight, M, D) - Y;
				else
					H = FHeight;
				// The constraints are scaled before SetBounds, so the new bounds are checked
				// against the scaled limits.
				ScaleConstraints(M, D);
				// A font that follows the parent is left to the parent's scaling.
				if (!FParentFont && (LFlags & TScalingFlags.sfFont) != 0)
					FFont.Size = Elrevia.Vcl.Units.Windows.MulDiv(FFont.Size, M, D);
				SetBounds(X, Y, W, H);
			}
			// Cleared even when M equals D, so the flags apply to one scaling only.
			FScalingFlags = 0;
		}

		protected internal void ScaleConstraints(int M, int D)
		{
			// The fields are written directly. A limit of 0 stays 0 for positive M and D, so "no
			// limit" survives scaling.
			FConstraints.FMinWidth = Elrevia.Vcl.Units.Windows.MulDiv(FConstraints.FMinWidth, M, D);
			FConstraints.FMinHeight = Elrevia.Vcl.Units.Windows.MulDiv(FConstraints.FMinHeight, M, D);
			FConstraints.FMaxWidth = Elrevia.Vcl.Units.Windows.MulDiv(FConstraints.FMaxWidth, M, D);
			FConstraints.FMaxHeight = Elrevia.Vcl.Units.Windows.MulDiv(FConstraints.FMaxHeight, M, D);
		}

		protected internal virtual TRect GetClientRect()
		{
			TRect Result = new TRect(0, 0, FWidth, FHeight);
			return Result;
		}

		/// <summary>The parent; a control without one raises SParentRequired.</summary>
		private TWinControl RequiredParent()
		{
			// SParentRequired is formatted with the control's Name.
			if (FParent == null)
				throw EInvalidOperation.CreateFmt(EInvalidOperation.MetaClass.Instance, Elrevia.Delphi.Units.System.LoadResString(typeof(Elrevia.Vcl.Units.Consts), "Elrevia.Vcl.Consts:SParentRequired"), new object[] { Name });
			TWinControl Result = FParent;
			return Result;
		}

		/// <summary>A control without a window sits in its parent's client area.</summary>
		protected internal virtual TPoint GetClientOrigin()
		{
			// Fails with SParentRequired when there is no parent.
			TPoint Result = RequiredParent().ClientOrigin;
			Result.X += FLeft;
			Result.Y += FTop;
			return Result;
		}

		protected internal void SetClientSize(TPoint Value)
		{
			TRect LClient = GetClientRect();
			// Adds the non-client margin back on; with Width 100, a client right edge of 96 and a
			// requested client width of 200, the width becomes 204.
			SetBounds(FLeft, FTop, FWidth - LClient.Right + Value.X, FHeight - LClient.Bottom + Value.Y);
		}

		public TPoint ClientToScreen(TPoint Point)
		{
			TPoint LOrigin = ClientOrigin;
			TPoint Result = new TPoint(Point.X + LOrigin.X, Point.Y + LOrigin.Y);
			return Result;
		}

		public TPoint ScreenToClient(TPoint Point)
		{
			TPoint LOrigin = ClientOrigin;
			TPoint Result = new TPoint(Point.X - LOrigin.X, Point.Y - LOrigin.Y);
			return Result;
		}

		#endregion Bounds, alignment and anchors

		#region Parent, visibility, z-order and painting

		/// <summary>Leaves the old parent's lists and joins the new one's.</summary>
		protected internal virtual void SetParent(TWinControl AParent)
		{
			// Setting the same parent again does nothing.
			if (FParent != AParent)
			{
				if (FParent != null)
					FParent.RemoveControl(this);
				if (AParent != null)
				{
					AParent.InsertControl(this);
					// The rules are recorded against the new parent's client size.
					UpdateAnchorRules();
				}
			}
		}

		protected internal void SetVisible(bool Value)
		{
			if (FVisible != Value)
			{
				// The hook runs before FVisible changes, so a descendant still sees the old state.
				VisibleChanging();
				FVisible = Value;
				// WParam carries the new state to CMVisibleChanged, after which the parent
				// realigns without or with the control.
				Perform(45067u, (IntPtr) (Value ? 1 : 0), IntPtr.Zero);
				RequestAlign();
			}
		}

		protected internal virtual void VisibleChanging()
		{
		}

		public bool stored_Visible()
		{
			// The value is streamed only when it is false.
			return !FVisible;
		}

		protected internal virtual void SetEnabled(bool Value)
		{
			if (FEnabled != Value)
			{
				FEnabled = Value;
				// CMEnabledChanged repaints the control.
				Perform(45068u, IntPtr.Zero, IntPtr.Zero);
			}
		}

		public void BringToFront()
		{
			SetZOrder(true);
		}

		/// <summary>Moves this graphic control within its parent's list, which is its z-order.</summary>
		protected internal void SetZOrderPosition(int Position)
		{
			if (FParent != null && FParent.FControls != null)
			{
				// A control not in its parent's graphic list (I = -1) is not moved.
				int I = FParent.FControls.IndexOf(this);
				if (I >= 0)
				{
					int Count = FParent.FControls.Count;
					// The position is clamped to the list: with 3 controls a request for 5 becomes
					// 2 and -1 becomes 0.
					if (Position < 0)
						Position = 0;
					if (Position >= Count)
						Position = Count - 1;
					if (Position != I)
					{
						FParent.FControls.Delete(I);
						FParent.FControls.Insert(Position, this);
						// Repaints as opaque so that the control is drawn over whatever was above
						// it.
						InvalidateControl(Visible, true);
					}
				}
			}
		}

		protected internal virtual void SetZOrder(bool TopMost)
		{
			if (FParent != null)
			{
				// The last item of the list is painted last, so it appears on top.
				if (TopMost)
					SetZOrderPosition(FParent.FControls.Count - 1);
				else
					SetZOrderPosition(0);
			}
		}

		/// <summary>Invalidates the control's rectangle on its parent's window.</summary>
		protected internal void InvalidateControl(bool IsVisible, bool IsOpaque)
		{
			// Hidden controls repaint only at design time, and only without csNoDesignVisible.
			// There must be a parent with a window handle.
			if ((IsVisible || (TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0 && (FControlStyle & TControlStyle.csNoDesignVisible) == 0) && FParent != null && FParent.HandleAllocated())
			{
				TRect LRect = BoundsRect;
				// The background is erased (-1, true) unless this control or its parent is opaque
				// (0, false).
				Elrevia.Vcl.Units.Windows.InvalidateRect(FParent.Handle, ref LRect, (LongBool) (!(IsOpaque || (FParent.FControlStyle & TControlStyle.csOpaque) != 0) ? -1 : 0));
			}
		}

		public virtual void Invalidate()
		{
			// The background is erased unless the control is opaque.
			InvalidateControl(Visible, (FControlStyle & TControlStyle.csOpaque) != 0);
		}

		public virtual void Update()
		{
			// A control without a window has no update of its own; its parent's window is updated.
			if (FParent != null)
				FParent.Update();
		}

		/// <summary>An opaque control paints itself at once; others are invalidated and updated.</summary>
		public virtual void Repaint()
		{
			if ((Visible || (TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0 && (FControlStyle & TControlStyle.csNoDesignVisible) == 0) && FParent != null && FParent.HandleAllocated())
			{
				// An opaque control covers its rectangle, so it is painted at once on a parent
				// device context clipped to its bounds.
				if ((FControlStyle & TControlStyle.csOpaque) != 0)
				{
					IntPtr DC = Elrevia.Vcl.Units.Windows.GetDC(FParent.Handle);
					try
					{
						Elrevia.Vcl.Units.Windows.IntersectClipRect(DC, FLeft, FTop, FLeft + FWidth, FTop + FHeight);
						// The parent paints its graphic children starting from this one.
						FParent.PaintControls(DC, this);
					}
					finally
					{
						// Released in finally so that the device context is returned even when
						// painting fails.
						Elrevia.Vcl.Units.Windows.ReleaseDC(FParent.Handle, DC);
					}
				}
				else
				{
					Invalidate();
					Update();
				}
			}
		}

		/// <summary>The parent's device context made this control's: its origin at the control's top-left, clipped to the control.</summary>
		[return: THandle]
		private IntPtr OwnDeviceContext([THandle] IntPtr DC)
		{
			// Moves the origin so that the control draws from (0, 0) at its own top-left corner.
			Elrevia.Vcl.Units.Controls.MoveWindowOrg(DC, FLeft, FTop);
			Elrevia.Vcl.Units.Windows.IntersectClipRect(DC, 0, 0, FWidth, FHeight);
			return DC;
		}

		/// <summary>A control without a window draws on its parent's device context.</summary>
		[return: THandle]
		protected internal virtual IntPtr GetDeviceContext([THandle] ref IntPtr WindowHandle)
		{
			// The parent supplies the device context and sets WindowHandle, which the caller
			// passes back to ReleaseDC.
			IntPtr Result = OwnDeviceContext(RequiredParent().GetDeviceContext(ref WindowHandle));
			return Result;
		}

		[return: THandle]
		protected internal virtual IntPtr GetDeviceContext(ref THwndWrapper WindowHandle)
		{
			IntPtr Result = OwnDeviceContext(RequiredParent().GetDeviceContext(ref WindowHandle));
			return Result;
		}

		[return: THandle]
		protected internal virtual IntPtr GetPalette()
		{
			// No palette by default, so PaletteChanged does nothing.
			return IntPtr.Zero;
		}

		/// <summary>Realizes the control's palette, if it has one, on its device context.</summary>
		protected internal virtual bool PaletteChanged(bool Foreground)
		{
			bool Result = false;
			IntPtr LPalette = GetPalette();
			if (LPalette != IntPtr.Zero && Visible)
			{
				IntPtr LWindowHandle = IntPtr.Zero;
				IntPtr DC = GetDeviceContext(ref LWindowHandle);
				// A background palette is forced (-1, true) when Foreground is false.
				IntPtr LOldPalette = Elrevia.Vcl.Units.Windows.SelectPalette(DC, LPalette, (LongBool) (Foreground ? 0 : -1));
				// A nonzero result means colours changed, so the control repaints.
				if (Elrevia.Vcl.Units.Windows.RealizePalette(DC) != 0)
					Invalidate();
				// The previous palette is selected back before the device context is released.
				Elrevia.Vcl.Units.Windows.SelectPalette(DC, LOldPalette, (LongBool) (-1));
				Elrevia.Vcl.Units.Windows.ReleaseDC(LWindowHandle, DC);
				Result = true;
			}
			return Result;
		}

		#endregion Parent, visibility, z-order and painting

		#region Text, colour and font

		[return: TCaption]
		public string GetText()
		{
			// Descendants that keep text elsewhere override GetTextLen and GetTextPiece, and
			// GetText follows them.
			string Result = GetTextPiece(GetTextLen());
			return Result;
		}

		[return: TCaption]
		public virtual string GetTextPiece(int Size)
		{
			// Null text reads as empty; text longer than Size is cut to Size characters.
			string Result = FText ?? "";
			if (Result.Length > Size)
				Result = Result.Substring(0, Size);
			return Result;
		}

		public virtual int GetTextLen()
		{
			int Result = FText == null ? 0 : FText.Length;
			return Result;
		}

		public virtual void SetText([In] [TCaption] string Value)
		{
			// Unchanged text sends nothing; otherwise CMTextChanged gets the notification after
			// the field changes.
			if (Elrevia.Delphi.Units.System.CompareStrings(GetText(), Value) != 0)
			{
				FText = Value;
				Perform(45074u, IntPtr.Zero, IntPtr.Zero);
			}
		}

		protected internal void SetColor(TColor Value)
		{
			if (FColor != Value)
			{
				FColor = Value;
				// An explicit colour stops following the parent.
				FParentColor = false;
				Perform(45069u, IntPtr.Zero, IntPtr.Zero);
			}
		}

		protected internal void SetParentColor(bool Value)
		{
			if (FParentColor != Value)
			{
				FParentColor = Value;
				// Turning the flag on takes the parent's colour through CMParentColorChanged at
				// once, except while reading, when ReadState sends the message later.
				if (FParent != null && (TComponentHelper.get_ComponentState(this) & TComponentState.csReading) == 0)
					Perform(45065u, IntPtr.Zero, IntPtr.Zero);
			}
		}

		protected internal void SetFont(TFont Value)
		{
			// Copies into the control's own font rather than keeping the caller's object; the
			// change event then clears ParentFont.
			FFont.Assign(Value);
		}

		internal void FontChanged(object Sender)
		{
			FParentFont = false;
			Perform(45070u, IntPtr.Zero, IntPtr.Zero);
		}

		protected internal void SetParentFont(bool Value)
		{
			if (FParentFont != Value)
			{
				FParentFont = Value;
				// As with colour: the parent's font is taken at once unless reading.
				if (FParent != null && (TComponentHelper.get_ComponentState(this) & TComponentState.csReading) == 0)
					Perform(45320u, IntPtr.Zero, IntPtr.Zero);
			}
		}

		protected internal void SetBiDiMode(TBiDiMode Value)
		{
			if (FBiDiMode != Value)
			{
				FBiDiMode = Value;
				// An explicit mode stops following the parent.
				FParentBiDiMode = false;
				Perform(45116u, IntPtr.Zero, IntPtr.Zero);
			}
		}

		protected internal virtual void SetParentBiDiMode(bool Value)
		{
			if (FParentBiDiMode != Value)
			{
				FParentBiDiMode = Value;
				if (FParent != null && (TComponentHelper.get_ComponentState(this) & TComponentState.csReading) == 0)
					Perform(45117u, IntPtr.Zero, IntPtr.Zero);
			}
		}

		public bool UseRightToLeftReading()
		{
			// Right-to-left reading is only ever used on a Middle East locale, for every mode but
			// bdLeftToRight.
			bool Result = Elrevia.Vcl.Units.SysUtils.SysLocale.MiddleEast && FBiDiMode != TBiDiMode.bdLeftToRight;
			return Result;
		}

		public bool UseRightToLeftAlignment()
		{
			// Right-to-left alignment is used only for bdRightToLeft.
			bool Result = Elrevia.Vcl.Units.SysUtils.SysLocale.MiddleEast && FBiDiMode == TBiDiMode.bdRightToLeft;
			return Result;
		}

		public bool UseRightToLeftScrollBar()
		{
			bool Result = Elrevia.Vcl.Units.SysUtils.SysLocale.MiddleEast && (FBiDiMode == TBiDiMode.bdRightToLeft || FBiDiMode == TBiDiMode.bdRightToLeftNoAlign);
			return Result;
		}

		public virtual TAlignment GetControlsAlignment()
		{
			return TAlignment.taLeftJustify;
		}

		#endregion Text, colour and font

		#region Actions

		[return: TAliasType(typeof(TControlActionLink.MetaClass))]
		protected internal virtual TControlActionLink.MetaClass GetActionLinkClass()
		{
			TControlActionLink.MetaClass Result = TControlActionLink.MetaClass.Instance;
			return Result;
		}

		/// <summary>Takes the enabled state of the action.</summary>
		protected internal virtual void ActionChange(object Sender, bool CheckDefaults)
		{
			// Other action kinds leave the control unchanged.
			TCustomAction LAction = Sender as TCustomAction;
			if (LAction != null)
			{
				// With CheckDefaults, Enabled is copied only while it still has its default value
				// true, so a control disabled at design time stays disabled.
				if (!CheckDefaults || Enabled)
					Enabled = LAction.Enabled;
			}
		}

		internal void DoActionChange(object Sender)
		{
			// Change notices from an action this link no longer holds are ignored.
			if (FActionLink != null && Sender == FActionLink.Action)
				ActionChange(Sender, false);
		}

		protected internal TBasicAction GetAction()
		{
			TBasicAction Result = FActionLink != null ? FActionLink.Action : null;
			return Result;
		}

		protected internal void SetAction(TBasicAction Value)
		{
			// Clearing the action frees the link and drops csActionClient.
			if (Value == null)
			{
				FActionLink.Free();
				FActionLink = null;
				FControlStyle &= ~TControlStyle.csActionClient;
			}
			else
			{
				FControlStyle |= TControlStyle.csActionClient;
				// The link is reused when it exists; otherwise descendants choose its class
				// through GetActionLinkClass.
				if (FActionLink == null)
					FActionLink = GetActionLinkClass().Create(this) as TControlActionLink;
				FActionLink.Action = Value;
				FActionLink.set_OnChange(new TNotifyEvent(DoActionChange));
				// CheckDefaults is true while the action is still loading, so values streamed into
				// the control are not overwritten.
				ActionChange(Value, (TComponentHelper.get_ComponentState(Value) & TComponentState.csLoading) != 0);
				// When the action is freed, Notification calls SetAction(null).
				Value.FreeNotification(this);
			}
		}

		public virtual void InitiateAction()
		{
			if (FActionLink != null)
				FActionLink.Update();
		}

		#endregion Actions

		#region Docking and dragging

		public bool Dragging()
		{
			bool Result = Elrevia.Vcl.Units.Controls.DragControl == this;
			return Result;
		}

		/// <summary>Starts a drag (or a dock drag for dkDock) of this control with the mouse.</summary>
		public void BeginDrag(bool Immediate, int Threshold = -1)
		{
			// Does nothing at design time or while any drag is already running; a Threshold of -1
			// is passed on to DragInitControl unchanged.
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0 && Elrevia.Vcl.Units.Controls.DragControl == null)
				Elrevia.Vcl.Units.Controls.DragInitControl(this, Immediate, Threshold);
		}

		/// <summary>Ends this control's drag where the mouse last was, dropping it there when Drop.</summary>
		public void EndDrag(bool Drop)
		{
			if (Dragging())
				Elrevia.Vcl.Units.Controls.DragDone(Elrevia.Vcl.Units.Controls.DragObject.FDragPos, Drop);
		}

		protected internal virtual void BeginAutoDrag()
		{
			// The global DragImmediate and DragThreshold settings apply to drags started by a left
			// press.
			BeginDrag(Elrevia.Vcl.Units.Controls.DragImmediate, Elrevia.Vcl.Units.Controls.DragThreshold);
		}

		/// <summary>The drag messages a target gets: over (enter, move, leave) and drop.</summary>
		protected internal void DoDragMsg(ref TCMDrag DragMsg)
		{
			TDragRec LRec = DragMsg.DragRec;
			// The drag position comes in screen coordinates and reaches the handlers in client
			// coordinates.
			TPoint P = ScreenToClient(LRec.Pos);
			switch (DragMsg.DragMessage)
			{
			case TDragMessage.dmDragEnter:
			case TDragMessage.dmDragLeave:
			case TDragMessage.dmDragMove:
				bool Accept = false;
				// A dock drag over a windowed control starts accepted and asks DockOver; a plain
				// drag starts refused, so a target without OnDragOver never accepts.
				if (LRec.Docking && this is TWinControl)
				{
					// The drag message's ordinal is passed as the drag state.
					Accept = true;
					(this as TWinControl).DockOver(LRec.Source, P.X, P.Y, (TDragState) ((byte) DragMsg.DragMessage), ref Accept);
				}
				else if (FOnDragOver != null)
					FOnDragOver(this, LRec.Source != null ? (object) LRec.Source.Control : null, P.X, P.Y, (TDragState) ((byte) DragMsg.DragMessage), ref Accept);
				// The message result tells the drag code whether the target accepts: 1 yes, 0 no.
				DragMsg.Result = (IntPtr) (Accept ? 1 : 0);
				break;
			case TDragMessage.dmDragDrop:
				if (LRec.Docking && this is TWinControl)
					(this as TWinControl).DockDrop(LRec.Source, P.X, P.Y);
				else if (FOnDragDrop != null)
					FOnDragDrop(this, LRec.Source != null ? (object) LRec.Source.Control : null, P.X, P.Y);
				break;
			}
		}

		/// <summary>
		/// Changes the dock site: the old one may refuse to let go; the control moves into the
		/// new one (or floats when there is none) at ARect.
		/// </summary>
		public virtual void Dock(TWinControl NewDockSite, TRect ARect)
		{
			TWinControl LPrevDockSite = FHostDockSite;
			if (LPrevDockSite != NewDockSite)
			{
				// When the old site refuses to let go, nothing changes and the control stays where
				// it is.
				if (LPrevDockSite != null && !LPrevDockSite.DoUnDock(NewDockSite, this))
					return;
				if (LPrevDockSite != null && LPrevDockSite.FDockClients != null)
					LPrevDockSite.FDockClients.Remove(this);
				if (NewDockSite != null && NewDockSite.FDockClients != null)
					NewDockSite.FDockClients.Add(this);
			}
			// csDocking stays set while DoDock runs and is cleared in finally even if it fails.
			FControlState |= TControlState.csDocking;
			try
			{
				DoDock(NewDockSite, ref ARect);
			}
			finally
			{
				FControlState &= ~TControlState.csDocking;
			}
			// The host is changed only after DoDock, and the old site is told afterwards that the
			// client left.
			FHostDockSite = NewDockSite;
			if (LPrevDockSite != null && LPrevDockSite != NewDockSite)
				LPrevDockSite.DoRemoveDockClient(this);
		}

		protected internal virtual void DoDock(TWinControl NewDockSite, ref TRect ARect)
		{
			// With no new site the control leaves its parent; either way it is then moved to
			// ARect.
			if (NewDockSite != null)
				NewDockSite.DoAddDockClient(this, ARect);
			else
				Parent = null;
			BoundsRect = ARect;
		}

		/// <summary>Floats the control at the dock rectangle of the drag.</summary>
		protected internal virtual void FloatControl(TDragDockObject DockSource)
		{
			Dock(null, DockSource.FDockRect);
		}

		protected internal virtual bool GetFloating()
		{
			// Example: a control with no host dock site, a floating class set and a parent of
			// exactly that class counts as floating.
			bool Result = FHostDockSite == null && FFloatingDockSiteClass != null && (FParent == null || Elrevia.Delphi.Units.System.ClassRefOf(FParent) == FFloatingDockSiteClass);
			return Result;
		}

		#endregion Docking and dragging

		#region Component and persistence

		protected internal virtual void ReadState(TReader Reader)
		{
			// Marks the control as reading for descendants while streaming is in progress; the
			// flag is cleared in finally.
			FControlState |= TControlState.csReadingState;
			try
			{
				// A streamed control joins its windowed parent before its own properties are read.
				if (Reader.Parent is TWinControl)
					Parent = Reader.Parent as TWinControl;
				TComponentHelper.ReadState(this, Reader);
			}
			finally
			{
				FControlState &= ~TControlState.csReadingState;
			}
			// After reading, the control re-applies what it takes from its parent, among them the
			// parent colour, font and BiDi mode messages.
			if (FParent != null)
			{
				Perform(45065u, IntPtr.Zero, IntPtr.Zero);
				Perform(45320u, IntPtr.Zero, IntPtr.Zero);
				Perform(45091u, IntPtr.Zero, IntPtr.Zero);
				Perform(45117u, IntPtr.Zero, IntPtr.Zero);
			}
		}

		void IVclComponent.ReadState(TReader Reader)
		{
			ReadState(Reader);
		}

		protected internal virtual void Loaded()
		{
			TComponentHelper.Loaded(this);
			// The anchors and explicit sizes were not recorded while loading, so they are recorded
			// now and the parent realigns.
			UpdateAnchorRules();
			UpdateExplicitBounds();
			RequestAlign();
		}

		void IVclComponent.Loaded()
		{
			Loaded();
		}

		protected internal virtual void Notification(Component AComponent, TOperation Operation)
		{
			TComponentHelper.Notification(this, AComponent, Operation);
			if (Operation == TOperation.opRemove)
			{
				// Drops references to components that are being freed, so no dead popup menu or
				// action is kept.
				if (AComponent == FPopupMenu)
					FPopupMenu = null;
				else if (FActionLink != null && AComponent == FActionLink.Action)
					SetAction(null);
			}
		}

		void IVclComponent.Notification(Component AComponent, TOperation Operation)
		{
			Notification(AComponent, Operation);
		}

		protected internal virtual void DefineProperties(TFiler Filer)
		{
			TComponentHelper.DefineProperties(this, Filer);
		}

		void IPersistStream.DefineProperties(TFiler Filer)
		{
			DefineProperties(Filer);
		}

		protected internal virtual void AssignTo(MarshalByRefObject Dest)
		{
			TPersistentHelper.AssignTo(this, Dest);
		}

		void IPersistStream.AssignTo(MarshalByRefObject Dest)
		{
			AssignTo(Dest);
		}

		MarshalByRefObject IPersistStream.GetOwner()
		{
			return TComponentHelper.GetOwner(this);
		}

		protected internal virtual void GetChildren(TGetChildProc Proc, Component Root)
		{
			TComponentHelper.GetChildren(this, Proc, Root);
		}

		void IVclComponent.GetChildren(TGetChildProc Proc, Component Root)
		{
			GetChildren(Proc, Root);
		}

		protected internal virtual void SetChildOrder(Component Child, int Order)
		{
			TComponentHelper.SetChildOrder(this, Child, Order);
		}

		void IVclComponent.SetChildOrder(Component Child, int Order)
		{
			SetChildOrder(Child, Order);
		}

		protected internal virtual void ValidateRename(Component AComponent, [In] string CurName, [In] string NewName)
		{
			TComponentHelper.ValidateRename(this, AComponent, CurName, NewName);
		}

		void IVclComponent.ValidateRename(Component AComponent, string CurName, string NewName)
		{
			ValidateRename(AComponent, CurName, NewName);
		}

		/// <summary>The container checks that it may take this control.</summary>
		protected internal virtual void ValidateContainer(Component AComponent)
		{
			TComponentHelper.ValidateContainer(this, AComponent);
		}

		void IVclComponent.ValidateContainer(Component AComponent)
		{
			ValidateContainer(AComponent);
		}

		protected internal virtual void ValidateInsert(Component AComponent)
		{
			TComponentHelper.ValidateInsert(this, AComponent);
		}

		void IVclComponent.ValidateInsert(Component AComponent)
		{
			ValidateInsert(AComponent);
		}

		protected internal virtual void SetName([TComponentName] string NewName)
		{
			// The caption follows a rename only when csSetCaption is on, nothing is loading and
			// the text still equals the old name: Button1 with caption Button1 renamed to OK gets
			// caption OK, while caption Save stays.
			bool LChangeText = (FControlStyle & TControlStyle.csSetCaption) != 0 && (TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0 && Elrevia.Delphi.Units.System.CompareStrings(TComponentHelper.GetName(this), GetText()) == 0 && (Owner == null || !(Owner is TControl) || ((TComponentHelper.get_ComponentState(Owner) & TComponentState.csLoading) == 0));
			TComponentHelper.SetName(this, NewName);
			if (LChangeText)
				SetText(NewName);
		}

		void IVclComponent.SetName(string NewName)
		{
			SetName(NewName);
		}

		Component IVclComponent.GetChildOwner()
		{
			return TComponentHelper.GetChildOwner(this);
		}

		Component IVclComponent.GetChildParent()
		{
			return TComponentHelper.GetChildParent(this);
		}

		void IVclComponent.PaletteCreated()
		{
			TComponentHelper.PaletteCreated(this);
		}

		void IVclComponent.Updating()
		{
			TComponentHelper.Updating(this);
		}

		void IVclComponent.Updated()
		{
			TComponentHelper.Updated(this);
		}

		void IVclComponent.WriteState(TWriter Writer)
		{
			TComponentHelper.WriteState(this, Writer);
		}

		/// <summary>A control's parent is its parent component when it is streamed.</summary>
		public virtual bool HasParent()
		{
			// Always true, so the streaming system looks for the parent through
			// GetParentComponent.
			return true;
		}

		public virtual Component GetParentComponent()
		{
			return FParent;
		}

		public virtual void SetParentComponent(Component Value)
		{
			// Components that are not windowed controls are ignored.
			if (Value is TWinControl)
				Parent = Value as TWinControl;
		}

		public virtual IDesignerNotify GetRootDesigner()
		{
			return TPersistentHelper.GetRootDesigner(this);
		}

		public string Name
		{
			[return: TComponentName]
			get
			{
				return TComponentHelper.GetName(this);
			}
			[param: TComponentName]
			set
			{
				SetName(value);
			}
		}

		[Browsable(false)]
		public Component Owner
		{
			get
			{
				return TComponentHelper.get_Owner(this);
			}
		}

		public void Destroying()
		{
			TComponentHelper.Destroying(this);
		}

		public void FreeNotification(Component AComponent)
		{
			TComponentHelper.FreeNotification(this, AComponent);
		}

		public void RemoveFreeNotification(Component AComponent)
		{
			TComponentHelper.RemoveFreeNotification(this, AComponent);
		}

		public Component FindComponent([In] string AName)
		{
			return TComponentHelper.FindComponent(this, AName);
		}

		public virtual bool ExecuteAction(TBasicAction Action)
		{
			return TComponentHelper.ExecuteAction(this, Action);
		}

		public virtual bool UpdateAction(TBasicAction Action)
		{
			return TComponentHelper.UpdateAction(this, Action);
		}

		public virtual void Assign(MarshalByRefObject Source)
		{
			TPersistentHelper.Assign(this, Source);
		}

		public void Free()
		{
			TObjectHelper.Free(this);
		}

		[return: TAliasType(typeof(TMetaClass))]
		public TMetaClass ClassType()
		{
			return TObjectHelper.ClassType(this);
		}

		[TMethodAttribute(4u)]
		public static string ClassName(TControl.MetaClass Self)
		{
			return TObjectHelper.ClassName(Self);
		}

		#endregion Component and persistence

		#region Properties

		[Browsable(false)]
		public TWinControl Parent
		{
			get
			{
				TWinControl Result = FParent;
				return Result;
			}
			set
			{
				SetParent(value);
			}
		}

		public bool Visible
		{
			get
			{
				bool Result = FVisible;
				return Result;
			}
			set
			{
				SetVisible(value);
			}
		}

		public bool Enabled
		{
			get
			{
				bool Result = FEnabled;
				return Result;
			}
			set
			{
				SetEnabled(value);
			}
		}

		public TAlign Align
		{
			get
			{
				TAlign Result = FAlign;
				return Result;
			}
			set
			{
				SetAlign(value);
			}
		}

		public TAnchors Anchors
		{
			get
			{
				TAnchors Result = FAnchors;
				return Result;
			}
			set
			{
				SetAnchors(value);
			}
		}

		public int Left
		{
			get
			{
				int Result = FLeft;
				return Result;
			}
			set
			{
				// Each coordinate setter passes through SetBounds, so it is subject to
				// OnCanResize, auto size and the constraints.
				SetBounds(value, FTop, FWidth, FHeight);
			}
		}

		public int Top
		{
			get
			{
				int Result = FTop;
				return Result;
			}
			set
			{
				SetBounds(FLeft, value, FWidth, FHeight);
			}
		}

		public int Width
		{
			get
			{
				int Result = FWidth;
				return Result;
			}
			set
			{
				SetBounds(FLeft, FTop, value, FHeight);
			}
		}

		public int Height
		{
			get
			{
				int Result = FHeight;
				return Result;
			}
			set
			{
				SetBounds(FLeft, FTop, FWidth, value);
			}
		}

		[Browsable(false)]
		public int ExplicitWidth
		{
			get
			{
				return FExplicitWidth;
			}
		}

		[Browsable(false)]
		public int ExplicitHeight
		{
			get
			{
				return FExplicitHeight;
			}
		}

		[Browsable(false)]
		public int ClientWidth
		{
			get
			{
				// The client size comes from GetClientRect, which descendants override to leave
				// out borders.
				int Result = ClientRect.Right;
				return Result;
			}
			set
			{
				SetClientSize(new TPoint(value, ClientHeight));
			}
		}

		[Browsable(false)]
		public int ClientHeight
		{
			get
			{
				int Result = ClientRect.Bottom;
				return Result;
			}
			set
			{
				SetClientSize(new TPoint(ClientWidth, value));
			}
		}

		[Browsable(false)]
		public TRect ClientRect
		{
			get
			{
				TRect Result = GetClientRect();
				return Result;
			}
		}

		[Browsable(false)]
		public TPoint ClientOrigin
		{
			get
			{
				TPoint Result = GetClientOrigin();
				return Result;
			}
		}

		[Browsable(false)]
		public TRect BoundsRect
		{
			get
			{
				TRect Result = new TRect(FLeft, FTop, FLeft + FWidth, FTop + FHeight);
				return Result;
			}
			set
			{
				// The rectangle becomes a position and size; Right and Bottom are exclusive of the
				// size.
				SetBounds(value.Left, value.Top, value.Right - value.Left, value.Bottom - value.Top);
			}
		}

		public TMargins Margins
		{
			get
			{
				TMargins Result = FMargins;
				return Result;
			}
			set
			{
				// Copies the values into the control's own object, which raises its change
				// handler.
				FMargins.Assign(value);
			}
		}

		public TSizeConstraints Constraints
		{
			get
			{
				TSizeConstraints Result = FConstraints;
				return Result;
			}
			set
			{
				// Copying the values raises AdjustSize through the change handler.
				FConstraints.Assign(value);
			}
		}

		[Browsable(false)]
		public TControlState ControlState
		{
			get
			{
				TControlState Result = FControlState;
				return Result;
			}
			set
			{
				FControlState = value;
			}
		}

		[Browsable(false)]
		public TControlStyle ControlStyle
		{
			get
			{
				TControlStyle Result = FControlStyle;
				return Result;
			}
			set
			{
				FControlStyle = value;
			}
		}

		[Browsable(false)]
		public TScalingFlags ScalingFlags
		{
			get
			{
				TScalingFlags Result = FScalingFlags;
				return Result;
			}
			set
			{
				FScalingFlags = value;
			}
		}

		[Browsable(false)]
		public bool IsControl
		{
			get
			{
				return FIsControl;
			}
			set
			{
				FIsControl = value;
			}
		}

		[TCaption]
		public string Caption
		{
			[return: TCaption]
			get
			{
				string Result = GetText();
				return Result;
			}
			[param: TCaption]
			set
			{
				SetText(value);
			}
		}

		[TCaption]
		public string Text
		{
			[return: TCaption]
			get
			{
				string Result = GetText();
				return Result;
			}
			[param: TCaption]
			set
			{
				SetText(value);
			}
		}

		public string Hint
		{
			get
			{
				return FHint;
			}
			set
			{
				FHint = value;
			}
		}

		public TColor Color
		{
			get
			{
				TColor Result = FColor;
				return Result;
			}
			set
			{
				SetColor(value);
			}
		}

		public bool stored_Color()
		{
			// The colour is streamed only when it does not come from the parent.
			return !FParentColor;
		}

		public bool ParentColor
		{
			get
			{
				return FParentColor;
			}
			set
			{
				SetParentColor(value);
			}
		}

		public TFont Font
		{
			get
			{
				TFont Result = FFont;
				return Result;
			}
			set
			{
				SetFont(value);
			}
		}

		public bool stored_Font()
		{
			// The font is streamed only when it does not come from the parent.
			return !FParentFont;
		}

		public bool ParentFont
		{
			get
			{
				return FParentFont;
			}
			set
			{
				SetParentFont(value);
			}
		}

		public TBiDiMode BiDiMode
		{
			get
			{
				return FBiDiMode;
			}
			set
			{
				SetBiDiMode(value);
			}
		}

		public bool ParentBiDiMode
		{
			get
			{
				return FParentBiDiMode;
			}
			set
			{
				SetParentBiDiMode(value);
			}
		}

		public TCursor Cursor
		{
			get
			{
				return FCursor;
			}
			set
			{
				if (FCursor != value)
				{
					FCursor = value;
					// The change is announced with a message only when the cursor really changes.
					Perform(45071u, IntPtr.Zero, IntPtr.Zero);
				}
			}
		}

		public TBasicAction Action
		{
			get
			{
				return GetAction();
			}
			set
			{
				SetAction(value);
			}
		}

		public TPopupMenu PopupMenu
		{
			get
			{
				return FPopupMenu;
			}
			set
			{
				FPopupMenu = value;
				// The menu's release is watched, so Notification can clear the field.
				if (value != null)
					value.FreeNotification(this);
			}
		}

		public TDragKind DragKind
		{
			get
			{
				return FDragKind;
			}
			set
			{
				FDragKind = value;
			}
		}

		public TDragMode DragMode
		{
			get
			{
				return FDragMode;
			}
			set
			{
				FDragMode = value;
			}
		}

		[Browsable(false)]
		public bool Floating
		{
			get
			{
				bool Result = GetFloating();
				return Result;
			}
		}

		[Browsable(false)]
		public TWinControl HostDockSite
		{
			get
			{
				return FHostDockSite;
			}
			set
			{
				// Docking at the current bounds; setting null floats the control.
				Dock(value, BoundsRect);
			}
		}

		[Browsable(false)]
		public TWinControl.MetaClass FloatingDockSiteClass
		{
			get
			{
				return FFloatingDockSiteClass;
			}
			set
			{
				FFloatingDockSiteClass = value;
			}
		}

		public THelpType HelpType
		{
			get
			{
				return FHelpType;
			}
			set
			{
				FHelpType = value;
			}
		}

		public THelpContext HelpContext
		{
			get
			{
				return FHelpContext;
			}
			set
			{
				// Outside loading, setting a help context switches HelpType to context; while
				// loading, the streamed HelpType is kept.
				if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)
					FHelpType = THelpType.htContext;
				FHelpContext = value;
			}
		}

		public string HelpKeyword
		{
			get
			{
				// Reads as empty when never set.
				return FHelpKeyword ?? "";
			}
			set
			{
				// As with HelpContext, a keyword selects keyword help except while loading.
				if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)
					FHelpType = THelpType.htKeyword;
				FHelpKeyword = value;
			}
		}

		public bool AutoSize
		{
			get
			{
				return FAutoSize;
			}
			set
			{
				if (FAutoSize != value)
				{
					FAutoSize = value;
					// Turning auto size on applies it at once; turning it off keeps the current
					// size.
					if (value)
						AdjustSize();
				}
			}
		}

		#endregion Properties

		#region Events

		public TNotifyEvent get_OnClick()
		{
			return FOnClick;
		}

		public void set_OnClick(TNotifyEvent Value)
		{
			FOnClick = Value;
		}

		public event TNotifyEvent OnClick
		{
			// Events hold one handler: add replaces it, and remove clears it only when the same
			// handler is given.
			add { set_OnClick(value); }
			remove { if (FOnClick == value) set_OnClick(null); }
		}

		public TNotifyEvent get_OnDblClick()
		{
			return FOnDblClick;
		}

		public void set_OnDblClick(TNotifyEvent Value)
		{
			FOnDblClick = Value;
		}

		public event TNotifyEvent OnDblClick
		{
			add { set_OnDblClick(value); }
			remove { if (FOnDblClick == value) set_OnDblClick(null); }
		}

		public TNotifyEvent get_OnResize()
		{
			return FOnResize;
		}

		public void set_OnResize(TNotifyEvent Value)
		{
			FOnResize = Value;
		}

		public event TNotifyEvent OnResize
		{
			add { set_OnResize(value); }
			remove { if (FOnResize == value) set_OnResize(null); }
		}

		public TNotifyEvent get_OnMouseEnter()
		{
			return FOnMouseEnter;
		}

		public void set_OnMouseEnter(TNotifyEvent Value)
		{
			FOnMouseEnter = Value;
		}

		public event TNotifyEvent OnMouseEnter
		{
			add { set_OnMouseEnter(value); }
			remove { if (FOnMouseEnter == value) set_OnMouseEnter(null); }
		}

		public TNotifyEvent get_OnMouseLeave()
		{
			return FOnMouseLeave;
		}

		public void set_OnMouseLeave(TNotifyEvent Value)
		{
			FOnMouseLeave = Value;
		}

		public event TNotifyEvent OnMouseLeave
		{
			add { set_OnMouseLeave(value); }
			remove { if (FOnMouseLeave == value) set_OnMouseLeave(null); }
		}

		public TCanResizeEvent get_OnCanResize()
		{
			return FOnCanResize;
		}

		public void set_OnCanResize(TCanResizeEvent Value)
		{
			FOnCanResize = Value;
		}

		public event TCanResizeEvent OnCanResize
		{
			add { set_OnCanResize(value); }
			remove { if (FOnCanResize == value) set_OnCanResize(null); }
		}

		public TMouseEvent get_OnMouseDown()
		{
			return FOnMouseDown;
		}

		public void set_OnMouseDown(TMouseEvent Value)
		{
			FOnMouseDown = Value;
		}

		public event TMouseEvent OnMouseDown
		{
			add { set_OnMouseDown(value); }
			remove { if (FOnMouseDown == value) set_OnMouseDown(null); }
		}

		public TMouseEvent get_OnMouseUp()
		{
			return FOnMouseUp;
		}

		public void set_OnMouseUp(TMouseEvent Value)
		{
			FOnMouseUp = Value;
		}

		public event TMouseEvent OnMouseUp
		{
			add { set_OnMouseUp(value); }
			remove { if (FOnMouseUp == value) set_OnMouseUp(null); }
		}

		public TMouseMoveEvent get_OnMouseMove()
		{
			return FOnMouseMove;
		}

		public void set_OnMouseMove(TMouseMoveEvent Value)
		{
			FOnMouseMove = Value;
		}

		public event TMouseMoveEvent OnMouseMove
		{
			add { set_OnMouseMove(value); }
			remove { if (FOnMouseMove == value) set_OnMouseMove(null); }
		}

		public TMouseActivateEvent get_OnMouseActivate()
		{
			return FOnMouseActivate;
		}

		public void set_OnMouseActivate(TMouseActivateEvent Value)
		{
			FOnMouseActivate = Value;
		}

		public event TMouseActivateEvent OnMouseActivate
		{
			add { set_OnMouseActivate(value); }
			remove { if (FOnMouseActivate == value) set_OnMouseActivate(null); }
		}

		public TDragDropEvent get_OnDragDrop()
		{
			return FOnDragDrop;
		}

		public void set_OnDragDrop(TDragDropEvent Value)
		{
			FOnDragDrop = Value;
		}

		public event TDragDropEvent OnDragDrop
		{
			add { set_OnDragDrop(value); }
			remove { if (FOnDragDrop == value) set_OnDragDrop(null); }
		}

		public TDragOverEvent get_OnDragOver()
		{
			return FOnDragOver;
		}

		public void set_OnDragOver(TDragOverEvent Value)
		{
			FOnDragOver = Value;
		}

		public event TDragOverEvent OnDragOver
		{
			add { set_OnDragOver(value); }
			remove { if (FOnDragOver == value) set_OnDragOver(null); }
		}

		#endregion Events

		#region Nested Types

		/// <summary>The class reference of TControl: creates controls for an owner.</summary>
		[CLSCompliant(false)]
		[ComVisible(false)]
		public class MetaClass : TMetaClass
		{
			/// <summary>
			/// The single instance created by the static constructor.
			/// </summary>
			public static TControl.MetaClass Instance;

			static MetaClass()
			{
				Instance = new TControl.MetaClass();
				// Makes sure the TControl class constructor, and with it the Controls unit, has
				// run before the metaclass is used.
				RuntimeHelpers.RunClassConstructor(typeof(TControl).TypeHandle);
			}

			public MetaClass()
			{
				// Ties the metaclass to the TControl type.
				FInstanceTypeHandle = typeof(TControl).TypeHandle;
			}

			public virtual object CreateInstance(Component AOwner)
			{
				// A descendant metaclass overrides this to create its own control type for the
				// owner.
				object Result = new TControl(AOwner);
				return Result;
			}
		}

		#endregion Nested Types
	}
}
