/*
 * Lays out child controls in a grid of rows and columns. Each column and row has a size style
 * (absolute, percent or auto), and RecalcCellDimensions turns these into pixel sizes.
 * AlignControls then recomputes the sizes if FRecalcCellSizes is set and calls ArrangeControls,
 * which walks the cells and places each control in its cell, widened by its spans.
 * FRecalcCellSizes is set by the constructor, by WMWindowPosChanged and by
 * ExtCtrls.GridPanelChanged, and RecalcCellDimensions clears it. Controls parented to the panel
 * enter the control collection through ControlChange, and TRowCollection refuses to extract a row
 * that still holds a control.
 */
namespace Elrevia.Vcl
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Security.Permissions;

    using Elrevia.Delphi;
    using Elrevia.Vcl.Units;

    /* Delphi unit Elrevia.Vcl.ExtCtrls */
    
    [TUnitName("Elrevia.Vcl.ExtCtrls")]
    public class TCustomGridPanel : TCustomPanel
    {
        internal TRowCollection        FRowCollection;
        internal TColumnCollection     FColumnCollection;
        internal TControlCollection    FControlCollection;
        /// <summary>
        /// Tells AlignControls and UpdateControlOriginalParentSize that the cell sizes are stale;
        /// it is cleared only at the end of RecalcCellDimensions.
        /// </summary>
        internal bool                  FRecalcCellSizes;
        /// <summary>
        /// Chooses whether cell indices run down the rows first (emAddColumns, emFixedSize) or
        /// across the columns first (any other value); see CellToCellIndex.
        /// </summary>
        internal TExpandStyle          FExpandStyle;

        [MessageMethod(71 /* WM_WINDOWPOSCHANGED */)]
        public override void WMWindowPosChanged(ref TWMWindowPosMsg /* var */ Message)
        {
            // Every move or resize marks the sizes for recomputation before the inherited
            // handler, whose WM_SIZE lays the panel out again at its new size.
            FRecalcCellSizes = true;
            base.WMWindowPosChanged(ref /* var */ Message);
        }

        internal int GetCellCount()
        {
            // Counts cells, not controls: 3 columns by 2 rows gives 6.
            int Result = FRowCollection.Count * FColumnCollection.Count;
            return Result;
        }

        internal TPoint GetCellSizes(int AColumn, int ARow)
        {
            // Reads only the cached Size of one column and one row, so it ignores spans and
            // returns stale values until RecalcCellDimensions has run.
            TPoint Result = Types.Point(FColumnCollection[AColumn].Size,
                FRowCollection[ARow].Size);
            return Result;
        }

        /// <summary>
        /// Measures from the origin of the cell area, with no padding: the left edge is the sum of
        /// the earlier column sizes and the top is the sum of the earlier row sizes.
        /// </summary>
        internal TRect GetCellRect(int AColumn, int ARow)
        {
            int i;
            TRect Result = new TRect();
            
            Result.Left = 0;
            Result.Top = 0;
            for (i = 0; i <= AColumn - 1; i++)
                Result.Left = Result.Left + FColumnCollection[i].Size;
            
            for (i = 0; i <= ARow - 1; i++)
                Result.Top = Result.Top + FRowCollection[i].Size;
            
            // BottomRight briefly holds the width and height, then is shifted by the origin. With
            // columns 50 and 80 and rows 30 and 40, cell (1,1) gives Left 50, Top 30 and size
            // (80,40), so Right is 130 and Bottom is 70.
            Result.BottomRight = get_CellSize(AColumn, ARow);
            Result.Bottom = Result.Bottom + Result.Top;
            Result.Right = Result.Right + Result.Left;
            return Result;
        }

        internal int GetColumnSpanIndex(int AColumn, int ARow)
        {
            // Row-major index: with 3 columns, cell (1,1) is 1 + 1*3 = 4.
            int Result = AColumn + ARow * FColumnCollection.Count;
            return Result;
        }

        internal int GetRowSpanIndex(int AColumn, int ARow)
        {
            // Column-major index: with 2 rows, cell (1,1) is 1 + 1*2 = 3.
            int Result = ARow + AColumn * FRowCollection.Count;
            return Result;
        }

        /// <summary>
        /// Places one control inside the rectangle it occupies. Aligned controls go to the
        /// inherited alignment with the cell's size. Other controls are positioned by their anchors
        /// and clipped to the cell.
        /// </summary>
        private static void ArrangeControl(TCustomGridPanel Self, TControl AControl, TRect CellRect, TAlignInfo AlignInfo)
        {
            TAnchors Anchors = new TAnchors();
            int CellSize, ExplicitSize, FitSize;
            TRect R = new TRect();

            if (AControl.Align != TAlign.alNone)
                Self.ArrangeControl(AControl, Types.Point(CellRect.Right - CellRect.Left, CellRect.Bottom - CellRect.Top), 
                    AControl.Align, AlignInfo, ref /* var */ CellRect, true);
            else
            {
                // Only akLeft alone or akRight alone pins the control to an edge; both or neither
                // centers it. ControlChange clears the anchors, so newly added controls are
                // centered.
                Anchors = AControl.Anchors & (TAnchors.akLeft | TAnchors.akRight);
                if (Anchors == TAnchors.akLeft)
                    R.Left = CellRect.Left;
                else if (Anchors == TAnchors.akRight)
                    R.Left = System.Math.Max(CellRect.Left, CellRect.Right - AControl.Margins.ExplicitWidth);
                else
                    R.Left = System.Math.Max(CellRect.Left, CellRect.Left + ((CellRect.Right - CellRect.Left) - AControl.Margins.ControlWidth) / 2);
                CellSize = CellRect.Right - CellRect.Left;
                ExplicitSize = AControl.Margins.ExplicitWidth;
                // The width is the smaller of the cell and the explicit width, so the control
                // never spills past the cell: the 150-wide case ends at 10 + 100 = 110.
                FitSize = CellSize < ExplicitSize ? CellSize : ExplicitSize;
                R.Right = R.Left + FitSize;
                // The vertical case mirrors the horizontal one, using the top and bottom anchors
                // and the heights.
                Anchors = AControl.Anchors & (TAnchors.akTop | TAnchors.akBottom);
                if (Anchors == TAnchors.akTop)
                    R.Top = CellRect.Top;
                else if (Anchors == TAnchors.akBottom)
                    R.Top = System.Math.Max(CellRect.Top, CellRect.Bottom - AControl.Margins.ExplicitHeight);
                else
                    R.Top = System.Math.Max(CellRect.Top, CellRect.Top + ((CellRect.Bottom - CellRect.Top) - AControl.Margins.ControlHeight) / 2);
                CellSize = CellRect.Bottom - CellRect.Top;
                ExplicitSize = AControl.Margins.ExplicitHeight;
                FitSize = CellSize < ExplicitSize ? CellSize : ExplicitSize;
                R.Bottom = R.Top + FitSize;
                AControl.Margins.SetControlBounds(R, true);
            }
        }

        /// <summary>
        /// Shrinks a rectangle by the panel's padding on each side. ArrangeControls applies it to
        /// each cell or span, so every cell gets its own padding inset.
        /// </summary>
        private static void AdjustClientRect(TCustomGridPanel Self, ref TRect Rect)
        {
            Rect.Left = Rect.Left + (int)Self.Padding.Left;
            Rect.Top = Rect.Top + (int)Self.Padding.Top;
            Rect.Right = Rect.Right - (int)Self.Padding.Right;
            Rect.Bottom = Rect.Bottom - (int)Self.Padding.Bottom;
        }

        /// <summary>
        /// Walks rows top to bottom and columns left to right, keeping a running CellRect whose
        /// edges are the sums of the sizes so far.
        /// </summary>
        private static void ArrangeControls(TCustomGridPanel Self, TRect Rect)
        {
            int rI;
            int cI;
            int i;

            TControlItem LControlItem;
            TRect CellRect = new TRect();
            TRect SpanRect = new TRect();

            TAlignInfo AlignInfo = new TAlignInfo();

            AlignInfo.ControlIndex = 0;
            // The list is refilled with one control per cell and freed in the finally block, even
            // if arranging throws.
            AlignInfo.AlignList = new TList();

            try
            {
                CellRect.Top = Rect.Top;
                for (rI = 0; rI <= Self.FRowCollection.Count - 1; rI++)
                {
                    CellRect.Left = Rect.Left;
                    CellRect.Bottom = CellRect.Top + Self.FRowCollection[rI].Size;
                    for (cI = 0; cI <= Self.FColumnCollection.Count - 1; cI++)
                    {
                        LControlItem = Self.FControlCollection.get_ControlItems(cI, rI);
                        CellRect.Right = CellRect.Left + Self.FColumnCollection[cI].Size;
                        // The Column and Row check places a control only at its own anchor cell,
                        // so it is arranged once even if the lookup returns it for other cells.
                        if (LControlItem != null && LControlItem.Control != null &&
                            LControlItem.Column == cI && LControlItem.Row == rI)
                        {
                            AlignInfo.AlignList.Clear();
                            AlignInfo.AlignList.Add(LControlItem.Control);
                            AlignInfo.Align = LControlItem.Control.Align;

                            SpanRect = CellRect;
                            // Spans are cut off at the last column. For example, a control at
                            // column 1 with span 3 in a 3-column grid adds only column 2.
                            if (LControlItem.ColumnSpan > 1)
                                for (i = cI + 1; i <= System.Math.Min(cI + LControlItem.ColumnSpan - 1, Self.FColumnCollection.Count - 1); i++)
                                    SpanRect.Right = SpanRect.Right + Self.FColumnCollection[i].Size;

                            if (LControlItem.RowSpan > 1)
                                for (i = rI + 1; i <= System.Math.Min(rI + LControlItem.RowSpan - 1, Self.FRowCollection.Count - 1); i++)
                                    SpanRect.Bottom = SpanRect.Bottom + Self.FRowCollection[i].Size;

                            AdjustClientRect(Self, ref /* var */ SpanRect);
                            ArrangeControl(Self, LControlItem.Control, SpanRect, AlignInfo);
                        }
                        // Moving to the next cell happens whether or not a control was placed, so
                        // empty cells still advance the running edges.
                        CellRect.Left = CellRect.Right;
                    }
                    CellRect.Top = CellRect.Bottom;
                }
            }
            finally
            {
                AlignInfo.AlignList.Free();
            }
        }

        /// <summary>
        /// Assign copies the given items into the existing collection; the panel keeps its own
        /// instance, and Dispose frees it.
        /// </summary>
        internal void SetColumnCollection([In] TColumnCollection Value)
        {
            FColumnCollection.Assign(Value);
        }

        internal void SetControlCollection([In] TControlCollection Value)
        {
            FControlCollection.Assign(Value);
        }
        internal void SetRowCollection([In] TRowCollection Value)
        {
            FRowCollection.Assign(Value);
        }

        /// <summary>
        /// Turns column and row styles into pixel Sizes for the given rectangle. Absolute and auto
        /// cells are subtracted from the space first, and the percent cells then share what is
        /// left.
        /// </summary>
        internal void RecalcCellDimensions([In] TRect Rect)
        {
            int i, j;
            TControlItem LControlItem;
            int MaxWidth;
            TCellItem LCellItem;
            int MaxHeight;

            int RWidth = Rect.Right - Rect.Left;
            int RHeight = Rect.Bottom - Rect.Top;
            int I1, I2, Percents, PercentsH;
            double SumPercents = 0, SumPercentsH = 0;
            Percents = 0;
            for (i = 0; i <= FColumnCollection.Count - 1; i++)
            {
                LCellItem = FColumnCollection[i];
                if (LCellItem.SizeStyle == TSizeStyle.ssAbsolute)
                    RWidth = RWidth - (int)LCellItem.Value;
                else if (LCellItem.SizeStyle == TSizeStyle.ssPercent)
                {
                    SumPercents = SumPercents + LCellItem.Value;
                    Percents++;
                }
                else
                {
                    // The auto branch covers every style other than absolute and percent. Its
                    // width is the widest control anchored in the column plus the panel's
                    // horizontal padding, and it is 0 if the column has no controls.
                    MaxWidth = 0;
                    for (j = 0; j <= FRowCollection.Count - 1; j++)
                    {
                        LControlItem = FControlCollection.get_ControlItems(i, j);
                        if (LControlItem != null && LControlItem.Control != null &&
                            LControlItem.Column == i && LControlItem.Row == j)
                        {
                            I2 = LControlItem.Control.Margins.ControlWidth + (int)Padding.Left + (int)Padding.Right;
                            if (I2 > MaxWidth)
                                MaxWidth = I2;
                        };
                    };
                    RWidth = RWidth - MaxWidth;
                    LCellItem.Size = MaxWidth;
                };
            };
            PercentsH = 0;
            for (j = 0; j <= FRowCollection.Count - 1; j++)
            {
                LCellItem = FRowCollection[j];
                if (LCellItem.SizeStyle == TSizeStyle.ssAbsolute)
                    RHeight = RHeight - (int)LCellItem.Value;
                else if (LCellItem.SizeStyle == TSizeStyle.ssPercent)
                {
                    SumPercentsH = SumPercentsH + LCellItem.Value;
                    PercentsH++;
                }
                else
                {
                    MaxHeight = 0;
                    for (i = 0; i <= FColumnCollection.Count - 1; i++)
                    {
                        LControlItem = FControlCollection.get_ControlItems(i, j);
                        if (LControlItem != null && LControlItem.Control != null &&
                            LControlItem.Column == i && LControlItem.Row == j)
                        {
                            I2 = LControlItem.Control.Margins.ControlHeight + (int)Padding.Top + (int)Padding.Bottom;
                            if (I2 > MaxHeight)
                                MaxHeight = I2;
                        }
                    }
                    RHeight = RHeight - MaxHeight;
                    LCellItem.Size = MaxHeight;
                }
            }
            // I1 and I2 track how much of the remaining width and height the percent cells have
            // not yet used.
            I1 = RWidth;
            I2 = RHeight;
            for (i = 0; i <= FColumnCollection.Count - 1; i++)
            {
                LCellItem = FColumnCollection[i];
                if (LCellItem.SizeStyle == TSizeStyle.ssPercent)
                {
                    // The percent Values are rewritten so that they sum to 100; if they sum to
                    // zero, each gets an equal share. With 200 pixels left and Values 50 and 25,
                    // the sum is 75. The first column becomes 66.67 and gets a size of 133; the
                    // second becomes 33.33 and gets 66.
                    if (Elrevia.Vcl.Units.Math.IsZero(SumPercents, 0d))
                        LCellItem.Value = 100d / Percents;
                    else
                        LCellItem.Value = LCellItem.Value / SumPercents * 100d;
                    LCellItem.Size = (int)(RWidth * (LCellItem.Value / 100d));
                    I1 = I1 - LCellItem.Size;
                    // Truncation leaves pixels unused, and the last column takes them, but only if
                    // it is itself a percent column: above, 200 - 133 - 66 = 1, so the second
                    // column becomes 67.
                    if (I1 > 0 && i == (FColumnCollection.Count - 1))
                        LCellItem.Size = LCellItem.Size + I1;
                }
            }
            for (j = 0; j <= FRowCollection.Count - 1; j++)
            {
                LCellItem = FRowCollection[j];
                if (LCellItem.SizeStyle == TSizeStyle.ssPercent)
                {
                    if (Elrevia.Vcl.Units.Math.IsZero(SumPercentsH, 0d))
                        LCellItem.Value = 100d / PercentsH;
                    else
                        LCellItem.Value = LCellItem.Value / SumPercentsH * 100d;
                    LCellItem.Size = (int)(RHeight * (LCellItem.Value / 100d));
                    I2 = I2 - LCellItem.Size;
                    if (I2 > 0 && j == (FRowCollection.Count - 1))
                        LCellItem.Size = LCellItem.Size + I2;
                }
            }
            FRecalcCellSizes = false;
        }

        /// <summary>
        /// An auto-added column is auto-sized and flagged so that RemoveEmptyAutoAddColumns can
        /// delete it later.
        /// </summary>
        protected internal TColumnItem AutoAddColumn()
        {
            TColumnItem Result;
            Result = FColumnCollection.Add();
            Result.SizeStyle = TSizeStyle.ssAuto;
            Result.AutoAdded = true;
            return Result;
        }

        protected internal TRowItem AutoAddRow()
        {
            TRowItem Result;
            Result = FRowCollection.Add();
            Result.SizeStyle = TSizeStyle.ssAuto;
            Result.AutoAdded = true;
            return Result;
        }

        /// <summary>
        /// Maps a cell to its position in fill order: column-major for emAddColumns and
        /// emFixedSize, row-major otherwise.
        /// </summary>
        protected internal int CellToCellIndex(int AColumn, int ARow)
        {
            int Result;
            switch (FExpandStyle)
            {
                case TExpandStyle.emAddColumns:
                case TExpandStyle.emFixedSize:
                    Result = this.get_RowSpanIndex(AColumn, ARow);
                    break;
                default:
                    Result = this[AColumn, ARow];
                    break;
            }
            return Result;
        }

        /// <summary>
        /// Inverse of CellToCellIndex. With 2 rows and emAddColumns, index 3 gives column 3/2 = 1
        /// and row 3%2 = 1.
        /// </summary>
        protected internal void CellIndexToCell(int AIndex, ref int AColumn, ref int ARow)
        {
            switch (FExpandStyle)
            {
                case TExpandStyle.emAddColumns:
                case TExpandStyle.emFixedSize:
                    AColumn = AIndex / FRowCollection.Count;
                    ARow = AIndex % FRowCollection.Count;
                    break;
                default:
                    ARow = AIndex / FColumnCollection.Count;
                    AColumn = AIndex % FColumnCollection.Count;
                    break;
            }
        }

        protected internal override void AlignControls(TControl AControl, ref TRect Rect)
        {
            // The inherited client adjustment runs first, so both the recomputation and the
            // arrangement use the reduced rectangle.
            AdjustClientRect(ref /* var */ Rect);
            if (FRecalcCellSizes)
                RecalcCellDimensions(Rect);
            
            if (ControlCount > 0)
                ArrangeControls(this, Rect);
        }

        protected internal override void Loaded()
        {
            base.Loaded();
            // ControlChange registers nothing while the panel is loading, so the streamed items
            // get their locations set here, once loading has ended.
            TCollectionEnumerator enumerator = ControlCollection.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    TControlItem Item = enumerator.Current as TControlItem;
                    Item.InternalSetLocation(Item.Column, Item.Row, false, true);
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
                
                enumerator = null;
            }
        }

        protected internal override void Paint() {
            int I1;

            base.Paint();
            // At design time only, draws dotted lines between the columns and between the rows
            // from the cached Sizes. Columns of 50, 80 and 70 give lines at x = 50 and x = 130.
            if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0)
            {
                int P;
                
                // The running position starts at 0 rather than at the client rectangle's left or
                // top.
                P = 0;
                Canvas.Pen.Style = TPenStyle.psDot;
                Canvas.Pen.Color = TColor.clBlack;
                
                int i;
                TRect R = GetClientRect();
                for (i = 0; i <= FColumnCollection.Count - 2; i++)
                {
                    I1 = FColumnCollection[i].Size;
                    Canvas.MoveTo(P + I1, R.Top);
                    Canvas.LineTo(P + I1, R.Bottom);
                    P = P + I1;
                }
                P = 0;
                for (i = 0; i <= FRowCollection.Count - 2; i++)
                {
                    I1 = FRowCollection[i].Size;
                    Canvas.MoveTo(R.Left, P + I1);
                    Canvas.LineTo(R.Right, P + I1);
                    P = P + I1;
                }
            }
        }

        /// <summary>
        /// Scans from the last column backward and stops at the first one that was not auto-added
        /// or still holds a control, so only trailing empty columns are deleted.
        /// </summary>
        protected internal void RemoveEmptyAutoAddColumns()
        {
            int i;
            for (i = FColumnCollection.Count - 1; i >= 0; i--)
            {
                if (FColumnCollection[i].AutoAdded && IsColumnEmpty(i))
                    FColumnCollection.Delete(i);
                else
                    break;
            }
        }

        /// <summary>
        /// Same trailing-only rule as for columns. Because only empty rows are deleted,
        /// TRowCollection.Notify does not throw.
        /// </summary>
        protected internal void RemoveEmptyAutoAddRows()
        {
            int i;
            for (i = FRowCollection.Count - 1; i >= 0; i--)
            {
                if (FRowCollection[i].AutoAdded && IsRowEmpty(i))
                    FRowCollection.Delete(i);
                else
                    break;
            }
        }

        protected internal override void UpdateControlOriginalParentSize(TControl AControl, ref TPoint AOriginalParentSize)
        {
            int i;
            TControlItem LControlItem;
            
            // Recomputes the sizes first, if they are stale and a window handle exists, so the
            // size reported below is current.
            if (FRecalcCellSizes && HandleAllocated())
            {
                TRect R = GetClientRect();
                ((TCustomPanel)this).AdjustClientRect(ref /* var */ R);
                RecalcCellDimensions(R);
            }
            
            i = FControlCollection.IndexOf(AControl);
            if (i > -1)
            {
                LControlItem = FControlCollection.get_Items(i);
                // A control in the grid reports its single cell's size, without spans, as its
                // parent size; other controls fall back to the inherited behaviour.
                AOriginalParentSize = get_CellSize(LControlItem.Column, LControlItem.Row);
            }
            else
                base.UpdateControlOriginalParentSize(AControl, ref /* var */ AOriginalParentSize);
        }

        protected internal override void ControlChange(bool Inserting, TControl Child)
        {
            base.ControlChange(Inserting, Child);
            
            if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)
            {
                if (Inserting && object.Equals(Child.Parent, this))
                {
                    // Alignment is held off until EnableAlign in the finally block, so the panel
                    // is not laid out while the child is only half registered.
                    DisableAlign();
                    try
                    {
                        Child.Anchors = new TAnchors();
                        FControlCollection.AddControl(Child, -1, -1);
                    }
                    finally
                    {
                        EnableAlign();
                    }
                }
                else 
                    FControlCollection.RemoveControl(Child);
            }
        }

        /// <summary>
        /// Starts as a 2-by-2 grid with the sizes flagged as stale, so the first AlignControls
        /// computes them.
        /// </summary>
        public TCustomGridPanel(Component AOwner)
            : base(AOwner) {
            FRowCollection = new TRowCollection(this);
            FColumnCollection = new TColumnCollection(this);
            FControlCollection = new TControlCollection(this);
            FRecalcCellSizes = true;
            FRowCollection.Add();
            FRowCollection.Add();
            FColumnCollection.Add();
            FColumnCollection.Add();
        }

        public override void Dispose()
        {
            // Disposed_ makes repeated calls do nothing; each collection is freed and its field
            // set back to null.
            if (!Disposed_) {
                // Marked as destroying first, so the rows go even when they still hold controls.
                Destroying();
                object Obj = FRowCollection;
                SysUtils.FreeAndNil(ref Obj);
                FRowCollection = Obj as TRowCollection;
                Obj = FColumnCollection;
                SysUtils.FreeAndNil(ref Obj);
                FColumnCollection = Obj as TColumnCollection;
                Obj = FControlCollection;
                SysUtils.FreeAndNil(ref Obj);
                FControlCollection = Obj as TControlCollection;
                base.Dispose();
                Disposed_ = true;
            };
        }

        /// <summary>
        /// Hands the streaming callback only controls owned by Root, in control collection order.
        /// </summary>
        [UIPermission(SecurityAction.LinkDemand, Window=UIPermissionWindow.AllWindows)]
        protected internal override void GetChildren(TGetChildProc Proc, Component Root)
        {
            int i;
            for (i = 0; i <= FControlCollection.Count - 1; i++)
            {
                TControlItem LControlItem = FControlCollection.get_Items(i);
                if (LControlItem.Control != null && object.Equals(TComponentHelper.get_Owner(LControlItem.Control), Root))
                    Proc(LControlItem.Control);
            }
        }	

        /// <summary>
        /// Returns false as soon as any row holds a control in this column. An index outside the
        /// column range throws EGridPanelException instead of returning.
        /// </summary>
        public bool IsColumnEmpty(int AColumn)
        {
            int j;
            bool Result = false;
            
            if (AColumn > -1 && AColumn < FColumnCollection.Count)
            {
                for (j = 0; j <= FRowCollection.Count - 1; j++)
                    if (ControlCollection[AColumn, j] != null)
                        return Result;
                Result = true;
            }
            else
                throw EGridPanelException.CreateFmt(EGridPanelException.MetaClass.Instance,
                    Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:sInvalidColumnIndex"),
                    new object[] { AColumn });
            return Result;
        }

        /// <summary>
        /// Row counterpart of IsColumnEmpty, with the same range check and exception.
        /// </summary>
        public bool IsRowEmpty(int ARow)
        {
            int i;
            bool Result = false;
            
            if (ARow > -1 && ARow < FRowCollection.Count)
            {
                for (i = 0; i <= FColumnCollection.Count - 1; i++)
                    if (ControlCollection[i, ARow] != null)
                        return Result;
                Result = true;
            }
            else
                throw EGridPanelException.CreateFmt(EGridPanelException.MetaClass.Instance,
                    Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:sInvalidRowIndex"),
                    new object[] { ARow });
            return Result;
        }

        /// <summary>
        /// Exposes the row-major index from GetColumnSpanIndex; CellToCellIndex uses it for the
        /// default expand style.
        /// </summary>
        [IndexerName("ColumnSpanIndex")]
        [Browsable(false)]
        public int this[int AColumn, int ARow]
        {
            get { 
                int Result = GetColumnSpanIndex(AColumn, ARow);
                return Result; 
            }
        }
     
        [Browsable(false)]
        public int CellCount
        {
            get { 
                int Result = GetCellCount();
                return Result; 
            }
        }
     
        /// <summary>
        /// The size of one cell only, as cached by the last RecalcCellDimensions.
        /// </summary>
        [SpecialName]
        public TPoint get_CellSize(int AColumn, int ARow)
        {
            TPoint Result = GetCellSizes(AColumn, ARow);
            return Result;
        }
     
        /// <summary>
        /// Origin-based rectangle from GetCellRect, with no padding and no spans.
        /// </summary>
        [SpecialName]
        public TRect get_CellRect(int AColumn, int ARow)
        {
            TRect Result = GetCellRect(AColumn, ARow);
            return Result;
        }
     
        [Browsable(false)]
        public TColumnCollection ColumnCollection
        {
            get {
                TColumnCollection Result = FColumnCollection;
                return Result;
            }
            [param: In]
            set {
                SetColumnCollection(value);
            }
        }
    
        [Browsable(false)]
        public TControlCollection ControlCollection
        {
            get {
                TControlCollection Result = FControlCollection;
                return Result;
            }
            [param: In]
            set {
                SetControlCollection(value);
            }
        }

        /// <summary>
        /// The setter only stores the value; it takes effect through CellToCellIndex and
        /// CellIndexToCell.
        /// </summary>
        [Browsable(false)]
        public TExpandStyle ExpandStyle
        {
            get { 
                TExpandStyle Result = FExpandStyle;
                return Result; 
            }
            set { FExpandStyle = value; }
        }
     
        [Browsable(false)]
        public TRowCollection RowCollection
        {
            get {
                TRowCollection Result = FRowCollection;
                return Result;
            }
            [param: In]
            set {
                SetRowCollection(value);
            }
        }
     
        [SpecialName]
        public int get_RowSpanIndex(int AColumn, int ARow)
        {
            int Result = GetRowSpanIndex(AColumn, ARow);
            return Result;
        }

        /// <summary>
        /// Runs the ExtCtrls class constructor first, which in turn runs the Forms class
        /// constructor.
        /// </summary>
        static TCustomGridPanel() {
            RuntimeHelpers.RunClassConstructor(typeof(ExtCtrls).TypeHandle);
        }
     
    }
    
    [TUnitName("Elrevia.Vcl.ExtCtrls")]
    public class TRowCollection : TCellCollection
    {
        /// <summary>
        /// Attribute 0 is the row's caption, formatted from the sCellRow resource with the item
        /// index; other attributes come from the base collection.
        /// </summary>
        protected internal override string GetItemAttr(int Index, int ItemIndex)
        {
            string Result;
            if (Index == 0)
                Result = SysUtils.Format(Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:sCellRow"),
                    new object[] { ItemIndex });
            else
                Result = base.GetItemAttr(Index, ItemIndex);
            return Result;
        }

        /// <summary>
        /// Refuses to extract a row that still holds a control, unless the owner is destroying or
        /// updating. Dispose calls Destroying first, so the rows can be freed.
        /// </summary>
        protected internal override void Notify(TCollectionItem Item, TCollectionNotification Action)
        {
            base.Notify(Item, Action);
            if (Action == TCollectionNotification.cnExtracting && ((TComponentHelper.get_ComponentState(Owner()) & TComponentState.csDestroying) == 0) 
                && ((TComponentHelper.get_ComponentState(Owner()) & TComponentState.csUpdating) == 0) && !(Owner().IsRowEmpty(Item.Index)))
                throw new EGridPanelException(Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:sCannotDeleteRow"));
        }

        public TRowCollection(MarshalByRefObject AOwner)
            : base(AOwner, typeof(TRowItem)) {
        }
        
        /// <summary>
        /// Typed wrapper that returns the base collection's new item as a TRowItem.
        /// </summary>
        public TRowItem Add()
        {
            TRowItem Result;
            Result = base.Add() as TRowItem;
            return Result;
        }
        static TRowCollection() {
            RuntimeHelpers.RunClassConstructor(typeof(ExtCtrls).TypeHandle);
        }
    }
}
