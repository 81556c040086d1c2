using System;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	// The control bar's band placement, layout, hit test and painting.
	public partial class TCustomControlBar
	{
		/// <summary>The state DockControl shares with InsertDockPos.</summary>
		internal struct DockControlLocals
		{
			public TControl AControl;
			public TDockPos Parent;
			public TRect Insets;
			public int PreferredSize;
			public int RowCount;
			public bool IsVisible;
			/// <summary>The band's index before it was lifted out for a move, else -1.</summary>
			public int PrevIndex;
			public bool ChangedPriorBreak;
			/// <summary>The band rectangle: the control's bounds widened by the insets.</summary>
			public TRect NewControlRect;
			public int InsPos;
			/// <summary>The band starts a row.</summary>
			public bool DockBreak;
			/// <summary>The band opens a row of its own rather than joining one.</summary>
			public bool NewLine;
		}

		/// <summary>The state AlignControls shares with PropagateToParents.</summary>
		internal struct AlignControlsLocals
		{
			/// <summary>The topmost band row moved by a row below it; the rows are laid out again.</summary>
			public TDockPos Redo;
		}

		/// <summary>The state PaintControlFrame shares with DrawFrameGrabber.</summary>
		internal struct PaintControlFrameLocals
		{
			public TCanvas Canvas;
			public TRect R;
		}

		/// <summary>
		/// Puts a band into the item list: in the row under the middle of its first row, before the
		/// first band there whose middle is right of its left edge; above, between or below the
		/// rows it opens a row of its own. ARect is the control's wanted bounds (for the further
		/// rows of a band, Parent set, the band rectangle of that row). A top-level band first gets
		/// its insets, preferred width and row count (OnBandInfo), and OnBandMove when it is to go
		/// elsewhere than the control stands. The layout of AlignControls places it afterwards.
		/// </summary>
		protected internal virtual void DockControl(TControl AControl, TRect ARect, ref bool[] BreakList, ref int[] IndexList, ref int[] SizeList, TDockPos Parent, bool ChangedPriorBreak, TRect Insets, int PreferredSize, int RowCount, bool Moving)
		{
			TCustomControlBar.DockControlLocals LLocals = default(TCustomControlBar.DockControlLocals);
			TDockPos LDockPos;
			TRect LRect;
			TRect LBounds;
			int i;
			int j;
			int k;
			int LRowSize;
			int LMiddle;
			int LRowTop;
			int LRowBottom;
			bool LHasVisible;
			LLocals.AControl = AControl;
			LLocals.Parent = Parent;
			LLocals.ChangedPriorBreak = ChangedPriorBreak;
			LLocals.Insets = Insets;
			LLocals.PreferredSize = PreferredSize;
			LLocals.RowCount = RowCount;
			LLocals.IsVisible = (TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0 || AControl.Visible;
			LLocals.PrevIndex = -1;
			if (Moving && IndexList != null && IndexList.Length > 0)
			{
				LLocals.PrevIndex = IndexList[0];
			}
			if (Parent == null)
			{
				// -1 asks for the defaults: the control's width, and as many rows as its height needs.
				if (LLocals.PreferredSize < 0)
				{
					LLocals.PreferredSize = ARect.Right - ARect.Left;
				}
				if (LLocals.RowCount < 0)
				{
					LLocals.RowCount = 1;
					if (RowSnap)
					{
						LLocals.RowCount = System.Math.Max(1, (ARect.Bottom - ARect.Top + Insets.Top + Insets.Bottom + (int)RowSize - 1) / (int)RowSize);
					}
				}
				GetControlInfo(AControl, ref LLocals.Insets, ref LLocals.PreferredSize, ref LLocals.RowCount);
				LRect = ARect;
				LRect.Right = LRect.Left + LLocals.PreferredSize;
				LBounds = AControl.BoundsRect;
				if (LRect.Left != LBounds.Left || LRect.Top != LBounds.Top || LRect.Right != LBounds.Right || LRect.Bottom != LBounds.Bottom)
				{
					DoBandMove(AControl, ref LRect);
				}
				LLocals.NewControlRect = new TRect(LRect.Left - LLocals.Insets.Left, LRect.Top - LLocals.Insets.Top, LRect.Right + LLocals.Insets.Right, LRect.Bottom + LLocals.Insets.Bottom);
			}
			else
			{
				LLocals.NewControlRect = ARect;
			}
			if (RowSnap)
			{
				LRowSize = (int)RowSize;
			}
			else
			{
				LRowSize = LLocals.NewControlRect.Bottom - LLocals.NewControlRect.Top;
			}
			LMiddle = LLocals.NewControlRect.Top + LRowSize / 2;
			LLocals.InsPos = FItems.Count;
			LLocals.DockBreak = true;
			LLocals.NewLine = true;
			i = 0;
			while (i < FItems.Count)
			{
				// The row runs from i to the next break; its extent is where the last layout put
				// its visible bands.
				j = i + 1;
				while (j < FItems.Count && !((TDockPos)FItems[j]).Break)
				{
					j = j + 1;
				}
				LHasVisible = false;
				LRowTop = 0;
				LRowBottom = 0;
				for (k = i; k < j; k++)
				{
					LDockPos = (TDockPos)FItems[k];
					if (LDockPos.Visible)
					{
						if (!LHasVisible || LDockPos.TempPos.Y < LRowTop)
						{
							LRowTop = LDockPos.TempPos.Y;
						}
						if (!LHasVisible || LDockPos.TempPos.Y + LDockPos.Height > LRowBottom)
						{
							LRowBottom = LDockPos.TempPos.Y + LDockPos.Height;
						}
						LHasVisible = true;
					}
				}
				if (LHasVisible)
				{
					if (LMiddle < LRowTop)
					{
						LLocals.InsPos = i;
						break;
					}
					if (LMiddle < LRowBottom)
					{
						LLocals.NewLine = false;
						LLocals.InsPos = j;
						for (k = i; k < j; k++)
						{
							LDockPos = (TDockPos)FItems[k];
							if (LDockPos.Visible && LDockPos.TempPos.X + LDockPos.TempWidth / 2 > LLocals.NewControlRect.Left)
							{
								LLocals.InsPos = k;
								break;
							}
						}
						LLocals.DockBreak = LLocals.InsPos == i;
						break;
					}
				}
				i = j;
			}
			InsertDockPos(ref SizeList, ref IndexList, ref BreakList, this, ref LLocals);
		}

		/// <summary>
		/// The top-level band whose row rectangle (grabber and frame included) holds the point, or
		/// null. A point on a further row of a band gives the band.
		/// </summary>
		internal object HitTest2(int X, int Y)
		{
			object Result;
			TDockPos LDockPos;
			TRect LRect;
			int i;
			for (i = 0; i < FItems.Count; i++)
			{
				LDockPos = (TDockPos)FItems[i];
				if (LDockPos.Visible)
				{
					LRect = new TRect(LDockPos.TempPos.X, LDockPos.TempPos.Y, LDockPos.TempPos.X + LDockPos.TempWidth, LDockPos.TempPos.Y + LDockPos.Height);
					if (Elrevia.Vcl.Units.Types.PtInRect(LRect, new TPoint(X, Y)))
					{
						while (LDockPos.Parent != null)
						{
							LDockPos = LDockPos.Parent;
						}
						Result = LDockPos;
						return Result;
					}
				}
			}
			Result = null;
			return Result;
		}

		/// <summary>
		/// Brings the items up to date with the controls (UpdateItems), then lays the rows out from
		/// the top: each row is as high as its highest band, and each band keeps its wanted X
		/// unless the band before it in the row pushes it right. A further row of a band follows
		/// the band's X; when its own row pushes it, the band above moves too and the rows are laid
		/// out again. The controls then go to their places, and AutoSize fits the bar.
		/// </summary>
		protected internal override void AlignControls(TControl AControl, ref TRect Rect)
		{
			TCustomControlBar.AlignControlsLocals LLocals = default(TCustomControlBar.AlignControlsLocals);
			TDockPos LDockPos;
			TControl LControl;
			TRect LBounds;
			int i;
			int j;
			int k;
			int LPass;
			int LRowTop;
			int LRowHeight;
			int LRight;
			bool LChanged;
			if (FAligning)
			{
				return;
			}
			FAligning = true;
			try
			{
				UpdateItems(AControl);
				for (i = 0; i < FItems.Count; i++)
				{
					LDockPos = (TDockPos)FItems[i];
					if (LDockPos.Parent == null)
					{
						LDockPos.TempPos.X = LDockPos.Pos.X;
						LDockPos.TempWidth = LDockPos.Width;
					}
				}
				LPass = 0;
				do {
					LLocals.Redo = null;
					LRowTop = 0;
					i = 0;
					while (i < FItems.Count && LLocals.Redo == null)
					{
						j = i + 1;
						while (j < FItems.Count && !((TDockPos)FItems[j]).Break)
						{
							j = j + 1;
						}
						LRowHeight = 0;
						LRight = 0;
						for (k = i; k < j; k++)
						{
							LDockPos = (TDockPos)FItems[k];
							if (LDockPos.Parent != null)
							{
								LDockPos.Visible = LDockPos.Parent.Visible;
								LDockPos.TempPos.X = LDockPos.Parent.TempPos.X;
								LDockPos.TempWidth = LDockPos.Parent.TempWidth;
							}
							if (!LDockPos.Visible)
							{
								continue;
							}
							if (LDockPos.TempPos.X < LRight)
							{
								LDockPos.TempPos.X = LRight;
							}
							LDockPos.TempPos.Y = LRowTop;
							if (PropagateToParents(ref LLocals, LDockPos, LDockPos.TempPos, LDockPos.TempWidth))
							{
								break;
							}
							LRight = LDockPos.TempPos.X + LDockPos.TempWidth;
							if (LDockPos.Height > LRowHeight)
							{
								LRowHeight = LDockPos.Height;
							}
						}
						LRowTop = LRowTop + LRowHeight;
						i = j;
					}
					LPass = LPass + 1;
				} while (LLocals.Redo != null && LPass <= FItems.Count);
				LChanged = false;
				for (i = 0; i < FItems.Count; i++)
				{
					LDockPos = (TDockPos)FItems[i];
					if (LDockPos.Parent == null && LDockPos.Visible)
					{
						LControl = LDockPos.Control;
						LBounds = new TRect(LDockPos.TempPos.X + LDockPos.Insets.Left, LDockPos.TempPos.Y + LDockPos.Insets.Top, LDockPos.TempPos.X + LDockPos.TempWidth - LDockPos.Insets.Right, LDockPos.TempPos.Y + LDockPos.Insets.Top + LControl.Height);
						if (LBounds.Left != LControl.Left || LBounds.Top != LControl.Top || LBounds.Right - LBounds.Left != LControl.Width)
						{
							LControl.SetBounds(LBounds.Left, LBounds.Top, LBounds.Right - LBounds.Left, LBounds.Bottom - LBounds.Top);
							LChanged = true;
						}
					}
				}
				if (AutoSize)
				{
					AdjustSize();
				}
				// The frames are drawn by the bar, so they move only when it repaints.
				if (LChanged)
				{
					Invalidate();
				}
			}
			finally
			{
				FAligning = false;
			}
		}

		/// <summary>
		/// The background comes from WMEraseBkgnd. Each visible band gets its frame (and OnBandPaint)
		/// around its control and insets; OnPaint then draws over the whole.
		/// </summary>
		protected internal override void Paint()
		{
			TDockPos LDockPos;
			TControl LControl;
			TRect LRect;
			int LSaveIndex;
			int i;
			for (i = 0; i < FItems.Count; i++)
			{
				LDockPos = (TDockPos)FItems[i];
				if (LDockPos.Parent == null && LDockPos.Visible)
				{
					LControl = LDockPos.Control;
					LRect = new TRect(LControl.Left - LDockPos.Insets.Left, LControl.Top - LDockPos.Insets.Top, LControl.Left + LControl.Width + LDockPos.Insets.Right, LControl.Top + LControl.Height + LDockPos.Insets.Bottom);
					// PaintControlFrame leaves a clip path selected; each band gets a fresh DC state.
					Canvas.DeselectHandles();
					LSaveIndex = Windows.SaveDC(Canvas.Handle);
					try
					{
						PaintControlFrame(Canvas, LControl, ref LRect);
					}
					finally
					{
						Canvas.DeselectHandles();
						Windows.RestoreDC(Canvas.Handle, LSaveIndex);
					}
				}
			}
			if (FOnPaint != null)
			{
				FOnPaint(this);
			}
		}
	}
}
