using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	/// <summary>The Forms unit: the application and screen objects and the focus helpers forms and controls share.</summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	public sealed class Forms
	{
		public static TApplication Application;
		public static TScreen Screen;
		/// <summary>Counts focus changes; SendFocusMessage sees from it whether a message moved the focus elsewhere.</summary>
		public static int FocusCount;
		/// <summary>Off while activation messages must not move the focus.</summary>
		public static bool FocusMessages = true;
		/// <summary>The message the shell broadcasts when the taskbar is created again.</summary>
		public static uint RM_TaskbarCreated;
		/// <summary>The user32 call for layered windows; null where the system has none.</summary>
		public static TSetLayeredWindowAttributes SetLayeredWindowAttributes;

		static Forms()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Controls).TypeHandle);
			Initialize();
		}

		public static void Initialize()
		{
			RM_TaskbarCreated = Windows.RegisterWindowMessage("TaskbarCreated");
			SetLayeredWindowAttributes = new TSetLayeredWindowAttributes(Windows.SetLayeredWindowAttributes);
			Screen = new TScreen(null);
			Application = new TApplication(null);
		}

		/// <summary>The form the control is on: the outermost one when TopForm, else the nearest; null when there is none.</summary>
		public static TCustomForm GetParentForm(TControl Control, bool TopForm = true)
		{
			TCustomForm Result = GetRealParentForm(Control, TopForm);
			return Result;
		}

		public static TCustomForm GetRealParentForm(TControl Control, bool TopForm = true)
		{
			while ((TopForm || !(Control is TCustomForm)) && Control.Parent != null)
			{
				Control = Control.Parent;
			}
			TCustomForm Result = Control as TCustomForm;
			return Result;
		}

		/// <summary>GetParentForm, raising SParentRequired when the control is on no form.</summary>
		public static TCustomForm ValidParentForm(TControl Control, bool TopForm = true)
		{
			TCustomForm Result = GetParentForm(Control, TopForm);
			if (Result == null)
			{
				throw EInvalidOperation.CreateFmt(EInvalidOperation.MetaClass.Instance, Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:SParentRequired"), new object[] { TComponentHelper.GetName(Control) });
			}
			return Result;
		}

		/// <summary>The first owner of the window that is not a tool window; the main form's or the application's window at the top.</summary>
		[return: THandle]
		public static IntPtr GetNonToolWindowPopupParent([THandle] IntPtr WndParent)
		{
			IntPtr Result = Windows.GetWindow(WndParent, 4);
			while (Result != IntPtr.Zero && ((long) Windows.GetWindowLong(Result, -20) & 0x80L) == 0x80L)
			{
				Result = Windows.GetWindow(Result, 4);
			}
			if (Result == IntPtr.Zero)
			{
				if (Application.MainFormOnTaskBar && Application.MainForm != null && Application.MainForm.HandleAllocated())
				{
					Result = Application.MainForm.Handle;
				}
				else
				{
					Result = Application.Handle;
				}
			}
			return Result;
		}

		/// <summary>
		/// Passes an activation message on to the outermost form nested inside Form that holds
		/// Control; that form passes it further in through its own Activate or Deactivate.
		/// </summary>
		public static void DoNestedActivation(uint Msg, TWinControl Control, TWinControl Form)
		{
			TCustomForm LNested = null;
			TWinControl LControl = Control;
			while (LControl != null && !object.Equals(LControl, Form))
			{
				if (LControl is TCustomForm)
				{
					LNested = LControl as TCustomForm;
				}
				LControl = LControl.Parent;
			}
			if (LNested != null && LControl != null)
			{
				LNested.Perform(Msg, IntPtr.Zero, IntPtr.Zero);
			}
		}

		/// <summary>Sends a focus message; false when handling it moved the focus somewhere else.</summary>
		public static bool SendFocusMessage([THandle] IntPtr Window, uint Msg)
		{
			int LCount = FocusCount;
			Windows.SendMessage(Window, Msg, IntPtr.Zero, IntPtr.Zero);
			bool Result = FocusCount == LCount;
			return Result;
		}

		/// <summary>The shift state of a key message: Shift and Ctrl from the keyboard, Alt from the key data's context bit.</summary>
		public static TShiftState KeyDataToShiftState(int KeyData)
		{
			TShiftState Result = 0;
			if (Windows.GetKeyState(16) < 0)
			{
				Result |= TShiftState.ssShift;
			}
			if (Windows.GetKeyState(17) < 0)
			{
				Result |= TShiftState.ssCtrl;
			}
			if ((KeyData & 0x20000000) != 0)
			{
				Result |= TShiftState.ssAlt;
			}
			return Result;
		}

		/// <summary>The shift state read from a 256-byte keyboard state (the high bit marks a key that is down).</summary>
		public static TShiftState KeyboardStateToShiftState(byte[] KeyboardState)
		{
			TShiftState Result = 0;
			if ((KeyboardState[16] & 0x80) != 0)
			{
				Result |= TShiftState.ssShift;
			}
			if ((KeyboardState[17] & 0x80) != 0)
			{
				Result |= TShiftState.ssCtrl;
			}
			if ((KeyboardState[18] & 0x80) != 0)
			{
				Result |= TShiftState.ssAlt;
			}
			if ((KeyboardState[1] & 0x80) != 0)
			{
				Result |= TShiftState.ssLeft;
			}
			if ((KeyboardState[2] & 0x80) != 0)
			{
				Result |= TShiftState.ssRight;
			}
			if ((KeyboardState[4] & 0x80) != 0)
			{
				Result |= TShiftState.ssMiddle;
			}
			return Result;
		}

		/// <summary>Adds or removes the MDI client's sunken edge; true when the style changed.</summary>
		public static bool ShowMDIClientEdge([THandle] IntPtr ClientHandle, bool ShowEdge)
		{
			bool Result = false;
			if (ClientHandle != IntPtr.Zero)
			{
				int LStyle = (int) Windows.GetWindowLong(ClientHandle, -20);
				if (ShowEdge)
				{
					if ((LStyle & 0x200) == 0)
					{
						LStyle |= 0x200;
						Result = true;
					}
				}
				else if ((LStyle & 0x200) != 0)
				{
					LStyle &= ~0x200;
					Result = true;
				}
				if (Result)
				{
					Windows.SetWindowLong(ClientHandle, -20, (IntPtr) LStyle);
					Windows.SetWindowPos(ClientHandle, IntPtr.Zero, 0, 0, 0, 0, 0x37);
				}
			}
			return Result;
		}

		/// <summary>Disables the thread's visible, enabled windows other than ActiveWindow, and returns them for EnableTaskWindows.</summary>
		public static object DisableTaskWindows([THandle] IntPtr ActiveWindow)
		{
			List<IntPtr> Result = new List<IntPtr>();
			Windows.EnumThreadWindows(Windows.GetCurrentThreadId(), new TFNWndEnumProc(delegate (IntPtr Window, IntPtr Data)
			{
				if (Window != ActiveWindow && (int) Windows.IsWindowVisible(Window) != 0 && (int) Windows.IsWindowEnabled(Window) != 0)
				{
					Result.Add(Window);
				}
				return (LongBool) 1;
			}), IntPtr.Zero);
			foreach (IntPtr LWindow in Result)
			{
				Windows.EnableWindow(LWindow, (LongBool) 0);
			}
			return Result;
		}

		public static void EnableTaskWindows(object WindowList)
		{
			List<IntPtr> LList = WindowList as List<IntPtr>;
			if (LList != null)
			{
				foreach (IntPtr LWindow in LList)
				{
					if ((int) Windows.IsWindow(LWindow) != 0)
					{
						Windows.EnableWindow(LWindow, (LongBool) (-1));
					}
				}
			}
		}
	}
}
