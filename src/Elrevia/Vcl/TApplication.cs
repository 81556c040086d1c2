using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// The program: its hidden window (owner of the forms and target of application messages),
	/// the main form, the message loop, help, exceptions, and the popup forms waiting for their
	/// owner windows to come back.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	public class TApplication : Component
	{
		[THandle]
		internal IntPtr FHandle;
		[THandle]
		internal IntPtr FPopupControlWnd;
		[THandle]
		internal IntPtr FDialogHandle;
		internal TForm FMainForm;
		internal string FTitle;
		internal TIcon FIcon;
		internal string FHint;
		internal string FHelpFile;
		internal bool FTerminate;
		internal bool FMainFormOnTaskBar;
		internal bool FAppIconic;
		internal TWindowState FInitialMainFormState;
		internal TBiDiMode FBiDiMode;
		internal string FBiDiKeyboard;
		internal string FNonBiDiKeyboard;
		internal TPopupForm[] FPopupForms;
		internal int FCurrentPopupID;
		internal TExceptionEvent FOnException;

		static TApplication()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Forms).TypeHandle);
		}

		public TApplication(Component AOwner)
		{
			TComponentHelper.Create(this, AOwner);
			FTitle = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
			FIcon = new TIcon();
			FHint = "";
			FHelpFile = "";
			FBiDiKeyboard = "";
			FNonBiDiKeyboard = "";
			FBiDiMode = TBiDiMode.bdLeftToRight;
			FPopupForms = new TPopupForm[0];
			CreateHandle();
		}

		protected override void Dispose(bool Disposing)
		{
			if (Disposing)
			{
				if (FHandle != IntPtr.Zero)
				{
					WinUtils.DeallocateHWnd(FHandle);
					FHandle = IntPtr.Zero;
				}
				if (FPopupControlWnd != IntPtr.Zero)
				{
					WinUtils.DeallocateHWnd(FPopupControlWnd);
					FPopupControlWnd = IntPtr.Zero;
				}
				FIcon.Free();
			}
			base.Dispose(Disposing);
		}

		/// <summary>The hidden application window, captioned with the title; its messages come to WndProc.</summary>
		internal void CreateHandle()
		{
			if (FHandle == IntPtr.Zero)
			{
				FHandle = WinUtils.AllocateHWnd(new TWndMethod(WndProc));
				Windows.SetWindowText(FHandle, FTitle);
			}
		}

		/// <summary>
		/// The application window's messages: minimize and restore of the program, closing it
		/// through the main form, and the application messages controls send it (shortcuts and
		/// system keys for the main form).
		/// </summary>
		public void WndProc(ref TMessage Message)
		{
			switch (Message.Msg)
			{
				case 0x112:
					switch ((long) Message.WParam & 0xfff0L)
					{
						case 0xf020L:
							Minimize();
							break;
						case 0xf120L:
							Restore();
							break;
						default:
							Default(ref Message);
							break;
					}
					break;

				case 0x10:
					if (FMainForm != null)
					{
						FMainForm.Close();
					}
					break;

				case 0xb016:
				{
					TWMKey LKey = new TWMKey(Message);
					Message.Result = (IntPtr) (IsShortCut(ref LKey) ? 1 : 0);
					break;
				}

				case 0xb017:
					if (FMainForm != null && FMainForm.HandleAllocated() && (int) Windows.IsWindowEnabled(FMainForm.Handle) != 0)
					{
						Windows.SendMessage(FMainForm.Handle, 0x112, Message.WParam, Message.LParam);
						Message.Result = (IntPtr) 1;
					}
					break;

				default:
					Default(ref Message);
					break;
			}
		}

		private void Default(ref TMessage Message)
		{
			Message.Result = Windows.DefWindowProc(FHandle, (uint) Message.Msg, Message.WParam, Message.LParam);
		}

		/// <summary>A shortcut no control took goes to the main form.</summary>
		public bool IsShortCut(ref TWMKey Message)
		{
			bool Result = FMainForm != null && FMainForm.HandleAllocated() && (int) Windows.IsWindowEnabled(FMainForm.Handle) != 0 && FMainForm.IsShortCut(ref Message);
			return Result;
		}

		/// <summary>
		/// Takes one message off the queue and dispatches it; key messages go to the control's
		/// CN_ notification first. False when the queue was empty; WM_QUIT ends the program.
		/// </summary>
		internal bool ProcessMessage(ref tagMSG Msg)
		{
			bool Result = false;
			if ((int) Windows.PeekMessage(out Msg, IntPtr.Zero, 0, 0, 1) != 0)
			{
				Result = true;
				if (Msg.message != 0x12)
				{
					if (!IsKeyMsg(ref Msg) && !IsDlgMsg(ref Msg))
					{
						Windows.TranslateMessage(ref Msg);
						Windows.DispatchMessage(ref Msg);
					}
				}
				else
				{
					FTerminate = true;
				}
			}
			return Result;
		}

		/// <summary>
		/// A key message for a control of this program is offered to it as the matching CN_
		/// message (0xBC00 above the key message); a nonzero result means it was handled.
		/// </summary>
		internal bool IsKeyMsg(ref tagMSG Msg)
		{
			bool Result = false;
			if (Msg.message >= 0x100 && Msg.message <= 0x109)
			{
				IntPtr Wnd = Windows.GetCapture();
				if (Wnd == IntPtr.Zero)
				{
					Wnd = Msg.hwnd;
				}
				if (Controls.FindControl(Wnd) != null)
				{
					Result = Windows.SendMessage(Wnd, Msg.message + 0xbc00, Msg.wParam, Msg.lParam) != IntPtr.Zero;
				}
			}
			return Result;
		}

		/// <summary>Keyboard navigation of the modeless dialog named by DialogHandle.</summary>
		internal bool IsDlgMsg(ref tagMSG Msg)
		{
			bool Result = FDialogHandle != IntPtr.Zero && (int) Windows.IsDialogMessage(FDialogHandle, ref Msg) != 0;
			return Result;
		}

		public void ProcessMessages()
		{
			tagMSG Msg = new tagMSG();
			while (ProcessMessage(ref Msg))
			{
			}
		}

		/// <summary>Dispatches one message, or waits for the next when the queue is empty.</summary>
		public void HandleMessage()
		{
			tagMSG Msg = new tagMSG();
			if (!ProcessMessage(ref Msg))
			{
				Idle();
			}
		}

		internal void Idle()
		{
			TCustomForm LForm = Forms.Screen.ActiveCustomForm;
			if (LForm == null)
			{
				LForm = FMainForm;
			}
			if (LForm != null && LForm.HandleAllocated())
			{
				LForm.Perform(0xb045, IntPtr.Zero, IntPtr.Zero);
			}
			Windows.WaitMessage();
		}

		/// <summary>Makes a form of the class; the first form made this way becomes the main form.</summary>
		public void CreateForm(TCustomForm.MetaClass InstanceClass, ref TCustomForm Reference)
		{
			bool LMain = FMainForm == null;
			TCustomForm LInstance = InstanceClass.CreateNew(this, 0, TCustomForm.CreateNewMarker.Default) as TCustomForm;
			Reference = LInstance;
			if (LMain && LInstance is TForm)
			{
				LInstance.FCreatingMainForm = true;
				try
				{
					LInstance.HandleNeeded();
				}
				finally
				{
					LInstance.FCreatingMainForm = false;
				}
				FMainForm = LInstance as TForm;
				if (FInitialMainFormState == TWindowState.wsMinimized)
				{
					FInitialMainFormState = TWindowState.wsNormal;
					LInstance.WindowState = TWindowState.wsMinimized;
				}
			}
		}

		public void Terminate()
		{
			FTerminate = true;
			Windows.PostQuitMessage(0);
		}

		/// <summary>Reports the exception being handled (CurrentException), through OnException or a message box.</summary>
		public void HandleException(object Sender)
		{
			if (Windows.GetCapture() != IntPtr.Zero)
			{
				Windows.SendMessage(Windows.GetCapture(), 0x1f, IntPtr.Zero, IntPtr.Zero);
			}
			object LException = Elrevia.Delphi.Units.System.CurrentException;
			if (LException is Exception)
			{
				if (FOnException != null)
				{
					FOnException(Sender, (Exception) LException);
				}
				else
				{
					ShowException((Exception) LException);
				}
			}
		}

		public void ShowException(Exception E)
		{
			Windows.MessageBox(FHandle, E.Message, Title, 0x10);
		}

		/// <summary>Brings the program's last active window to the front.</summary>
		public void BringToFront()
		{
			if (FHandle != IntPtr.Zero)
			{
				IntPtr LTopWindow = Windows.GetLastActivePopup(FHandle);
				if (LTopWindow == FHandle && FMainFormOnTaskBar && FMainForm != null && FMainForm.HandleAllocated())
				{
					LTopWindow = Windows.GetLastActivePopup(FMainForm.Handle);
				}
				if (LTopWindow != IntPtr.Zero && LTopWindow != FHandle && (int) Windows.IsWindowVisible(LTopWindow) != 0 && (int) Windows.IsWindowEnabled(LTopWindow) != 0)
				{
					Windows.SetForegroundWindow(LTopWindow);
				}
			}
		}

		/// <summary>
		/// Minimizes the program: the main form itself when it is on the taskbar, else the
		/// application window, with the main form hidden behind it.
		/// </summary>
		public void Minimize()
		{
			if (!FAppIconic)
			{
				FAppIconic = true;
				if (FMainForm != null && FMainForm.HandleAllocated())
				{
					if (FMainFormOnTaskBar)
					{
						Windows.ShowWindow(FMainForm.Handle, 6);
					}
					else
					{
						Windows.ShowWindow(FMainForm.Handle, 0);
						Windows.ShowWindow(FHandle, 6);
					}
				}
				else
				{
					Windows.ShowWindow(FHandle, 6);
				}
			}
		}

		public void Restore()
		{
			if (FAppIconic)
			{
				InternalRestore();
			}
		}

		/// <summary>Undoes Minimize: the main form comes back in its own window.</summary>
		public void InternalRestore()
		{
			FAppIconic = false;
			if (FMainForm != null && FMainForm.HandleAllocated())
			{
				if (!FMainFormOnTaskBar)
				{
					Windows.ShowWindow(FHandle, 0);
					Windows.ShowWindow(FMainForm.Handle, 9);
				}
				else if ((int) Windows.IsIconic(FMainForm.Handle) != 0)
				{
					Windows.ShowWindow(FMainForm.Handle, 9);
				}
			}
			else
			{
				Windows.ShowWindow(FHandle, 9);
			}
		}

		/// <summary>Keeps a form whose owner window is going away, under a new id, until the owner is recreated.</summary>
		public int AddPopupForm(TCustomForm APopupForm)
		{
			int Result = FCurrentPopupID;
			int LCount = FPopupForms.Length;
			Array.Resize(ref FPopupForms, LCount + 1);
			FPopupForms[LCount].FormID = FCurrentPopupID;
			FPopupForms[LCount].Form = APopupForm;
			FPopupForms[LCount].WasPopup = APopupForm.FInternalPopupParentWnd != IntPtr.Zero;
			FCurrentPopupID++;
			return Result;
		}

		public void RemovePopupForm(TCustomForm APopupForm)
		{
			int I;
			for (I = FPopupForms.Length - 1; I >= 0; I--)
			{
				if (object.Equals(FPopupForms[I].Form, APopupForm))
				{
					Array.Copy(FPopupForms, I + 1, FPopupForms, I, FPopupForms.Length - I - 1);
					Array.Resize(ref FPopupForms, FPopupForms.Length - 1);
				}
			}
		}

		/// <summary>
		/// The window recreated owners report to (CM_CREATEPOPUP: the popup id, the new owner
		/// handle); the kept form is recreated as that window's popup.
		/// </summary>
		[THandle]
		public IntPtr PopupControlWnd
		{
			get
			{
				if (FPopupControlWnd == IntPtr.Zero)
				{
					FPopupControlWnd = WinUtils.AllocateHWnd(new TWndMethod(PopupControlProc));
				}
				return FPopupControlWnd;
			}
		}

		internal void PopupControlProc(ref TMessage Message)
		{
			if (Message.Msg == 0xb049)
			{
				int LID = (int) Message.WParam;
				int I;
				for (I = 0; I < FPopupForms.Length; I++)
				{
					if (FPopupForms[I].FormID == LID)
					{
						TCustomForm LForm = FPopupForms[I].Form;
						bool LWasPopup = FPopupForms[I].WasPopup;
						RemovePopupForm(LForm);
						if (LWasPopup && Forms.Screen.FCustomForms.IndexOf(LForm) >= 0)
						{
							LForm.RecreateAsPopup(Message.LParam);
						}
						break;
					}
				}
			}
			else
			{
				Message.Result = Windows.DefWindowProc(FPopupControlWnd, (uint) Message.Msg, Message.WParam, Message.LParam);
			}
		}

		[return: THandle]
		public IntPtr GetIconHandle()
		{
			IntPtr Result = FIcon.Handle;
			if (Result == IntPtr.Zero)
			{
				Result = Windows.LoadIcon(IntPtr.Zero, 32512);
			}
			return Result;
		}

		public bool UseRightToLeftReading()
		{
			bool Result = SysUtils.SysLocale.MiddleEast && FBiDiMode != TBiDiMode.bdLeftToRight;
			return Result;
		}

		/// <summary>Help for a context number in the help file, through the help system.</summary>
		public bool HelpContext(THelpContext Context)
		{
			bool Result = HelpCommand(1, (int) Context);
			return Result;
		}

		public bool HelpCommand(int Command, int Data)
		{
			bool Result = false;
			IHelpSystem LHelpSystem;
			if (HelpIntfs.GetHelpSystem(out LHelpSystem))
			{
				Result = LHelpSystem.Hook((int) FHandle, CurrentHelpFile(), (ushort) Command, Data);
			}
			return Result;
		}

		public bool HelpKeyword(string Keyword)
		{
			bool Result = false;
			IHelpSystem LHelpSystem;
			if (HelpIntfs.GetHelpSystem(out LHelpSystem))
			{
				Result = LHelpSystem.ShowHelp(Keyword, CurrentHelpFile());
			}
			return Result;
		}

		/// <summary>The active form's help file, else the application's.</summary>
		internal string CurrentHelpFile()
		{
			string Result = FHelpFile;
			TCustomForm LForm = Forms.Screen.ActiveCustomForm;
			if (LForm != null && !string.IsNullOrEmpty(LForm.HelpFile))
			{
				Result = LForm.HelpFile;
			}
			return Result;
		}

		[THandle]
		public IntPtr Handle
		{
			get { return FHandle; }
		}

		public TForm MainForm
		{
			get { return FMainForm; }
		}

		[THandle]
		public IntPtr MainFormHandle
		{
			get
			{
				IntPtr Result = IntPtr.Zero;
				if (FMainForm != null && FMainForm.HandleAllocated())
				{
					Result = FMainForm.Handle;
				}
				return Result;
			}
		}

		/// <summary>The active form's window, else the system's active window.</summary>
		[THandle]
		public IntPtr ActiveFormHandle
		{
			get
			{
				IntPtr Result = IntPtr.Zero;
				TCustomForm LForm = Forms.Screen.ActiveCustomForm;
				if (LForm != null && LForm.HandleAllocated())
				{
					Result = LForm.Handle;
				}
				if (Result == IntPtr.Zero)
				{
					Result = Windows.GetActiveWindow();
				}
				return Result;
			}
		}

		public bool MainFormOnTaskBar
		{
			get { return FMainFormOnTaskBar; }
			set { FMainFormOnTaskBar = value; }
		}

		/// <summary>The modeless dialog whose keys the loop must hand to IsDialogMessage.</summary>
		[THandle]
		public IntPtr DialogHandle
		{
			get { return FDialogHandle; }
			set { FDialogHandle = value; }
		}

		public string Title
		{
			get { return FTitle; }
			set
			{
				FTitle = value;
				if (FHandle != IntPtr.Zero)
				{
					Windows.SetWindowText(FHandle, value);
				}
			}
		}

		public TIcon Icon
		{
			get { return FIcon; }
			set { FIcon.Assign(value); }
		}

		public string Hint
		{
			get { return FHint; }
			set { FHint = value; }
		}

		public string HelpFile
		{
			get { return FHelpFile; }
			set { FHelpFile = value; }
		}

		public bool Terminated
		{
			get { return FTerminate; }
		}

		public TBiDiMode BiDiMode
		{
			get { return FBiDiMode; }
			set { FBiDiMode = value; }
		}

		public string BiDiKeyboard
		{
			get { return FBiDiKeyboard; }
			set { FBiDiKeyboard = value; }
		}

		public string NonBiDiKeyboard
		{
			get { return FNonBiDiKeyboard; }
			set { FNonBiDiKeyboard = value; }
		}

		public TExceptionEvent get_OnException()
		{
			return FOnException;
		}

		public void set_OnException(TExceptionEvent Value)
		{
			FOnException = Value;
		}

		public event TExceptionEvent OnException
		{
			add { set_OnException(value); }
			remove { if (FOnException == value) set_OnException(null); }
		}
	}
}
