using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// A column or row of a grid panel. Size is what the panel's last layout gave it; Value is the
	/// absolute size or the percent share, as SizeStyle says.
	/// </summary>
	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public class TCellItem : TCollectionItem
	{
		// Set before the base constructor joins the collection, which lays the panel out.
		internal TSizeStyle FSizeStyle = TSizeStyle.ssPercent;
		internal double FValue;
		internal int FSize;
		internal bool FAutoAdded;

		static TCellItem()
		{
			RuntimeHelpers.RunClassConstructor(typeof(ExtCtrls).TypeHandle);
		}

		public TCellItem(TCollection Collection) : base(Collection)
		{
		}

		/// <summary>
		/// Once the column or row has left the panel, the controls after it move back by one and
		/// those that were in it go to free cells. Inside an update (Clear and Assign of the whole
		/// collection) the controls keep their cells: with the last column gone no cell is free.
		/// </summary>
		public override void Dispose()
		{
			if (!Disposed_)
			{
				TCellCollection LCollection = Collection as TCellCollection;
				int LIndex = Index;
				base.Dispose();
				TCustomGridPanel LGridPanel = LCollection != null ? LCollection.Owner() : null;
				if (LGridPanel != null && LGridPanel.FControlCollection != null && LCollection.FUpdateCount == 0 &&
					(TComponentHelper.get_ComponentState(LGridPanel) & TComponentState.csDestroying) == 0)
				{
					TControlCollection LControls = LGridPanel.FControlCollection;
					List<TControlItem> LMoved = new List<TControlItem>();
					int I;
					for (I = 0; I <= LControls.Count - 1; I++)
					{
						TControlItem LItem = LControls.get_Items(I);
						int LPos = this is TRowItem ? LItem.FRow : LItem.FColumn;
						if (LPos == LIndex)
						{
							LItem.FColumn = -1;
							LItem.FRow = -1;
							LMoved.Add(LItem);
						}
						else if (LPos > LIndex)
						{
							if (this is TRowItem)
								LItem.FRow--;
							else
								LItem.FColumn--;
						}
					}
					foreach (TControlItem LItem in LMoved)
						LItem.InternalSetLocation(-1, -1, true, false);
					LControls.Changed();
				}
			}
		}

		/// <summary>The panel's layout sizes percent and auto items; an absolute one is its Value.</summary>
		internal void UpdateAbsoluteSize()
		{
			if (FSizeStyle == TSizeStyle.ssAbsolute)
				FSize = (int) FValue;
		}

		protected internal override void AssignTo(MarshalByRefObject Dest)
		{
			TCellItem LDest = Dest as TCellItem;
			if (LDest != null)
			{
				LDest.FSizeStyle = FSizeStyle;
				LDest.FValue = FValue;
				LDest.FAutoAdded = FAutoAdded;
				LDest.UpdateAbsoluteSize();
				LDest.Changed(false);
			}
			else
				base.AssignTo(Dest);
		}

		public TSizeStyle SizeStyle
		{
			get
			{
				TSizeStyle Result = FSizeStyle;
				return Result;
			}
			set
			{
				if (FSizeStyle != value)
				{
					FSizeStyle = value;
					UpdateAbsoluteSize();
					Changed(false);
				}
			}
		}

		public double Value
		{
			get
			{
				double Result = FValue;
				return Result;
			}
			set
			{
				if (FValue != value)
				{
					FValue = value;
					UpdateAbsoluteSize();
					Changed(false);
				}
			}
		}

		/// <summary>Set by the panel's layout; setting it lays nothing out again.</summary>
		public int Size
		{
			get
			{
				int Result = FSize;
				return Result;
			}
			set
			{
				FSize = value;
			}
		}

		/// <summary>True for a column or row the panel added for a new control; it goes again when empty.</summary>
		public bool AutoAdded
		{
			get
			{
				bool Result = FAutoAdded;
				return Result;
			}
			set
			{
				FAutoAdded = value;
			}
		}
	}

	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public class TRowItem : TCellItem
	{
		static TRowItem()
		{
			RuntimeHelpers.RunClassConstructor(typeof(ExtCtrls).TypeHandle);
		}

		public TRowItem(TCollection Collection) : base(Collection)
		{
		}
	}

	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public class TColumnItem : TCellItem
	{
		static TColumnItem()
		{
			RuntimeHelpers.RunClassConstructor(typeof(ExtCtrls).TypeHandle);
		}

		public TColumnItem(TCollection Collection) : base(Collection)
		{
		}
	}

	/// <summary>The columns or rows of a grid panel; each change has the panel size its cells again.</summary>
	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public class TCellCollection : TOwnedCollection
	{
		static TCellCollection()
		{
			RuntimeHelpers.RunClassConstructor(typeof(ExtCtrls).TypeHandle);
		}

		public TCellCollection(MarshalByRefObject AOwner, Type ItemClass)
			: base(AOwner, (TCollectionItem.MetaClass) Elrevia.Delphi.Units.System.ClassRefOfType(ItemClass.TypeHandle))
		{
		}

		protected internal override void Update(TCollectionItem Item)
		{
			ExtCtrls.GridPanelChanged(Owner());
		}

		public new TCustomGridPanel Owner()
		{
			TCustomGridPanel Result = GetOwner() as TCustomGridPanel;
			return Result;
		}

		[IndexerName("Items")]
		public new TCellItem this[int Index]
		{
			get
			{
				TCellItem Result = GetItem(Index) as TCellItem;
				return Result;
			}
			set
			{
				SetItem(Index, value);
			}
		}
	}

	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public class TColumnCollection : TCellCollection
	{
		static TColumnCollection()
		{
			RuntimeHelpers.RunClassConstructor(typeof(ExtCtrls).TypeHandle);
		}

		public TColumnCollection(MarshalByRefObject AOwner) : base(AOwner, typeof(TColumnItem))
		{
		}

		public new TColumnItem Add()
		{
			TColumnItem Result = base.Add() as TColumnItem;
			return Result;
		}
	}
}
