// Stand-in for the Windows system libraries (comdlg32's find dialog): managed code under the names
// and signatures the library calls. FindText creates the modeless find dialog as a window of its
// own class with an edit holding the text to find, calls the hook with WM_INITDIALOG, and tells
// the owner about Find Next and the dialog's end with the registered FINDMSGSTRING message, as
// Windows does. Texts in the FINDREPLACE buffers use the platform's default character size, as
// the callers read them back (Marshal.PtrToStringAuto).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.CommDlg")]
	public sealed class CommDlg
	{
		public const string FINDMSGSTRING = "commdlg_FindReplace";
		public const uint FR_DOWN = 0x1;
		public const uint FR_WHOLEWORD = 0x2;
		public const uint FR_MATCHCASE = 0x4;
		public const uint FR_FINDNEXT = 0x8;
		public const uint FR_REPLACE = 0x10;
		public const uint FR_REPLACEALL = 0x20;
		public const uint FR_DIALOGTERM = 0x40;
		public const uint FR_ENABLEHOOK = 0x100;
		/// <summary>The dialog's edit control of the text to find (edt1).</summary>
		public const int edt1 = 0x480;

		private const uint WM_DESTROY = 0x0002;
		private const uint WM_CLOSE = 0x0010;
		private const uint WM_NCDESTROY = 0x0082;
		private const uint WM_INITDIALOG = 0x0110;
		private const uint WM_COMMAND = 0x0111;
		private const int IDOK = 1;
		private const int IDCANCEL = 2;
		private const uint WS_POPUP = 0x80000000;
		private const uint WS_CHILD = 0x40000000;
		private const uint WS_VISIBLE = 0x10000000;
		private const uint WS_CAPTION = 0x00C00000;
		private const uint WS_SYSMENU = 0x00080000;
		private const uint WS_TABSTOP = 0x00010000;
		private const uint DS_MODALFRAME = 0x80;
		private const uint WS_EX_DLGMODALFRAME = 0x1;
		private const string DialogClassName = "CommDlgFindText";
		private const string EditClassName = "Edit";
		private const int DialogWidth = 351;
		private const int DialogHeight = 125;

		/// <summary>One open find dialog: its FINDREPLACE block, hook and edit.</summary>
		private sealed class TFindState
		{
			public IntPtr Block;
			public IntPtr Owner;
			public IntPtr Edit;
			public TFNCommDlgHook Hook;
			// The hook sees the dialog's messages once it has had WM_INITDIALOG.
			public bool Initialized;
		}

		private static readonly Dictionary<IntPtr, TFindState> FDialogs = new Dictionary<IntPtr, TFindState>();
		private static readonly TFNWndProc FDialogProc = DialogProc;
		private static readonly TFNWndProc FEditProc = Windows.DefWindowProc;

		static CommDlg()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Windows).TypeHandle);
		}

		private static void RegisterClasses()
		{
			RegisterClass(DialogClassName, FDialogProc);
			RegisterClass(EditClassName, FEditProc);
		}

		/// <summary>Registers the window class unless it is registered already.</summary>
		private static void RegisterClass(string ClassName, TFNWndProc WndProc)
		{
			TWndClassInfo Info;
			if ((int) Windows.GetClassInfo(IntPtr.Zero, ClassName, out Info) == 0)
			{
				tagWNDCLASS C = new tagWNDCLASS();
				C.lpfnWndProc = Marshal.GetFunctionPointerForDelegate(WndProc);
				C.lpszClassName = ClassName;
				Windows.RegisterClass(ref C);
			}
		}

		private static tagFINDREPLACE ReadBlock(IntPtr Block)
		{
			tagFINDREPLACE Result = (tagFINDREPLACE) Marshal.PtrToStructure(Block, typeof(tagFINDREPLACE));
			return Result;
		}

		private static void WriteFlags(IntPtr Block, uint Flags)
		{
			Marshal.WriteInt32(Block, (int) Marshal.OffsetOf(typeof(tagFINDREPLACE), "Flags"), unchecked((int) Flags));
		}

		/// <summary>Copies Text into the buffer of Size bytes, cut to fit with its terminating zero.</summary>
		private static void WriteText(IntPtr Buffer, int Size, string Text)
		{
			int CharSize = Marshal.SystemDefaultCharSize;
			byte[] Bytes = CharSize == 2 ? Encoding.Unicode.GetBytes(Text) : Encoding.UTF8.GetBytes(Text);
			int Count = Math.Max(0, Math.Min(Bytes.Length, Size - CharSize));
			Count -= Count % CharSize;
			Marshal.Copy(Bytes, 0, Buffer, Count);
			for (int I = 0; I < CharSize && Count + I < Size; I++)
			{
				Marshal.WriteByte(Buffer, Count + I, 0);
			}
		}

		private static string GetText(IntPtr Wnd)
		{
			StringBuilder S = new StringBuilder(Windows.GetWindowTextLength(Wnd) + 1);
			Windows.GetWindowText(Wnd, S, S.Capacity);
			return S.ToString();
		}

		/// <summary>
		/// Opens the modeless find dialog that lpfr (a FINDREPLACE block in unmanaged memory)
		/// describes and returns its window; zero when the block can't be used: no owner window, or
		/// no buffer for the text.
		/// </summary>
		[return: THandle]
		public static IntPtr FindText(IntPtr lpfr)
		{
			if (lpfr == IntPtr.Zero)
			{
				return IntPtr.Zero;
			}
			tagFINDREPLACE FR = ReadBlock(lpfr);
			if ((int) Windows.IsWindow(FR.hwndOwner) == 0 || FR.lpstrFindWhat == IntPtr.Zero || FR.wFindWhatLen == 0)
			{
				return IntPtr.Zero;
			}
			RegisterClasses();
			TRect Owner;
			Windows.GetWindowRect(FR.hwndOwner, out Owner);
			int X = Math.Max(0, (Owner.Left + Owner.Right - DialogWidth) / 2);
			int Y = Math.Max(0, (Owner.Top + Owner.Bottom - DialogHeight) / 2);
			IntPtr Result = Windows.CreateWindowEx(WS_EX_DLGMODALFRAME, DialogClassName, "Find", WS_POPUP | WS_CAPTION | WS_SYSMENU | DS_MODALFRAME, X, Y, DialogWidth, DialogHeight, FR.hwndOwner, IntPtr.Zero, FR.hInstance, IntPtr.Zero);
			if (Result == IntPtr.Zero)
			{
				return IntPtr.Zero;
			}
			TFindState State = new TFindState();
			State.Block = lpfr;
			State.Owner = FR.hwndOwner;
			State.Hook = (FR.Flags & FR_ENABLEHOOK) != 0 ? FR.lpfnHook : null;
			lock (FDialogs)
			{
				FDialogs[Result] = State;
			}
			State.Edit = Windows.CreateWindowEx(0, EditClassName, Marshal.PtrToStringAuto(FR.lpstrFindWhat) ?? "", WS_CHILD | WS_VISIBLE | WS_TABSTOP, 69, 11, 166, 20, Result, (IntPtr) edt1, FR.hInstance, IntPtr.Zero);
			IntPtr SetFocus = (IntPtr) 1;
			if (State.Hook != null)
			{
				SetFocus = State.Hook(Result, WM_INITDIALOG, State.Edit, lpfr);
			}
			State.Initialized = true;
			// The hook may have ended the dialog already.
			if ((int) Windows.IsWindow(Result) != 0)
			{
				Windows.ShowWindow(Result, 5);
				if (SetFocus != IntPtr.Zero)
				{
					Windows.SetFocus(State.Edit);
				}
			}
			return Result;
		}

		/// <summary>The find dialog's own window procedure: the hook first, then Find Next and Cancel as Windows handles them.</summary>
		private static IntPtr DialogProc(IntPtr Wnd, uint Msg, IntPtr WParam, IntPtr LParam)
		{
			TFindState State;
			lock (FDialogs)
			{
				FDialogs.TryGetValue(Wnd, out State);
			}
			if (State == null)
			{
				return Windows.DefWindowProc(Wnd, Msg, WParam, LParam);
			}
			if (State.Hook != null && State.Initialized && Msg != WM_NCDESTROY && State.Hook(Wnd, Msg, WParam, LParam) != IntPtr.Zero)
			{
				return IntPtr.Zero;
			}
			switch (Msg)
			{
				case WM_COMMAND:
					switch ((int) ((long) WParam & 0xFFFF))
					{
						case IDOK:
							FindNext(Wnd, State);
							return IntPtr.Zero;
						case IDCANCEL:
							Terminate(Wnd, State);
							return IntPtr.Zero;
					}
					break;
				case WM_CLOSE:
					Terminate(Wnd, State);
					return IntPtr.Zero;
				case WM_DESTROY:
					lock (FDialogs)
					{
						FDialogs.Remove(Wnd);
					}
					break;
			}
			return Windows.DefWindowProc(Wnd, Msg, WParam, LParam);
		}

		/// <summary>Find Next: the edit's text goes to the buffer and FR_FINDNEXT to the flags, then the owner is told.</summary>
		private static void FindNext(IntPtr Wnd, TFindState State)
		{
			tagFINDREPLACE FR = ReadBlock(State.Block);
			WriteText(FR.lpstrFindWhat, FR.wFindWhatLen, GetText(State.Edit));
			WriteFlags(State.Block, (FR.Flags & ~(FR_FINDNEXT | FR_REPLACE | FR_REPLACEALL | FR_DIALOGTERM)) | FR_FINDNEXT);
			Windows.SendMessage(State.Owner, Windows.RegisterWindowMessage(FINDMSGSTRING), IntPtr.Zero, State.Block);
		}

		/// <summary>Cancel or close: the owner is told with FR_DIALOGTERM and the dialog is destroyed.</summary>
		private static void Terminate(IntPtr Wnd, TFindState State)
		{
			tagFINDREPLACE FR = ReadBlock(State.Block);
			WriteFlags(State.Block, (FR.Flags & ~(FR_FINDNEXT | FR_REPLACE | FR_REPLACEALL)) | FR_DIALOGTERM);
			Windows.SendMessage(State.Owner, Windows.RegisterWindowMessage(FINDMSGSTRING), IntPtr.Zero, State.Block);
			Windows.DestroyWindow(Wnd);
		}
	}
}

namespace Elrevia.Vcl
{
	/// <summary>A hook procedure of a common dialog: a nonzero answer means the hook handled the message.</summary>
	public delegate IntPtr TFNCommDlgHook([THandle] IntPtr Wnd, uint Msg, [THandle] IntPtr WParam, [THandle] IntPtr LParam);

	/// <summary>
	/// What FindText needs, in unmanaged memory: the owner that gets the find message, the FR_
	/// flags, the buffers (their sizes in bytes) and the hook used with FR_ENABLEHOOK.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct tagFINDREPLACE
	{
		public uint lStructSize;
		public IntPtr hwndOwner;
		public IntPtr hInstance;
		public uint Flags;
		public IntPtr lpstrFindWhat;
		public IntPtr lpstrReplaceWith;
		public ushort wFindWhatLen;
		public ushort wReplaceWithLen;
		public IntPtr lCustData;
		public TFNCommDlgHook lpfnHook;
		public IntPtr lpTemplateName;
	}
}
