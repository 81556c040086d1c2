using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// A menu item: a caption with its command id, or, with items of its own, a submenu. Its
	/// Handle is the system menu that lists its visible items; a change to an item rebuilds the
	/// menu of its parent.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Menus")]
	public class TMenuItem : Component, IDisposable, IMenuItem
	{
		internal string FCaption;
		internal IntPtr FHandle;
		internal bool FChecked;
		internal bool FEnabled;
		internal bool FVisible;
		internal byte FGroupIndex;
		internal ushort FShortCut;
		internal int FCommand;
		internal THelpContext FHelpContext;
		internal string FHint;
		internal List<TMenuItem> FItems;
		internal TMenuItem FParent;
		internal TMenuItem FMerged;
		internal TMenuItem FMergedWith;
		internal TMenu FMenu;
		internal TBasicAction FAction;
		internal TNotifyEvent FOnClick;
		internal TMenuDrawItemEvent FOnDrawItem;
		internal TMenuMeasureItemEvent FOnMeasureItem;
		protected internal bool Disposed_;

		static TMenuItem()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Menus).TypeHandle);
		}

		public TMenuItem(Component AOwner)
		{
			FCaption = "";
			FHint = "";
			FEnabled = true;
			FVisible = true;
			FItems = new List<TMenuItem>();
			FCommand = Menus.UniqueCommand();
			TComponentHelper.Create(this, AOwner);
		}

		/// <summary>Leaves the parent, frees the subitems and gives back the menu handle and the command id.</summary>
		public virtual void Dispose()
		{
			if (!Disposed_)
			{
				TComponentHelper.Destroying(this);
				if (FParent != null)
				{
					FParent.Remove(this);
				}
				while (FItems.Count > 0)
				{
					FItems[FItems.Count - 1].Free();
				}
				if (FMerged != null)
				{
					FMerged.FMergedWith = null;
					FMerged = null;
				}
				if (FMergedWith != null)
				{
					FMergedWith.Merge(null);
				}
				if (FHandle != IntPtr.Zero)
				{
					Windows.DestroyMenu(FHandle);
					FHandle = IntPtr.Zero;
				}
				Menus.ReleaseCommand(FCommand);
				base.Dispose();
				Disposed_ = true;
			}
		}

		/// <summary>Runs OnClick, else the action, when the item is enabled.</summary>
		public virtual void Click()
		{
			if (FEnabled)
			{
				if (FOnClick != null)
				{
					FOnClick(this);
				}
				else if (FAction != null)
				{
					FAction.Execute();
				}
			}
		}

		/// <summary>Lets the action update the item before it is shown.</summary>
		public void InitiateAction()
		{
			if (FAction != null)
			{
				FAction.Update();
			}
		}

		public void Add(TMenuItem Item)
		{
			Insert(FItems.Count, Item);
		}

		public void Insert(int Index, TMenuItem Item)
		{
			FItems.Insert(Index, Item);
			Item.FParent = this;
			Item.SetMenu(FMenu);
			MenuChanged(true);
		}

		public void Delete(int Index)
		{
			TMenuItem Item = FItems[Index];
			FItems.RemoveAt(Index);
			Item.FParent = null;
			Item.SetMenu(null);
			MenuChanged(true);
		}

		public void Remove(TMenuItem Item)
		{
			int I = IndexOf(Item);
			if (I >= 0)
			{
				Delete(I);
			}
		}

		public int IndexOf(TMenuItem Item)
		{
			int Result = FItems.IndexOf(Item);
			return Result;
		}

		/// <summary>Frees all the subitems.</summary>
		public void Clear()
		{
			while (FItems.Count > 0)
			{
				FItems[FItems.Count - 1].Free();
			}
		}

		/// <summary>
		/// Shows the items of Menu in this item's menu (a main form's menu bar takes an MDI child's
		/// or an auto-merging form's menu): each group of Menu's items replaces the items of the
		/// same GroupIndex, or goes in among them by GroupIndex. A null Menu takes the merge back.
		/// </summary>
		public void Merge(TMenuItem Menu)
		{
			if (!object.ReferenceEquals(FMerged, Menu))
			{
				if (FMerged != null)
				{
					FMerged.FMergedWith = null;
				}
				FMerged = Menu;
				if (Menu != null)
				{
					if (Menu.FMergedWith != null && !object.ReferenceEquals(Menu.FMergedWith, this))
					{
						Menu.FMergedWith.Merge(null);
					}
					Menu.FMergedWith = this;
				}
				RebuildHandle();
			}
		}

		/// <summary>The items shown in this item's menu: the visible own items with the merged ones put in by GroupIndex.</summary>
		internal List<TMenuItem> GetShownItems()
		{
			List<TMenuItem> Result = new List<TMenuItem>();
			List<bool> FromMerge = new List<bool>();
			foreach (TMenuItem Item in FItems)
			{
				if (Item.FVisible)
				{
					Result.Add(Item);
					FromMerge.Add(false);
				}
			}
			if (FMerged != null)
			{
				foreach (TMenuItem Item in FMerged.FItems)
				{
					if (!Item.FVisible)
					{
						continue;
					}
					int Index = -1;
					// After the merged items of the same group already placed...
					for (int I = Result.Count - 1; I >= 0; I--)
					{
						if (FromMerge[I] && Result[I].FGroupIndex == Item.FGroupIndex)
						{
							Index = I + 1;
							break;
						}
					}
					if (Index < 0)
					{
						// ...else in place of the own items of that group...
						for (int I = Result.Count - 1; I >= 0; I--)
						{
							if (!FromMerge[I] && Result[I].FGroupIndex == Item.FGroupIndex)
							{
								Result.RemoveAt(I);
								FromMerge.RemoveAt(I);
								Index = I;
							}
						}
					}
					if (Index < 0)
					{
						// ...else before the first item of a higher group.
						Index = Result.Count;
						for (int I = 0; I < Result.Count; I++)
						{
							if (Result[I].FGroupIndex > Item.FGroupIndex)
							{
								Index = I;
								break;
							}
						}
					}
					Result.Insert(Index, Item);
					FromMerge.Insert(Index, true);
				}
			}
			return Result;
		}

		/// <summary>The item (this one, a subitem or a merged one) that matches Value, or null.</summary>
		internal TMenuItem Find(int Value, TFindItemKind Kind)
		{
			bool Match;
			switch (Kind)
			{
				case TFindItemKind.fkCommand:
					Match = FCommand == Value && FItems.Count == 0 && FParent != null;
					break;
				case TFindItemKind.fkHandle:
					Match = FHandle != IntPtr.Zero && FHandle.ToInt64() == Value;
					break;
				default:
					Match = FShortCut != 0 && FShortCut == Value;
					break;
			}
			if (Match)
			{
				return this;
			}
			foreach (TMenuItem Item in FItems)
			{
				TMenuItem Result = Item.Find(Value, Kind);
				if (Result != null)
				{
					return Result;
				}
			}
			if (FMerged != null)
			{
				return FMerged.Find(Value, Kind);
			}
			return null;
		}

		internal void SetMenu(TMenu AMenu)
		{
			FMenu = AMenu;
			foreach (TMenuItem Item in FItems)
			{
				Item.SetMenu(AMenu);
			}
		}

		/// <summary>An item's look changed: the menu that shows it is rebuilt (and this item's own, when its items changed).</summary>
		internal void MenuChanged(bool Rebuild)
		{
			if (Rebuild)
			{
				RebuildHandle();
			}
			if (FParent != null)
			{
				FParent.RebuildHandle();
			}
			else if (FMergedWith != null)
			{
				FMergedWith.RebuildHandle();
			}
		}

		/// <summary>
		/// Fills the system menu again with the shown items; a main menu's bar is redrawn in its
		/// window, and the menu this one is merged into is rebuilt too.
		/// </summary>
		internal void RebuildHandle()
		{
			if (FHandle != IntPtr.Zero)
			{
				// RemoveMenu, unlike DeleteMenu, keeps the submenus, which belong to the subitems.
				while (Windows.GetMenuItemCount(FHandle) > 0)
				{
					Windows.RemoveMenu(FHandle, 0, Menus.MF_BYPOSITION);
				}
				foreach (TMenuItem Item in GetShownItems())
				{
					Item.AppendTo(FHandle);
				}
				if (FMenu != null && object.ReferenceEquals(FMenu.FItems, this) && FMenu.FWindowHandle != IntPtr.Zero && FMenu is TMainMenu)
				{
					Windows.DrawMenuBar(FMenu.FWindowHandle);
				}
			}
			if (FMergedWith != null)
			{
				FMergedWith.RebuildHandle();
			}
		}

		/// <summary>Appends this item to the system menu AMenu: a separator, a submenu or a command.</summary>
		internal void AppendTo(IntPtr AMenu)
		{
			uint Flags;
			IntPtr Id;
			string Text = FCaption;
			if (FCaption == "-")
			{
				Flags = Menus.MF_SEPARATOR;
				Id = IntPtr.Zero;
				Text = null;
			}
			else
			{
				Flags = Menus.MF_STRING;
				if (FItems.Count > 0 || FMerged != null)
				{
					Flags |= Menus.MF_POPUP;
					Id = GetHandle();
				}
				else
				{
					Id = (IntPtr) FCommand;
				}
				if (!FEnabled)
				{
					Flags |= Menus.MF_GRAYED;
				}
				if (FChecked)
				{
					Flags |= Menus.MF_CHECKED;
				}
				if (FShortCut != 0)
				{
					Text = FCaption + "\t" + Menus.ShortCutToText(FShortCut);
				}
			}
			TMenu Menu = FMenu;
			if (Menu != null)
			{
				if (Menu.OwnerDraw)
				{
					Flags |= Menus.MF_OWNERDRAW;
				}
				if (Menu.IsRightToLeft())
				{
					Flags |= Menus.MFT_RIGHTORDER;
				}
			}
			Windows.AppendMenu(AMenu, Flags, Id, Text);
		}

		internal IntPtr GetHandle()
		{
			if (FHandle == IntPtr.Zero)
			{
				if (FMenu != null && object.ReferenceEquals(FMenu.FItems, this))
				{
					FHandle = FMenu.CreateMenuHandle();
				}
				else
				{
					FHandle = Windows.CreatePopupMenu();
				}
				RebuildHandle();
			}
			IntPtr Result = FHandle;
			return Result;
		}

		/// <summary>Draws the item: by OnDrawItem, else plainly (highlight, check, caption and shortcut).</summary>
		protected internal virtual void DrawItem(TCanvas ACanvas, TRect ARect, bool Selected)
		{
			if (FOnDrawItem != null)
			{
				FOnDrawItem(this, ACanvas, ARect, Selected);
				return;
			}
			ACanvas.Brush.Style = TBrushStyle.bsSolid;
			ACanvas.Brush.Color = Selected ? TColor.clHighlight : TColor.clMenu;
			ACanvas.FillRect(ARect);
			if (FCaption == "-")
			{
				int Y = (ARect.Top + ARect.Bottom) / 2;
				TRect R = new TRect(ARect.Left + 1, Y - 1, ARect.Right - 1, Y + 1);
				Windows.DrawEdge(ACanvas.Handle, ref R, Menus.EDGE_ETCHED, Menus.BF_TOP);
				return;
			}
			TColor TextColor = !FEnabled ? TColor.clGrayText : (Selected ? TColor.clHighlightText : TColor.clMenuText);
			ACanvas.Font.Color = TextColor;
			int TextTop = ARect.Top + (ARect.Bottom - ARect.Top - ACanvas.TextHeight("W")) / 2;
			if (FChecked)
			{
				// A tick in the check column.
				int X = ARect.Left + 4;
				int Y = (ARect.Top + ARect.Bottom) / 2;
				ACanvas.Pen.Color = TextColor;
				ACanvas.MoveTo(X, Y);
				ACanvas.LineTo(X + 3, Y + 3);
				ACanvas.LineTo(X + 9, Y - 3);
			}
			ACanvas.Brush.Style = TBrushStyle.bsClear;
			ACanvas.TextOut(ARect.Left + Menus.CheckColumnWidth, TextTop, Menus.StripHotkey(FCaption));
			if (FShortCut != 0)
			{
				string ShortCutText = Menus.ShortCutToText(FShortCut);
				ACanvas.TextOut(ARect.Right - Menus.CheckColumnWidth - ACanvas.TextWidth(ShortCutText), TextTop, ShortCutText);
			}
			ACanvas.Brush.Style = TBrushStyle.bsSolid;
		}

		/// <summary>Gives the size of the item: by OnMeasureItem, else from its caption and shortcut.</summary>
		protected internal virtual void MeasureItem(TCanvas ACanvas, ref int Width, ref int Height)
		{
			if (FOnMeasureItem != null)
			{
				FOnMeasureItem(this, ACanvas, ref Width, ref Height);
				return;
			}
			if (FCaption == "-")
			{
				Width = 0;
				Height = 8;
				return;
			}
			Width = Menus.CheckColumnWidth + ACanvas.TextWidth(Menus.StripHotkey(FCaption)) + Menus.CheckColumnWidth;
			if (FShortCut != 0)
			{
				Width += ACanvas.TextWidth(Menus.ShortCutToText(FShortCut)) + Menus.CheckColumnWidth;
			}
			Height = global::System.Math.Max(ACanvas.TextHeight("W") + 4, 18);
		}

		void IMenuItem.MeasureItem(TCanvas ACanvas, ref int Width, ref int Height)
		{
			MeasureItem(ACanvas, ref Width, ref Height);
		}

		public TMenuItem this[int Index]
		{
			get
			{
				TMenuItem Result = FItems[Index];
				return Result;
			}
		}

		public int Count
		{
			get
			{
				int Result = FItems.Count;
				return Result;
			}
		}

		/// <summary>The system menu of the item's subitems, made on first use.</summary>
		public IntPtr Handle
		{
			get
			{
				IntPtr Result = GetHandle();
				return Result;
			}
		}

		public int Command
		{
			get
			{
				int Result = FCommand;
				return Result;
			}
		}

		public TMenuItem Parent
		{
			get
			{
				TMenuItem Result = FParent;
				return Result;
			}
		}

		public string Name
		{
			get
			{
				string Result = TComponentHelper.GetName(this);
				return Result;
			}
			set
			{
				TComponentHelper.SetName(this, value);
			}
		}

		public string Caption
		{
			get
			{
				string Result = FCaption;
				return Result;
			}
			set
			{
				if (FCaption != value)
				{
					FCaption = value ?? "";
					MenuChanged(false);
				}
			}
		}

		public bool Checked
		{
			get
			{
				bool Result = FChecked;
				return Result;
			}
			set
			{
				if (FChecked != value)
				{
					FChecked = value;
					MenuChanged(false);
				}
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
				if (FEnabled != value)
				{
					FEnabled = value;
					MenuChanged(false);
				}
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
				if (FVisible != value)
				{
					FVisible = value;
					MenuChanged(false);
				}
			}
		}

		/// <summary>The group a merge replaces or places the item by.</summary>
		public byte GroupIndex
		{
			get
			{
				byte Result = FGroupIndex;
				return Result;
			}
			set
			{
				if (FGroupIndex != value)
				{
					FGroupIndex = value;
					MenuChanged(false);
				}
			}
		}

		public ushort ShortCut
		{
			get
			{
				ushort Result = FShortCut;
				return Result;
			}
			set
			{
				if (FShortCut != value)
				{
					FShortCut = value;
					MenuChanged(false);
				}
			}
		}

		public THelpContext HelpContext
		{
			get
			{
				THelpContext Result = FHelpContext;
				return Result;
			}
			set
			{
				FHelpContext = value;
			}
		}

		public string Hint
		{
			get
			{
				string Result = FHint;
				return Result;
			}
			set
			{
				FHint = value ?? "";
			}
		}

		/// <summary>The action Click runs when there is no OnClick, and InitiateAction updates.</summary>
		public TBasicAction Action
		{
			get
			{
				TBasicAction Result = FAction;
				return Result;
			}
			set
			{
				FAction = value;
			}
		}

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
			add
			{
				set_OnClick(value);
			}
			remove
			{
				if (FOnClick == value)
				{
					set_OnClick(null);
				}
			}
		}

		public TMenuDrawItemEvent get_OnDrawItem()
		{
			return FOnDrawItem;
		}

		public void set_OnDrawItem(TMenuDrawItemEvent Value)
		{
			FOnDrawItem = Value;
		}

		public TMenuMeasureItemEvent get_OnMeasureItem()
		{
			return FOnMeasureItem;
		}

		public void set_OnMeasureItem(TMenuMeasureItemEvent Value)
		{
			FOnMeasureItem = Value;
		}

		public void FreeNotification(Component AComponent)
		{
			TComponentHelper.FreeNotification(this, AComponent);
		}

		public void Free()
		{
			TObjectHelper.Free(this);
		}
	}
}
