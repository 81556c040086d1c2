/*
 * Drives a find dialog through its whole life with raw window calls. Execute opens a modeless
 * dialog at the set Position and fills its first child edit with FindText. A command message with
 * id 1 plays the part of Find Next and must reach OnFind with the typed text and frFindNext added
 * to Options. Both CloseDialog followed by a message-loop pass, and Dispose on an open dialog,
 * must destroy the window, clear FResources and restore the owner's window long at index -4.
 */
using System;
using System.Text;
using Elrevia.Delphi;
using Elrevia.Vcl;
using Elrevia.Vcl.Units;
using Xunit;

namespace XpsViewer.Tests
{
    public class FindDialogTests
    {
        private const uint WM_COMMAND = 0x0111;

        private static string TextOf(IntPtr Wnd)
        {
            StringBuilder S = new StringBuilder(256);
            Windows.GetWindowText(Wnd, S, S.Capacity);
            return S.ToString();
        }

        [Fact]
        public void FindNextReachesOnFindAndClosingFreesTheDialog()
        {
            TFindDialog F = new TFindDialog(null);
            F.FindText = "needle";
            F.Options = TFindOptions.frDown | TFindOptions.frMatchCase;
            F.Position = new TPoint(120, 80);
            string Found = null;
            F.OnFind += S => Found = F.FindText + " " + F.Options;
            IntPtr Owner = Forms.Application.Handle;
            // Read before the first Execute so the later checks can show the owner's value is put
            // back after each way of closing.
            IntPtr OwnerProc = Windows.GetWindowLong(Owner, -4);

            Assert.True(F.Execute());
            IntPtr Dialog = F.FResources.FFindHandle;
            TRect R;
            Windows.GetWindowRect(Dialog, out R);
            Assert.Equal(120, R.Left);
            Assert.Equal(80, R.Top);
            // GW_CHILD: the edit of the text to find.
            IntPtr Edit = Windows.GetWindow(Dialog, 5);
            Assert.Equal("needle", TextOf(Edit));

            // The user types and presses Find Next.
            Windows.SetWindowText(Edit, "haystack");
            // OnFind runs inside this SendMessage, so Found is already set when the next line
            // checks it.
            Windows.SendMessage(Dialog, WM_COMMAND, (IntPtr) 1, IntPtr.Zero);
            Assert.Equal("haystack frDown, frFindNext, frMatchCase", Found);

            // CloseDialog posts the close; the loop carries it out.
            F.CloseDialog();
            Forms.Application.ProcessMessages();
            Assert.Equal(0, (int) Windows.IsWindow(Dialog));
            Assert.Null(F.FResources);
            Assert.Equal(OwnerProc, Windows.GetWindowLong(Owner, -4));
            Assert.Equal("haystack", F.FindText);

            // Freed while open, it closes the dialog first.
            Assert.True(F.Execute());
            Dialog = F.FResources.FFindHandle;
            Assert.Equal("haystack", TextOf(Windows.GetWindow(Dialog, 5)));
            // The dialog is still open here, so Dispose itself must close it and restore the
            // owner's value with no message-loop pass.
            F.Dispose();
            Assert.Equal(0, (int) Windows.IsWindow(Dialog));
            Assert.Null(F.FResources);
            Assert.Equal(OwnerProc, Windows.GetWindowLong(Owner, -4));
        }
    }
}
