/*
 * Runs a task dialog that positions itself and answers help requests. Execute keeps the parent
 * window so that, once the dialog is created, DoOnDialogCreated can move it to Position on the
 * monitor nearest the parent, centring each negative coordinate. A button result of -1 keeps the
 * dialog open and shows help for HelpContext through the application's help system.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	internal class TPositionedTaskDialog : TCustomTaskDialog
	{
		internal string FHelpFile;
		internal IntPtr FParentWnd;
		internal TPoint FPosition;
		protected override void DoOnButtonClicked(int AModalResult, ref bool CanClose)
		{
			// Other results leave CanClose as the base gave it.
			if (AModalResult == -1)
			{
				CanClose = false;
				DoOnHelp();
			}
		}
		protected override void DoOnDialogCreated()
		{
			int X;
			int Y;
			TRect R;
			IntPtr Monitor;
			tagMONITORINFO Info = new tagMONITORINFO();
			X = Position.X;
			Y = Position.Y;
			// The nearest monitor is picked, so a parent window that is off-screen or zero
			// still yields a monitor.
			Monitor = Elrevia.Vcl.Units.MultiMon.MonitorFromWindow(FParentWnd, Elrevia.Vcl.Units.MultiMon.MONITOR_DEFAULTTONEAREST);
			Info.cbSize = (uint)Marshal.SizeOf(typeof(tagMONITORINFO));
			if (Elrevia.Vcl.Units.MultiMon.GetMonitorInfo(Monitor, ref Info))
			{
				Elrevia.Vcl.Units.Windows.GetWindowRect(Handle, out R);
				// Position is relative to the monitor's top-left corner. Worked example: on a
				// 1920x1080 monitor whose left edge is at 1920, a 400-pixel-wide window with X =
				// -1 gets X = (1920 - 400) / 2 = 760, then 760 + 1920 = 2680.
				if (X < 0)
				{
					X = (Info.rcMonitor.Right - Info.rcMonitor.Left - (R.Right - R.Left)) / 2;
				}
				if (Y < 0)
				{
					Y = (Info.rcMonitor.Bottom - Info.rcMonitor.Top - (R.Bottom - R.Top)) / 2;
				}
				X += Info.rcMonitor.Left;
				Y += Info.rcMonitor.Top;
				// Only the location changes (SWP_NOSIZE|SWP_NOZORDER|SWP_NOACTIVATE); if
				// GetMonitorInfo fails, the dialog stays where it was created.
				Elrevia.Vcl.Units.Windows.SetWindowPos(Handle, IntPtr.Zero, X, Y, 0, 0, 1 | 4 | 16);
			}
		}
		protected override void DoOnHelp()
		{
			string HelpFileName;
			IHelpSystem HelpSystem;
			// A zero HelpContext shows no help, and an empty FHelpFile falls back to the
			// application's help file.
			if (HelpContext != 0)
			{
				if (Elrevia.Delphi.Units.System.CompareStrings(FHelpFile, "") == 0)
				{
					HelpFileName = Elrevia.Vcl.Units.Forms.Application.HelpFile;
				} else
				{
					HelpFileName = HelpFile;
				}
				if (Elrevia.Vcl.Units.HelpIntfs.GetHelpSystem(out HelpSystem))
				{
					try
					{
						HelpSystem.Hook((int)Elrevia.Vcl.Units.Forms.Application.Handle, HelpFileName, 1, HelpContext);
					}
					catch (Exception Ex)
					{
						// The exception is set as the current one only while ShowHelpException
						// runs and is not rethrown, so a help failure does not leave the button
						// handler.
						Elrevia.Delphi.Units.System.CurrentException = Ex;
						ShowHelpException(Ex);
						Elrevia.Delphi.Units.System.CurrentException = null;
					}
				}
			}
		}
		public override bool Execute([THandle] IntPtr ParentWnd)
		{
			bool Result;
			// Stored before the base call so that it is set by the time DoOnDialogCreated reads
			// it.
			FParentWnd = ParentWnd;
			Result = base.Execute(ParentWnd);
			return Result;
		}
		[Browsable(false)]
		public string HelpFile
		{
			get
			{
				string Result = FHelpFile;
				return Result;
			}
			set
			{
				FHelpFile = value;
			}
		}
		[Browsable(false)]
		public TPoint Position
		{
			get
			{
				TPoint Result = FPosition;
				return Result;
			}
			set
			{
				FPosition = value;
			}
		}
		static TPositionedTaskDialog()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Dialogs).TypeHandle);
		}
		public TPositionedTaskDialog(Component AOwner) : base(AOwner)
		{
		}
		[ComVisible(false)]
		[CLSCompliant(false)]
		public class MetaClass : TCustomTaskDialog.MetaClass
		{
			public static MetaClass Instance;
			public MetaClass() : base()
			{
				FInstanceTypeHandle = typeof(TPositionedTaskDialog).TypeHandle;
				FClassParent = TCustomTaskDialog.MetaClass.Instance;
			}
			static MetaClass()
			{
				Instance = new MetaClass();
				RuntimeHelpers.RunClassConstructor(typeof(TPositionedTaskDialog).TypeHandle);
			}
			public override object Create(Component AOwner)
			{
				object Result = new TPositionedTaskDialog(AOwner);
				return Result;
			}
		}
	}
}
