using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// A control of a grid panel and the cells it covers: from Column, Row, ColumnSpan columns
	/// wide and RowSpan rows high. An item with no cell has Column and Row -1.
	/// </summary>
	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public class TControlItem : TCollectionItem
	{
		internal TControl FControl;
		// Set before the base constructor joins the collection, so a new item covers no cell yet.
		internal int FColumn = -1;
		internal int FRow = -1;
		internal int FColumnSpan = 1;
		internal int FRowSpan = 1;

		static TControlItem()
		{
			RuntimeHelpers.RunClassConstructor(typeof(ExtCtrls).TypeHandle);
		}

		public TControlItem(TCollection Collection) : base(Collection)
		{
		}

		internal TCustomGridPanel GridPanel
		{
			get
			{
				TControlCollection LCollection = Collection as TControlCollection;
				TCustomGridPanel Result = LCollection != null ? LCollection.Owner() : null;
				return Result;
			}
		}

		/// <summary>True when this item, placed at AColumn, ARow, would share a cell with Item.</summary>
		internal bool Overlaps(TControlItem Item, int AColumn, int ARow)
		{
			bool Result = Item.FColumn > -1 && Item.FRow > -1 &&
				AColumn < Item.FColumn + Item.FColumnSpan && Item.FColumn < AColumn + FColumnSpan &&
				ARow < Item.FRow + Item.FRowSpan && Item.FRow < ARow + FRowSpan;
			return Result;
		}

		/// <summary>
		/// Puts the item at AColumn, ARow, or at the next free cell when either is -1 (or, unless
		/// MoveExisting, when the cell is taken). With MoveExisting the items it now covers move
		/// to the next free cells. APushed says another item's move caused this one, which lays
		/// the panel out itself. An item that finds no free cell in a fixed-size panel is dropped.
		/// </summary>
		protected internal void InternalSetLocation(int AColumn, int ARow, bool APushed, bool MoveExisting)
		{
			TCustomGridPanel LGridPanel = GridPanel;
			if (LGridPanel == null || (TComponentHelper.get_ComponentState(LGridPanel) & TComponentState.csLoading) != 0)
			{
				FColumn = AColumn;
				FRow = ARow;
				return;
			}
			TControlCollection LCollection = Collection as TControlCollection;
			if (AColumn > -1 && ARow > -1)
			{
				if (AColumn >= LGridPanel.FColumnCollection.Count)
					throw EGridPanelException.CreateFmt(EGridPanelException.MetaClass.Instance,
						Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:sInvalidColumnIndex"),
						new object[] { AColumn });
				if (ARow >= LGridPanel.FRowCollection.Count)
					throw EGridPanelException.CreateFmt(EGridPanelException.MetaClass.Instance,
						Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:sInvalidRowIndex"),
						new object[] { ARow });
			}
			FColumn = -1;
			FRow = -1;
			if (AColumn > -1 && ARow > -1 && !MoveExisting && LCollection.get_ControlItems(AColumn, ARow) != null)
			{
				AColumn = -1;
				ARow = -1;
			}
			if ((AColumn < 0 || ARow < 0) && !LCollection.FindFreeCell(ref AColumn, ref ARow))
			{
				LCollection.Delete(Index);
				return;
			}
			FColumn = AColumn;
			FRow = ARow;
			if (MoveExisting)
			{
				List<TControlItem> LCovered = new List<TControlItem>();
				int I;
				for (I = 0; I <= LCollection.Count - 1; I++)
				{
					TControlItem LItem = LCollection.get_Items(I);
					if (LItem != this && Overlaps(LItem, FColumn, FRow))
						LCovered.Add(LItem);
				}
				foreach (TControlItem LItem in LCovered)
					LItem.InternalSetLocation(-1, -1, true, false);
			}
			if (!APushed)
				Changed(false);
		}

		protected internal override void AssignTo(MarshalByRefObject Dest)
		{
			TControlItem LDest = Dest as TControlItem;
			if (LDest != null)
			{
				LDest.FControl = FControl;
				LDest.FColumn = FColumn;
				LDest.FRow = FRow;
				LDest.FColumnSpan = FColumnSpan;
				LDest.FRowSpan = FRowSpan;
				LDest.Changed(false);
			}
			else
				base.AssignTo(Dest);
		}

		public TControl Control
		{
			get
			{
				TControl Result = FControl;
				return Result;
			}
			set
			{
				if (!object.Equals(FControl, value))
				{
					FControl = value;
					Changed(false);
				}
			}
		}

		public int Column
		{
			get
			{
				int Result = FColumn;
				return Result;
			}
			set
			{
				if (FColumn != value)
					InternalSetLocation(value, FRow, false, true);
			}
		}

		public int Row
		{
			get
			{
				int Result = FRow;
				return Result;
			}
			set
			{
				if (FRow != value)
					InternalSetLocation(FColumn, value, false, true);
			}
		}

		/// <summary>A wider span moves the controls it now covers to free cells.</summary>
		public int ColumnSpan
		{
			get
			{
				int Result = FColumnSpan;
				return Result;
			}
			set
			{
				if (FColumnSpan != value)
				{
					FColumnSpan = value;
					InternalSetLocation(FColumn, FRow, false, true);
				}
			}
		}

		public int RowSpan
		{
			get
			{
				int Result = FRowSpan;
				return Result;
			}
			set
			{
				if (FRowSpan != value)
				{
					FRowSpan = value;
					InternalSetLocation(FColumn, FRow, false, true);
				}
			}
		}
	}

	/// <summary>
	/// The controls of a grid panel and their cells. A control added without a cell takes the
	/// next free one in the panel's cell order, and a full panel grows as its ExpandStyle says.
	/// </summary>
	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public class TControlCollection : TOwnedCollection
	{
		static TControlCollection()
		{
			RuntimeHelpers.RunClassConstructor(typeof(ExtCtrls).TypeHandle);
		}

		public TControlCollection(MarshalByRefObject AOwner)
			: base(AOwner, (TCollectionItem.MetaClass) Elrevia.Delphi.Units.System.ClassRefOfType(typeof(TControlItem).TypeHandle))
		{
		}

		/// <summary>The panel lays out its controls again, and sizes auto columns and rows by them.</summary>
		protected internal override void Update(TCollectionItem Item)
		{
			ExtCtrls.GridPanelChanged(Owner());
		}

		/// <summary>
		/// The first free cell in the order the panel's CellIndexToCell gives; a full panel first
		/// gets auto-added rows or columns, unless its size is fixed (then false).
		/// </summary>
		internal bool FindFreeCell(ref int AColumn, ref int ARow)
		{
			TCustomGridPanel LGridPanel = Owner();
			while (true)
			{
				int I;
				for (I = 0; I <= LGridPanel.CellCount - 1; I++)
				{
					LGridPanel.CellIndexToCell(I, ref AColumn, ref ARow);
					if (get_ControlItems(AColumn, ARow) == null)
						return true;
				}
				switch (LGridPanel.ExpandStyle)
				{
					case TExpandStyle.emFixedSize:
						AColumn = -1;
						ARow = -1;
						return false;
					case TExpandStyle.emAddColumns:
						LGridPanel.AutoAddColumn();
						break;
					default:
						LGridPanel.AutoAddRow();
						break;
				}
			}
		}

		public new TCustomGridPanel Owner()
		{
			TCustomGridPanel Result = GetOwner() as TCustomGridPanel;
			return Result;
		}

		/// <summary>Adds AControl at AColumn, ARow, or at the next free cell when either is -1, and puts it on the panel.</summary>
		public void AddControl(TControl AControl, int AColumn = -1, int ARow = -1)
		{
			if (IndexOf(AControl) < 0)
			{
				TControlItem LItem = Add() as TControlItem;
				LItem.FControl = AControl;
				try
				{
					LItem.InternalSetLocation(AColumn, ARow, false, true);
				}
				catch
				{
					Delete(LItem.Index);
					throw;
				}
				if (!object.Equals(AControl.Parent, Owner()))
				{
					// The panel's ControlChange finds it listed and only clears its anchors, so it
					// is laid out again here.
					AControl.Parent = Owner();
					Changed();
				}
			}
		}

		/// <summary>Drops AControl's item, then the empty auto-added rows and columns at the end.</summary>
		public void RemoveControl(TControl AControl)
		{
			int I = IndexOf(AControl);
			if (I > -1)
			{
				Delete(I);
				TCustomGridPanel LGridPanel = Owner();
				LGridPanel.RemoveEmptyAutoAddRows();
				LGridPanel.RemoveEmptyAutoAddColumns();
			}
		}

		public int IndexOf(TControl AControl)
		{
			int I;
			for (I = 0; I <= Count - 1; I++)
			{
				if (object.Equals(get_Items(I).FControl, AControl))
					return I;
			}
			return -1;
		}

		/// <summary>The item that covers the cell, or null.</summary>
		[SpecialName]
		public TControlItem get_ControlItems(int AColumn, int ARow)
		{
			int I;
			for (I = 0; I <= Count - 1; I++)
			{
				TControlItem LItem = get_Items(I);
				if (LItem.FColumn > -1 && LItem.FRow > -1 &&
					AColumn >= LItem.FColumn && AColumn < LItem.FColumn + LItem.FColumnSpan &&
					ARow >= LItem.FRow && ARow < LItem.FRow + LItem.FRowSpan)
					return LItem;
			}
			return null;
		}

		[SpecialName]
		public TControlItem get_Items(int Index)
		{
			TControlItem Result = GetItem(Index) as TControlItem;
			return Result;
		}

		/// <summary>The control that covers the cell, or null.</summary>
		[IndexerName("Controls")]
		[Browsable(false)]
		public TControl this[int AColumn, int ARow]
		{
			get
			{
				TControlItem LItem = get_ControlItems(AColumn, ARow);
				TControl Result = LItem != null ? LItem.FControl : null;
				return Result;
			}
		}
	}
}
