/*
 * Wraps the system's modeless Find dialog. Execute builds a FINDREPLACE block and text buffers in
 * unmanaged memory, hooks the owner window and opens the dialog through LaunchDialog. While the
 * dialog is open, the owner receives the registered find message, and MessageHook turns it into
 * updates of FindText, ReplaceText and Options and calls of Find or Replace. FindReplaceDialogHook
 * places the window at Left and Top and subclasses it with FindReplaceWndProc, which frees the
 * block, the buffers and the TFindDlgResources on WM_NCDESTROY. TFindDlgResources is the state
 * both sides share: a null FResources or a zero FFindHandle means no dialog is open, and Dispose
 * frees whatever is still held.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	[TUnitName("Elrevia.Vcl.Dialogs")]
	public class TFindDialog : TCommonDialog
	{
		internal TFindOptions FOptions;
		internal TPoint FPosition;
		internal TNotifyEvent FOnFind;
		internal TNotifyEvent FOnReplace;
		internal TFindDlgResources FResources;
		/// <summary>
		/// The window procedure the dialog had before FindReplaceDialogHook subclassed it; every
		/// message FindReplaceWndProc does not finish itself is passed on to it.
		/// </summary>
		internal IntPtr FOldWindowLong;
		internal string FFindText;
		internal string FReplaceText;
		internal TFNCommDlgHook FFRDH;
		internal TFNWndProc FFRWP;
		static uint FFindMsg;
		static TFindDialog()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Dialogs).TypeHandle);
			// The system returns the same number for the same string, so every instance compares
			// against one shared message id in MessageHook.
			FFindMsg = Elrevia.Vcl.Units.Windows.RegisterWindowMessage(Elrevia.Vcl.Units.CommDlg.FINDMSGSTRING);
		}
		internal string GetFindText()
		{
			string Result = FFindText;
			return Result;
		}
		internal int GetLeft()
		{
			int Result = Position.X;
			return Result;
		}
		internal TPoint GetPosition()
		{
			TPoint Result = FPosition;
			// While the dialog window exists, its live screen rectangle wins over FPosition, so a
			// dialog the user dragged reports where it is now.
			if ((FResources != null) && (FResources.FFindHandle != IntPtr.Zero))
			{
				TRect R;
				Elrevia.Vcl.Units.Windows.GetWindowRect(FResources.FFindHandle, out R);
				Result = R.TopLeft;
			}
			return Result;
		}
		internal string GetReplaceText()
		{
			string Result = FReplaceText;
			return Result;
		}
		internal int GetTop()
		{
			int Result = Position.Y;
			return Result;
		}
		internal void SetFindText([In] string Value)
		{
			FFindText = Value;
		}
		internal void SetLeft(int Value)
		{
			// Top reads the live position, so changing only the left edge keeps the window's
			// current top; for example, a dialog dragged to (300, 200) and given Left = 50 goes to
			// (50, 200).
			SetPosition(Elrevia.Vcl.Units.Types.Point(Value, Top));
		}
		internal void SetPosition([In] TPoint Value)
		{
			// Unchanged values skip the call, and a closed dialog only stores the point, which
			// FindReplaceDialogHook applies when the window is next created.
			if ((FPosition.X != Value.X) || (FPosition.Y != Value.Y))
			{
				FPosition = Value;
				if ((FResources != null) && (FResources.FFindHandle != IntPtr.Zero))
				{
					// Flags 1|4|16 are SWP_NOSIZE, SWP_NOZORDER and SWP_NOACTIVATE: the window
					// moves without resizing, reordering or taking focus.
					Elrevia.Vcl.Units.Windows.SetWindowPos(FResources.FFindHandle, IntPtr.Zero, Value.X, Value.Y, 0, 0, 1 | 4 | 16);
				}
			}
		}
		internal void SetReplaceText([In] string Value)
		{
			FReplaceText = Value;
		}
		internal void SetTop(int Value)
		{
			SetPosition(Elrevia.Vcl.Units.Types.Point(Left, Value));
		}
		internal string ReplaceText
		{
			get
			{
				string Result = GetReplaceText();
				return Result;
			}
			[param: In]
			set
			{
				SetReplaceText(value);
			}
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		internal TNotifyEvent get_OnReplace()
		{
			TNotifyEvent Result = FOnReplace;
			return Result;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		internal void set_OnReplace(TNotifyEvent Value)
		{
			FOnReplace = Value;
		}
		/// <summary>
		/// The event holds one handler: adding replaces any earlier one, and removing clears it
		/// only when the same delegate is passed.
		/// </summary>
		[Browsable(false)]
		internal event TNotifyEvent OnReplace
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				set_OnReplace(value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if (FOnReplace == value)
				{
					set_OnReplace(null);
				}
			}
		}
		/// <summary>
		/// Called from MessageHook after FindText, ReplaceText and Options have been refreshed from
		/// the dialog, so a handler reads the user's current entries.
		/// </summary>
		protected internal virtual void Find()
		{
			if (FOnFind != null)
			{
				FOnFind(this);
			}
		}
		protected internal virtual void Replace()
		{
			if (FOnReplace != null)
			{
				FOnReplace(this);
			}
		}
		/// <summary>
		/// The system's FindText returns the new window's handle, which is kept in FResources so
		/// later calls can reach the open dialog. A nonzero handle gives -1, the LongBool true, and
		/// a missing FResources gives false.
		/// </summary>
		protected internal override LongBool LaunchDialog(IntPtr DialogData)
		{
			LongBool Result;
			if (FResources != null)
			{
				FResources.FFindHandle = Elrevia.Vcl.Units.CommDlg.FindText(DialogData);
				Result = (LongBool)(-((FResources.FFindHandle != IntPtr.Zero) ? 1 : 0));
			} else
			{
				Result = (LongBool)0;
			}
			return Result;
		}
		/// <summary>
		/// Opens the modeless dialog owned by ParentWnd, or brings the open one to the front. The
		/// FINDREPLACE block gets the options, FFRDH as its hook and buffers of FindBufferLength
		/// characters holding FindText and ReplaceText; the owner's window procedure is hooked so
		/// the dialog's find message reaches MessageHook.
		/// </summary>
		public override bool Execute([THandle] IntPtr ParentWnd)
		{
			bool Result;
			if ((FResources != null) && (FResources.FFindHandle != IntPtr.Zero))
			{
				// A second Execute while the dialog is open only brings the window to the top
				// (SWP_NOSIZE|SWP_NOMOVE with a zero insert-after handle) and reports success.
				Elrevia.Vcl.Units.Windows.SetWindowPos(FResources.FFindHandle, IntPtr.Zero, 0, 0, 0, 0, 1 | 2);
				Result = true;
			} else
			{
				tagFINDREPLACE FindReplace = new tagFINDREPLACE();
				// Worked size with 2-byte characters: 256 * 2 = 512 bytes per buffer, of which at
				// most 510 hold text, so a longer FindText is cut to 255 characters.
				int BufferSize = FindBufferLength * Marshal.SystemDefaultCharSize;
				FResources = new TFindDlgResources();
				FindReplace.lStructSize = (uint)Marshal.SizeOf(typeof(tagFINDREPLACE));
				FindReplace.hwndOwner = ParentWnd;
				FindReplace.hInstance = Elrevia.Vcl.Units.WinUtils.HInstance();
				// FR_ENABLEHOOK makes the system call lpfnHook; without it FindReplaceDialogHook
				// would never position or subclass the window.
				FindReplace.Flags = Elrevia.Vcl.Units.Dialogs.FindOptionsToFlags(FOptions) | Elrevia.Vcl.Units.CommDlg.FR_ENABLEHOOK;
				FindReplace.lpstrFindWhat = AllocFindBuffer(FFindText, BufferSize);
				FindReplace.wFindWhatLen = (ushort)BufferSize;
				FindReplace.lpstrReplaceWith = AllocFindBuffer(FReplaceText, BufferSize);
				FindReplace.wReplaceWithLen = (ushort)BufferSize;
				FindReplace.lpfnHook = FFRDH;
				// The block lives in unmanaged memory because the modeless dialog keeps using it
				// after Execute returns. Its address is also what MessageHook matches against
				// LParam.
				FResources.FFindReplacePtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(tagFINDREPLACE)));
				Marshal.StructureToPtr(FindReplace, FResources.FFindReplacePtr, false);
				HookOwner(ParentWnd);
				// The resources take over the object instance so that FindReplaceWndProc or
				// Dispose can free it together with the block.
				FResources.FObjectInstance = FObjectInstance;
				Result = LaunchDialog(FResources.FFindReplacePtr);
				if (!Result)
				{
					// Nothing was opened: the owner and the memory are given back at once.
					UnhookOwner();
					Elrevia.Vcl.Units.WinUtils.FreeObjectInstance(FResources.FObjectInstance);
					FObjectInstance = null;
					Marshal.FreeHGlobal(FindReplace.lpstrFindWhat);
					Marshal.FreeHGlobal(FindReplace.lpstrReplaceWith);
					Marshal.FreeHGlobal(FResources.FFindReplacePtr);
					FResources = null;
				}
			}
			return Result;
		}
		/// <summary>The length of the find and replace buffers in characters, the terminating zero included.</summary>
		internal const int FindBufferLength = 256;
		/// <summary>A zeroed buffer of Size bytes holding S in the platform's characters, cut to leave room for the terminating zero.</summary>
		internal static IntPtr AllocFindBuffer(string S, int Size)
		{
			IntPtr Result = Marshal.AllocHGlobal(Size);
			byte[] Bytes = new byte[Size];
			byte[] Text = (Marshal.SystemDefaultCharSize == 2) ? System.Text.Encoding.Unicode.GetBytes(S ?? "") : System.Text.Encoding.Default.GetBytes(S ?? "");
			Array.Copy(Text, Bytes, Math.Min(Text.Length, Size - Marshal.SystemDefaultCharSize));
			Marshal.Copy(Bytes, 0, Result, Size);
			return Result;
		}
		/// <summary>
		/// The owner's messages: the registered find message about this dialog's block copies the
		/// dialog's text and options into FindText, ReplaceText and Options, then Find Next fires
		/// Find and the replace buttons Replace; at the dialog's end the owner is unhooked.
		/// </summary>
		protected override bool MessageHook(ref TMessage Message)
		{
			bool Result = false;
			// Only this dialog's block is handled; find messages for other dialogs and all other
			// messages return false and get the owner's normal processing.
			if (((uint)Message.Msg == FFindMsg) && (FResources != null) && (Message.LParam == FResources.FFindReplacePtr))
			{
				tagFINDREPLACE FindReplace = (tagFINDREPLACE)Marshal.PtrToStructure(FResources.FFindReplacePtr, typeof(tagFINDREPLACE));
				FFindText = Marshal.PtrToStringAuto(FindReplace.lpstrFindWhat);
				FReplaceText = Marshal.PtrToStringAuto(FindReplace.lpstrReplaceWith);
				FOptions = Elrevia.Vcl.Units.Dialogs.FlagsToFindOptions(FindReplace.Flags);
				// The flags are tested in this order, so a message with FR_FINDNEXT set goes only
				// to Find even if a replace flag is also set.
				if ((FindReplace.Flags & Elrevia.Vcl.Units.CommDlg.FR_FINDNEXT) != 0)
				{
					Find();
				} else if ((FindReplace.Flags & (Elrevia.Vcl.Units.CommDlg.FR_REPLACE | Elrevia.Vcl.Units.CommDlg.FR_REPLACEALL)) != 0)
				{
					Replace();
				} else if ((FindReplace.Flags & Elrevia.Vcl.Units.CommDlg.FR_DIALOGTERM) != 0)
				{
					UnhookOwner();
				}
				Message.Result = IntPtr.Zero;
				Result = true;
			}
			return Result;
		}
		public TFindDialog(Component AOwner) : base(AOwner)
		{
			// A position of (-1, -1) tells FindReplaceDialogHook not to move the window, so it
			// keeps the place the system gives it.
			FOptions = TFindOptions.frDown;
			FPosition.X = -1;
			FPosition.Y = -1;
			FFindText = "";
			FReplaceText = "";
			// The hook and the window procedure are held as delegate fields so they stay reachable
			// for as long as native code may call them.
			FFRDH = FindReplaceDialogHook;
			FFRWP = FindReplaceWndProc;
		}
		public override void Dispose()
		{
			if (!Disposed_)
			{
				// WM_CLOSE (0x10) is sent synchronously so the window is gone before its buffers
				// are freed below. Its WM_NCDESTROY has usually freed them and FResources already.
				if ((FResources != null) && (FResources.FFindHandle != IntPtr.Zero))
				{
					Elrevia.Vcl.Units.Windows.SendMessage(FResources.FFindHandle, 0x10U, IntPtr.Zero, IntPtr.Zero);
					if (FResources != null)
					{
						FResources.FFindHandle = IntPtr.Zero;
					}
				}
				// Whatever WM_NCDESTROY did not free is freed here: both text buffers read from
				// the stored block, then the block itself and the object instance.
				if (FResources != null)
				{
					tagFINDREPLACE FindReplace;
					if (FResources.FFindReplacePtr != IntPtr.Zero)
					{
						FindReplace = (tagFINDREPLACE)Marshal.PtrToStructure(FResources.FFindReplacePtr, typeof(tagFINDREPLACE));
						if (FindReplace.lpstrFindWhat != IntPtr.Zero)
						{
							Marshal.FreeHGlobal(FindReplace.lpstrFindWhat);
						}
						if (FindReplace.lpstrReplaceWith != IntPtr.Zero)
						{
							Marshal.FreeHGlobal(FindReplace.lpstrReplaceWith);
						}
						Marshal.FreeHGlobal(FResources.FFindReplacePtr);
						FResources.FFindReplacePtr = IntPtr.Zero;
					}
					if (FResources.FObjectInstance != null)
					{
						Elrevia.Vcl.Units.WinUtils.FreeObjectInstance(FResources.FObjectInstance);
						FResources.FObjectInstance = null;
						FObjectInstance = null;
					}
					GC.SuppressFinalize(FResources);
					object Resources = FResources;
					// FreeAndNil takes an object by ref, so a local is passed and its final value
					// is assigned back to FResources.
					Elrevia.Vcl.Units.SysUtils.FreeAndNil(ref Resources);
					FResources = Resources as TFindDlgResources;
				}
				base.Dispose();
				Disposed_ = true;
			}
		}
		public void CloseDialog()
		{
			if ((FResources != null) && (FResources.FFindHandle != IntPtr.Zero))
			{
				// PostMessage returns before the window closes; the cleanup happens later in
				// FindReplaceWndProc when WM_NCDESTROY arrives.
				Elrevia.Vcl.Units.Windows.PostMessage(FResources.FFindHandle, 0x10U, IntPtr.Zero, IntPtr.Zero);
			}
		}
		/// <summary>
		/// The base DialogHook sees every message first. On WM_INITDIALOG (0x0110), FindText has
		/// not yet returned, so FFindHandle is still zero and Left and Top read the stored
		/// FPosition. The window is then subclassed through GWL_WNDPROC (-4) with FFRWP, and the
		/// old procedure is kept in FOldWindowLong.
		/// </summary>
		[return: THandle]
		public IntPtr FindReplaceDialogHook([THandle] IntPtr Wnd, uint Msg, [THandle] IntPtr WParam, [THandle] IntPtr LParam)
		{
			IntPtr Result = DialogHook(Wnd, Msg, WParam, LParam);
			if (Msg == 0x0110)
			{
				if ((Left != -1) || (Top != -1))
				{
					Elrevia.Vcl.Units.Windows.SetWindowPos(Wnd, IntPtr.Zero, Left, Top, 0, 0, 1 | 4 | 16);
				}
				FOldWindowLong = Elrevia.Vcl.Units.Windows.SetWindowLong(Wnd, -4, FFRWP);
				Result = new IntPtr(1);
			}
			return Result;
		}
		/// <summary>
		/// Keeps Application.DialogHandle on this window while it is active: WM_NCACTIVATE with a
		/// nonzero WParam claims the handle if it is free, and deactivation or WM_DESTROY gives it
		/// up only if it points here.
		/// </summary>
		[return: THandle]
		public IntPtr FindReplaceWndProc([THandle] IntPtr Wnd, uint Msg, [THandle] IntPtr WParam, [THandle] IntPtr LParam)
		{
			IntPtr Result;
			switch (Msg)
			{
				case 0x0002:
				{
					if (Elrevia.Vcl.Units.Forms.Application.DialogHandle == Wnd)
					{
						Elrevia.Vcl.Units.Forms.Application.DialogHandle = IntPtr.Zero;
					}
				}
				break;
				case 0x0086:
				{
					if (WParam != IntPtr.Zero)
					{
						if (Elrevia.Vcl.Units.Forms.Application.DialogHandle == IntPtr.Zero)
						{
							Elrevia.Vcl.Units.Forms.Application.DialogHandle = Wnd;
						}
					} else
					{
						if (Elrevia.Vcl.Units.Forms.Application.DialogHandle == Wnd)
						{
							Elrevia.Vcl.Units.Forms.Application.DialogHandle = IntPtr.Zero;
						}
					}
				}
				break;
				// WM_NCDESTROY is the window's last message. The old procedure runs first; then
				// the handle is cleared, the final texts are copied into FindText and ReplaceText,
				// and every unmanaged piece and FResources itself are released, so a later Execute
				// starts afresh.
				case 0x0082:
				{
					Result = Elrevia.Vcl.Units.Windows.CallWindowProc(FOldWindowLong, Wnd, Msg, WParam, LParam);
					FResources.FFindHandle = IntPtr.Zero;
					FOldWindowLong = (IntPtr)0;
					if (FResources.FObjectInstance != null)
					{
						Elrevia.Vcl.Units.WinUtils.FreeObjectInstance(FResources.FObjectInstance);
						FResources.FObjectInstance = null;
						FObjectInstance = null;
					}
					tagFINDREPLACE FindReplace;
					if (FResources.FFindReplacePtr != IntPtr.Zero)
					{
						FindReplace = (tagFINDREPLACE)Marshal.PtrToStructure(FResources.FFindReplacePtr, typeof(tagFINDREPLACE));
						if (FindReplace.lpstrFindWhat != IntPtr.Zero)
						{
							FindText = Marshal.PtrToStringAuto(FindReplace.lpstrFindWhat);
							Marshal.FreeHGlobal(FindReplace.lpstrFindWhat);
						}
						if (FindReplace.lpstrReplaceWith != IntPtr.Zero)
						{
							ReplaceText = Marshal.PtrToStringAuto(FindReplace.lpstrReplaceWith);
							Marshal.FreeHGlobal(FindReplace.lpstrReplaceWith);
						}
						Marshal.FreeHGlobal(FResources.FFindReplacePtr);
						FResources.FFindReplacePtr = IntPtr.Zero;
					}
					GC.SuppressFinalize(FResources);
					object Resources = FResources;
					Elrevia.Vcl.Units.SysUtils.FreeAndNil(ref Resources);
					FResources = Resources as TFindDlgResources;
					// Returns here so the old procedure, already called above and no longer
					// stored, is not called a second time.
					return Result;
				}
			}
			Result = Elrevia.Vcl.Units.Windows.CallWindowProc(FOldWindowLong, Wnd, Msg, WParam, LParam);
			return Result;
		}
		[Browsable(false)]
		public int Left
		{
			get
			{
				int Result = GetLeft();
				return Result;
			}
			set
			{
				SetLeft(value);
			}
		}
		[Browsable(false)]
		public TPoint Position
		{
			get
			{
				TPoint Result = GetPosition();
				return Result;
			}
			[param: In]
			set
			{
				SetPosition(value);
			}
		}
		[Browsable(false)]
		public int Top
		{
			get
			{
				int Result = GetTop();
				return Result;
			}
			set
			{
				SetTop(value);
			}
		}
		[Browsable(true)]
		public string FindText
		{
			get
			{
				string Result = GetFindText();
				return Result;
			}
			[param: In]
			set
			{
				SetFindText(value);
			}
		}
		[DefaultValue((short)1)]
		[Browsable(true)]
		public TFindOptions Options
		{
			get
			{
				TFindOptions Result = FOptions;
				return Result;
			}
			set
			{
				FOptions = value;
			}
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public TNotifyEvent get_OnFind()
		{
			TNotifyEvent Result = FOnFind;
			return Result;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnFind(TNotifyEvent Value)
		{
			FOnFind = Value;
		}
		public event TNotifyEvent OnFind
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				set_OnFind(value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if (FOnFind == value)
				{
					set_OnFind(null);
				}
			}
		}
		/// <summary>
		/// Creates TFindDialog instances through a class reference. Its static constructor also
		/// runs TFindDialog's, so FFindMsg is registered before such a creation.
		/// </summary>
		[CLSCompliant(false)]
		[ComVisible(false)]
		public class MetaClass : TCommonDialog.MetaClass
		{
			public static MetaClass Instance;
			public MetaClass() : base()
			{
				FInstanceTypeHandle = typeof(TFindDialog).TypeHandle;
				FClassParent = TCommonDialog.MetaClass.Instance;
			}
			static MetaClass()
			{
				Instance = new MetaClass();
				RuntimeHelpers.RunClassConstructor(typeof(TFindDialog).TypeHandle);
			}
			public override object Create(Component AOwner)
			{
				object Result = new TFindDialog(AOwner);
				return Result;
			}
		}
	}
	/// <summary>
	/// Holds what the dialog object and its window procedure share while one dialog is open: the
	/// window handle, the FINDREPLACE block pointer and the object instance. It is created on each
	/// Execute and freed on WM_NCDESTROY, on a failed launch or in Dispose.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Dialogs")]
	public class TFindDlgResources
	{
		internal IntPtr FFindHandle;
		internal IntPtr FFindReplacePtr;
		internal TFNWndProc FObjectInstance;
		/// <summary>
		/// These members forward to TObjectHelper.
		/// </summary>
		public void Free()
		{
			TObjectHelper.Free(this);
		}
		[return: TAliasType(typeof(Elrevia.Delphi.TMetaClass))]
		public Elrevia.Delphi.TMetaClass ClassType()
		{
			return TObjectHelper.ClassType(this);
		}
		 [TMethodAttribute((ushort)4)]
		public static string ClassName(MetaClass Self)
		{
			return TObjectHelper.ClassName(Self);
		}
		 [TMethodAttribute((ushort)4)]
		public static bool ClassNameIs(MetaClass Self, [In]string Name)
		{
			return TObjectHelper.ClassNameIs(Self, Name);
		}
		 [TMethodAttribute((ushort)4)]
		[return: TAliasType(typeof(Elrevia.Delphi.TMetaClass))]
		public static Elrevia.Delphi.TMetaClass ClassParent(MetaClass Self)
		{
			return TObjectHelper.ClassParent(Self);
		}
		 [TMethodAttribute((ushort)4)]
		public static Type ClassInfo(MetaClass Self)
		{
			return TObjectHelper.ClassInfo(Self);
		}
		 [TMethodAttribute((ushort)4)]
		public static bool InheritsFrom(MetaClass Self, Elrevia.Delphi.TMetaClass AClass)
		{
			return TObjectHelper.InheritsFrom(Self, AClass);
		}
		 [TMethodAttribute((ushort)4)]
		public static System.Reflection.MemberInfo MethodAddress(MetaClass Self, [In]string AName)
		{
			return TObjectHelper.MethodAddress(Self, AName);
		}
		 [TMethodAttribute((ushort)4)]
		public static string MethodName(MetaClass Self, System.Reflection.MemberInfo ACode)
		{
			return TObjectHelper.MethodName(Self, ACode);
		}
		public object FieldAddress([In]string AName)
		{
			return TObjectHelper.FieldAddress(this, AName);
		}
		public void Dispatch(ref object Message)
		{
			TObjectHelper.Dispatch(this, ref Message);
		}
		static TFindDlgResources()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Dialogs).TypeHandle);
		}
		[CLSCompliant(false)]
		[ComVisible(false)]
		public class MetaClass : Elrevia.Delphi.TMetaClass
		{
			public static MetaClass Instance;
			public MetaClass() : base()
			{
				FInstanceTypeHandle = typeof(TFindDlgResources).TypeHandle;
			}
			static MetaClass()
			{
				Instance = new MetaClass();
				RuntimeHelpers.RunClassConstructor(typeof(TFindDlgResources).TypeHandle);
			}
			public virtual object CreateInstance()
			{
				object Result = new TFindDlgResources();
				return Result;
			}
		}
	}
}
