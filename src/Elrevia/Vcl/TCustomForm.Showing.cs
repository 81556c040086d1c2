using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// The parts of the form that start and hand on what the rest of the form holds: the modal
	/// loop, showing and hiding, activation and MDI child creation.
	/// </summary>
	public partial class TCustomForm
	{
		/// <summary>
		/// Shows the form with the program's other windows disabled and runs the message loop
		/// until ModalResult is set (CloseModal may refuse and reset it) or the program ends;
		/// then hides the form, gives the other windows back and returns ModalResult.
		/// </summary>
		[UIPermission(SecurityAction.LinkDemand, Window = UIPermissionWindow.AllWindows)]
		public virtual int ShowModal()
		{
			int Result;
			if (this.Visible || !this.Enabled || (this.FFormState & TFormState.fsModal) != 0 || this.FormStyle == TFormStyle.fsMDIChild)
			{
				throw new EInvalidOperation(Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:SCannotShowModal"));
			}
			if (Windows.GetCapture() != IntPtr.Zero)
			{
				Windows.SendMessage(Windows.GetCapture(), 0x1f, IntPtr.Zero, IntPtr.Zero);
			}
			Windows.ReleaseCapture();
			this.FFormState |= TFormState.fsModal;
			IntPtr activeWindow = Windows.GetActiveWindow();
			TCursor saveCursor = Forms.Screen.Cursor;
			// The form that had the focus is kept to get it back; this form counts as focused
			// from here, so the activation below is the only one it gets.
			Forms.Screen.FSaveFocusedList.Insert(0, Forms.Screen.FFocusedForm);
			Forms.Screen.FFocusedForm = this;
			Forms.Screen.Cursor = TCursor.crDefault;
			object windowList = null;
			try
			{
				// The window is made before the others are disabled, so an automatic popup
				// mode still finds the active form as its owner.
				this.HandleNeeded();
				windowList = Forms.DisableTaskWindows(this.Handle);
				this.ModalResult = TModalResult.mrNone;
				this.Show();
				try
				{
					Windows.SendMessage(this.Handle, 0xb000, IntPtr.Zero, IntPtr.Zero);
					do
					{
						Forms.Application.HandleMessage();
						if (Forms.Application.Terminated)
						{
							this.ModalResult = TModalResult.mrCancel;
						}
						else if (this.ModalResult != TModalResult.mrNone)
						{
							this.CloseModal();
						}
					}
					while (this.ModalResult == TModalResult.mrNone);
					Result = (int) this.ModalResult;
					if (this.HandleAllocated())
					{
						Windows.SendMessage(this.Handle, 0xb001, IntPtr.Zero, IntPtr.Zero);
						if (Windows.GetActiveWindow() != this.Handle)
						{
							activeWindow = IntPtr.Zero;
						}
					}
				}
				finally
				{
					this.Hide();
				}
			}
			finally
			{
				Forms.EnableTaskWindows(windowList);
				if (Forms.Screen.FSaveFocusedList.Count > 0)
				{
					Forms.Screen.FFocusedForm = Forms.Screen.FSaveFocusedList[0] as TCustomForm;
					Forms.Screen.FSaveFocusedList.Delete(0);
				}
				else
				{
					Forms.Screen.FFocusedForm = null;
				}
				if (activeWindow != IntPtr.Zero && (int) Windows.IsWindow(activeWindow) != 0)
				{
					Windows.SetActiveWindow(activeWindow);
				}
				Forms.Screen.Cursor = saveCursor;
				this.FFormState &= ~TFormState.fsModal;
			}
			return Result;
		}

		/// <summary>
		/// Showing a top-level form raises OnShow, places it as Position and DefaultMonitor say and
		/// shows its window in its WindowState; hiding raises OnHide and hides the window. A form
		/// inside a parent shows like any control.
		/// </summary>
		[MessageMethod(0xb019)]
		public override void CMShowingChanged(ref TMessage Message)
		{
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0)
			{
				base.CMShowingChanged(ref Message);
				return;
			}
			if ((this.FFormState & TFormState.fsShowing) != 0)
			{
				throw new EInvalidOperation(Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:SVisibleChanged"));
			}
			this.FFormState |= TFormState.fsShowing;
			try
			{
				if (this.Showing)
				{
					try
					{
						this.DoShow();
					}
					catch (Exception exception)
					{
						Elrevia.Delphi.Units.System.CurrentException = exception;
						Forms.Application.HandleException(this);
						Elrevia.Delphi.Units.System.CurrentException = null;
					}
					if (this.Parent != null)
					{
						base.CMShowingChanged(ref Message);
					}
					else if (this.FormStyle == TFormStyle.fsMDIChild)
					{
						Windows.ShowWindow(this.Handle, WindowStateShowCommands.ShowCommands[(int) this.FWindowState]);
						if (Forms.Application.MainForm != null && Forms.Application.MainForm.ClientHandle != IntPtr.Zero)
						{
							Windows.SendMessage(Forms.Application.MainForm.ClientHandle, 0x222, this.Handle, IntPtr.Zero);
						}
					}
					else
					{
						if (this.FWindowState == TWindowState.wsNormal)
						{
							this.PlaceWindow();
						}
						Windows.ShowWindow(this.Handle, WindowStateShowCommands.ShowCommands[(int) this.FWindowState]);
					}
				}
				else
				{
					try
					{
						this.DoHide();
					}
					catch (Exception exception)
					{
						Elrevia.Delphi.Units.System.CurrentException = exception;
						Forms.Application.HandleException(this);
						Elrevia.Delphi.Units.System.CurrentException = null;
					}
					if (object.Equals(Forms.Screen.ActiveForm, this))
					{
						this.MergeMenu(false);
					}
					if (this.Parent != null)
					{
						base.CMShowingChanged(ref Message);
					}
					else
					{
						Windows.ShowWindow(this.Handle, 0);
					}
				}
			}
			finally
			{
				this.FFormState &= ~TFormState.fsShowing;
			}
		}

		/// <summary>
		/// Centres the form as Position asks (on its monitor, the desktop, the main form or the
		/// owner form), then moves it to the monitor DefaultMonitor names.
		/// </summary>
		internal void PlaceWindow()
		{
			TRect area;
			bool center = true;
			switch (this.FPosition)
			{
				case TPosition.poScreenCenter:
					area = this.Monitor.BoundsRect;
					break;
				case TPosition.poDesktopCenter:
					int left = MultiMon.GetSystemMetrics(76);
					int top = MultiMon.GetSystemMetrics(77);
					area = Types.Rect(left, top, left + MultiMon.GetSystemMetrics(78), top + MultiMon.GetSystemMetrics(79));
					break;
				case TPosition.poMainFormCenter:
				case TPosition.poOwnerFormCenter:
				{
					TCustomForm centerForm = null;
					if (this.FPosition == TPosition.poOwnerFormCenter)
					{
						centerForm = TComponentHelper.get_Owner(this) as TCustomForm;
					}
					if (centerForm == null || object.Equals(centerForm, this))
					{
						centerForm = Forms.Application.MainForm;
					}
					if (centerForm != null && !object.Equals(centerForm, this) && centerForm.HandleAllocated())
					{
						Windows.GetWindowRect(centerForm.Handle, out area);
					}
					else
					{
						area = this.Monitor.BoundsRect;
					}
					break;
				}
				default:
					area = default(TRect);
					center = false;
					break;
			}
			if (center)
			{
				((TWinControl) this).SetBounds(area.Left + ((area.Right - area.Left) - this.Width) / 2, area.Top + ((area.Bottom - area.Top) - this.Height) / 2, this.Width, this.Height);
			}
			if ((this.FPosition != TPosition.poDesigned) && (this.FPosition != TPosition.poDesktopCenter))
			{
				this.SetWindowToMonitor();
			}
		}

		object IServiceProvider.GetService(Type AType)
		{
			object Result = this.GetService(AType);
			return Result;
		}

		/// <summary>SetFocusedControl's activation of this form.</summary>
		[MessageMethod(0xb000)]
		public virtual void CMActivate(ref TMessage Message)
		{
			this.Activate();
		}

		[MessageMethod(0xb001)]
		public virtual void CMDeactivate(ref TMessage Message)
		{
			this.Deactivate();
		}

		/// <summary>
		/// An MDI child's window is made by its frame's MDI client (WM_MDICREATE) and flagged, so
		/// DestroyWindowHandle asks the client to destroy it; every other form makes its own.
		/// </summary>
		[UIPermission(SecurityAction.LinkDemand, Window = UIPermissionWindow.AllWindows)]
		protected internal override void CreateWindowHandle([In] TCreateParams Params)
		{
			if ((this.FormStyle == TFormStyle.fsMDIChild) && ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0))
			{
				if ((Forms.Application.MainForm == null) || (Forms.Application.MainForm.ClientHandle == IntPtr.Zero))
				{
					throw new EInvalidOperation(Elrevia.Delphi.Units.System.LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:SNoMDIForm"));
				}
				tagMDICREATESTRUCT createStruct = new tagMDICREATESTRUCT();
				createStruct.szClass = Params.WinClassName;
				createStruct.szTitle = Params.Caption;
				createStruct.hOwner = WinUtils.HInstance();
				createStruct.x = Params.X;
				createStruct.y = Params.Y;
				createStruct.cx = Params.Width;
				createStruct.cy = Params.Height;
				createStruct.style = Params.Style;
				createStruct.lParam = Params.Param;
				IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(tagMDICREATESTRUCT)));
				try
				{
					Marshal.StructureToPtr(createStruct, buffer, false);
					this.WindowHandle = Windows.SendMessage(Forms.Application.MainForm.ClientHandle, 0x220, IntPtr.Zero, buffer);
				}
				finally
				{
					Marshal.DestroyStructure(buffer, typeof(tagMDICREATESTRUCT));
					Marshal.FreeHGlobal(buffer);
				}
				this.FFormState |= TFormState.fsCreatedMDIChild;
			}
			else
			{
				base.CreateWindowHandle(Params);
				this.FFormState &= ~TFormState.fsCreatedMDIChild;
			}
		}
	}
}
