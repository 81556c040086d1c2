/*
 * Keeps the menu system's shared state and helpers: shortcut values, unique command ids, hotkeys
 * in captions, and the drawing and measuring of owner-drawn popup items. Command ids come from a
 * shared set and a wrapping cursor, both used under a lock on the set. The popup list is made on
 * first read. A WM_DRAWITEM or WM_MEASUREITEM message goes into OwnerDrawPopupItem, which finds
 * the item by command id in each popup, wraps the system's device context in a canvas, and either
 * draws through DrawMenuItem or lets the item measure itself and writes the size back into the
 * message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	/// <summary>Menus: shortcuts, command ids, the popup list and the drawing of owner-drawn items.</summary>
	[TUnitName("Elrevia.Vcl.Menus")]
	public sealed class Menus
	{
		internal const int WM_DRAWITEM = 0x2B;
		internal const int WM_MEASUREITEM = 0x2C;
		internal const int WM_COMMAND = 0x111;
		internal const int WM_INITMENUPOPUP = 0x117;
		internal const int WM_MENUCHAR = 0x120;
		internal const uint MF_STRING = 0;
		internal const uint MF_GRAYED = 1;
		internal const uint MF_CHECKED = 8;
		internal const uint MF_POPUP = 0x10;
		internal const uint MF_OWNERDRAW = 0x100;
		internal const uint MF_BYPOSITION = 0x400;
		internal const uint MF_SEPARATOR = 0x800;
		internal const uint MFT_RIGHTORDER = 0x2000;
		internal const uint TPM_LEFTALIGN = 0;
		internal const uint TPM_RIGHTBUTTON = 2;
		internal const uint TPM_RIGHTALIGN = 8;
		internal const int MNC_EXECUTE = 2;
		internal const uint EDGE_ETCHED = 6;
		internal const uint BF_TOP = 2;
		internal const int ODT_MENU = 1;
		// Width of the check column before an owner-drawn item's caption, and of the gaps.
		internal const int CheckColumnWidth = 16;

		// The shift keys inside a shortcut (the key is the low byte).
		public const ushort scShift = 0x2000;
		public const ushort scCtrl = 0x4000;
		public const ushort scAlt = 0x8000;
		public const ushort scNone = 0;

		// Command ids run from 1 up; MDI children's ids start at 0xFF00 and system commands at 0xF000.
		private const int MaxCommand = 0xEFFF;
		/// <summary>
		/// Ids handed out and not yet released; FNextCommand is where the next search starts.
		/// </summary>
		private static readonly HashSet<int> FCommands = new HashSet<int>();
		private static int FNextCommand = 1;
		private static TPopupList FPopupList;

		/// <summary>
		/// The Classes and Windows class constructors run first, so their state is set up before
		/// any Menus code uses it.
		/// </summary>
		static Menus()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Classes).TypeHandle);
			RuntimeHelpers.RunClassConstructor(typeof(Windows).TypeHandle);
			Initialize();
		}

		/// <summary>The popup menus and their window, made on first use.</summary>
		public static TPopupList PopupList
		{
			get
			{
				// Made on the first read; later reads get the same list.
				if (FPopupList == null)
				{
					FPopupList = new TPopupList();
				}
				TPopupList Result = FPopupList;
				return Result;
			}
		}

		/// <summary>A command id that no other menu item has.</summary>
		internal static int UniqueCommand()
		{
			lock (FCommands)
			{
				// Each id from 1 to MaxCommand is tried at most once, starting at the cursor and
				// wrapping from MaxCommand back to 1. Ids still in use fail Add and are skipped,
				// so the error is thrown only when all 0xEFFF ids are taken.
				for (int Tried = 0; Tried < MaxCommand; Tried++)
				{
					int Result = FNextCommand;
					FNextCommand = FNextCommand >= MaxCommand ? 1 : FNextCommand + 1;
					if (FCommands.Add(Result))
					{
						return Result;
					}
				}
				throw new EMenuError("No command id is free");
			}
		}

		internal static void ReleaseCommand(int ACommand)
		{
			lock (FCommands)
			{
				// An id not in the set is ignored. The cursor is not moved back, so a freed id is
				// given out again only when the cursor comes round to it.
				FCommands.Remove(ACommand);
			}
		}

		/// <summary>A key and shift state as one shortcut value.</summary>
		public static ushort ShortCut(ushort Key, TShiftState Shift)
		{
			ushort Result = 0;
			// The high byte carries the shift bits, so a key that needs it cannot be packed and
			// gives 0. Ctrl with key 0x53 gives 0x4053.
			if ((Key & 0xFF00) != 0)
			{
				return Result;
			}
			Result = Key;
			if ((Shift & TShiftState.ssShift) != 0)
			{
				Result |= scShift;
			}
			if ((Shift & TShiftState.ssCtrl) != 0)
			{
				Result |= scCtrl;
			}
			if ((Shift & TShiftState.ssAlt) != 0)
			{
				Result |= scAlt;
			}
			return Result;
		}

		public static void ShortCutToKey(ushort ShortCut, out ushort Key, out TShiftState Shift)
		{
			// This reverses ShortCut: 0x4053 gives Key 0x53 and ssCtrl.
			Key = (ushort) (ShortCut & 0xFF);
			Shift = (TShiftState) 0;
			if ((ShortCut & scShift) != 0)
			{
				Shift |= TShiftState.ssShift;
			}
			if ((ShortCut & scCtrl) != 0)
			{
				Shift |= TShiftState.ssCtrl;
			}
			if ((ShortCut & scAlt) != 0)
			{
				Shift |= TShiftState.ssAlt;
			}
		}

		/// <summary>The shortcut as a menu shows it, such as "Ctrl+S" or "Shift+F5"; empty for an unnamed key.</summary>
		public static string ShortCutToText(ushort ShortCut)
		{
			string Name = KeyName((ushort) (ShortCut & 0xFF));
			string Result = "";
			// A key without a name gives an empty text even when shift bits are set. The prefixes
			// always come in the order Shift, Ctrl, Alt, so 0x6074 gives "Shift+Ctrl+F5".
			if (Name.Length > 0)
			{
				if ((ShortCut & scShift) != 0)
				{
					Result += "Shift+";
				}
				if ((ShortCut & scCtrl) != 0)
				{
					Result += "Ctrl+";
				}
				if ((ShortCut & scAlt) != 0)
				{
					Result += "Alt+";
				}
				Result += Name;
			}
			return Result;
		}

		private static string KeyName(ushort Key)
		{
			string Result;
			// Digit and capital-letter key codes equal their characters, so these keys name
			// themselves.
			if ((Key >= '0' && Key <= '9') || (Key >= 'A' && Key <= 'Z'))
			{
				Result = ((char) Key).ToString();
			}
			else if (Key >= 0x70 && Key <= 0x87)
			{
				// 0x70 to 0x87 become F1 to F24; 0x74 - 0x6F = 5 gives "F5".
				Result = "F" + (Key - 0x6F).ToString();
			}
			else
			{
				switch (Key)
				{
					case 0x08: Result = "BkSp"; break;
					case 0x09: Result = "Tab"; break;
					case 0x0D: Result = "Enter"; break;
					case 0x1B: Result = "Esc"; break;
					case 0x20: Result = "Space"; break;
					case 0x21: Result = "PgUp"; break;
					case 0x22: Result = "PgDn"; break;
					case 0x23: Result = "End"; break;
					case 0x24: Result = "Home"; break;
					case 0x25: Result = "Left"; break;
					case 0x26: Result = "Up"; break;
					case 0x27: Result = "Right"; break;
					case 0x28: Result = "Down"; break;
					case 0x2D: Result = "Ins"; break;
					case 0x2E: Result = "Del"; break;
					default: Result = ""; break;
				}
			}
			return Result;
		}

		/// <summary>The upper-case key after the caption's lone ampersand, or #0.</summary>
		internal static char GetHotkey(string Caption)
		{
			// The loop stops before the last character, so a trailing '&' marks no key. For "Save
			// &&&As", the pair at 5 and 6 is skipped and the '&' at 7 gives 'A'.
			for (int I = 0; I < Caption.Length - 1; I++)
			{
				if (Caption[I] == '&')
				{
					if (Caption[I + 1] != '&')
					{
						return char.ToUpperInvariant(Caption[I + 1]);
					}
					I++;
				}
			}
			return '\0';
		}

		/// <summary>The caption without its hotkey ampersands ("&&" stays one "&").</summary>
		internal static string StripHotkey(string Caption)
		{
			System.Text.StringBuilder Result = new System.Text.StringBuilder();
			for (int I = 0; I < Caption.Length; I++)
			{
				// Each '&' that is not last is dropped and the next character is kept as it is, so
				// "&&" keeps one '&', "&File" gives "File", and a trailing '&' stays.
				if (Caption[I] == '&' && I + 1 < Caption.Length)
				{
					I++;
				}
				Result.Append(Caption[I]);
			}
			return Result.ToString();
		}

		/// <summary>Draws an owner-drawn menu item in ARect of ACanvas for the item's state.</summary>
		public static void DrawMenuItem(TMenuItem MenuItem, TCanvas ACanvas, TRect ARect, TOwnerDrawState State)
		{
			// Only the odSelected bit reaches the item; other state bits are not passed on.
			MenuItem.DrawItem(ACanvas, ARect, (State & TOwnerDrawState.odSelected) != 0);
		}

		/// <summary>WM_DRAWITEM and WM_MEASUREITEM for an owner-drawn item of a popup menu; false when the item is none of theirs.</summary>
		internal static bool OwnerDrawPopupItem(List<TPopupMenu> AMenus, ref TMessage Message)
		{
			if (Message.Msg == WM_DRAWITEM)
			{
				tagDRAWITEMSTRUCT DrawItemStruct = new TWMDrawItem(Message).DrawItemStruct;
				// A control that is not a menu is none of this method's concern, so it returns
				// false.
				if (DrawItemStruct.CtlType != ODT_MENU)
				{
					return false;
				}
				foreach (TPopupMenu Menu in AMenus)
				{
					// A menu item's itemID is its command id, and the first popup that holds the
					// id handles the message.
					TMenuItem Item = Menu.FindItem((int) DrawItemStruct.itemID, TFindItemKind.fkCommand);
					if (Item != null)
					{
						TControlCanvas Canvas = new TControlCanvas();
						// The canvas only borrows the system's DC. Its handle is cleared before
						// Free, and RestoreDC undoes whatever the drawing selected into the DC.
						int SavedDC = Windows.SaveDC(DrawItemStruct.hDC);
						try
						{
							Canvas.Handle = DrawItemStruct.hDC;
							Canvas.Font = Forms.Screen.MenuFont;
							DrawMenuItem(Item, Canvas, DrawItemStruct.rcItem, (TOwnerDrawState) (ushort) DrawItemStruct.itemState);
						}
						finally
						{
							Canvas.Handle = IntPtr.Zero;
							Windows.RestoreDC(DrawItemStruct.hDC, SavedDC);
							Canvas.Free();
						}
						return true;
					}
				}
			}
			else
			{
				// Any message other than WM_DRAWITEM is read as WM_MEASUREITEM.
				TWMMeasureItem MeasureItem = new TWMMeasureItem(Message);
				tagMEASUREITEMSTRUCT MeasureItemStruct = MeasureItem.MeasureItemStruct;
				if (MeasureItemStruct.CtlType != ODT_MENU)
				{
					return false;
				}
				foreach (TPopupMenu Menu in AMenus)
				{
					TMenuItem Item = Menu.FindItem((int) MeasureItemStruct.itemID, TFindItemKind.fkCommand);
					if (Item != null)
					{
						// Measuring brings no DC, so the screen's DC is borrowed for text metrics
						// and released in the finally block.
						IntPtr DC = Windows.GetDC(IntPtr.Zero);
						TControlCanvas Canvas = new TControlCanvas();
						try
						{
							Canvas.Handle = DC;
							Canvas.Font = Forms.Screen.MenuFont;
							int Width = (int) MeasureItemStruct.itemWidth;
							int Height = (int) MeasureItemStruct.itemHeight;
							((IMenuItem) Item).MeasureItem(Canvas, ref Width, ref Height);
							MeasureItemStruct.itemWidth = (uint) Width;
							MeasureItemStruct.itemHeight = (uint) Height;
						}
						finally
						{
							Canvas.Handle = IntPtr.Zero;
							Canvas.Free();
							Windows.ReleaseDC(IntPtr.Zero, DC);
						}
						// MeasureItemStruct is a copy, so the new size takes effect only once it
						// is stored back.
						MeasureItem.MeasureItemStruct = MeasureItemStruct;
						return true;
					}
				}
			}
			// Reached when no popup holds the id.
			return false;
		}

		public static void Initialize()
		{
		}
	}
}
