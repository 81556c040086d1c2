// Stand-in for the Windows system libraries (comctl32's task dialog): managed code under the names
// and signatures the library calls. TaskDialogIndirect creates the dialog as a window of its own
// class, calls the callback with the notifications Windows sends, handles the TDM_ messages, and
// runs a modal loop until a button closes the dialog. Nobody sits at this machine: when the queue
// is empty the dialog presses its default button, as Enter would.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.CommCtrl")]
	public sealed class CommCtrl
	{
		public const int S_OK = 0;
		public const int S_FALSE = 1;
		public const int E_INVALIDARG = unchecked((int) 0x80070057);

		public const int TDF_ENABLE_HYPERLINKS = 0x0001;
		public const int TDF_USE_HICON_MAIN = 0x0002;
		public const int TDF_USE_HICON_FOOTER = 0x0004;
		public const int TDF_ALLOW_DIALOG_CANCELLATION = 0x0008;
		public const int TDF_USE_COMMAND_LINKS = 0x0010;
		public const int TDF_USE_COMMAND_LINKS_NO_ICON = 0x0020;
		public const int TDF_EXPAND_FOOTER_AREA = 0x0040;
		public const int TDF_EXPANDED_BY_DEFAULT = 0x0080;
		public const int TDF_VERIFICATION_FLAG_CHECKED = 0x0100;
		public const int TDF_SHOW_PROGRESS_BAR = 0x0200;
		public const int TDF_SHOW_MARQUEE_PROGRESS_BAR = 0x0400;
		public const int TDF_CALLBACK_TIMER = 0x0800;
		public const int TDF_POSITION_RELATIVE_TO_WINDOW = 0x1000;
		public const int TDF_NO_DEFAULT_RADIO_BUTTON = 0x4000;

		public const int TDCBF_OK_BUTTON = 0x0001;
		public const int TDCBF_YES_BUTTON = 0x0002;
		public const int TDCBF_NO_BUTTON = 0x0004;
		public const int TDCBF_CANCEL_BUTTON = 0x0008;
		public const int TDCBF_RETRY_BUTTON = 0x0010;
		public const int TDCBF_CLOSE_BUTTON = 0x0020;

		public const uint TDN_CREATED = 0;
		public const uint TDN_NAVIGATED = 1;
		public const uint TDN_BUTTON_CLICKED = 2;
		public const uint TDN_HYPERLINK_CLICKED = 3;
		public const uint TDN_TIMER = 4;
		public const uint TDN_DESTROYED = 5;
		public const uint TDN_RADIO_BUTTON_CLICKED = 6;
		public const uint TDN_DIALOG_CONSTRUCTED = 7;
		public const uint TDN_VERIFICATION_CLICKED = 8;
		public const uint TDN_HELP = 9;
		public const uint TDN_EXPANDO_BUTTON_CLICKED = 10;

		public const uint TDM_CLICK_BUTTON = 0x0400 + 102;
		public const uint TDM_SET_MARQUEE_PROGRESS_BAR = 0x0400 + 103;
		public const uint TDM_SET_PROGRESS_BAR_STATE = 0x0400 + 104;
		public const uint TDM_SET_PROGRESS_BAR_RANGE = 0x0400 + 105;
		public const uint TDM_SET_PROGRESS_BAR_POS = 0x0400 + 106;
		public const uint TDM_SET_PROGRESS_BAR_MARQUEE = 0x0400 + 107;
		public const uint TDM_SET_ELEMENT_TEXT = 0x0400 + 108;
		public const uint TDM_CLICK_RADIO_BUTTON = 0x0400 + 110;
		public const uint TDM_ENABLE_BUTTON = 0x0400 + 111;
		public const uint TDM_ENABLE_RADIO_BUTTON = 0x0400 + 112;
		public const uint TDM_CLICK_VERIFICATION = 0x0400 + 113;
		public const uint TDM_UPDATE_ELEMENT_TEXT = 0x0400 + 114;
		public const uint TDM_SET_BUTTON_ELEVATION_REQUIRED_STATE = 0x0400 + 115;
		public const uint TDM_UPDATE_ICON = 0x0400 + 116;

		// Elements of TDM_SET_ELEMENT_TEXT and TDM_UPDATE_ELEMENT_TEXT, icons of TDM_UPDATE_ICON.
		public const int TDE_CONTENT = 0;
		public const int TDE_EXPANDED_INFORMATION = 1;
		public const int TDE_FOOTER = 2;
		public const int TDE_MAIN_INSTRUCTION = 3;
		public const int TDIE_ICON_MAIN = 0;
		public const int TDIE_ICON_FOOTER = 1;

		private const int IDOK = 1;
		private const int IDCANCEL = 2;
		private const int IDRETRY = 4;
		private const int IDYES = 6;
		private const int IDNO = 7;
		private const int IDCLOSE = 8;
		private const uint WM_DESTROY = 0x0002;
		private const uint WM_CLOSE = 0x0010;
		private const uint WM_QUIT = 0x0012;
		private const uint WM_HELP = 0x0053;
		private const uint WM_COMMAND = 0x0111;
		private const uint WS_POPUP = 0x80000000;
		private const uint WS_CAPTION = 0x00C00000;
		private const uint WS_SYSMENU = 0x00080000;
		private const uint WS_EX_DLGMODALFRAME = 0x1;
		private const string DialogClassName = "TaskDialogStandIn";
		// Idle rounds in which the default button left the dialog open, before the stand-in stops
		// waiting for a user who is not there and ends the dialog as cancelled.
		private const int IdleLimit = 100;

		/// <summary>A button of the dialog: its id, text and whether it can be clicked.</summary>
		internal sealed class TTaskDialogItem
		{
			public int ID;
			public string Text;
			public bool Enabled = true;
			public bool ElevationRequired;
		}

		/// <summary>An open task dialog, as its window shows it.</summary>
		internal sealed class TTaskDialogWindow
		{
			public IntPtr Handle;
			public int Flags;
			public TFTaskDialogCallback Callback;
			public IntPtr CallbackData;
			public string MainInstruction;
			public string Content;
			public string ExpandedInformation;
			public string ExpandedControlText;
			public string CollapsedControlText;
			public string Footer;
			public string VerificationText;
			public IntPtr MainIcon;
			public IntPtr FooterIcon;
			public readonly List<TTaskDialogItem> Buttons = new List<TTaskDialogItem>();
			public readonly List<TTaskDialogItem> RadioButtons = new List<TTaskDialogItem>();
			public int DefaultButton;
			public int RadioButton;
			public bool VerificationChecked;
			public bool Expanded;
			public bool Marquee;
			public bool MarqueeRunning;
			public int MarqueeSpeed;
			public int ProgressMin;
			public int ProgressMax = 100;
			public int ProgressPos;
			public int ProgressState = 1;
			public int TimerStart;
			public bool Open = true;
			public int Result;
		}

		/// <summary>The open task dialogs by window.</summary>
		internal static readonly Dictionary<IntPtr, TTaskDialogWindow> Dialogs = new Dictionary<IntPtr, TTaskDialogWindow>();
		private static readonly TFNWndProc FDialogProc = DialogProc;

		static CommCtrl()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Windows).TypeHandle);
		}

		internal static TTaskDialogWindow FindDialog([THandle] IntPtr Wnd)
		{
			TTaskDialogWindow Result;
			lock (Dialogs)
			{
				Dialogs.TryGetValue(Wnd, out Result);
			}
			return Result;
		}

		private static List<TTaskDialogItem> ReadButtons(IntPtr Buttons, uint Count)
		{
			List<TTaskDialogItem> Result = new List<TTaskDialogItem>();
			int Size = Marshal.SizeOf(typeof(TASKDIALOG_BUTTON));
			for (int I = 0; I < Count && Buttons != IntPtr.Zero; I++)
			{
				TASKDIALOG_BUTTON B = (TASKDIALOG_BUTTON) Marshal.PtrToStructure(Buttons + I * Size, typeof(TASKDIALOG_BUTTON));
				TTaskDialogItem Item = new TTaskDialogItem();
				Item.ID = B.nButtonID;
				Item.Text = B.pszButtonText == IntPtr.Zero ? "" : Marshal.PtrToStringUni(B.pszButtonText);
				Result.Add(Item);
			}
			return Result;
		}

		private static void AddCommonButton(TTaskDialogWindow D, int CommonButtons, int Flag, int ID, string Text)
		{
			if ((CommonButtons & Flag) != 0)
			{
				TTaskDialogItem Item = new TTaskDialogItem();
				Item.ID = ID;
				Item.Text = Text;
				D.Buttons.Add(Item);
			}
		}

		private static TTaskDialogItem Find(List<TTaskDialogItem> Items, int ID)
		{
			foreach (TTaskDialogItem Item in Items)
			{
				if (Item.ID == ID)
				{
					return Item;
				}
			}
			return null;
		}

		private static bool CanCancel(TTaskDialogWindow D)
		{
			bool Result = (D.Flags & TDF_ALLOW_DIALOG_CANCELLATION) != 0 || Find(D.Buttons, IDCANCEL) != null;
			return Result;
		}

		private static int Notify(TTaskDialogWindow D, uint Notification, IntPtr WParam, IntPtr LParam)
		{
			int Result = D.Callback == null ? S_OK : D.Callback(D.Handle, Notification, WParam, LParam, D.CallbackData);
			return Result;
		}

		/// <summary>A click on a button: it closes the dialog with that button unless the callback answers S_FALSE.</summary>
		private static void ClickButton(TTaskDialogWindow D, int ID)
		{
			TTaskDialogItem Item = Find(D.Buttons, ID);
			if (!D.Open || (Item == null ? !(ID == IDCANCEL && CanCancel(D)) : !Item.Enabled))
			{
				return;
			}
			if (Notify(D, TDN_BUTTON_CLICKED, (IntPtr) ID, IntPtr.Zero) == S_FALSE || !D.Open)
			{
				return;
			}
			D.Result = ID;
			Windows.DestroyWindow(D.Handle);
		}

		private static void ClickRadioButton(TTaskDialogWindow D, int ID)
		{
			TTaskDialogItem Item = Find(D.RadioButtons, ID);
			if (Item != null && Item.Enabled)
			{
				D.RadioButton = ID;
				Notify(D, TDN_RADIO_BUTTON_CLICKED, (IntPtr) ID, IntPtr.Zero);
			}
		}

		private static void ClickVerification(TTaskDialogWindow D, bool Checked)
		{
			if (D.VerificationText != null && D.VerificationChecked != Checked)
			{
				D.VerificationChecked = Checked;
				Notify(D, TDN_VERIFICATION_CLICKED, (IntPtr) (Checked ? 1 : 0), IntPtr.Zero);
			}
		}

		/// <summary>What a user's click on the expando button does: the expanded information is shown or hidden.</summary>
		internal static void ClickExpandoButton([THandle] IntPtr Wnd)
		{
			TTaskDialogWindow D = FindDialog(Wnd);
			if (D != null && !string.IsNullOrEmpty(D.ExpandedInformation))
			{
				D.Expanded = !D.Expanded;
				Notify(D, TDN_EXPANDO_BUTTON_CLICKED, (IntPtr) (D.Expanded ? 1 : 0), IntPtr.Zero);
			}
		}

		/// <summary>What a user's click on a link does: with hyperlinks enabled, a link of that href in the content, expanded information or footer is reported.</summary>
		internal static void ClickHyperlink([THandle] IntPtr Wnd, string Href)
		{
			TTaskDialogWindow D = FindDialog(Wnd);
			if (D == null || (D.Flags & TDF_ENABLE_HYPERLINKS) == 0)
			{
				return;
			}
			string Link = "<a href=\"" + Href + "\">";
			if ((D.Content ?? "").Contains(Link) || (D.ExpandedInformation ?? "").Contains(Link) || (D.Footer ?? "").Contains(Link))
			{
				IntPtr Text = Marshal.StringToHGlobalUni(Href);
				try
				{
					Notify(D, TDN_HYPERLINK_CLICKED, IntPtr.Zero, Text);
				}
				finally
				{
					Marshal.FreeHGlobal(Text);
				}
			}
		}

		private static int Lo(IntPtr Value)
		{
			return unchecked((short) (Value.ToInt64() & 0xFFFF));
		}

		private static int Hi(IntPtr Value)
		{
			return unchecked((short) ((Value.ToInt64() >> 16) & 0xFFFF));
		}

		private static IntPtr DialogProc(IntPtr Wnd, uint Msg, IntPtr WParam, IntPtr LParam)
		{
			TTaskDialogWindow D = FindDialog(Wnd);
			if (D == null)
			{
				return Windows.DefWindowProc(Wnd, Msg, WParam, LParam);
			}
			IntPtr Result = IntPtr.Zero;
			switch (Msg)
			{
				case TDM_CLICK_BUTTON:
					ClickButton(D, (int) WParam.ToInt64());
					break;
				case TDM_SET_MARQUEE_PROGRESS_BAR:
					D.Marquee = WParam != IntPtr.Zero;
					break;
				case TDM_SET_PROGRESS_BAR_STATE:
					Result = (IntPtr) D.ProgressState;
					D.ProgressState = (int) WParam.ToInt64();
					break;
				case TDM_SET_PROGRESS_BAR_RANGE:
					Result = (IntPtr) ((D.ProgressMin & 0xFFFF) | (D.ProgressMax << 16));
					D.ProgressMin = Lo(LParam);
					D.ProgressMax = Hi(LParam);
					break;
				case TDM_SET_PROGRESS_BAR_POS:
					Result = (IntPtr) D.ProgressPos;
					D.ProgressPos = (int) WParam.ToInt64();
					break;
				case TDM_SET_PROGRESS_BAR_MARQUEE:
					D.MarqueeRunning = WParam != IntPtr.Zero;
					D.MarqueeSpeed = (int) LParam.ToInt64();
					break;
				case TDM_SET_ELEMENT_TEXT:
				case TDM_UPDATE_ELEMENT_TEXT:
				{
					string Text = LParam == IntPtr.Zero ? "" : Marshal.PtrToStringUni(LParam);
					switch ((int) WParam.ToInt64())
					{
						case TDE_CONTENT:
							D.Content = Text;
							break;
						case TDE_EXPANDED_INFORMATION:
							D.ExpandedInformation = Text;
							break;
						case TDE_FOOTER:
							D.Footer = Text;
							break;
						case TDE_MAIN_INSTRUCTION:
							D.MainInstruction = Text;
							break;
					}
					break;
				}
				case TDM_CLICK_RADIO_BUTTON:
					ClickRadioButton(D, (int) WParam.ToInt64());
					break;
				case TDM_ENABLE_BUTTON:
				{
					TTaskDialogItem Item = Find(D.Buttons, (int) WParam.ToInt64());
					if (Item != null)
					{
						Item.Enabled = LParam != IntPtr.Zero;
					}
					break;
				}
				case TDM_ENABLE_RADIO_BUTTON:
				{
					TTaskDialogItem Item = Find(D.RadioButtons, (int) WParam.ToInt64());
					if (Item != null)
					{
						Item.Enabled = LParam != IntPtr.Zero;
					}
					break;
				}
				case TDM_CLICK_VERIFICATION:
					ClickVerification(D, WParam != IntPtr.Zero);
					break;
				case TDM_SET_BUTTON_ELEVATION_REQUIRED_STATE:
				{
					TTaskDialogItem Item = Find(D.Buttons, (int) WParam.ToInt64());
					if (Item != null)
					{
						Item.ElevationRequired = LParam != IntPtr.Zero;
					}
					break;
				}
				case TDM_UPDATE_ICON:
					if ((int) WParam.ToInt64() == TDIE_ICON_FOOTER)
					{
						D.FooterIcon = LParam;
					}
					else
					{
						D.MainIcon = LParam;
					}
					break;
				case WM_COMMAND:
					ClickButton(D, (int) (WParam.ToInt64() & 0xFFFF));
					break;
				case WM_CLOSE:
					ClickButton(D, IDCANCEL);
					break;
				case WM_HELP:
					Notify(D, TDN_HELP, IntPtr.Zero, IntPtr.Zero);
					break;
				case WM_DESTROY:
					D.Open = false;
					try
					{
						Notify(D, TDN_DESTROYED, IntPtr.Zero, IntPtr.Zero);
					}
					finally
					{
						lock (Dialogs)
						{
							Dialogs.Remove(Wnd);
						}
					}
					break;
				// Messages not handled above, such as TDM_NAVIGATE_PAGE, go to DefWindowProc here
				// and change nothing in this stub; Windows' task dialog handles TDM_NAVIGATE_PAGE
				// by showing the new page and sending TDN_NAVIGATED.
				default:
					Result = Windows.DefWindowProc(Wnd, Msg, WParam, LParam);
					break;
			}
			return Result;
		}

		/// <summary>
		/// Shows the task dialog pTaskConfig describes and returns when a button has closed it:
		/// with the button's id, the chosen radio button and the verification check box's state.
		/// </summary>
		public static int TaskDialogIndirect(ref TASKDIALOGCONFIG pTaskConfig, out int pnButton, out int pnRadioButton, out bool pfVerificationFlagChecked)
		{
			pnButton = 0;
			pnRadioButton = 0;
			pfVerificationFlagChecked = false;
			if (pTaskConfig.cbSize != (uint) Marshal.SizeOf(typeof(TASKDIALOGCONFIG)))
			{
				return E_INVALIDARG;
			}
			TWndClassInfo Info;
			if ((int) Windows.GetClassInfo(IntPtr.Zero, DialogClassName, out Info) == 0)
			{
				tagWNDCLASS C = new tagWNDCLASS();
				C.lpfnWndProc = Marshal.GetFunctionPointerForDelegate(FDialogProc);
				C.lpszClassName = DialogClassName;
				Windows.RegisterClass(ref C);
			}

			TTaskDialogWindow D = new TTaskDialogWindow();
			D.Flags = pTaskConfig.dwFlags;
			D.Callback = pTaskConfig.pfCallback;
			D.CallbackData = pTaskConfig.lpCallbackData;
			D.MainInstruction = pTaskConfig.pszMainInstruction;
			D.Content = pTaskConfig.pszContent;
			D.ExpandedInformation = pTaskConfig.pszExpandedInformation;
			D.ExpandedControlText = pTaskConfig.pszExpandedControlText;
			D.CollapsedControlText = pTaskConfig.pszCollapsedControlText;
			D.Footer = pTaskConfig.pszFooter;
			D.VerificationText = pTaskConfig.pszVerificationText;
			D.MainIcon = pTaskConfig.hMainIcon;
			D.FooterIcon = pTaskConfig.hFooterIcon;
			// Custom buttons come first, then the common ones in Windows' order; with none at all
			// the dialog has an OK button.
			D.Buttons.AddRange(ReadButtons(pTaskConfig.pButtons, pTaskConfig.cButtons));
			// The common buttons carry fixed English texts in this stub; Windows gives them texts
			// in the system's language.
			AddCommonButton(D, pTaskConfig.dwCommonButtons, TDCBF_OK_BUTTON, IDOK, "OK");
			AddCommonButton(D, pTaskConfig.dwCommonButtons, TDCBF_YES_BUTTON, IDYES, "Yes");
			AddCommonButton(D, pTaskConfig.dwCommonButtons, TDCBF_NO_BUTTON, IDNO, "No");
			AddCommonButton(D, pTaskConfig.dwCommonButtons, TDCBF_RETRY_BUTTON, IDRETRY, "Retry");
			AddCommonButton(D, pTaskConfig.dwCommonButtons, TDCBF_CANCEL_BUTTON, IDCANCEL, "Cancel");
			AddCommonButton(D, pTaskConfig.dwCommonButtons, TDCBF_CLOSE_BUTTON, IDCLOSE, "Close");
			if (D.Buttons.Count == 0)
			{
				AddCommonButton(D, TDCBF_OK_BUTTON, TDCBF_OK_BUTTON, IDOK, "OK");
			}
			D.DefaultButton = Find(D.Buttons, pTaskConfig.nDefaultButton) != null ? pTaskConfig.nDefaultButton : D.Buttons[0].ID;
			D.RadioButtons.AddRange(ReadButtons(pTaskConfig.pRadioButtons, pTaskConfig.cRadioButtons));
			if (Find(D.RadioButtons, pTaskConfig.nDefaultRadioButton) != null)
			{
				D.RadioButton = pTaskConfig.nDefaultRadioButton;
			}
			else if ((D.Flags & TDF_NO_DEFAULT_RADIO_BUTTON) == 0 && D.RadioButtons.Count > 0)
			{
				D.RadioButton = D.RadioButtons[0].ID;
			}
			D.VerificationChecked = (D.Flags & TDF_VERIFICATION_FLAG_CHECKED) != 0;
			D.Expanded = (D.Flags & TDF_EXPANDED_BY_DEFAULT) != 0;
			D.Marquee = (D.Flags & TDF_SHOW_MARQUEE_PROGRESS_BAR) != 0;

			IntPtr Parent = (int) Windows.IsWindow(pTaskConfig.hwndParent) != 0 ? pTaskConfig.hwndParent : IntPtr.Zero;
			// In this stub the width is cxWidth times a fixed 3/2 (a cxWidth of 200 gives 300
			// pixels), or 400 when cxWidth is zero, and the height is always 220; Windows converts
			// cxWidth from dialog units by the dialog's font and, at zero, picks a width and a
			// height that fit the content.
			int Width = pTaskConfig.cxWidth > 0 ? (int) pTaskConfig.cxWidth * 3 / 2 : 400;
			int Height = 220;
			TRect Area = new TRect(0, 0, Windows.SystemMetric(0), Windows.SystemMetric(1));
			if (Parent != IntPtr.Zero && (D.Flags & TDF_POSITION_RELATIVE_TO_WINDOW) != 0)
			{
				Windows.GetWindowRect(Parent, out Area);
			}
			string Title = pTaskConfig.pszWindowTitle ?? AppDomain.CurrentDomain.FriendlyName;
			// This stub gives the window no child controls, so the buttons, texts, icons and
			// progress bar live only as fields of D; Windows' task dialog shows them as controls
			// the user can see and click.
			D.Handle = Windows.CreateWindowEx(WS_EX_DLGMODALFRAME, DialogClassName, Title, WS_POPUP | WS_CAPTION | WS_SYSMENU, (Area.Left + Area.Right - Width) / 2, (Area.Top + Area.Bottom - Height) / 2, Width, Height, Parent, IntPtr.Zero, pTaskConfig.hInstance, IntPtr.Zero);
			if (D.Handle == IntPtr.Zero)
			{
				return E_INVALIDARG;
			}
			lock (Dialogs)
			{
				Dialogs[D.Handle] = D;
			}

			// The owner is disabled while the dialog is up, as for any modal dialog.
			bool ParentDisabled = Parent != IntPtr.Zero && (int) Windows.IsWindowEnabled(Parent) != 0;
			if (ParentDisabled)
			{
				Windows.EnableWindow(Parent, (LongBool) 0);
			}
			try
			{
				D.TimerStart = Environment.TickCount;
				Notify(D, TDN_DIALOG_CONSTRUCTED, IntPtr.Zero, IntPtr.Zero);
				if (D.Open)
				{
					Notify(D, TDN_CREATED, IntPtr.Zero, IntPtr.Zero);
				}
				if (D.Open)
				{
					Windows.ShowWindow(D.Handle, 5);
				}
				RunModal(D);
			}
			finally
			{
				if (D.Open)
				{
					Windows.DestroyWindow(D.Handle);
				}
				if (ParentDisabled)
				{
					Windows.EnableWindow(Parent, (LongBool) 1);
				}
			}
			pnButton = D.Result;
			pnRadioButton = D.RadioButton;
			pfVerificationFlagChecked = D.VerificationChecked;
			return S_OK;
		}

		/// <summary>
		/// The modal loop: queued messages are dispatched; when the queue is empty the timer
		/// notification comes (TDF_CALLBACK_TIMER) and, if still nothing is queued, the default
		/// button is pressed.
		/// </summary>
		private static void RunModal(TTaskDialogWindow D)
		{
			int Idle = 0;
			tagMSG Msg;
			while (D.Open)
			{
				if ((int) Windows.PeekMessage(out Msg, IntPtr.Zero, 0, 0, 1) != 0)
				{
					if (Msg.message == WM_QUIT)
					{
						// The loop that asked to quit gets its WM_QUIT back once the dialog is gone.
						Windows.PostQuitMessage((int) Msg.wParam.ToInt64());
						D.Result = IDCANCEL;
						Windows.DestroyWindow(D.Handle);
						break;
					}
					Windows.TranslateMessage(ref Msg);
					Windows.DispatchMessage(ref Msg);
					continue;
				}
				// In this stub TDN_TIMER comes once per round with an empty queue, carrying the
				// ticks since the start or since the last S_FALSE answer; Windows sends it about
				// every 200 milliseconds while the dialog is up.
				if ((D.Flags & TDF_CALLBACK_TIMER) != 0)
				{
					int Elapsed = Environment.TickCount - D.TimerStart;
					if (Notify(D, TDN_TIMER, (IntPtr) Elapsed, IntPtr.Zero) == S_FALSE)
					{
						D.TimerStart = Environment.TickCount;
					}
					if (!D.Open || (int) Windows.PeekMessage(out Msg, IntPtr.Zero, 0, 0, 0) != 0)
					{
						continue;
					}
				}
				// After 100 idle rounds this stub ends the dialog as cancelled and reports
				// IDCANCEL, even when the dialog has no Cancel button; Windows' task dialog stays
				// open until the user or a TDM_CLICK_BUTTON closes it.
				if (++Idle > IdleLimit)
				{
					D.Result = IDCANCEL;
					Windows.DestroyWindow(D.Handle);
					break;
				}
				// With an empty queue this stub clicks the default button itself, so a dialog
				// whose callback does not answer S_FALSE closes at once; Windows never clicks a
				// button unless the user or a TDM_CLICK_BUTTON does.
				ClickButton(D, D.DefaultButton);
			}
		}
	}
}

namespace Elrevia.Vcl
{
	/// <summary>The task dialog's callback: a notification (TDN_) with its values; S_FALSE keeps the dialog open after a click.</summary>
	public delegate int TFTaskDialogCallback([THandle] IntPtr hwnd, uint msg, [THandle] IntPtr wParam, [THandle] IntPtr lParam, IntPtr lpRefData);

	/// <summary>A custom button or radio button: its id and its text (a UTF-16 string in unmanaged memory).</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct TASKDIALOG_BUTTON
	{
		public int nButtonID;
		public IntPtr pszButtonText;
	}

	/// <summary>
	/// What TaskDialogIndirect shows. hMainIcon and hFooterIcon are icon handles with
	/// TDF_USE_HICON_MAIN/FOOTER, else the ids of the stock icons (TD_WARNING_ICON...).
	/// pButtons and pRadioButtons point to cButtons and cRadioButtons TASKDIALOG_BUTTONs.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
	public struct TASKDIALOGCONFIG
	{
		public uint cbSize;
		public IntPtr hwndParent;
		public IntPtr hInstance;
		public int dwFlags;
		public int dwCommonButtons;
		public string pszWindowTitle;
		public IntPtr hMainIcon;
		public string pszMainInstruction;
		public string pszContent;
		public uint cButtons;
		public IntPtr pButtons;
		public int nDefaultButton;
		public uint cRadioButtons;
		public IntPtr pRadioButtons;
		public int nDefaultRadioButton;
		public string pszVerificationText;
		public string pszExpandedInformation;
		public string pszExpandedControlText;
		public string pszCollapsedControlText;
		public IntPtr hFooterIcon;
		public string pszFooter;
		public TFTaskDialogCallback pfCallback;
		public IntPtr lpCallbackData;
		public uint cxWidth;
	}
}
