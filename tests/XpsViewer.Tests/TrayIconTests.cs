/*
 * Checks the tray-icon component by reading back the entries in ShellAPI.TrayIcons and by sending
 * the component's window the messages the shell and the session would send. MakeIcon builds icons
 * told apart only by their width, and IconSize reads that width back from a handle held by a tray
 * entry. Shown finds the entry whose window matches the component's, and Mouse imitates the
 * shell's callback for a mouse action. Each test frees the component before its icons or image
 * lists in a finally block, and it reads the tray again after every change.
 */
using System;
using System.Collections.Generic;
using Elrevia.Delphi;
using Elrevia.Vcl;
using Elrevia.Vcl.Units;
using Xunit;

namespace XpsViewer.Tests
{
    public class TrayIconTests
    {
        private const uint WM_QUERYENDSESSION = 0x11;
        private const uint WM_ENDSESSION = 0x16;
        private const uint WM_KEYDOWN = 0x100;
        private const uint WM_KEYUP = 0x101;
        private const uint WM_TRAYCALLBACK = 0x401;

        /// <summary>A square icon of the given size; the size tells the icons apart in the tray.</summary>
        private static TIcon MakeIcon(int Size)
        {
            // CreateIconIndirect needs a one-bit mask and a colour bitmap of the same size, and
            // fIcon set to 1 asks for an icon, not a cursor. The bitmaps get null bits because
            // only the size is ever checked.
            tagICONINFO Info = new tagICONINFO();
            Info.fIcon = (LongBool) 1;
            Info.hbmMask = Windows.CreateBitmap(Size, Size, 1, 1, IntPtr.Zero);
            Info.hbmColor = Windows.CreateBitmap(Size, Size, 1, 32, IntPtr.Zero);
            TIcon Result = new TIcon();
            Result.Handle = Windows.CreateIconIndirect(ref Info);
            // CreateIconIndirect keeps its own copies of the bitmaps, so these can be deleted here
            // and only the icon handle handed to TIcon is left to free.
            Windows.DeleteObject(Info.hbmMask);
            Windows.DeleteObject(Info.hbmColor);
            return Result;
        }

        private static int IconSize(IntPtr Handle)
        {
            TIcon Icon = new TIcon();
            // The tray's handle is copied, so the temporary TIcon and its Free act only on the
            // copy and the entry's handle stays usable. A 16-pixel icon from MakeIcon reads back
            // as 16.
            Icon.Handle = Windows.CopyIcon(Handle);
            int Result = Icon.Width;
            Icon.Free();
            return Result;
        }

        /// <summary>The tray's entry for the icon, or null when the tray does not show it.</summary>
        private static _NOTIFYICONDATA? Shown(TCustomTrayIcon Tray)
        {
            // The entry is matched by window handle, not by uID. _NOTIFYICONDATA is a struct, so
            // the result is a snapshot that won't show later changes, which is why the tests call
            // Shown again after each change. The result is null when no entry has the window.
            lock (ShellAPI.TrayIcons)
            {
                foreach (_NOTIFYICONDATA Data in ShellAPI.TrayIcons)
                {
                    if (Data.Wnd == Tray.Data.Wnd)
                    {
                        return Data;
                    }
                }
            }
            return null;
        }

        /// <summary>What the shell sends the icon's window when the mouse acts on the icon.</summary>
        private static void Mouse(TCustomTrayIcon Tray, uint Message)
        {
            // The icon's uID goes in wParam and the mouse message in lParam. SendMessage returns
            // only after the window has handled it, so the handlers have already logged by the
            // next line.
            Windows.SendMessage(Tray.Data.Wnd, WM_TRAYCALLBACK, (IntPtr) Tray.Data.uID, (IntPtr) Message);
        }

        [Fact]
        public void ShowAndHide()
        {
            TIcon Small = MakeIcon(16);
            TIcon Large = MakeIcon(32);
            TCustomTrayIcon Tray = new TCustomTrayIcon(null);
            try
            {
                Tray.Icon = Small;
                Tray.Hint = "Viewer";
                Assert.Null(Shown(Tray));
                Tray.Visible = true;
                _NOTIFYICONDATA Data = Shown(Tray).Value;
                Assert.Equal("Viewer", Data.szTip);
                Assert.Equal(16, IconSize(Data.hIcon));
                Assert.Equal(WM_TRAYCALLBACK, Data.uCallbackMessage);

                // While the icon is visible, changes to Hint and Icon rewrite the existing entry,
                // so the new tip and the 32-pixel icon show without hiding and showing again.
                Tray.Hint = "Pages";
                Tray.Icon = Large;
                Data = Shown(Tray).Value;
                Assert.Equal("Pages", Data.szTip);
                Assert.Equal(32, IconSize(Data.hIcon));

                // No hint: the icon comes back without a tip.
                Tray.Hint = "";
                // The entry is re-added with an empty hint, and this leaves NIF_TIP out of uFlags
                // rather than sending an empty tip.
                Tray.Visible = false;
                Assert.Null(Shown(Tray));
                Tray.Visible = true;
                Data = Shown(Tray).Value;
                Assert.Equal(0u, Data.uFlags & ShellAPI.NIF_TIP);
                Assert.True(string.IsNullOrEmpty(Data.szTip));
                Assert.Equal(32, IconSize(Data.hIcon));

                // Removed behind its back, the icon cannot be removed again.
                Tray.Refresh(2);
                // Both failures come as EOutOfResources and are told apart only by the message:
                // the remove error when hiding, the create error when showing.
                EOutOfResources Error = Assert.Throws<EOutOfResources>(() => Tray.Visible = false);
                Assert.Equal(Consts.STrayIconRemoveError, Error.Message);
                // Already there, it cannot be added again.
                Tray.Refresh(0);
                Error = Assert.Throws<EOutOfResources>(() => Tray.Visible = true);
                Assert.Equal(Consts.STrayIconCreateError, Error.Message);
            }
            finally
            {
                Tray.Free();
                Small.Free();
                Large.Free();
            }
            Assert.Null(Shown(Tray));
        }

        [Fact]
        public void BalloonHint()
        {
            TIcon Small = MakeIcon(16);
            TCustomTrayIcon Tray = new TCustomTrayIcon(null);
            try
            {
                Tray.Icon = Small;
                Tray.Visible = true;
                Tray.BalloonTitle = "Printing";
                Tray.BalloonHint = "Page 3 of 9 done";
                Tray.BalloonFlags = TBalloonFlags.bfWarning;
                Tray.BalloonTimeout = 5000;
                Assert.True(string.IsNullOrEmpty(Shown(Tray).Value.szInfo));
                Tray.ShowBalloonHint();
                _NOTIFYICONDATA Data = Shown(Tray).Value;
                Assert.Equal("Printing", Data.szInfoTitle);
                Assert.Equal("Page 3 of 9 done", Data.szInfo);
                // bfWarning reaches the tray as 2 in dwInfoFlags, and the 5000 ms timeout arrives
                // unchanged in uTimeout.
                Assert.Equal(2u, Data.dwInfoFlags);
                Assert.Equal(5000u, Data.uTimeout);
                Assert.NotEqual(0u, Tray.Data.uFlags & ShellAPI.NIF_INFO);
                // The shell reports the balloon shown, then timed out.
                Forms.Application.ProcessMessages();
                // Pumping the queue delivers the shell's reports, after which NIF_INFO is gone
                // from the component's own Data.
                Assert.Equal(0u, Tray.Data.uFlags & ShellAPI.NIF_INFO);
            }
            finally
            {
                Tray.Free();
                Small.Free();
            }
        }

        [Fact]
        public void MouseEventsAndPopupMenu()
        {
            // The image list owns the component only so that the menu's PopupComponent can be
            // compared with that owner at the end.
            TImageList Owner = new TImageList(null);
            TCustomTrayIcon Tray = new TCustomTrayIcon(Owner);
            TPopupMenu Menu = new TPopupMenu(null);
            List<string> Log = new List<string>();
            try
            {
                Tray.OnMouseMove += (Sender, Shift, X, Y) => Log.Add($"move {Shift} {X},{Y}");
                Tray.OnMouseDown += (Sender, Button, Shift, X, Y) => Log.Add($"down {Button} {Shift} {X},{Y}");
                Tray.OnMouseUp += (Sender, Button, Shift, X, Y) => Log.Add($"up {Button} {Shift} {X},{Y}");
                Tray.OnClick += Sender => Log.Add("click");
                Tray.OnDblClick += Sender => Log.Add("dblclick");
                Menu.OnPopup += Sender => Log.Add("popup");
                Tray.PopupMenu = Menu;
                Tray.Visible = true;
                // The cursor is placed before any message. Every logged event reports 30,40
                // although the callbacks carry no coordinates, so the position comes from the
                // cursor.
                Windows.SetCursorPos(30, 40);

                // Shift held for the left button.
                Windows.PostMessage(Tray.Data.Wnd, WM_KEYDOWN, (IntPtr) 0x10, IntPtr.Zero);
                // The posted Shift key-down is handled before the mouse messages, and the matching
                // key-up is handled before the right-button ones, so only the left-button events
                // carry ssShift.
                Forms.Application.ProcessMessages();
                Mouse(Tray, 0x200);
                Mouse(Tray, 0x201);
                Mouse(Tray, 0x202);
                Mouse(Tray, 0x203);
                Windows.PostMessage(Tray.Data.Wnd, WM_KEYUP, (IntPtr) 0x10, IntPtr.Zero);
                Forms.Application.ProcessMessages();
                Mouse(Tray, 0x204);
                Mouse(Tray, 0x205);

                // The click is logged between the left down and up, and the popup comes after the
                // right button's up, with no click for the right button.
                Assert.Equal(new[]
                {
                    "move ssShift 30,40",
                    "down mbLeft ssShift, ssLeft 30,40",
                    "click",
                    "up mbLeft ssShift, ssLeft 30,40",
                    "dblclick",
                    "down mbRight ssRight 30,40",
                    "up mbRight ssRight 30,40",
                    "popup"
                }, Log);
                // The menu is placed at the cursor and ends with AutoPopup off. It names the
                // tray's owner, not the tray, as the component it popped up for.
                Assert.Equal(new TPoint(30, 40), Menu.PopupPoint);
                Assert.False(Menu.AutoPopup);
                Assert.Same(Owner, Menu.PopupComponent);
            }
            finally
            {
                Tray.Free();
                Menu.Free();
                Owner.Free();
            }
        }

        [Fact]
        public void AnimationWalksTheIcons()
        {
            TImageList Icons = new TImageList(null);
            TCustomTrayIcon Tray = new TCustomTrayIcon(null);
            List<int> Frames = new List<int>();
            try
            {
                // Three icons sit at indexes 0, 1 and 2 and are 16, 24 and 32 pixels wide, so the
                // width shown identifies the frame.
                foreach (int Size in new[] { 16, 24, 32 })
                {
                    TIcon Icon = MakeIcon(Size);
                    Icons.AddIcon(Icon);
                    Icon.Free();
                }
                Tray.Icons = Icons;
                Tray.AnimateInterval = 20;
                Tray.OnAnimate += Sender => Frames.Add(Tray.IconIndex);
                Tray.Animate = true;
                Tray.Visible = true;
                Assert.Equal(16, IconSize(Shown(Tray).Value.hIcon));

                // Messages are pumped until four ticks are recorded or ten seconds pass. At a 20
                // ms interval four ticks take about 80 ms, and the deadline keeps a stalled timer
                // from hanging the test.
                DateTime Until = DateTime.Now.AddSeconds(10);
                while (Frames.Count < 4 && DateTime.Now < Until)
                {
                    Forms.Application.HandleMessage();
                }
                Tray.Animate = false;

                // The ticks report 0, 1, 2, 0 and leave IconIndex at 1. So each tick reports the
                // current index and then steps on, wrapping from 2 to 0, and the tray shows index
                // 1's 24-pixel icon.
                Assert.Equal(new[] { 0, 1, 2, 0 }, Frames);
                Assert.Equal(1, Tray.IconIndex);
                Assert.Equal(24, IconSize(Shown(Tray).Value.hIcon));
            }
            finally
            {
                Tray.Free();
                Icons.Free();
            }
        }

        [Fact]
        public void SessionEndAndTaskbarRestart()
        {
            TIcon Small = MakeIcon(16);
            TCustomTrayIcon Tray = new TCustomTrayIcon(null);
            try
            {
                Tray.Icon = Small;
                Tray.Visible = true;
                IntPtr Wnd = Tray.Data.Wnd;
                // WM_QUERYENDSESSION is answered with 1, which allows the session to end.
                Assert.Equal((IntPtr) 1, Windows.SendMessage(Wnd, WM_QUERYENDSESSION, IntPtr.Zero, IntPtr.Zero));
                // WM_ENDSESSION with wParam 0 leaves the entry in place; only wParam 1 removes it.
                Windows.SendMessage(Wnd, WM_ENDSESSION, IntPtr.Zero, IntPtr.Zero);
                Assert.NotNull(Shown(Tray));
                Windows.SendMessage(Wnd, WM_ENDSESSION, (IntPtr) 1, IntPtr.Zero);
                Assert.Null(Shown(Tray));

                // The new taskbar's broadcast puts the visible icon back, and no hidden one.
                Windows.SendMessage(Wnd, Forms.RM_TaskbarCreated, IntPtr.Zero, IntPtr.Zero);
                Assert.Equal(16, IconSize(Shown(Tray).Value.hIcon));
                Tray.Visible = false;
                Windows.SendMessage(Wnd, Forms.RM_TaskbarCreated, IntPtr.Zero, IntPtr.Zero);
                Assert.Null(Shown(Tray));
            }
            finally
            {
                Tray.Free();
                Small.Free();
            }
        }
    }
}
