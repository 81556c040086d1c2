using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// A menu: a root item whose subitems are the menu's items. It finds its items by command,
	/// submenu handle or shortcut, and runs them for the window messages of its window.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Menus")]
	public class TMenu : Component, IDisposable
	{
		internal TMenuItem FItems;
		internal IntPtr FWindowHandle;
		internal bool FOwnerDraw;
		internal TBiDiMode FBiDiMode;
		internal bool FParentBiDiMode;
		protected internal bool Disposed_;

		static TMenu()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Menus).TypeHandle);
		}

		public TMenu(Component AOwner)
		{
			// The items come first: joining the owner tells it, and a form takes a main menu of
			// its own as its Menu at once.
			FItems = new TMenuItem(this);
			FItems.FMenu = this;
			FBiDiMode = TBiDiMode.bdLeftToRight;
			FParentBiDiMode = true;
			TComponentHelper.Create(this, AOwner);
			ParentBiDiModeChanged();
		}

		public virtual void Dispose()
		{
			if (!Disposed_)
			{
				TComponentHelper.Destroying(this);
				FItems.Free();
				FItems = null;
				base.Dispose();
				Disposed_ = true;
			}
		}

		/// <summary>The system menu of the root; a main menu's is a menu bar.</summary>
		protected internal virtual IntPtr CreateMenuHandle()
		{
			IntPtr Result = Windows.CreatePopupMenu();
			return Result;
		}

		/// <summary>Runs the item of command id ACommand; false when the menu has none.</summary>
		public bool DispatchCommand(int ACommand)
		{
			TMenuItem Item = FindItem(ACommand, TFindItemKind.fkCommand);
			bool Result = Item != null;
			if (Result)
			{
				Item.Click();
			}
			return Result;
		}

		/// <summary>
		/// A submenu of this menu is about to open: its item is updated by its action and clicked,
		/// so that OnClick can set up the subitems. False when the submenu is not this menu's.
		/// </summary>
		public bool DispatchPopup(IntPtr AHandle)
		{
			TMenuItem Item = FindItem((int) AHandle.ToInt64(), TFindItemKind.fkHandle);
			bool Result = Item != null;
			if (Result)
			{
				if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
				{
					Item.InitiateAction();
				}
				Item.Click();
			}
			return Result;
		}

		public TMenuItem FindItem(int Value, TFindItemKind Kind)
		{
			TMenuItem Result = FItems.Find(Value, Kind);
			return Result;
		}

		/// <summary>The help context of the item (by command id or submenu handle), or of its nearest parent that has one.</summary>
		public THelpContext GetHelpContext(int Value, bool ByCommand)
		{
			THelpContext Result = (THelpContext) 0;
			TMenuItem Item = FindItem(Value, ByCommand ? TFindItemKind.fkCommand : TFindItemKind.fkHandle);
			while (Item != null && (int) Item.FHelpContext == 0)
			{
				Item = Item.FParent;
			}
			if (Item != null)
			{
				Result = Item.FHelpContext;
			}
			return Result;
		}

		/// <summary>
		/// A key with its shift state, as a shortcut: the item that has it is run when enabled,
		/// after its parents were clicked (so they can update it). True when an item has it,
		/// enabled or not: the key is the item's.
		/// </summary>
		public bool IsShortCut(ref TWMKey Message)
		{
			ushort ShortCut = Menus.ShortCut(Message.CharCode, Forms.KeyDataToShiftState((int) (long) Message.KeyData));
			bool Result = false;
			TMenuItem Item = FindItem(ShortCut, TFindItemKind.fkShortCut);
			if (Item != null)
			{
				List<TMenuItem> Parents = new List<TMenuItem>();
				for (TMenuItem Parent = Item.FParent; Parent != null && !object.ReferenceEquals(Parent, FItems); Parent = Parent.FParent)
				{
					Parents.Insert(0, Parent);
				}
				foreach (TMenuItem Parent in Parents)
				{
					Parent.InitiateAction();
					Parent.Click();
				}
				Item.InitiateAction();
				if (Item.FEnabled)
				{
					Item.Click();
				}
				Result = true;
			}
			return Result;
		}

		/// <summary>
		/// A key typed while a submenu of this menu is open: the shown item whose caption has
		/// that key after an ampersand is chosen (MNC_EXECUTE with its position).
		/// </summary>
		public void ProcessMenuChar(TWMMenuChar Message)
		{
			// The typed character is in the low word of WParam, the open menu in LParam.
			IntPtr Menu = Message.LParam;
			TMenuItem Parent = Menu == FItems.FHandle ? FItems : FindItem((int) Menu.ToInt64(), TFindItemKind.fkHandle);
			if (Parent == null)
			{
				return;
			}
			char Key = char.ToUpperInvariant((char) TMessage.LoWord(Message.WParam));
			List<TMenuItem> Shown = Parent.GetShownItems();
			for (int I = 0; I < Shown.Count; I++)
			{
				if (Shown[I].FEnabled && Menus.GetHotkey(Shown[I].FCaption) == Key)
				{
					Message.Result = (IntPtr) ((Menus.MNC_EXECUTE << 16) | I);
					return;
				}
			}
		}

		/// <summary>The owner's reading order changed: a menu that follows its parent takes it.</summary>
		public void ParentBiDiModeChanged()
		{
			if (FParentBiDiMode)
			{
				TControl Owner = TComponentHelper.get_Owner(this) as TControl;
				if (Owner != null && Owner.BiDiMode != FBiDiMode)
				{
					FBiDiMode = Owner.BiDiMode;
					FItems.RebuildHandle();
				}
			}
		}

		internal bool IsRightToLeft()
		{
			bool Result = FBiDiMode != TBiDiMode.bdLeftToRight;
			return Result;
		}

		public TMenuItem Items
		{
			get
			{
				TMenuItem Result = FItems;
				return Result;
			}
		}

		public IntPtr Handle
		{
			get
			{
				IntPtr Result = FItems.Handle;
				return Result;
			}
		}

		/// <summary>The window whose messages run the menu's items (the form of a main menu, the popup list's window for a popup menu).</summary>
		public IntPtr WindowHandle
		{
			get
			{
				IntPtr Result = FWindowHandle;
				return Result;
			}
			set
			{
				FWindowHandle = value;
			}
		}

		/// <summary>The items are drawn by their OnDrawItem (or plainly) instead of by the system.</summary>
		public bool OwnerDraw
		{
			get
			{
				bool Result = FOwnerDraw;
				return Result;
			}
			set
			{
				if (FOwnerDraw != value)
				{
					FOwnerDraw = value;
					FItems.RebuildHandle();
				}
			}
		}

		public TBiDiMode BiDiMode
		{
			get
			{
				TBiDiMode Result = FBiDiMode;
				return Result;
			}
			set
			{
				if (FBiDiMode != value)
				{
					FBiDiMode = value;
					FParentBiDiMode = false;
					FItems.RebuildHandle();
				}
			}
		}

		public bool ParentBiDiMode
		{
			get
			{
				bool Result = FParentBiDiMode;
				return Result;
			}
			set
			{
				if (FParentBiDiMode != value)
				{
					FParentBiDiMode = value;
					ParentBiDiModeChanged();
				}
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

		public void FreeNotification(Component AComponent)
		{
			TComponentHelper.FreeNotification(this, AComponent);
		}

		public void Free()
		{
			TObjectHelper.Free(this);
		}
	}

	/// <summary>A form's menu bar; an auto-merging one (or an MDI child's) shows in the main form's bar instead.</summary>
	[TUnitName("Elrevia.Vcl.Menus")]
	public class TMainMenu : TMenu
	{
		internal bool FAutoMerge;

		static TMainMenu()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Menus).TypeHandle);
		}

		public TMainMenu(Component AOwner) : base(AOwner)
		{
		}

		protected internal override IntPtr CreateMenuHandle()
		{
			IntPtr Result = Windows.CreateMenu();
			return Result;
		}

		/// <summary>Shows Menu's items in this menu by GroupIndex; null takes back the last merge.</summary>
		public void Merge(TMainMenu Menu)
		{
			FItems.Merge(Menu != null ? Menu.FItems : null);
		}

		/// <summary>Takes Menu's items out of this menu again, when they are the ones merged.</summary>
		public void Unmerge(TMainMenu Menu)
		{
			if (Menu != null && object.ReferenceEquals(FItems.FMerged, Menu.FItems))
			{
				FItems.Merge(null);
			}
		}

		public bool AutoMerge
		{
			get
			{
				bool Result = FAutoMerge;
				return Result;
			}
			set
			{
				if (FAutoMerge != value)
				{
					FAutoMerge = value;
					// The owner form attaches the menu to its window, or not, by AutoMerge.
					TCustomForm Form = TComponentHelper.get_Owner(this) as TCustomForm;
					if (Form != null && object.ReferenceEquals(Form.Menu, this))
					{
						Form.Menu = this;
					}
				}
			}
		}
	}

	/// <summary>A context menu, shown at a point by Popup; its commands come back to the popup list's window.</summary>
	[TUnitName("Elrevia.Vcl.Menus")]
	public class TPopupMenu : TMenu
	{
		internal bool FAutoPopup;
		internal Component FPopupComponent;
		internal TPoint FPopupPoint;
		internal TNotifyEvent FOnPopup;

		static TPopupMenu()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Menus).TypeHandle);
		}

		public TPopupMenu(Component AOwner) : base(AOwner)
		{
			FAutoPopup = true;
			Menus.PopupList.Add(this);
			FWindowHandle = Menus.PopupList.Window;
		}

		public override void Dispose()
		{
			if (!Disposed_)
			{
				Menus.PopupList.Remove(this);
				base.Dispose();
			}
		}

		/// <summary>
		/// Fires OnPopup, then shows the menu with its top left corner at the screen point (X, Y);
		/// the item chosen comes back as a WM_COMMAND to the popup list's window.
		/// </summary>
		public virtual void Popup(int X, int Y)
		{
			FPopupPoint = new TPoint(X, Y);
			DoPopup(this);
			IntPtr Menu = FItems.Handle;
			uint Flags = Menus.TPM_RIGHTBUTTON | (IsRightToLeft() ? Menus.TPM_RIGHTALIGN : Menus.TPM_LEFTALIGN);
			Windows.TrackPopupMenu(Menu, Flags, X, Y, 0, Menus.PopupList.Window, IntPtr.Zero);
		}

		protected internal virtual void DoPopup(object Sender)
		{
			if (FOnPopup != null)
			{
				FOnPopup(Sender);
			}
		}

		/// <summary>Whether the control that has the menu shows it by itself on a right click.</summary>
		public bool AutoPopup
		{
			get
			{
				bool Result = FAutoPopup;
				return Result;
			}
			set
			{
				FAutoPopup = value;
			}
		}

		/// <summary>The component the menu was last shown for.</summary>
		public Component PopupComponent
		{
			get
			{
				Component Result = FPopupComponent;
				return Result;
			}
			set
			{
				FPopupComponent = value;
			}
		}

		/// <summary>The screen point of the last Popup.</summary>
		public TPoint PopupPoint
		{
			get
			{
				TPoint Result = FPopupPoint;
				return Result;
			}
		}

		public TNotifyEvent get_OnPopup()
		{
			return FOnPopup;
		}

		public void set_OnPopup(TNotifyEvent Value)
		{
			FOnPopup = Value;
		}

		public event TNotifyEvent OnPopup
		{
			add
			{
				set_OnPopup(value);
			}
			remove
			{
				if (FOnPopup == value)
				{
					set_OnPopup(null);
				}
			}
		}
	}

	/// <summary>
	/// The popup menus, with the hidden window they are shown for: the messages of an open popup
	/// menu (its command, its submenus opening, typed keys, owner drawing) reach their menu here.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Menus")]
	public class TPopupList
	{
		internal List<TPopupMenu> FMenus;
		internal IntPtr FWindow;

		static TPopupList()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Menus).TypeHandle);
		}

		public TPopupList()
		{
			FMenus = new List<TPopupMenu>();
		}

		public void Add(TPopupMenu Popup)
		{
			FMenus.Add(Popup);
		}

		public void Remove(TPopupMenu Popup)
		{
			FMenus.Remove(Popup);
		}

		/// <summary>The hidden window, made on first use.</summary>
		public IntPtr Window
		{
			get
			{
				if (FWindow == IntPtr.Zero)
				{
					FWindow = WinUtils.AllocateHWnd(new TWndMethod(MainWndProc));
				}
				IntPtr Result = FWindow;
				return Result;
			}
		}

		protected internal virtual void WndProc(ref TMessage Message)
		{
			switch (Message.Msg)
			{
				case Menus.WM_COMMAND:
					foreach (TPopupMenu Menu in FMenus.ToArray())
					{
						if (Menu.DispatchCommand((int) ((long) Message.WParam & 0xFFFF)))
						{
							return;
						}
					}
					break;
				case Menus.WM_INITMENUPOPUP:
					foreach (TPopupMenu Menu in FMenus.ToArray())
					{
						if (Menu.DispatchPopup(Message.WParam))
						{
							return;
						}
					}
					break;
				case Menus.WM_MENUCHAR:
					foreach (TPopupMenu Menu in FMenus.ToArray())
					{
						TWMMenuChar MenuChar = new TWMMenuChar(Message);
						Menu.ProcessMenuChar(MenuChar);
						if (MenuChar.Result != IntPtr.Zero)
						{
							Message.Result = MenuChar.Result;
							return;
						}
					}
					break;
				case Menus.WM_DRAWITEM:
				case Menus.WM_MEASUREITEM:
					if (Menus.OwnerDrawPopupItem(FMenus, ref Message))
					{
						return;
					}
					break;
			}
			Message.Result = Windows.DefWindowProc(FWindow, (uint) Message.Msg, Message.WParam, Message.LParam);
		}

		internal void MainWndProc(ref TMessage Message)
		{
			WndProc(ref Message);
		}
	}
}
