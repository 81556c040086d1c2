// Stand-in for the Windows system libraries (user32): menus, system menus, cursors, keyboard
// layouts and the message box, kept in handle tables.
using System;
using System.Collections.Generic;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.Windows")]
	internal sealed class TMenuItemRecord
	{
		public uint Flags;
		public uint Id;
		public IntPtr SubMenu;
		public string Text;
		public bool MdiEntry;
	}

	[TUnitName("Elrevia.Vcl.Windows")]
	internal sealed class TMenuRecord
	{
		public IntPtr Handle;
		public bool Popup;
		public List<TMenuItemRecord> Items = new List<TMenuItemRecord>();
	}

	[TUnitName("Elrevia.Vcl.Windows")]
	internal static class UserMenus
	{
		public const uint MF_GRAYED = 0x1;
		public const uint MF_DISABLED = 0x2;
		public const uint MF_CHECKED = 0x8;
		public const uint MF_POPUP = 0x10;
		public const uint MF_BYPOSITION = 0x400;
		public const uint MF_SEPARATOR = 0x800;

		public static readonly Dictionary<IntPtr, TMenuRecord> Menus = new Dictionary<IntPtr, TMenuRecord>();
		public static readonly Dictionary<int, IntPtr> SystemCursors = new Dictionary<int, IntPtr>();
		public static int NextHandle = 0x30010;
		public static IntPtr Cursor;
		public static IntPtr KeyboardLayout = (IntPtr) 0x04090409;

		public static IntPtr NewHandle()
		{
			IntPtr Result = (IntPtr) NextHandle;
			NextHandle += 4;
			return Result;
		}

		public static TMenuRecord Find(IntPtr hMenu)
		{
			TMenuRecord Result;
			if (hMenu == IntPtr.Zero || !Menus.TryGetValue(hMenu, out Result))
				return null;
			return Result;
		}

		public static TMenuRecord Create(bool Popup)
		{
			TMenuRecord M = new TMenuRecord();
			M.Handle = NewHandle();
			M.Popup = Popup;
			Menus[M.Handle] = M;
			return M;
		}

		public static void Destroy(TMenuRecord M)
		{
			Menus.Remove(M.Handle);
			foreach (TMenuItemRecord I in M.Items)
			{
				TMenuRecord Sub = Find(I.SubMenu);
				if (Sub != null)
					Destroy(Sub);
			}
		}

		/// <summary>Finds an item by position (MF_BYPOSITION) or by command id, looking into submenus for an id.</summary>
		public static bool Locate(TMenuRecord M, uint Item, uint Flags, out TMenuRecord Owner, out int Index)
		{
			Owner = M;
			Index = -1;
			if (M == null)
				return false;
			if ((Flags & MF_BYPOSITION) != 0)
			{
				Index = (int) Item;
				return Item < (uint) M.Items.Count;
			}
			for (int I = 0; I < M.Items.Count; I++)
			{
				TMenuItemRecord R = M.Items[I];
				if ((R.Flags & MF_POPUP) == 0 && R.Id == Item)
				{
					Index = I;
					return true;
				}
			}
			for (int I = 0; I < M.Items.Count; I++)
			{
				TMenuRecord Sub = Find(M.Items[I].SubMenu);
				if (Sub != null && Locate(Sub, Item, Flags, out Owner, out Index))
					return true;
			}
			Owner = M;
			Index = -1;
			return false;
		}

		public static TMenuItemRecord NewItem(uint Flags, IntPtr IdOrMenu, string Text)
		{
			TMenuItemRecord R = new TMenuItemRecord();
			R.Flags = Flags & ~MF_BYPOSITION;
			if ((Flags & MF_POPUP) != 0)
				R.SubMenu = IdOrMenu;
			else
				R.Id = (uint) (long) IdOrMenu;
			R.Text = Text;
			return R;
		}

		public static IntPtr SystemMenu(TWindowRecord W)
		{
			if (W.SystemMenu == IntPtr.Zero)
			{
				TMenuRecord M = Create(true);
				uint[] Ids = { 0xF120, 0xF010, 0xF000, 0xF020, 0xF030, 0, 0xF060 };
				string[] Texts = { "&Restore", "&Move", "&Size", "Mi&nimize", "Ma&ximize", null, "&Close" };
				for (int I = 0; I < Ids.Length; I++)
					M.Items.Add(NewItem(Ids[I] == 0 ? MF_SEPARATOR : 0, (IntPtr) (int) Ids[I], Texts[I]));
				if ((W.ExStyle & User32.WS_EX_MDICHILD) != 0)
				{
					M.Items.Add(NewItem(MF_SEPARATOR, IntPtr.Zero, null));
					M.Items.Add(NewItem(0, (IntPtr) 0xF040, "Nex&t"));
				}
				W.SystemMenu = M.Handle;
			}
			return W.SystemMenu;
		}

		public static void ClearMdiEntries(IntPtr hMenu)
		{
			TMenuRecord M = Find(hMenu);
			if (M != null)
				M.Items.RemoveAll(I => I.MdiEntry);
		}

		public static void AddMdiEntry(IntPtr hMenu, uint Flags, uint Id, string Text)
		{
			TMenuRecord M = Find(hMenu);
			if (M == null)
				return;
			TMenuItemRecord R = NewItem(Flags, (IntPtr) (long) Id, Text);
			R.MdiEntry = true;
			M.Items.Add(R);
		}
	}

	public sealed partial class Windows
	{
		// ---- menus ----

		public static IntPtr CreateMenu()
		{
			return UserMenus.Create(false).Handle;
		}

		public static IntPtr CreatePopupMenu()
		{
			return UserMenus.Create(true).Handle;
		}

		public static LongBool DestroyMenu(IntPtr hMenu)
		{
			TMenuRecord M = UserMenus.Find(hMenu);
			if (M == null)
				return Bool(false);
			UserMenus.Destroy(M);
			return Bool(true);
		}

		public static LongBool AppendMenu(IntPtr hMenu, uint uFlags, IntPtr uIDNewItem, string lpNewItem)
		{
			TMenuRecord M = UserMenus.Find(hMenu);
			if (M == null)
				return Bool(false);
			M.Items.Add(UserMenus.NewItem(uFlags, uIDNewItem, lpNewItem));
			return Bool(true);
		}

		/// <summary>Deletes an item (by position with MF_BYPOSITION, else by command id); a submenu goes with it.</summary>
		public static LongBool DeleteMenu(IntPtr hMenu, uint uPosition, uint uFlags)
		{
			TMenuRecord Owner;
			int Index;
			if (!UserMenus.Locate(UserMenus.Find(hMenu), uPosition, uFlags, out Owner, out Index))
				return Bool(false);
			TMenuRecord Sub = UserMenus.Find(Owner.Items[Index].SubMenu);
			Owner.Items.RemoveAt(Index);
			if (Sub != null)
				UserMenus.Destroy(Sub);
			return Bool(true);
		}

		public static LongBool RemoveMenu(IntPtr hMenu, uint uPosition, uint uFlags)
		{
			TMenuRecord Owner;
			int Index;
			if (!UserMenus.Locate(UserMenus.Find(hMenu), uPosition, uFlags, out Owner, out Index))
				return Bool(false);
			Owner.Items.RemoveAt(Index);
			return Bool(true);
		}

		/// <summary>Sets MF_GRAYED/MF_DISABLED on an item; the result is its former state, -1 when there is no such item.</summary>
		public static int EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable)
		{
			TMenuRecord Owner;
			int Index;
			if (!UserMenus.Locate(UserMenus.Find(hMenu), uIDEnableItem, uEnable, out Owner, out Index))
				return -1;
			TMenuItemRecord R = Owner.Items[Index];
			int Result = (int) (R.Flags & (UserMenus.MF_GRAYED | UserMenus.MF_DISABLED));
			R.Flags = (R.Flags & ~(UserMenus.MF_GRAYED | UserMenus.MF_DISABLED)) | (uEnable & (UserMenus.MF_GRAYED | UserMenus.MF_DISABLED));
			return Result;
		}

		public static int GetMenuItemCount(IntPtr hMenu)
		{
			TMenuRecord M = UserMenus.Find(hMenu);
			return M == null ? -1 : M.Items.Count;
		}

		public static IntPtr GetSubMenu(IntPtr hMenu, int nPos)
		{
			TMenuRecord M = UserMenus.Find(hMenu);
			if (M == null || nPos < 0 || nPos >= M.Items.Count)
				return IntPtr.Zero;
			return M.Items[nPos].SubMenu;
		}

		public static IntPtr GetMenu(IntPtr hWnd)
		{
			TWindowRecord W = User32.Find(hWnd);
			return W == null || W.IsChild ? IntPtr.Zero : W.Menu;
		}

		/// <summary>Gives a top-level window its menu bar; the frame changes, so the window gets its new client size.</summary>
		public static LongBool SetMenu(IntPtr hWnd, IntPtr hMenu)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null || W.IsChild || (hMenu != IntPtr.Zero && UserMenus.Find(hMenu) == null))
				return Bool(false);
			if (W.Menu == hMenu)
				return Bool(true);
			W.Menu = hMenu;
			User32.SetWindowPos(W, IntPtr.Zero, 0, 0, 0, 0, User32.SWP_NOSIZE | User32.SWP_NOMOVE | User32.SWP_NOZORDER | User32.SWP_NOACTIVATE | User32.SWP_FRAMECHANGED);
			return Bool(true);
		}

		public static LongBool DrawMenuBar(IntPtr hWnd)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return Bool(false);
			User32.Invalidate(W, null, false, true, false, false);
			return Bool(true);
		}

		/// <summary>The window's system menu (made on first use with the standard items); bRevert puts it back and returns 0.</summary>
		public static IntPtr GetSystemMenu(IntPtr hWnd, LongBool bRevert)
		{
			TWindowRecord W = User32.Find(hWnd);
			if (W == null)
				return IntPtr.Zero;
			if (IsTrue(bRevert))
			{
				TMenuRecord M = UserMenus.Find(W.SystemMenu);
				if (M != null)
					UserMenus.Destroy(M);
				W.SystemMenu = IntPtr.Zero;
				return IntPtr.Zero;
			}
			return UserMenus.SystemMenu(W);
		}

		/// <summary>
		/// Shows a popup menu: the owner gets WM_INITMENUPOPUP; nobody sits here to pick an item, so
		/// the menu closes with no choice (0).
		/// </summary>
		public static LongBool TrackPopupMenu(IntPtr hMenu, uint uFlags, int x, int y, int nReserved, IntPtr hWnd, IntPtr prcRect)
		{
			if (UserMenus.Find(hMenu) == null)
				return Bool(false);
			User32.Send(hWnd, User32.WM_INITMENUPOPUP, hMenu, IntPtr.Zero);
			return Bool(false);
		}

		// ---- cursors ----

		/// <summary>A system cursor (hInstance 0, IDC_ARROW and the others); this stand-in has no cursor resources.</summary>
		public static IntPtr LoadCursor(IntPtr hInstance, int lpCursorName)
		{
			IntPtr Result;
			if (hInstance != IntPtr.Zero || lpCursorName < 32512 || lpCursorName > 32651)
			{
				User32.LastError = 1813;
				return IntPtr.Zero;
			}
			if (!UserMenus.SystemCursors.TryGetValue(lpCursorName, out Result))
			{
				Result = UserMenus.NewHandle();
				UserMenus.SystemCursors[lpCursorName] = Result;
			}
			return Result;
		}

		public static IntPtr SetCursor(IntPtr hCursor)
		{
			IntPtr Result = UserMenus.Cursor;
			UserMenus.Cursor = hCursor;
			return Result;
		}

		/// <summary>
		/// Loads an image: system cursors (IMAGE_CURSOR, hInst 0) come from the cursor table; this
		/// stand-in has no image resources, so the rest fails as a missing resource does.
		/// </summary>
		public static IntPtr LoadImage(IntPtr hInst, int name, uint type, int cx, int cy, uint fuLoad)
		{
			if (type == 2 && hInst == IntPtr.Zero)
				return LoadCursor(IntPtr.Zero, name);
			User32.LastError = 1814;
			return IntPtr.Zero;
		}

		public static IntPtr LoadImage(IntPtr hInst, string name, uint type, int cx, int cy, uint fuLoad)
		{
			User32.LastError = 1814;
			return IntPtr.Zero;
		}

		// ---- keyboard layouts ----

		public static IntPtr GetKeyboardLayout(uint idThread)
		{
			return UserMenus.KeyboardLayout;
		}

		/// <summary>The layout of a layout name ("00000409"): its language in both halves of the handle.</summary>
		public static IntPtr LoadKeyboardLayout(string pwszKLID, uint Flags)
		{
			uint Id;
			if (string.IsNullOrEmpty(pwszKLID) || !uint.TryParse(pwszKLID, System.Globalization.NumberStyles.HexNumber, null, out Id))
				return IntPtr.Zero;
			uint Lang = Id & 0xFFFF;
			IntPtr Result = (IntPtr) (int) (Lang | (Lang << 16));
			if ((Flags & 1) != 0)
				UserMenus.KeyboardLayout = Result;
			return Result;
		}

		public static IntPtr ActivateKeyboardLayout(IntPtr hkl, uint Flags)
		{
			IntPtr Result = UserMenus.KeyboardLayout;
			if (hkl != IntPtr.Zero && (long) hkl > 1)
				UserMenus.KeyboardLayout = hkl;
			return Result;
		}

		// ---- message box ----

		/// <summary>Nobody sits at this machine: the box returns its default button (MB_DEFBUTTONn) at once.</summary>
		public static int MessageBox(IntPtr hWnd, string lpText, string lpCaption, uint uType)
		{
			int[][] Buttons =
			{
				new[] { 1 }, new[] { 1, 2 }, new[] { 3, 4, 5 }, new[] { 6, 7, 2 }, new[] { 6, 7 }, new[] { 4, 2 }, new[] { 2, 10, 11 }
			};
			int Kind = (int) (uType & 0xF);
			int[] B = Kind < Buttons.Length ? Buttons[Kind] : Buttons[0];
			int Default = (int) ((uType >> 8) & 0xF);
			return B[global::System.Math.Min(Default, B.Length - 1)];
		}
	}
}
