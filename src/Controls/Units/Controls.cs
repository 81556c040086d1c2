using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	/// <summary>
	/// The Controls unit: the window creation hook, the table from window handles to controls,
	/// mouse capture, dragging, and the helpers the controls share.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public sealed class Controls
	{
		/// <summary>The anchors that each alignment implies, by TAlign.</summary>
		public static readonly TAnchors[] AnchorAlign =
		{
			TAnchors.akLeft | TAnchors.akTop,
			TAnchors.akLeft | TAnchors.akTop | TAnchors.akRight,
			TAnchors.akLeft | TAnchors.akRight | TAnchors.akBottom,
			TAnchors.akLeft | TAnchors.akTop | TAnchors.akBottom,
			TAnchors.akRight | TAnchors.akTop | TAnchors.akBottom,
			TAnchors.akLeft | TAnchors.akTop | TAnchors.akRight | TAnchors.akBottom,
			TAnchors.akLeft | TAnchors.akTop
		};

		/// <summary>A control without a window that has the mouse captured through its parent.</summary>
		public static TControl CaptureControl;
		/// <summary>Window handle (boxed) to the control that owns the window.</summary>
		public static Hashtable ControlHash;
		/// <summary>The control whose window is being created; InitWndProc ties the window to it.</summary>
		public static TWinControl CreationControl;
		/// <summary>The procedure a control's window class is registered with.</summary>
		[THandle]
		public static IntPtr InitProcDelegate;
		/// <summary>The default window procedure of the controls' own classes.</summary>
		public static TFNWndProc WindowProcDelegate;
		public static TDockTree.MetaClass DefaultDockTreeClass;
		public static bool NewStyleControls;
		/// <summary>The control being dragged, and the drag's state.</summary>
		public static TControl DragControl;
		public static bool DragImmediate = true;
		public static int DragThreshold = 5;
		internal static TDragDockObject DragObject;
		internal static TControl DragTarget;
		internal static bool DragActive;
		internal static bool DragAccepted;
		internal static TPoint DragStartPos;
		internal static int DragStartThreshold;
		internal static TList DockSiteList;
		internal static TList CanvasList;
		// Keeps the delegate behind InitProcDelegate alive.
		private static TFNWndProc FInitProc;

		static Controls()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Graphics).TypeHandle);
			Initialize();
		}

		public static void Initialize()
		{
			ControlHash = new Hashtable();
			CanvasList = new TList();
			FInitProc = new TFNWndProc(InitWndProc);
			InitProcDelegate = Marshal.GetFunctionPointerForDelegate(FInitProc);
			WindowProcDelegate = new TFNWndProc(Windows.DefWindowProc);
			DefaultDockTreeClass = TDockTree.MetaClass.Instance;
			NewStyleControls = true;
		}

		/// <summary>
		/// The first message a new window gets: the window is tied to CreationControl, whose own
		/// procedure takes over the window and gets this message too.
		/// </summary>
		[return: THandle]
		private static IntPtr InitWndProc([THandle] IntPtr HWindow, uint Message, IntPtr WParam, IntPtr LParam)
		{
			TWinControl LControl = CreationControl;
			if (LControl == null)
				return Windows.DefWindowProc(HWindow, Message, WParam, LParam);
			CreationControl = null;
			LControl.WindowHandle = HWindow;
			ControlHash[(object) HWindow] = LControl;
			Windows.SetWindowLong(HWindow, -4, LControl.FHandle.FObjInstance);
			if (((long) Windows.GetWindowLong(HWindow, -16) & 1073741824L) != 0L && Windows.GetWindowLong(HWindow, -12) == IntPtr.Zero)
				Windows.SetWindowLong(HWindow, -12, HWindow);
			IntPtr Result = LControl.FHandle.FObjInstance(HWindow, Message, WParam, LParam);
			return Result;
		}

		public static TFNWndProc IntPtrToWndProc([THandle] IntPtr Proc)
		{
			TFNWndProc Result = Proc == IntPtr.Zero ? null : (TFNWndProc) Marshal.GetDelegateForFunctionPointer(Proc, typeof(TFNWndProc));
			return Result;
		}

		public static tagWNDCLASS WndClassFromWndClassInfo(TWndClassInfo Info)
		{
			tagWNDCLASS Result = default(tagWNDCLASS);
			Result.style = Info.style;
			Result.lpfnWndProc = Info.lpfnWndProc;
			Result.cbClsExtra = Info.cbClsExtra;
			Result.cbWndExtra = Info.cbWndExtra;
			Result.hInstance = Info.hInstance;
			Result.hIcon = Info.hIcon;
			Result.hCursor = Info.hCursor;
			Result.hbrBackground = Info.hbrBackground;
			Result.lpszMenuName = Info.lpszMenuName;
			Result.lpszClassName = Info.lpszClassName;
			return Result;
		}

		/// <summary>The control that owns the window, or null.</summary>
		public static TWinControl FindControl([THandle] IntPtr Handle)
		{
			TWinControl Result = Handle == IntPtr.Zero ? null : ControlHash[(object) Handle] as TWinControl;
			return Result;
		}

		/// <summary>
		/// Reflects a notification to the child control whose window sent it, as the CN_ message
		/// (the message plus 48128). False when the window is no control's.
		/// </summary>
		public static bool DoControlMsg([THandle] IntPtr ControlHandle, ref object Message)
		{
			TWinControl LControl = FindControl(ControlHandle);
			if (LControl == null)
				return false;
			TMessage LMessage = Messages.UnwrapMessage(Message);
			LMessage.Result = LControl.Perform((uint) (48128 + (int) LMessage.Msg), LMessage.WParam, LMessage.LParam);
			return true;
		}

		/// <summary>The control under a screen point: a graphic child if one is there, else the window's control.</summary>
		public static TControl FindDragTarget(TPoint Pos, bool AllowDisabled)
		{
			TControl Result = null;
			TWinControl LWindow = null;
			for (IntPtr LHandle = Windows.WindowFromPoint(Pos); LHandle != IntPtr.Zero && LWindow == null; LHandle = Windows.GetParent(LHandle))
				LWindow = FindControl(LHandle);
			if (LWindow != null)
			{
				Result = LWindow;
				TControl LControl = LWindow.ControlAtPos(LWindow.ScreenToClient(Pos), AllowDisabled, false, false);
				if (LControl != null)
					Result = LControl;
			}
			return Result;
		}

		/// <summary>The control with the mouse captured: a graphic control of the capture window when one is set.</summary>
		public static TControl GetCaptureControl()
		{
			TControl Result = FindControl(Windows.GetCapture());
			if (Result != null && CaptureControl != null && CaptureControl.Parent == Result)
				Result = CaptureControl;
			return Result;
		}

		/// <summary>A graphic control captures through its parent's window.</summary>
		public static void SetCaptureControl(TControl Control)
		{
			Windows.ReleaseCapture();
			CaptureControl = null;
			if (Control != null)
			{
				if (!(Control is TWinControl))
				{
					if (Control.Parent == null)
						return;
					CaptureControl = Control;
					Control = Control.Parent;
				}
				Windows.SetCapture((Control as TWinControl).Handle);
			}
		}

		/// <summary>Gives back the device contexts of the control canvases that are not locked.</summary>
		public static void FreeDeviceContexts()
		{
			for (int I = CanvasList.Count - 1; I >= 0; I--)
			{
				TControlCanvas LCanvas = CanvasList[I] as TControlCanvas;
				if (LCanvas.LockCount == 0)
					LCanvas.FreeHandle();
			}
		}

		public static void ListAdd(ref TList List, object Item)
		{
			if (List == null)
				List = new TList();
			List.Add(Item);
		}

		/// <summary>An emptied list is freed and set to null.</summary>
		public static void ListRemove(ref TList List, object Item)
		{
			List.Remove(Item);
			if (List.Count == 0)
			{
				List.Free();
				List = null;
			}
		}

		/// <summary>Moves the origin of the device context by DX, DY.</summary>
		public static void MoveWindowOrg([THandle] IntPtr DC, int DX, int DY)
		{
			TPoint P;
			Windows.GetWindowOrgEx(DC, out P);
			Windows.SetWindowOrgEx(DC, P.X - DX, P.Y - DY, IntPtr.Zero);
		}

		/// <summary>Has the parent erase its background into DC at the place of Control.</summary>
		public static void PerformEraseBackground(TControl Control, [THandle] IntPtr DC)
		{
			TPoint LLastOrigin;
			Windows.GetWindowOrgEx(DC, out LLastOrigin);
			Windows.SetWindowOrgEx(DC, LLastOrigin.X + Control.Left, LLastOrigin.Y + Control.Top, IntPtr.Zero);
			Control.Parent.Perform(20u, DC, DC);
			Windows.SetWindowOrgEx(DC, LLastOrigin.X, LLastOrigin.Y, IntPtr.Zero);
		}

		public static void RegisterDockSite(TWinControl Site, bool DoRegister)
		{
			if (Site != null)
			{
				if (DoRegister)
					ListAdd(ref DockSiteList, Site);
				else if (DockSiteList != null)
					ListRemove(ref DockSiteList, Site);
			}
		}

		/// <summary>Sends the message to the application's window; 0 when it has none.</summary>
		public static int SendAppMessage(uint Msg, int WParam, int LParam)
		{
			int Result = 0;
			if (Forms.Application != null && Forms.Application.Handle != IntPtr.Zero)
				Result = (int) (long) Windows.SendMessage(Forms.Application.Handle, Msg, (IntPtr) WParam, (IntPtr) LParam);
			return Result;
		}

		/// <summary>The part of a hint after "|", or the whole hint.</summary>
		public static string GetLongHint(string Hint)
		{
			string Result = Hint ?? "";
			int I = Result.IndexOf('|');
			if (I >= 0)
				Result = Result.Substring(I + 1);
			return Result;
		}

		// No input method editor is present here: these calls do what the code does without one.

		public static void SetImeMode([THandle] IntPtr hWnd, TImeMode Mode)
		{
		}

		public static bool Win32NLSEnableIME([THandle] IntPtr hWnd, bool Enable)
		{
			return false;
		}

		[return: THandle]
		public static IntPtr Imm32GetContext([THandle] IntPtr hWnd)
		{
			return IntPtr.Zero;
		}

		public static bool Imm32ReleaseContext([THandle] IntPtr hWnd, [THandle] IntPtr hImc)
		{
			return false;
		}

		public static bool Imm32NotifyIME([THandle] IntPtr hImc, uint dwAction, uint dwIndex, uint dwValue)
		{
			return false;
		}

		public static bool Imm32SetCompositionWindow([THandle] IntPtr hImc, tagCOMPOSITIONFORM lpCompForm)
		{
			return false;
		}

		public static bool Imm32SetCompositionFont([THandle] IntPtr hImc, ref tagLOGFONT lpLogfont)
		{
			return false;
		}

		/// <summary>
		/// Starts dragging Control: at once when Immediate, else once the mouse has moved
		/// Threshold pixels (-1: DragThreshold). The control captures the mouse meanwhile.
		/// </summary>
		internal static void DragInitControl(TControl Control, bool Immediate, int Threshold)
		{
			DragControl = Control;
			DragObject = new TDragDockObject(Control);
			DragTarget = null;
			DragActive = Immediate;
			DragAccepted = false;
			DragStartThreshold = Threshold < 0 ? DragThreshold : Threshold;
			Windows.GetCursorPos(out DragStartPos);
			DragObject.FDragPos = DragStartPos;
			SetCaptureControl(Control);
		}

		private static bool Docking()
		{
			return DragControl != null && DragControl.DragKind == TDragKind.dkDock;
		}

		/// <summary>
		/// The registered dock site that takes the dragged control at Pos: one whose influence
		/// rectangle holds the point and that can dock it, the innermost under the point first.
		/// </summary>
		private static TWinControl FindDockSite(TPoint Pos)
		{
			TWinControl Result = null;
			bool LResultUnder = false;
			TControl LUnder = FindDragTarget(Pos, false);
			TWinControl LDragged = DragControl as TWinControl;
			for (int I = 0; DockSiteList != null && I < DockSiteList.Count; I++)
			{
				TWinControl LSite = DockSiteList[I] as TWinControl;
				if (!LSite.Showing || LDragged != null && LDragged.ContainsControl(LSite) || !LSite.IsQualifyingSite(DragControl))
					continue;
				TRect LInfluence = default(TRect);
				bool LCanDock = true;
				LSite.GetSiteInfo(DragControl, ref LInfluence, Pos, ref LCanDock);
				bool LSiteUnder = LSite.ContainsControl(LUnder);
				if (LCanDock && Types.PtInRect(LInfluence, Pos) && (Result == null || LSiteUnder && (!LResultUnder || Result.ContainsControl(LSite))))
				{
					Result = LSite;
					LResultUnder = LSiteUnder;
				}
			}
			return Result;
		}

		/// <summary>The side of R that P lies towards, measured against R's width and height.</summary>
		private static TAlign DropSide(TRect R, TPoint P)
		{
			int W = R.Right - R.Left;
			int H = R.Bottom - R.Top;
			int LLeft = (P.X - R.Left) * H, LRight = (R.Right - P.X) * H, LTop = (P.Y - R.Top) * W, LBottom = (R.Bottom - P.Y) * W;
			int LMin = Math.Min(Math.Min(LLeft, LRight), Math.Min(LTop, LBottom));
			return LMin == LLeft ? TAlign.alLeft : LMin == LRight ? TAlign.alRight : LMin == LTop ? TAlign.alTop : TAlign.alBottom;
		}

		/// <summary>Sends the drag message to Target; true when it accepts.</summary>
		private static bool DragMessage(TControl Target, TDragMessage Msg, TPoint Pos)
		{
			TCMDrag LMessage = new TCMDrag();
			try
			{
				LMessage.Msg = 45359u;
				LMessage.DragMessage = Msg;
				TDragRec LRec = default(TDragRec);
				LRec.Pos = Pos;
				LRec.Source = DragObject;
				LRec.Target = Target;
				LRec.Docking = Docking() && Target is TWinControl && (Target as TWinControl).DockSite;
				LMessage.DragRec = LRec;
				if (LRec.Docking && (Msg == TDragMessage.dmDragEnter || Msg == TDragMessage.dmDragMove))
				{
					// Over a dock manager's site the new client goes beside the client under the point;
					// the drop, at the last point, keeps what was found there.
					TWinControl LSite = Target as TWinControl;
					TPoint P = LSite.ScreenToClient(Pos);
					TControl LOn = LSite.UseDockManager ? LSite.ControlAtPos(P, false, true) : null;
					if (LOn == DragControl || LOn != null && LOn.HostDockSite != LSite)
						LOn = null;
					DragObject.FDropOnControl = LOn;
					DragObject.FDropAlign = LOn == null ? TAlign.alClient : DropSide(LOn.BoundsRect, P);
				}
				// A drop that the target asks for while it answers (EndDrag in its DockOver) counts as accepted.
				DragAccepted = true;
				Target.DoDragMsg(ref LMessage);
				return LMessage.Result != IntPtr.Zero;
			}
			finally
			{
				LMessage.Free();
			}
		}

		/// <summary>The mouse moved to Pos while dragging: the targets under it hear of it.</summary>
		internal static void DragTo(TPoint Pos)
		{
			if (!DragActive && (Math.Abs(Pos.X - DragStartPos.X) >= DragStartThreshold || Math.Abs(Pos.Y - DragStartPos.Y) >= DragStartThreshold))
				DragActive = true;
			if (!DragActive)
				return;
			DragObject.FDragPos = Pos;
			TControl LTarget = Docking() ? FindDockSite(Pos) : FindDragTarget(Pos, false);
			if (LTarget == DragControl)
				LTarget = null;
			if (LTarget != DragTarget)
			{
				if (DragTarget != null)
					DragMessage(DragTarget, TDragMessage.dmDragLeave, Pos);
				DragTarget = LTarget;
				DragAccepted = LTarget != null && DragMessage(LTarget, TDragMessage.dmDragEnter, Pos);
			}
			else if (LTarget != null)
				DragAccepted = DragMessage(LTarget, TDragMessage.dmDragMove, Pos);
		}

		/// <summary>Ends the drag at Pos, dropping on the target there when Drop and it accepted; else it is cancelled.</summary>
		internal static void DragDone(TPoint Pos, bool Drop)
		{
			if (DragActive && !Pos.Equals(DragObject.FDragPos))
				DragTo(Pos);
			TControl LTarget = DragActive ? DragTarget : null;
			try
			{
				if (LTarget != null && Drop && DragAccepted)
				{
					DragObject.FDragPos = Pos;
					if (Docking() && LTarget is TWinControl && (LTarget as TWinControl).DockSite)
					{
						DragObject.FDragTarget = LTarget as TWinControl;
						DragObject.FDragTarget.PositionDockRect(DragObject);
					}
					DragMessage(LTarget, TDragMessage.dmDragDrop, Pos);
				}
				else if (LTarget != null)
					DragMessage(LTarget, TDragMessage.dmDragLeave, Pos);
			}
			finally
			{
				DragControl = null;
				DragObject = null;
				DragTarget = null;
				DragActive = false;
				SetCaptureControl(null);
			}
		}
	}
}
