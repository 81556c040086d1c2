/*
 * Checks the grid panel's layout. Each test builds a 200 x 100 panel on a 400 x 300 form with
 * NewPanel and puts controls on it with AddControl; the panel places each one in a cell. The tests
 * then check cell rectangles, control bounds and which control the control collection reports for
 * a [column, row] pair. They cover column and row size styles, spans, growing and shrinking the
 * grid as controls come and go, deleting rows and columns, and the two cell numbering orders. Each
 * test frees its form in finally, even when an assertion fails.
 */
using System;
using Elrevia.Vcl;
using Xunit;

namespace XpsViewer.Tests
{
    public class GridPanelTests
    {
        /// <summary>A form holding a 200 x 100 grid panel with a window; new panels are 2 x 2.</summary>
        private static TCustomGridPanel NewPanel(TForm Form)
        {
            Form.SetBounds(0, 0, 400, 300);
            TCustomGridPanel Panel = new TCustomGridPanel(Form);
            Panel.Parent = Form;
            Panel.SetBounds(0, 0, 200, 100);
            Panel.HandleNeeded();
            return Panel;
        }

        /// <summary>
        /// Formats a rectangle as Left,Top,Right,Bottom so one Assert.Equal compares all four edges
        /// and a mismatch shows every edge at once.
        /// </summary>
        private static string Text(TRect R)
        {
            return R.Left + "," + R.Top + "," + R.Right + "," + R.Bottom;
        }

        private static string Text(TPoint P)
        {
            return P.X + "," + P.Y;
        }

        /// <summary>A control of Width x Height put on the panel, which places it in the next free cell.</summary>
        private static TControl AddControl(TCustomGridPanel Panel, int Width, int Height)
        {
            // The control is owned by the panel's owner, the form, so freeing the form frees it.
            // Setting Parent after the bounds is the step that hands the sized control to the
            // panel for placement.
            TCustomControl Control = new TCustomControl(Panel.Owner);
            Control.SetBounds(0, 0, Width, Height);
            Control.Parent = Panel;
            return Control;
        }

        [Fact]
        public void ColumnsAndRowsSizeByStyleAndControlsTakeTheirCells()
        {
            TForm Form = new TForm(null);
            try
            {
                TCustomGridPanel Panel = NewPanel(Form);
                Panel.ColumnCollection[0].SizeStyle = TSizeStyle.ssAbsolute;
                Panel.ColumnCollection[0].Value = 50;
                Panel.RowCollection[0].SizeStyle = TSizeStyle.ssAuto;
                TControl A = AddControl(Panel, 30, 20);
                TControl B = AddControl(Panel, 30, 24);
                TControl C = AddControl(Panel, 30, 20);
                TControl D = AddControl(Panel, 30, 20);
                D.Align = TAlign.alClient;

                // Column 0 is 50 wide, column 1 takes the other 150; row 0 is as high as B, row 1 the rest.
                Assert.Equal("0,0,50,24", Text(Panel.get_CellRect(0, 0)));
                // Row 0 is auto-sized to the tallest control in it, B at 24, so row 1 gets 100 -
                // 24 = 76 and column 1 gets 200 - 50 = 150, which gives the cell size checked
                // next.
                Assert.Equal("50,24,200,100", Text(Panel.get_CellRect(1, 1)));
                Assert.Equal("150,76", Text(Panel.get_CellSize(1, 1)));
                // Controls without anchors sit in the middle of their cell; an aligned one fills it.
                Assert.Equal("10,2,40,22", Text(A.BoundsRect));
                // A's cell is 50 x 24, so A sits at ((50-30)/2, (24-20)/2) = (10, 2). B's cell
                // starts at x 50 and is 150 wide, so its left is 50 + (150-30)/2 = 110, and its 24
                // height fills row 0, so its top is 0.
                Assert.Equal("110,0,140,24", Text(B.BoundsRect));
                // C is in row 1, which starts at y 24 and is 76 high, so its top is 24 + (76-20)/2
                // = 52.
                Assert.Equal("10,52,40,72", Text(C.BoundsRect));
                Assert.Equal("50,24,200,100", Text(D.BoundsRect));

                // Resizing lays the grid out again: row 0 stays 24 because it is auto-sized,
                // column 1 grows to 250 and row 1 to 100, D follows its cell, and B re-centres at
                // 50 + (250-30)/2 = 160.
                Panel.SetBounds(0, 0, 300, 124);
                Assert.Equal("50,24,300,124", Text(Panel.get_CellRect(1, 1)));
                Assert.Equal("50,24,300,124", Text(D.BoundsRect));
                Assert.Equal("160,0,190,24", Text(B.BoundsRect));
            }
            finally
            {
                Form.Free();
            }
        }

        [Fact]
        public void SpansCoverSeveralCells()
        {
            TForm Form = new TForm(null);
            try
            {
                TCustomGridPanel Panel = NewPanel(Form);
                TControl A = AddControl(Panel, 30, 20);
                TControl B = AddControl(Panel, 30, 20);
                // Aligned to client, A fills every cell its item covers, so each span change shows
                // up in A's bounds.
                A.Align = TAlign.alClient;
                // The spans live on A's item in the control collection, found through A's index
                // there.
                TControlItem Item = Panel.ControlCollection.get_Items(Panel.ControlCollection.IndexOf(A));

                // A now covers both columns of row 0, so B moves to the next free cell.
                Item.ColumnSpan = 2;
                // Row 0 is 50 high in the 100-high panel, so spanning both columns gives 0..200 by
                // 0..50.
                Assert.Equal("0,0,200,50", Text(A.BoundsRect));
                // The indexer takes [column, row]; a cell covered by a span returns the control
                // that spans it.
                Assert.Same(A, Panel.ControlCollection[1, 0]);
                Assert.Same(B, Panel.ControlCollection[0, 1]);

                // With the column span back at 1 and a row span of 2, A covers (0,0) and (0,1), so
                // B moves to the first free cell, (1,0).
                Item.ColumnSpan = 1;
                Item.RowSpan = 2;
                Assert.Equal("0,0,100,100", Text(A.BoundsRect));
                Assert.Same(A, Panel.ControlCollection[0, 1]);
                Assert.Same(B, Panel.ControlCollection[1, 0]);
            }
            finally
            {
                Form.Free();
            }
        }

        [Fact]
        public void NewControlsTakeFreeCellsAndAFullGridGrows()
        {
            TForm Form = new TForm(null);
            try
            {
                TCustomGridPanel Panel = NewPanel(Form);
                // One array is reused for the three panels below.
                TControl[] Controls = new TControl[5];
                for (int I = 0; I < 5; I++)
                    Controls[I] = AddControl(Panel, 10, 10);
                // Rows are filled left to right; the fifth control gets an auto-added row.
                Assert.Same(Controls[1], Panel.ControlCollection[1, 0]);
                Assert.Same(Controls[2], Panel.ControlCollection[0, 1]);
                Assert.Same(Controls[4], Panel.ControlCollection[0, 2]);
                // Four controls fill the 2 x 2 grid, so the fifth makes a third row, marked as
                // auto-added and auto-sized.
                Assert.Equal(3, Panel.RowCollection.Count);
                Assert.True(Panel.RowCollection[2].AutoAdded);
                Assert.Equal(TSizeStyle.ssAuto, Panel.RowCollection[2].SizeStyle);

                // Freeing the control in the auto-added row removes that row and drops the
                // control's entry from the collection.
                Controls[4].Free();
                Assert.Equal(2, Panel.RowCollection.Count);
                Assert.Equal(4, Panel.ControlCollection.Count);

                // Adding columns fills the grid column by column.
                TCustomGridPanel Columns = NewPanel(Form);
                Columns.ExpandStyle = TExpandStyle.emAddColumns;
                for (int I = 0; I < 5; I++)
                    Controls[I] = AddControl(Columns, 10, 10);
                // Filling column by column puts control 1 under control 0 at (0,1) and starts
                // column 1 with control 2.
                Assert.Same(Controls[1], Columns.ControlCollection[0, 1]);
                Assert.Same(Controls[2], Columns.ControlCollection[1, 0]);
                Assert.Same(Controls[4], Columns.ControlCollection[2, 0]);
                Assert.Equal(3, Columns.ColumnCollection.Count);
                // Moving the fifth control onto the form takes it out of the grid, and the column
                // added for it goes away.
                Controls[4].Parent = Form;
                Assert.Equal(2, Columns.ColumnCollection.Count);

                // A fixed-size grid does not grow: the fifth control gets no cell.
                TCustomGridPanel Fixed = NewPanel(Form);
                Fixed.ExpandStyle = TExpandStyle.emFixedSize;
                for (int I = 0; I < 5; I++)
                    Controls[I] = AddControl(Fixed, 10, 10);
                Assert.Equal(4, Fixed.ControlCollection.Count);
                // The control that got no cell has a Parent but no entry, so IndexOf returns -1.
                Assert.Equal(-1, Fixed.ControlCollection.IndexOf(Controls[4]));
                Assert.Equal(2, Fixed.RowCollection.Count);
                // A panel that holds controls is freed with them.
                Fixed.Free();
                // ControlCount counts only the form's direct children: Panel, Columns and the
                // control moved onto the form, 3 in all.
                Assert.Equal(3, Form.ControlCount);
            }
            finally
            {
                Form.Free();
            }
        }

        [Fact]
        public void RowsAndColumnsAreAddedAndDeleted()
        {
            TForm Form = new TForm(null);
            try
            {
                TCustomGridPanel Panel = NewPanel(Form);
                Panel.RowCollection.Add();
                Panel.ColumnCollection.Add();
                Assert.Equal(3, Panel.RowCollection.Count);
                Assert.Equal(3, Panel.ColumnCollection.Count);
                // Deleting the empty third column leaves 2 columns; the rows stay at 3.
                Panel.ColumnCollection.Delete(2);
                Assert.Equal(2, Panel.ColumnCollection.Count);

                TControl A = AddControl(Panel, 10, 10);
                // Moving A's item to row 2 leaves row 1 empty and row 2 occupied.
                Panel.ControlCollection.get_Items(0).Row = 2;
                EGridPanelException E = Assert.Throws<EGridPanelException>(() => Panel.RowCollection.Delete(2));
                Assert.Equal("Only an empty row can be deleted", E.Message);
                Assert.Equal(3, Panel.RowCollection.Count);
                // Deleting the empty row 1 shifts later rows up, so A, which was in row 2, is now
                // in row 1.
                Panel.RowCollection.Delete(1);
                Assert.Equal(2, Panel.RowCollection.Count);
                Assert.Same(A, Panel.ControlCollection[0, 1]);

                // With two columns left, the only valid indexes are 0 and 1. The row check rejects
                // -1 with the same kind of message.
                E = Assert.Throws<EGridPanelException>(() => Panel.IsColumnEmpty(2));
                Assert.Equal("Column index 2 out of range", E.Message);
                E = Assert.Throws<EGridPanelException>(() => Panel.IsRowEmpty(-1));
                Assert.Equal("Row index -1 out of range", E.Message);
                // A control placed in a column the panel lacks is refused and not listed.
                E = Assert.Throws<EGridPanelException>(() => Panel.ControlCollection.AddControl(new TCustomControl(Form), 5, 0));
                Assert.Equal("Column index 5 out of range", E.Message);
                // The refused control is not listed, so the count stays at A alone.
                Assert.Equal(1, Panel.ControlCollection.Count);
                // Attribute 0 of item 1 is the row's display text, numbered from its index.
                Assert.Equal("Row 1", Panel.RowCollection.GetItemAttr(0, 1));

                // Assign copies another panel's columns, item by item, into this panel's collection.
                TCustomGridPanel Other = new TCustomGridPanel(Form);
                Other.ColumnCollection.Add();
                Other.ColumnCollection[2].SizeStyle = TSizeStyle.ssAbsolute;
                Other.ColumnCollection[2].Value = 30;
                Panel.ColumnCollection = Other.ColumnCollection;
                Assert.NotSame(Other.ColumnCollection, Panel.ColumnCollection);
                Assert.Equal(3, Panel.ColumnCollection.Count);
                Assert.Equal(TSizeStyle.ssAbsolute, Panel.ColumnCollection[2].SizeStyle);
                // A Value of 30 on an absolute column reads back as Size 30.
                Assert.Equal(30, Panel.ColumnCollection[2].Size);
            }
            finally
            {
                Form.Free();
            }
        }

        [Fact]
        public void CellsAreCountedAndIndexed()
        {
            TForm Form = new TForm(null);
            try
            {
                TCustomGridPanel Panel = NewPanel(Form);
                Panel.ColumnCollection.Add();
                // Adding a column to the 2 x 2 grid gives 3 x 2 = 6 cells.
                Assert.Equal(6, Panel.CellCount);
                TControl A = AddControl(Panel, 10, 10);
                AddControl(Panel, 10, 10);
                // The two controls take (0,0) and (1,0), so columns 0 and 1 and row 0 are
                // occupied, and column 2 and row 1 are empty.
                Assert.False(Panel.IsColumnEmpty(1));
                Assert.True(Panel.IsColumnEmpty(2));
                Assert.False(Panel.IsRowEmpty(0));
                Assert.True(Panel.IsRowEmpty(1));
                // Row by row, cell (2, 1) is the sixth; column by column, cell (1, 1) is the fourth.
                Assert.Equal(5, Panel[2, 1]);
                // Row by row with 3 columns, (2, 1) is 1 * 3 + 2 = 5. Column by column with 2
                // rows, (1, 1) is 1 * 2 + 1 = 3.
                Assert.Equal(3, Panel.get_RowSpanIndex(1, 1));
                // A cell's index in the panel's fill order gives the cell back.
                int Column = 0, Row = 0;
                Panel.CellIndexToCell(Panel.CellToCellIndex(1, 1), ref Column, ref Row);
                Assert.Equal("1,1", Column + "," + Row);
                // Switching to column-first filling changes the index order, but the round trip
                // still returns the same cell.
                Panel.ExpandStyle = TExpandStyle.emAddColumns;
                Panel.CellIndexToCell(Panel.CellToCellIndex(1, 0), ref Column, ref Row);
                Assert.Equal("1,0", Column + "," + Row);
            }
            finally
            {
                Form.Free();
            }
        }
    }
}
