/*
 * Arranges child controls as movable bands laid out in rows, keeps one or more TDockPos entries
 * per child in FItems, and paints band frames, grippers and an optional tiled background picture.
 * UpdateItems matches the current children against FItems, frees and rebuilds the entries of the
 * control being placed, and docks new children in top-then-left order through DockControl.
 * InsertDockPos creates and inserts entries, chaining extra sub-entries for controls that span
 * several rows. The mouse handlers move one entry while the pointer is captured and realign after
 * each step through DoAlignControl. StickControls then commits the control positions and row
 * breaks back into the entries, and the OnBand* handlers can veto, adjust or repaint each step.
 */
using System;
using System.ComponentModel;
using Elrevia.Vcl.Units;
namespace Elrevia.Vcl
{
[Elrevia.Delphi.TUnitName("Elrevia.Vcl.ExtCtrls")]
public partial class TCustomControlBar : TCustomControl
{
	[System.Runtime.InteropServices.ComVisible(false)]
	[System.CLSCompliant(false)]
	public class MetaClass : TCustomControl.MetaClass
	{
		public static TCustomControlBar.MetaClass Instance;
		/// <summary>
		/// Creates the shared Instance and then forces TCustomControlBar's static constructor to
		/// run, so the ExtCtrls setup that constructor triggers happens before any bar is built
		/// through this class reference.
		/// </summary>
		static MetaClass()
		{
			Instance = new TCustomControlBar.MetaClass();
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TCustomControlBar).TypeHandle);
		}
		public MetaClass() : base()
		{
			this.FInstanceTypeHandle = typeof(TCustomControlBar).TypeHandle;
			this.FClassParent = TCustomControl.MetaClass.Instance;
		}
		/// <summary>
		/// Builds a new bar owned by AOwner and returns it as a plain object.
		/// </summary>
		public override object Create(System.ComponentModel.Component AOwner)
		{
			object Result;
			Result = new TCustomControlBar(AOwner);
			return Result;
		}
	}
	internal bool FAligning;
	internal bool FAutoDrag;
	internal bool FAutoDock;
	internal TCornerEdge FCornerEdge;
	/// <summary>
	/// Control most recently passed to UnDockControl; MouseDown and MouseUp compare against it to
	/// decide whether StickControls must run.
	/// </summary>
	internal TControl FDockingControl;
	/// <summary>
	/// Control whose band is being moved with the mouse; DockOver also sets it before posting a
	/// synthetic button press, so MouseDown resumes that control's move.
	/// </summary>
	internal TControl FDragControl;
	/// <summary>
	/// Distance from the mouse point to the moving entry's position, taken at MouseDown and added
	/// back on each MouseMove.
	/// </summary>
	internal TPoint FDragOffset;
	/// <summary>
	/// True while WMEraseBkgnd tiles the picture; PictureChanged and DoPaletteChange read it to
	/// avoid invalidating during the paint, and to realize the palette synchronously instead.
	/// </summary>
	internal bool FDrawing;
	internal TBandDrawingStyle FDrawingStyle;
	/// <summary>
	/// Only read by GetSiteInfo, where a true value refuses docking.
	/// </summary>
	internal bool FFloating;
	internal TGradientDirection FGradientDirection;
	internal TColor FGradientEndColor;
	internal TColor FGradientStartColor;
	/// <summary>
	/// TDockPos entries in row order; Break on an entry marks the start of a new row, and entries
	/// with a Parent are the extra rows of a multi-row control.
	/// </summary>
	internal TList FItems;
	internal TPicture FPicture;
	internal TRowSize FRowSize;
	internal bool FRowSnap;
	internal TBandDragEvent FOnBandDrag;
	internal TBandInfoEvent FOnBandInfo;
	internal TBandMoveEvent FOnBandMove;
	internal TBandPaintEvent FOnBandPaint;
	internal TBeginBandMoveEvent FOnBeginBandMove;
	internal TEndBandMoveEvent FOnEndBandMove;
	internal TNotifyEvent FOnPaint;
	/// <summary>
	/// Copies Pos.X and Width into the TempPos.X and TempWidth of every ancestor of DockPos, and
	/// leaves the topmost ancestor in Locals.Redo. Nothing changes and false is returned when
	/// DockPos has no parent, or when the direct parent already holds both values. For example, an
	/// entry at X 40 under a parent whose TempPos.X is 10 rewrites the parent and every ancestor
	/// above it to X 40, then returns true.
	/// </summary>
	private static bool PropagateToParents(ref TCustomControlBar.AlignControlsLocals Locals, TDockPos DockPos, TPoint Pos, int Width)
	{
		bool Result;
		if (DockPos.Parent != null)
		{
			if (Pos.X != DockPos.Parent.TempPos.X || Width != DockPos.Parent.TempWidth)
			{
				DockPos = DockPos.Parent;
				do {
					DockPos.TempPos.X = Pos.X;
					DockPos.TempWidth = Width;
					Locals.Redo = DockPos;
					DockPos = DockPos.Parent;
				} while (DockPos != null);
				Result = true;
				return Result;
			}
		}
		Result = false;
		return Result;
	}
	/// <summary>
	/// Inserts Control before the first list item lying lower, or on the same Top but further
	/// right, so the list stays sorted by Top and then by Left. A control with the same Top and
	/// Left as an existing item goes after it. For example, tops 0, 0, 26 with lefts 0, 80, 0 plus
	/// a new control at (40, 0) land at index 1.
	/// </summary>
	private static void AddSorted(TList List, TControl Control)
	{
		int i;
		TControl TopControl;
		bool LAdded;
		LAdded = false;
		int Last = List.Count - 1;
		for (i = 0; i <= Last; i++)
		{
			TopControl = (TControl)List[i];
			if (Control.Top < TopControl.Top || Control.Top == TopControl.Top && Control.Left < TopControl.Left)
			{
				List.Insert(i, Control);
				LAdded = true;
				break;
			}
		}
		if (!LAdded)
		{
			List.Add(Control);
		}
	}
	/// <summary>
	/// The default compared against here is the gradient end color the constructor assigns, so only
	/// a changed end color is written out.
	/// </summary>
	internal bool IsGradientEndColorStored()
	{
		bool Result;
		Result = !object.Equals(FGradientEndColor, GraphUtil.GetShadowColor(TColor.clBtnFace, -25));
		return Result;
	}
	/// <summary>
	/// Grows the array by one slot per call and puts Value at the end; a null array counts as
	/// empty, so the first call yields a one-element array.
	/// </summary>
	private static void AppendInt(ref int[] List, int Value)
	{
		int LLength;
		LLength = List != null ? List.Length : 0;
		Array.Resize(ref List, LLength + 1);
		List[LLength] = Value;
	}
	private static void AppendBool(ref bool[] List, bool Value)
	{
		int LLength;
		LLength = List != null ? List.Length : 0;
		Array.Resize(ref List, LLength + 1);
		List[LLength] = Value;
	}
	/// <summary>
	/// Does nothing before the window handle exists or while the bar is being destroyed.
	/// AlignControls runs between DisableAlign and EnableAlign. The finally block clears
	/// csAlignmentNeeded even when alignment throws, and does so before EnableAlign is called.
	/// </summary>
	internal void DoAlignControl(TControl AControl)
	{
		TRect ClientRect;
		if (!HandleAllocated() || (TComponentHelper.get_ComponentState(this) & TComponentState.csDestroying) != 0)
		{
			return;
		}
		DisableAlign();
		try
		{
			ClientRect = GetClientRect();
			AlignControls(AControl, ref ClientRect);
		}
		finally
		{
			base.ControlState = base.ControlState & ~TControlState.csAlignmentNeeded;
			EnableAlign();
		}
	}
	/// <summary>
	/// Position 0 always starts a row. When the entry moves to a new index, or an earlier break was
	/// changed, the entry already at that index gives up its break, unless a new line is requested,
	/// so only the inserted entry starts the row. The row height is RowSize under RowSnap,
	/// otherwise the rectangle's own height.
	/// </summary>
	private static void InsertDockPos(ref int[] SizeList, ref int[] IndexList, ref bool[] BreakList, TCustomControlBar Self, ref TCustomControlBar.DockControlLocals Locals)
	{
		TDockPos LInsPos;
		int LRowSize;
		if (Locals.InsPos == 0)
		{
			Locals.DockBreak = true;
		}
		if (Locals.PrevIndex != Locals.InsPos || Locals.ChangedPriorBreak)
		{
			if (Locals.DockBreak && Locals.InsPos < Self.FItems.Count)
			{
				LInsPos = (TDockPos)Self.FItems[Locals.InsPos];
				if (!Locals.NewLine && LInsPos.Break)
				{
					LInsPos.Break = false;
					LInsPos.TempBreak = false;
				}
			}
		}
		if (Self.RowSnap)
		{
			LRowSize = (int)Self.RowSize;
		}
		else
		{
			LRowSize = Locals.NewControlRect.Bottom - Locals.NewControlRect.Top;
		}
		LInsPos = ExtCtrls.CreateDockPos(Locals.AControl, Locals.DockBreak, Locals.IsVisible, Locals.NewControlRect.TopLeft, Locals.NewControlRect.Right - Locals.NewControlRect.Left, LRowSize, Locals.Parent, Locals.Insets, Locals.RowCount);
		// Links the new entry under the previous row's entry, so StickControls can later place it
		// directly below that entry.
		if (Locals.Parent != null)
		{
			Locals.Parent.SubItem = LInsPos;
		}
		Self.FItems.Insert(Locals.InsPos, LInsPos);
		// Each extra row docks a further sub-entry one RowSize lower, passing the new entry as
		// parent. With RowCount 3 and the default RowSize of 26, the entries start at Top, Top+26
		// and Top+52.
		if (Locals.RowCount > 1)
		{
			Locals.RowCount = Locals.RowCount - 1;
			Locals.NewControlRect.Top = Locals.NewControlRect.Top + (int)Self.RowSize;
			Self.DockControl(Locals.AControl, Locals.NewControlRect, ref BreakList, ref IndexList, ref SizeList, LInsPos, false, Locals.Insets, Locals.PreferredSize, Locals.RowCount, false);
		}
	}
	/// <summary>
	/// A palette change handled during background drawing is flushed with Update. Outside drawing
	/// the bar is invalidated. Invalidating while WMEraseBkgnd tiles the picture would trigger
	/// another paint from inside the current one.
	/// </summary>
	internal void PictureChanged(object Sender)
	{
		if (Picture.Graphic != null && DoPaletteChange())
		{
			if (FDrawing)
			{
				Update();
			}
		}
		if (!FDrawing)
		{
			Invalidate();
		}
	}
	internal void SetPicture(TPicture Value)
	{
		FPicture.Assign(Value);
	}
	/// <summary>
	/// Draws a raised bar: the highlight runs along the top and left edges, and the shadow along
	/// the right and bottom. The left line ends at Bottom + 1 because LineTo stops one pixel short
	/// of its end point.
	/// </summary>
	private static void DrawFrameGrabber(ref TCustomControlBar.PaintControlFrameLocals Locals)
	{
		Locals.Canvas.Pen.Color = TColor.clBtnHighlight;
		Locals.Canvas.MoveTo(Locals.R.Left + 2, Locals.R.Top);
		Locals.Canvas.LineTo(Locals.R.Left, Locals.R.Top);
		Locals.Canvas.LineTo(Locals.R.Left, Locals.R.Bottom + 1);
		Locals.Canvas.Pen.Color = TColor.clBtnShadow;
		Locals.Canvas.MoveTo(Locals.R.Right, Locals.R.Top);
		Locals.Canvas.LineTo(Locals.R.Right, Locals.R.Bottom);
		Locals.Canvas.LineTo(Locals.R.Left, Locals.R.Bottom);
	}
	/// <summary>
	/// Only stores the value; nothing here realigns or repaints, so a new row size takes effect at
	/// the next layout.
	/// </summary>
	internal void SetRowSize(TRowSize Value)
	{
		if (Value != RowSize)
		{
			FRowSize = Value;
		}
	}
	internal void SetRowSnap(bool Value)
	{
		if (Value != RowSnap)
		{
			FRowSnap = Value;
		}
	}
	/// <summary>
	/// Frees the first entry that belongs to AControl, whatever its parent. If that entry started a
	/// row, the following entry takes over the break, so the rest of the row does not merge into
	/// the row above. The control is remembered in FDockingControl.
	/// </summary>
	internal void UnDockControl(TControl AControl)
	{
		TDockPos LDockPos;
		int i;
		FDockingControl = AControl;
		int Last = FItems.Count - 1;
		for (i = 0; i <= Last; i++)
		{
			LDockPos = (TDockPos)FItems[i];
			if (object.Equals(LDockPos.Control, AControl))
			{
				if (LDockPos.Break && i < FItems.Count - 1)
				{
					((TDockPos)FItems[i + 1]).Break = true;
				}
				ExtCtrls.FreeDockPos(FItems, LDockPos);
				break;
			}
		}
	}
	/// <summary>
	/// Returns true when AControl is a child that had no top-level entry yet. Each child falls into
	/// one of three cases. A found entry belonging to another control is kept and only its Visible
	/// flag is refreshed. AControl's found entry and all its sub-entries record their breaks,
	/// indices and vertical insets into the three lists, hand their breaks on to the next entry,
	/// and are freed. A child without an entry is queued for docking in top-then-left order.
	/// </summary>
	internal bool UpdateItems(TControl AControl)
	{
		bool Result;
		int i;
		int j;
		int LIndex;
		int LFoundIndex;
		TDockPos LDockPos;
		TDockPos LNextPos;
		TDockPos LSubPos;
		TControl LControl;
		bool LIsVisible;
		bool LFound;
		bool LBreak;
		bool LVisibleChanged;
		bool LChangedPriorBreak;
		TList LList;
		TRect LControlRect;
		TRect LRect;
		bool[] LBreakList = null;
		int[] LIndexList = null;
		int[] LSizeList = null;
		Result = false;
		LChangedPriorBreak = false;
		LControlRect = default(TRect);
		LList = new TList();
		try
		{
			LList.Capacity = ControlCount;
			LFoundIndex = -1;
			LVisibleChanged = false;
			for (i = 0; i < ControlCount; i++)
			{
				LControl = get_Controls(i);
				// At design time every child counts as visible, so hidden controls still keep
				// their bands in the designer.
				LIsVisible = (TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0 || LControl.Visible;
				LFound = false;
				for (j = 0; j < FItems.Count; j++)
				{
					LDockPos = (TDockPos)FItems[j];
					if (LDockPos.Parent == null && object.Equals(LDockPos.Control, LControl))
					{
						LVisibleChanged = LVisibleChanged || LDockPos.Visible != LIsVisible;
						LDockPos.Visible = LIsVisible;
						LFound = true;
						break;
					}
				}
				// A general refresh at design time, with AControl null, frees each found entry.
				// That child then falls through to the unfound branch and is docked again from its
				// current bounds.
				if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0 && LFound && AControl == null)
				{
					LFound = false;
					ExtCtrls.FreeDockPos(FItems, (TDockPos)FItems[j]);
				}
				if (LFound && object.Equals(LControl, AControl))
				{
					LFoundIndex = j;
					LDockPos = (TDockPos)FItems[j];
					AppendInt(ref LSizeList, LDockPos.Insets.Top + LDockPos.Insets.Bottom);
					// During a mouse move the rectangle comes from the entry's position minus its
					// insets, so the new drag position wins over the control's stale bounds.
					if (FDragControl != null)
					{
						LControlRect = new TRect(LDockPos.Pos.X + LDockPos.Insets.Left, LDockPos.Pos.Y + LDockPos.Insets.Top, LDockPos.Pos.X + LDockPos.Width - LDockPos.Insets.Right, LDockPos.Pos.Y + LDockPos.Insets.Top + LDockPos.Control.Height);
					}
					else
					{
						LControlRect = LDockPos.Control.BoundsRect;
					}
					LBreak = LDockPos.Break;
					// Before AControl's entry is freed, its row start passes to the next entry.
					// TempBreak is set as well, so the next StickControls keeps the break.
					if (LBreak && j + 1 < FItems.Count)
					{
						LNextPos = (TDockPos)FItems[j + 1];
						if (!LNextPos.Break)
						{
							LNextPos.Break = true;
							LNextPos.TempBreak = true;
							LChangedPriorBreak = true;
						}
					}
					AppendBool(ref LBreakList, LBreak);
					AppendInt(ref LIndexList, j);
					LSubPos = LDockPos.SubItem;
					while (LSubPos != null)
					{
						AppendBool(ref LBreakList, LSubPos.Break);
						LIndex = FItems.IndexOf(LSubPos);
						AppendInt(ref LIndexList, LIndex);
						AppendInt(ref LSizeList, LSubPos.Insets.Top + LSubPos.Insets.Bottom);
						if (LSubPos.Break && LIndex + 1 < FItems.Count)
						{
							LNextPos = (TDockPos)FItems[LIndex + 1];
							if (!LNextPos.Break)
							{
								LNextPos.Break = true;
							}
						}
						LSubPos = LSubPos.SubItem;
					}
					ExtCtrls.FreeDockPos(FItems, LDockPos);
				}
				else if (!LFound)
				{
					if (object.Equals(LControl, AControl))
					{
						Result = true;
					}
					AddSorted(LList, LControl);
				}
			}
			for (i = 0; i < LList.Count; i++)
			{
				LRect = ((TControl)LList[i]).BoundsRect;
				DockControl((TControl)LList[i], LRect, ref LBreakList, ref LIndexList, ref LSizeList, null, LChangedPriorBreak, ExtCtrls.DefaultInsets, -1, -1, false);
			}
			// AControl is docked last, after all new children, with the lists collected above and
			// a final argument of true.
			if (LFoundIndex >= 0)
			{
				DockControl(AControl, LControlRect, ref LBreakList, ref LIndexList, ref LSizeList, null, LChangedPriorBreak, ExtCtrls.DefaultInsets, -1, -1, true);
			}
			// A repaint follows only when some band changed visibility, since the frames drawn for
			// hidden bands must appear or vanish.
			if (LVisibleChanged)
			{
				Invalidate();
			}
		}
		finally
		{
			LList.Free();
		}
		return Result;
	}
	/// <summary>
	/// Frees the entries from the end backwards and empties the list. The drag and docking state is
	/// then reset, and a full realign is requested with no preferred control.
	/// </summary>
	private static void ClearItems(TCustomControlBar Self)
	{
		for (int i = Self.FItems.Count - 1; i >= 0; i--)
		{
			((TDockPos)Self.FItems[i]).Free();
		}
		Self.FItems.Clear();
		Self.FDragControl = null;
		Self.FDockingControl = null;
		Self.DoAlignControl(null);
	}
	/// <summary>
	/// Only top-level entries match, so the sub-entries that a multi-row control adds for its lower
	/// rows are never returned.
	/// </summary>
	internal TDockPos FindPos(TControl AControl)
	{
		TDockPos Result;
		TDockPos LDockPos;
		for (int i = 0; i <= FItems.Count - 1; i++)
		{
			LDockPos = (TDockPos)FItems[i];
			if (LDockPos.Parent == null && object.Equals(LDockPos.Control, AControl))
			{
				Result = (TDockPos)FItems[i];
				return Result;
			}
		}
		Result = null;
		return Result;
	}
	[Elrevia.Delphi.MessageMethod(45084)]
	public override void CMDesignHitTest(ref TWMMouse Message)
	{
		// Answers 1 while a band is being moved or when the point lies on a band, so mouse input
		// there reaches the bar at design time for band moves.
		Message.Result = unchecked((IntPtr)((FDragControl != null || HitTest(Message.XPos, Message.YPos) != null) ? 1 : 0));
	}
	[Elrevia.Delphi.MessageMethod(48384)]
	public override void CNKeyDown(ref TWMKey Message)
	{
		TDockPos LDockPos;
		TPoint LPos;
		// Pressing Ctrl during a band move turns it into a drag-out at the current cursor
		// position. GetCursorPos gives screen coordinates, which MapWindowPoints converts into
		// this window's client coordinates.
		base.CNKeyDown(ref Message);
		if (Message.CharCode == Windows.VK_CONTROL && (TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0 && AutoDrag && FDragControl != null)
		{
			LDockPos = FindPos(FDragControl);
			if (LDockPos != null && LDockPos.Control != null)
			{
				Windows.GetCursorPos(out LPos);
				Windows.MapWindowPoints(IntPtr.Zero, Handle, ref LPos, 1);
				DragControl(LDockPos.Control, LPos.X, LPos.Y, true);
			}
		}
	}
	[Elrevia.Delphi.MessageMethod(45108)]
	public override void CMInvalidate(ref TMessage Message)
	{
		// With a zero WParam each child is invalidated first, then the bar itself through the base
		// handler.
		if (object.Equals(Message.WParam, unchecked((IntPtr)0)))
		{
			int Last = ControlCount - 1;
			for (int i = 0; i <= Last; i++)
			{
				get_Controls(i).Invalidate();
			}
		}
		base.CMInvalidate(ref Message);
	}
	[Elrevia.Delphi.MessageMethod(20)]
	public override void WMEraseBkgnd(ref TWMEraseBkgnd Message)
	{
		TRect LRect;
		bool LOldDrawing;
		int x;
		int y;
		// Borrows the DC supplied with the message for the Canvas; the handle is given back in the
		// finally block only if it was borrowed.
		if (!object.Equals(Message.DC, unchecked((IntPtr)0)))
		{
			Canvas.Handle = Message.DC;
		}
		if (Picture.Graphic != null)
		{
			try
			{
				LRect = ClientRect;
				LOldDrawing = FDrawing;
				FDrawing = true;
				try
				{
					// Tiles the picture from the top-left. The inclusive loop bounds add one tile
					// for any remaining part of the client area. For example, a width of 100 with
					// a 30-pixel picture gives LastX 3, so tiles start at 0, 30, 60 and 90, and
					// the last one is clipped.
					int LastX = (LRect.Right - LRect.Left) / Picture.Width;
					for (x = 0; x <= LastX; x++)
					{
						int LastY = (LRect.Bottom - LRect.Top) / Picture.Height;
						for (y = 0; y <= LastY; y++)
						{
							Canvas.Draw(x * Picture.Width, y * Picture.Height, Picture.Graphic);
						}
					}
				}
				finally
				{
					FDrawing = LOldDrawing;
				}
			}
			finally
			{
				if (!object.Equals(Message.DC, unchecked((IntPtr)0)))
				{
					Canvas.Handle = unchecked((IntPtr)0);
				}
				// Result 1 reports the background as erased, so no further erase happens for this
				// message.
				Message.Result = unchecked((IntPtr)1);
			}
		}
		else
		{
			// Without a picture the client area is filled with the bar's Color before the base
			// handler runs.
			Canvas.Brush.Color = Color;
			Canvas.Brush.Style = TBrushStyle.bsSolid;
			Canvas.FillRect(ClientRect);
			base.WMEraseBkgnd(ref Message);
		}
	}
	/// <summary>
	/// Repaints even without a handle, unlike the gradient and style setters below, which repaint
	/// only once the window exists.
	/// </summary>
	internal void SetCornerEdge(TCornerEdge Value)
	{
		if (Value != FCornerEdge)
		{
			FCornerEdge = Value;
			Repaint();
		}
	}
	internal void SetGradientStartColor(TColor Value)
	{
		if (Value != FGradientStartColor)
		{
			FGradientStartColor = Value;
			if (HandleAllocated())
			{
				Repaint();
			}
		}
	}
	internal void SetGradientEndColor(TColor Value)
	{
		if (Value != FGradientEndColor)
		{
			FGradientEndColor = Value;
			if (HandleAllocated())
			{
				Repaint();
			}
		}
	}
	internal void SetGradientDirection(TGradientDirection Value)
	{
		if (Value != FGradientDirection)
		{
			FGradientDirection = Value;
			if (HandleAllocated())
			{
				Repaint();
			}
		}
	}
	internal void SetDrawingStyle(TBandDrawingStyle Value)
	{
		if (Value != FDrawingStyle)
		{
			FDrawingStyle = Value;
			if (HandleAllocated())
			{
				Repaint();
			}
		}
	}
	/// <summary>
	/// Always returns true. Sizes are recomputed only when the handle exists and either the bar is
	/// not in design mode or it has children; otherwise NewWidth and NewHeight stay as passed in.
	/// Left or right alignment sizes the width, and every other alignment sizes the height, from
	/// the farthest edge of any visible top-level band plus the border. For example, bands at
	/// TempPos.Y 0 and 26, each 22 high with insets of 2 and 2, reach 52; a 4-pixel border makes
	/// NewHeight 56.
	/// </summary>
	protected internal override bool CanAutoSize(ref int NewWidth, ref int NewHeight)
	{
		bool Result;
		TDockPos LItem;
		int i;
		Result = true;
		if (HandleAllocated())
		{
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0 || ControlCount > 0)
			{
				switch (Align)
				{
					case TAlign.alLeft:	case TAlign.alRight:
						NewWidth = 0;
						for (i = 0; i <= FItems.Count - 1; i++)
						{
							LItem = (TDockPos)FItems[i];
							if (LItem.Parent == null)
							{
								if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0 || LItem.Control.Visible)
								{
									if (LItem.TempPos.X + LItem.Control.Width + LItem.Insets.Left + LItem.Insets.Right > NewWidth)
									{
										NewWidth = LItem.TempPos.X + LItem.Control.Width + LItem.Insets.Left + LItem.Insets.Right;
									}
								}
							}
						}
						NewWidth = NewWidth + (Width - ClientWidth);
						break;
					default:
						NewHeight = 0;
						for (i = 0; i <= FItems.Count - 1; i++)
						{
							LItem = (TDockPos)FItems[i];
							if (LItem.Parent == null)
							{
								if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0 || LItem.Control.Visible)
								{
									if (LItem.TempPos.Y + LItem.Control.Height + LItem.Insets.Top + LItem.Insets.Bottom > NewHeight)
									{
										NewHeight = LItem.TempPos.Y + LItem.Control.Height + LItem.Insets.Top + LItem.Insets.Bottom;
									}
								}
							}
						}
						NewHeight = NewHeight + (Height - ClientHeight);
						break;
				}
			}
		}
		return Result;
	}
	protected internal override void CreateParams(ref TCreateParams Params)
	{
		base.CreateParams(ref Params);
		// Removing CS_HREDRAW and CS_VREDRAW stops Windows from invalidating the whole client area
		// each time the window's width or height changes.
		Params.WindowClass.style = Params.WindowClass.style & ~(uint)(Windows.CS_HREDRAW | Windows.CS_VREDRAW);
	}
	protected internal virtual void DoBandMove(TControl Control, ref TRect ARect)
	{
		if (FOnBandMove != null)
		{
			FOnBandMove(this, Control, ref ARect);
		}
	}
	protected internal virtual void DoBandPaint(TControl Control, TCanvas Canvas, ref TRect ARect, ref TBandPaintOptions Options)
	{
		if (FOnBandPaint != null)
		{
			FOnBandPaint(this, Control, Canvas, ref ARect, ref Options);
		}
	}
	/// <summary>
	/// Moves are allowed unless an OnBeginBandMove handler sets the flag to false.
	/// </summary>
	protected internal virtual bool DoBeginBandMove(TControl Control)
	{
		bool Result;
		Result = true;
		if (FOnBeginBandMove != null)
		{
			FOnBeginBandMove(this, Control, ref Result);
		}
		return Result;
	}
	protected internal virtual void DoEndBandMove(TControl Control)
	{
		if (FOnEndBandMove != null)
		{
			FOnEndBandMove(this, Control);
		}
	}
	protected internal override void DockOver(TDragDockObject Source, int X, int Y, TDragState State, ref bool Accept)
	{
		base.DockOver(Source, X, Y, State, ref Accept);
		// A floating control entering the bar in an accepted dock drag ends that drag and becomes
		// the drag control. A left-button press is posted at its Left and Top, so MouseDown starts
		// a band move on it. Both coordinates are cut to 16 bits and packed as X in the low word
		// and Y in the high word.
		if (AutoDrag && Accept && (State == TDragState.dsDragEnter) && AutoDock && Source.Control.Floating)
		{
			FDragControl = Source.Control;
			FDragControl.EndDrag(true);
			Windows.PostMessage(Handle, Messages.WM_LBUTTONDOWN, (IntPtr)Windows.MK_LBUTTON, (IntPtr)((ushort)FDragControl.Left | ((ushort)FDragControl.Top << 16)));
		}
	}
	/// <summary>
	/// Acts only when the bar is visible, not loading, and the picture reports a modified palette.
	/// A graphic without a palette just has the flag cleared. Otherwise the active parent form is
	/// asked to realize its palette: synchronously with Perform during drawing, or else through a
	/// posted message. Returns true only in that case.
	/// </summary>
	protected internal bool DoPaletteChange()
	{
		bool Result;
		TGraphic LGraphic;
		TCustomForm LForm;
		Result = false;
		LGraphic = Picture.Graphic;
		if (Visible && (TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0 && LGraphic != null && LGraphic.PaletteModified == true)
		{
			if (LGraphic.Palette == IntPtr.Zero)
			{
				LGraphic.PaletteModified = false;
			}
			else
			{
				LForm = Forms.GetParentForm(this, true);
				if ((LForm != null && LForm.Active == true) && LForm.HandleAllocated())
				{
					if (FDrawing)
					{
						LForm.Perform(Messages.WM_QUERYNEWPALETTE, unchecked((IntPtr)0), unchecked((IntPtr)0));
					}
					else
					{
						Windows.PostMessage(LForm.Handle, Messages.WM_QUERYNEWPALETTE, unchecked((IntPtr)0), unchecked((IntPtr)0));
					}
					Result = true;
					LGraphic.PaletteModified = false;
				}
			}
		}
		return Result;
	}
	/// <summary>
	/// Returns whether the drag-out went ahead. An OnBandDrag handler may set the flag to false,
	/// and callers then keep the control inside the bar as a band move.
	/// </summary>
	protected internal virtual bool DragControl(TControl AControl, int X, int Y, bool KeepCapture = false)
	{
		bool Result;
		Result = true;
		if (AControl != null && FOnBandDrag != null)
		{
			FOnBandDrag(this, AControl, ref Result);
		}
		if (Result)
		{
			// AControl is dereferenced here even when it is null, because the null check above
			// only guards the event. The drag takes the mouse, so a band move ends here.
			FDragControl = null;
			AControl.BeginDrag(true, -1);
		}
		return Result;
	}
	/// <summary>
	/// A RowCount of zero is raised to 1 before the OnBandInfo handler sees it, so every band
	/// covers at least one row unless the handler lowers it.
	/// </summary>
	protected internal virtual void GetControlInfo(TControl AControl, ref TRect Insets, ref int PreferredSize, ref int RowCount)
	{
		if (RowCount == 0)
		{
			RowCount = 1;
		}
		if (FOnBandInfo != null)
		{
			FOnBandInfo(this, AControl, ref Insets, ref PreferredSize, ref RowCount);
		}
	}
	protected internal override IntPtr GetPalette()
	{
		IntPtr Result;
		Result = IntPtr.Zero;
		if (FPicture.Graphic != null)
		{
			Result = FPicture.Graphic.Palette;
		}
		return Result;
	}
	/// <summary>
	/// Keeps the base decision but refuses docking while FFloating is set.
	/// </summary>
	protected internal override void GetSiteInfo(TControl Client, ref TRect InfluenceRect, TPoint MousePos, ref bool CanDock)
	{
		base.GetSiteInfo(Client, ref InfluenceRect, MousePos, ref CanDock);
		CanDock = CanDock && !FFloating;
	}
	/// <summary>
	/// Maps the TDockPos found by HitTest2 to its control; any other result, including none, yields
	/// null.
	/// </summary>
	protected internal TControl HitTest(int X, int Y)
	{
		TControl Result;
		TDockPos LDockPos;
		LDockPos = HitTest2(X, Y) as TDockPos;
		if (LDockPos != null)
		{
			Result = LDockPos.Control;
		}
		else
		{
			Result = null;
		}
		return Result;
	}
	protected internal override void MouseDown(TMouseButton Button, TShiftState Shift, int X, int Y)
	{
		TDockPos LDockPos;
		base.MouseDown(Button, Shift, X, Y);
		// Acts only while the mouse is captured. The entry is FDragControl's when DockOver posted
		// this press, and the one under the point otherwise.
		if (MouseCapture)
		{
			if (FDragControl != null)
			{
				LDockPos = FindPos(FDragControl);
			}
			else
			{
				LDockPos = HitTest2(X, Y) as TDockPos;
			}
			if (LDockPos != null)
			{
				// A plain press starts a band move. Outside design mode, a double click first
				// tries DragControl and falls back to a band move only if the drag-out is refused.
				// OnBeginBandMove can still veto the move.
				if ((Shift & TShiftState.ssDouble) == 0 || !((AutoDrag || (Shift & TShiftState.ssDouble) != 0) && (TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0 && DragControl(LDockPos.Control, X, Y)))
				{
					if (DoBeginBandMove(LDockPos.Control))
					{
						FDragControl = LDockPos.Control;
						// A control just taken out by UnDockControl is simply forgotten. Otherwise
						// StickControls first commits all current positions, so the move starts
						// from the real layout.
						if (object.Equals(FDockingControl, FDragControl))
						{
							FDockingControl = null;
						}
						else
						{
							StickControls();
						}
						// The offset is the entry position minus the mouse point. For example,
						// TempPos (10, 26) and a press at (15, 30) give (-5, -4), which MouseMove
						// adds to each new point.
						FDragOffset = new TPoint(LDockPos.TempPos.X - X, LDockPos.TempPos.Y - Y);
					}
				}
			}
		}
	}
	protected internal override void MouseMove(TShiftState Shift, int X, int Y)
	{
		TDockPos LDockPos;
		base.MouseMove(Shift, X, Y);
		if (MouseCapture && FDragControl != null)
		{
			LDockPos = FindPos(FDragControl);
			if (LDockPos != null)
			{
				// The entry follows the mouse, and its temporary width is reset to the control
				// plus its insets before alignment runs.
				LDockPos.Pos.X = X + FDragOffset.X;
				LDockPos.Pos.Y = Y + FDragOffset.Y;
				LDockPos.TempPos = LDockPos.Pos;
				LDockPos.TempWidth = LDockPos.Control.Width + LDockPos.Insets.Left + LDockPos.Insets.Right;
				if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0 && AutoDrag)
				{
					int LHeight = LDockPos.Control.Height;
					// Moving the entry more than one control height beyond any edge of the client
					// area tries a drag-out. For example, with a height of 22, Pos.X -30 lies past
					// -22. When the drag-out starts, the return skips realigning.
					if ((LDockPos.Pos.X < -LHeight || LDockPos.Pos.Y < -LHeight || LDockPos.Pos.X > ClientWidth + LHeight || LDockPos.Pos.Y > ClientHeight + LHeight) && DragControl(LDockPos.Control, X, Y, true))
					{
						return ;
					}
				}
				DoAlignControl(LDockPos.Control);
			}
		}
	}
	/// <summary>
	/// FDragControl is cleared before StickControls commits the layout; OnEndBandMove then fires,
	/// and the base handler runs last.
	/// </summary>
	protected internal override void MouseUp(TMouseButton Button, TShiftState Shift, int X, int Y)
	{
		if (FDragControl != null)
		{
			TControl LControl = FDragControl;
			FDragControl = null;
			if (object.Equals(FDockingControl, LControl))
			{
				FDockingControl = null;
			}
			else
			{
				StickControls();
			}
			DoEndBandMove(LControl);
		}
		base.MouseUp(Button, Shift, X, Y);
	}
	protected internal virtual void PaintControlFrame(TCanvas Canvas, TControl AControl, ref TRect ARect)
	{
		TCustomControlBar.PaintControlFrameLocals LLocals = default(TCustomControlBar.PaintControlFrameLocals);
		LLocals.Canvas = Canvas;
		TThemedElementDetails LDetails = default(TThemedElementDetails);
		TBandPaintOptions LOptions;
		// The gradient style asks for a grabber, a gradient and rounded corners; every other style
		// asks for a grabber and a plain frame. An OnBandPaint handler may change both the options
		// and the rectangle before anything is drawn.
		if (FDrawingStyle == TBandDrawingStyle.dsGradient)
		{
			LOptions = TBandPaintOptions.bpoGrabber | TBandPaintOptions.bpoGradient | TBandPaintOptions.bpoRoundRect;
		}
		else
		{
			LOptions = TBandPaintOptions.bpoGrabber | TBandPaintOptions.bpoFrame;
		}
		DoBandPaint(AControl, LLocals.Canvas, ref ARect, ref LOptions);
		if ((LOptions & TBandPaintOptions.bpoFrame) != 0)
		{
			Windows.DrawEdge(LLocals.Canvas.Handle, ref ARect, Windows.BDR_RAISEDINNER, Windows.BF_RECT);
		}
		// Builds a closed path with each corner cut diagonally by CornerEdge pixels and selects it
		// as the clip region, so the gradient fills below stay inside the cut corners.
		if ((LOptions & TBandPaintOptions.bpoRoundRect) != 0)
		{
			Windows.BeginPath(LLocals.Canvas.Handle);
			LLocals.Canvas.Polyline(new[]{new TPoint(ARect.Left + (int)CornerEdge, ARect.Top), new TPoint(ARect.Right - (int)CornerEdge, ARect.Top), new TPoint(ARect.Right, ARect.Top + (int)CornerEdge), new TPoint(ARect.Right, ARect.Bottom - (int)CornerEdge), new TPoint(ARect.Right - (int)CornerEdge, ARect.Bottom), new TPoint(ARect.Left + (int)CornerEdge, ARect.Bottom), new TPoint(ARect.Left, ARect.Bottom - (int)CornerEdge), new TPoint(ARect.Left, ARect.Top + (int)CornerEdge), new TPoint(ARect.Left + (int)CornerEdge, ARect.Top)});
			Windows.EndPath(LLocals.Canvas.Handle);
			Windows.SelectClipPath(LLocals.Canvas.Handle, Windows.RGN_COPY);
		}
		// First fills the whole rectangle with a lighter start color and a darker end color. The
		// rectangle shrunk by the pen width then gets the real gradient colors, leaving an outline
		// of the outer fill.
		if ((LOptions & TBandPaintOptions.bpoGradient) != 0)
		{
			GraphUtil.GradientFillCanvas(LLocals.Canvas, GraphUtil.GetHighLightColor(GradientStartColor, 19), GraphUtil.GetShadowColor(GradientEndColor, -50), ARect, GradientDirection);
			LLocals.R = ARect;
			Windows.InflateRect(ref LLocals.R, - LLocals.Canvas.Pen.Width, - LLocals.Canvas.Pen.Width);
			GraphUtil.GradientFillCanvas(LLocals.Canvas, GradientStartColor, GradientEndColor, LLocals.R, GradientDirection);
		}
		if ((LOptions & TBandPaintOptions.bpoGrabber) != 0)
		{
			// The themed gripper is 5 pixels wide, placed 2 pixels in; without themes,
			// DrawFrameGrabber draws a 2-pixel bar 3 pixels in.
			if (Themes.ThemeServices().ThemesEnabled)
			{
				LDetails = Themes.ThemeServices().GetElementDetails(TThemedRebar.trGripper);
				LLocals.R = new TRect(ARect.Left + 2, ARect.Top + 2, ARect.Left + 5 + 2, ARect.Bottom - 3);
				Themes.ThemeServices().DrawElement(LLocals.Canvas.Handle, LDetails, LLocals.R);
			}
			else
			{
				LLocals.R = new TRect(ARect.Left + 3, ARect.Top + 2, ARect.Left + 3 + 2, ARect.Bottom - 3);
				DrawFrameGrabber(ref LLocals);
			}
		}
	}
	protected internal override void ControlListChange(bool Inserting, TControl Child)
	{
		base.ControlListChange(Inserting, Child);
		// Only removal is handled here: a removed child stops any move it was part of and loses
		// its entries, the bar resizes if AutoSize is on, and it repaints.
		if (!Inserting)
		{
			if (object.Equals(Child, FDragControl))
			{
				FDragControl = null;
			}
			UnDockControl(Child);
			if (AutoSize)
			{
				AdjustSize();
			}
			Invalidate();
		}
	}
	/// <summary>
	/// Sets the defaults: accepts child controls and captures the mouse, sized 100 by 50, auto drag
	/// and dock on, rows of 26 pixels with snapping, double buffered, and a dock site. The gradient
	/// end color set here is the value IsGradientEndColorStored treats as the default.
	/// </summary>
	public TCustomControlBar(Component AOwner) : base(AOwner)
	{
		ControlStyle = TControlStyle.csAcceptsControls | TControlStyle.csCaptureMouse | TControlStyle.csClickEvents | TControlStyle.csOpaque | TControlStyle.csDoubleClicks | TControlStyle.csParentBackground;
		Width = 100;
		Height = 50;
		FAutoDrag = true;
		FAutoDock = true;
		FDrawingStyle = TBandDrawingStyle.dsNormal;
		FItems = new TList();
		FPicture = new TPicture();
		FPicture.set_OnChange(new TNotifyEvent(PictureChanged));
		FRowSize = (TRowSize)26;
		FRowSnap = true;
		BevelKind = TBevelKind.bkTile;
		DoubleBuffered = true;
		DockSite = true;
		GradientStartColor = TColor.clWindow;
		GradientEndColor = GraphUtil.GetShadowColor(TColor.clBtnFace, -25);
		GradientDirection = TGradientDirection.gdVertical;
		CornerEdge = TCornerEdge.ceMedium;
	}
	/// <summary>
	/// Disposed_ lets this cleanup run once, so repeated calls free the entries, the list and the
	/// picture only the first time.
	/// </summary>
	public override void Dispose()
	{
		if (!Disposed_)
		{
			for (int i = 0; i <= FItems.Count - 1; i++)
			{
				if (FItems[i] != null)
				{
					((TDockPos)FItems[i]).Free();
				}
			}
			FItems.Free();
			FPicture.Free();
			base.Dispose();
			Disposed_ = true;
		}
	}
	/// <summary>
	/// An empty override, so a flip request leaves every band where it is.
	/// </summary>
	public override void FlipChildren(bool AllLevels)
	{
	}
	/// <summary>
	/// Every top-level entry takes its control's top-left minus its insets, and every sub-entry
	/// sits directly below its parent (parent Y plus parent Height). The width becomes the control
	/// width plus the insets, and TempBreak becomes the committed Break. For example, a control at
	/// (12, 28) with insets of 2 on all sides is stored at (10, 26).
	/// </summary>
	public virtual void StickControls()
	{
		TDockPos LDockPos;
		for (int i = 0; i <= FItems.Count - 1; i++)
		{
			if (FItems[i] != null)
			{
				LDockPos = (TDockPos)FItems[i];
				if (LDockPos.Parent != null)
				{
					LDockPos.Pos = new TPoint(LDockPos.Parent.Pos.X, LDockPos.Parent.Pos.Y + LDockPos.Parent.Height);
				}
				else
				{
					LDockPos.Pos = LDockPos.Control.BoundsRect.TopLeft;
					LDockPos.Pos.X = LDockPos.Pos.X - LDockPos.Insets.Left;
					LDockPos.Pos.Y = LDockPos.Pos.Y - LDockPos.Insets.Top;
				}
				LDockPos.Width = LDockPos.Control.Width + LDockPos.Insets.Left + LDockPos.Insets.Right;
				LDockPos.Break = LDockPos.TempBreak;
			}
		}
	}
	[System.ComponentModel.Browsable(false)]
	public TPicture Picture
	{
		get
		{
			TPicture Result;
			Result = FPicture;
			return Result;
		}
		// Assigning copies the contents into the bar's own TPicture through Assign, so the bar
		// keeps ownership of its object and its OnChange hook stays in place.
		set
		{
			SetPicture(value);
		}
	}
	protected internal bool AutoDock
	{
		get
		{
			bool Result;
			Result = FAutoDock;
			return Result;
		}
		set
		{
			FAutoDock = value;
		}
	}
	protected internal bool AutoDrag
	{
		get
		{
			bool Result;
			Result = FAutoDrag;
			return Result;
		}
		set
		{
			FAutoDrag = value;
		}
	}
	protected internal bool AutoSize
	{
		get
		{
			bool Result;
			Result = base.AutoSize;
			return Result;
		}
		set
		{
			base.AutoSize = value;
		}
	}
	protected internal TBevelKind BevelKind
	{
		get
		{
			TBevelKind Result;
			Result = base.BevelKind;
			return Result;
		}
		set
		{
			base.BevelKind = value;
		}
	}
	protected internal TCornerEdge CornerEdge
	{
		get
		{
			TCornerEdge Result;
			Result = FCornerEdge;
			return Result;
		}
		set
		{
			SetCornerEdge(value);
		}
	}
	protected internal bool DockSite
	{
		get
		{
			bool Result;
			Result = base.DockSite;
			return Result;
		}
		set
		{
			base.DockSite = value;
		}
	}
	protected internal TBandDrawingStyle DrawingStyle
	{
		get
		{
			TBandDrawingStyle Result;
			Result = FDrawingStyle;
			return Result;
		}
		set
		{
			SetDrawingStyle(value);
		}
	}
	protected internal TGradientDirection GradientDirection
	{
		get
		{
			TGradientDirection Result;
			Result = FGradientDirection;
			return Result;
		}
		set
		{
			SetGradientDirection(value);
		}
	}
	protected internal TColor GradientStartColor
	{
		get
		{
			TColor Result;
			Result = FGradientStartColor;
			return Result;
		}
		set
		{
			SetGradientStartColor(value);
		}
	}
	protected internal TColor GradientEndColor
	{
		get
		{
			TColor Result;
			Result = FGradientEndColor;
			return Result;
		}
		set
		{
			SetGradientEndColor(value);
		}
	}
	protected internal bool stored_GradientEndColor()
	{
		bool Result;
		Result = IsGradientEndColorStored();
		return Result;
	}
	/// <summary>
	/// Value is the row height in pixels under RowSnap, used by InsertDockPos and for the default
	/// of 26 set in the constructor.
	/// </summary>
	protected internal TRowSize RowSize
	{
		get
		{
			TRowSize Result;
			Result = FRowSize;
			return Result;
		}
		set
		{
			SetRowSize(value);
		}
	}
	protected internal bool RowSnap
	{
		get
		{
			bool Result;
			Result = FRowSnap;
			return Result;
		}
		set
		{
			SetRowSnap(value);
		}
	}
	protected internal TBandDragEvent get_OnBandDrag()
	{
		TBandDragEvent Result;
		Result = FOnBandDrag;
		return Result;
	}
	protected internal void set_OnBandDrag(TBandDragEvent Value)
	{
		FOnBandDrag = Value;
	}
	/// <summary>
	/// Adding a handler replaces the stored one, and removing clears it whatever handler is passed,
	/// so at most one handler is ever held. The same holds for every event below.
	/// </summary>
	[System.ComponentModel.Browsable(false)]
	protected internal event TBandDragEvent OnBandDrag
	{
		add
		{
			FOnBandDrag = value;
		}
		remove
		{
			FOnBandDrag = null;
		}
	}
	protected internal TBandInfoEvent get_OnBandInfo()
	{
		TBandInfoEvent Result;
		Result = FOnBandInfo;
		return Result;
	}
	protected internal void set_OnBandInfo(TBandInfoEvent Value)
	{
		FOnBandInfo = Value;
	}
	[System.ComponentModel.Browsable(false)]
	protected internal event TBandInfoEvent OnBandInfo
	{
		add
		{
			FOnBandInfo = value;
		}
		remove
		{
			FOnBandInfo = null;
		}
	}
	protected internal TBandMoveEvent get_OnBandMove()
	{
		TBandMoveEvent Result;
		Result = FOnBandMove;
		return Result;
	}
	protected internal void set_OnBandMove(TBandMoveEvent Value)
	{
		FOnBandMove = Value;
	}
	[System.ComponentModel.Browsable(false)]
	protected internal event TBandMoveEvent OnBandMove
	{
		add
		{
			FOnBandMove = value;
		}
		remove
		{
			FOnBandMove = null;
		}
	}
	protected internal TBandPaintEvent get_OnBandPaint()
	{
		TBandPaintEvent Result;
		Result = FOnBandPaint;
		return Result;
	}
	protected internal void set_OnBandPaint(TBandPaintEvent Value)
	{
		FOnBandPaint = Value;
	}
	[System.ComponentModel.Browsable(false)]
	protected internal event TBandPaintEvent OnBandPaint
	{
		add
		{
			FOnBandPaint = value;
		}
		remove
		{
			FOnBandPaint = null;
		}
	}
	protected internal TBeginBandMoveEvent get_OnBeginBandMove()
	{
		TBeginBandMoveEvent Result;
		Result = FOnBeginBandMove;
		return Result;
	}
	protected internal void set_OnBeginBandMove(TBeginBandMoveEvent Value)
	{
		FOnBeginBandMove = Value;
	}
	[System.ComponentModel.Browsable(false)]
	protected internal event TBeginBandMoveEvent OnBeginBandMove
	{
		add
		{
			FOnBeginBandMove = value;
		}
		remove
		{
			FOnBeginBandMove = null;
		}
	}
	protected internal TEndBandMoveEvent get_OnEndBandMove()
	{
		TEndBandMoveEvent Result;
		Result = FOnEndBandMove;
		return Result;
	}
	protected internal void set_OnEndBandMove(TEndBandMoveEvent Value)
	{
		FOnEndBandMove = Value;
	}
	[System.ComponentModel.Browsable(false)]
	protected internal event TEndBandMoveEvent OnEndBandMove
	{
		add
		{
			FOnEndBandMove = value;
		}
		remove
		{
			FOnEndBandMove = null;
		}
	}
	protected internal TNotifyEvent get_OnPaint()
	{
		TNotifyEvent Result;
		Result = FOnPaint;
		return Result;
	}
	protected internal void set_OnPaint(TNotifyEvent Value)
	{
		FOnPaint = Value;
	}
	[System.ComponentModel.Browsable(false)]
	protected internal event TNotifyEvent OnPaint
	{
		add
		{
			FOnPaint = value;
		}
		remove
		{
			FOnPaint = null;
		}
	}
	/// <summary>
	/// Forces ExtCtrls' static constructor to run first, because this class calls ExtCtrls members
	/// such as DefaultInsets, CreateDockPos and FreeDockPos.
	/// </summary>
	static TCustomControlBar()
	{
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ExtCtrls).TypeHandle);
	}
}
}
