using System;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	// TWinControl's alignment, window teardown, painting, non-client messages and IME byte checks.
	public partial class TWinControl
	{
		/// <summary>
		/// Lays out the children in the client area, or marks the work as due while alignment is
		/// disabled. A control without a window has nothing to lay out yet.
		/// </summary>
		protected internal void AlignControl(TControl AControl)
		{
			if (!HandleAllocated() || (TComponentHelper.get_ComponentState(this) & TComponentState.csDestroying) != 0)
				return;
			if (FAlignLevel != 0)
				FControlState |= TControlState.csAlignmentNeeded;
			else
			{
				DisableAlign();
				try
				{
					TRect LRect = GetClientRect();
					AlignControls(AControl, ref LRect);
				}
				finally
				{
					FControlState &= ~TControlState.csAlignmentNeeded;
					EnableAlign();
				}
			}
		}

		/// <summary>The window goes; the handle is cleared by WM_NCDESTROY on the way.</summary>
		protected internal virtual void DestroyWindowHandle()
		{
			FControlState |= TControlState.csDestroyingHandle;
			try
			{
				if ((int) Elrevia.Vcl.Units.Windows.DestroyWindow(WindowHandle) == 0)
					Elrevia.Vcl.Units.SysUtils.RaiseLastOSError();
			}
			finally
			{
				FControlState &= ~TControlState.csDestroyingHandle;
			}
			WindowHandle = IntPtr.Zero;
		}

		/// <summary>Marks this control and all its windowed children as being recreated, or no longer.</summary>
		protected internal void UpdateRecreatingFlag(bool Recreating)
		{
			if (Recreating)
				FControlState |= TControlState.csRecreating;
			else
				FControlState &= ~TControlState.csRecreating;
			if (FWinControls != null)
			{
				for (int I = 0; I < FWinControls.Count; I++)
					(FWinControls[I] as TWinControl).UpdateRecreatingFlag(Recreating);
			}
		}

		/// <summary>
		/// Paints the visible graphic children, from First (or the bottom one) upwards, each with
		/// its own origin and clipped to its bounds.
		/// </summary>
		protected internal void PaintControls([THandle] IntPtr DC, TControl First)
		{
			if (FControls == null)
				return;
			int I = 0;
			if (First != null)
			{
				I = FControls.IndexOf(First);
				if (I < 0)
					I = 0;
			}
			for (; I < FControls.Count; I++)
			{
				TControl LControl = FControls[I] as TControl;
				bool LDesigning = (TComponentHelper.get_ComponentState(LControl) & TComponentState.csDesigning) != 0;
				if ((LControl.Visible || LDesigning && (LControl.ControlStyle & TControlStyle.csNoDesignVisible) == 0) && (LControl.ControlState & TControlState.csDesignerHide) == 0)
				{
					int LSaveIndex = Elrevia.Vcl.Units.Windows.SaveDC(DC);
					try
					{
						Elrevia.Vcl.Units.Controls.MoveWindowOrg(DC, LControl.Left, LControl.Top);
						Elrevia.Vcl.Units.Windows.IntersectClipRect(DC, 0, 0, LControl.Width, LControl.Height);
						LControl.Perform(15u, DC, IntPtr.Zero);
					}
					finally
					{
						Elrevia.Vcl.Units.Windows.RestoreDC(DC, LSaveIndex);
					}
				}
			}
		}

		/// <summary>
		/// A double-buffered control paints into a memory bitmap and copies it to the window at
		/// once. Otherwise PaintHandler runs when there is something of its own to paint.
		/// </summary>
		[MessageMethod(15)]
		public virtual void WMPaint(ref TWMPaint Message)
		{
			if (!FDoubleBuffered || Message.DC != IntPtr.Zero)
			{
				if ((FControlState & TControlState.csCustomPaint) == 0 && ControlCount == 0)
				{
					object LMessage = Message;
					DefaultHandler(ref LMessage);
					Message = LMessage as TWMPaint;
				}
				else
					PaintHandler(ref Message);
			}
			else
			{
				tagPAINTSTRUCT LPS = default(tagPAINTSTRUCT);
				LPS.Initialize();
				IntPtr DC = Elrevia.Vcl.Units.Windows.BeginPaint(Handle, out LPS);
				TRect LRect = ClientRect;
				IntPtr LMemDC = Elrevia.Vcl.Units.Windows.CreateCompatibleDC(IntPtr.Zero);
				IntPtr LMemBitmap = Elrevia.Vcl.Units.Windows.CreateCompatibleBitmap(DC, LRect.Right, LRect.Bottom);
				IntPtr LOldBitmap = Elrevia.Vcl.Units.Windows.SelectObject(LMemDC, LMemBitmap);
				try
				{
					Perform(20u, LMemDC, LMemDC);
					Message.DC = LMemDC;
					WMPaint(ref Message);
					Message.DC = IntPtr.Zero;
					Elrevia.Vcl.Units.Windows.BitBlt(DC, 0, 0, LRect.Right, LRect.Bottom, LMemDC, 0, 0, 13369376u);
				}
				finally
				{
					Elrevia.Vcl.Units.Windows.EndPaint(Handle, ref LPS);
					Elrevia.Vcl.Units.Windows.SelectObject(LMemDC, LOldBitmap);
					Elrevia.Vcl.Units.Windows.DeleteDC(LMemDC);
					Elrevia.Vcl.Units.Windows.DeleteObject(LMemBitmap);
				}
			}
		}

		[MessageMethod(161)]
		public virtual void WMNCLButtonDown(ref TWMNCHitMessage Message)
		{
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TWMNCHitMessage;
		}

		/// <summary>The border width and bevels that WMNCPaint draws are taken from the client area.</summary>
		[MessageMethod(131)]
		public virtual void WMNCCalcSize(ref TWMNCCalcSize Message)
		{
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TWMNCCalcSize;
			int LEdge = (int) (uint) FBorderWidth;
			int LBevel = 0;
			if (FBevelKind != TBevelKind.bkNone)
			{
				if (FBevelInner != TBevelCut.bvNone)
					LBevel += (int) (uint) FBevelWidth;
				if (FBevelOuter != TBevelCut.bvNone)
					LBevel += (int) (uint) FBevelWidth;
			}
			if (LEdge != 0 || LBevel != 0)
			{
				tagNCCALCSIZE_PARAMS LParams = Message.CalcSize_Params;
				LParams.rgrc0.Left += LEdge + (((byte) FBevelEdges & 1) != 0 ? LBevel : 0);
				LParams.rgrc0.Top += LEdge + (((byte) FBevelEdges & 2) != 0 ? LBevel : 0);
				LParams.rgrc0.Right -= LEdge + (((byte) FBevelEdges & 4) != 0 ? LBevel : 0);
				LParams.rgrc0.Bottom -= LEdge + (((byte) FBevelEdges & 8) != 0 ? LBevel : 0);
				Message.CalcSize_Params = LParams;
			}
		}

		/// <summary>
		/// Without a dock manager the dock rectangle keeps the control's size at the drag point;
		/// with one, the manager places it within this site's window.
		/// </summary>
		protected internal void PositionDockRect(TDragDockObject DragDockObject)
		{
			TRect LRect;
			if (!FUseDockManager || FDockManager == null)
			{
				TControl LControl = DragDockObject.Control;
				TPoint LPos = DragDockObject.DragPos;
				LRect = new TRect(LPos.X, LPos.Y, LPos.X + LControl.Width, LPos.Y + LControl.Height);
			}
			else
			{
				Elrevia.Vcl.Units.Windows.GetWindowRect(Handle, out LRect);
				FDockManager.PositionDockRect(DragDockObject.Control, DragDockObject.DropOnControl, DragDockObject.DropAlign, ref LRect);
			}
			DragDockObject.FDockRect = LRect;
		}

		/// <summary>A single-byte character set is not used here: the character is handled as a wide one.</summary>
		private static void ByteIsWideChar(TWinControl Self, ref TWMKey Message)
		{
			if (!Self.DoKeyPress(ref Message))
			{
				object LMessage = Message;
				Self.DefaultHandler(ref LMessage);
				Message = LMessage as TWMKey;
			}
		}

		private static void ByteIsWideImeChar(TWinControl Self, ref TWMKey Message)
		{
			object LMessage = Message;
			Self.DefaultHandler(ref LMessage);
			Message = LMessage as TWMKey;
		}

		/// <summary>The children being aligned in one pass.</summary>
		internal struct AlignState
		{
			public TControl AControl;
			public TList AlignList;
		}

		/// <summary>The search of ControlAtPos: the point, whether disabled controls count, the find.</summary>
		internal struct HitTestState
		{
			public TPoint Pos;
			public TPoint P;
			public bool AllowDisabled;
			public TControl LControl;
		}

		internal struct DefinePropertiesState
		{
			public TFiler Filer;
		}

		/// <summary>
		/// Called for each window inside the one going: a direct child window that belongs to a
		/// control outside the child lists (made with CreateParented) destroys its own handle.
		/// </summary>
		internal class ChildDestroyState
		{
			[THandle]
			public IntPtr FParent;

			public LongBool DestroyChildWindow([THandle] IntPtr hWnd, IntPtr lParam)
			{
				if (Elrevia.Vcl.Units.Windows.GetParent(hWnd) == FParent)
				{
					TWinControl LControl = Elrevia.Vcl.Units.Controls.FindControl(hWnd);
					if (LControl != null)
						LControl.Perform(45130u, lParam, IntPtr.Zero);
				}
				return (LongBool) (-1);
			}
		}

		/// <summary>The DrawEdge flags for the bevel cuts and kinds and for Ctl3D.</summary>
		internal static class BevelStyles
		{
			public static readonly int[] InnerStyles = { 0, 8, 4, 0 };
			public static readonly int[] OuterStyles = { 0, 2, 1, 0 };
			public static readonly int[] EdgeStyles = { 0, 0, 4096, 16384 };
			public static readonly int[] Ctl3DStyles = { 32768, 0 };
		}

		/// <summary>SetWindowPos flags that hide (index 0) or show (index 1) a window in place.</summary>
		internal static class ShowingFlags
		{
			public static readonly uint[] ShowFlags = { 151u, 87u };
		}

		/// <summary>The insert-after handles for the bottom (index 0) and the top (index 1).</summary>
		internal static class ZOrderFlags
		{
			public static readonly int[] WindowPos = { 1, 0 };
		}
	}
}
