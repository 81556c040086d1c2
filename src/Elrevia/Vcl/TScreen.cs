/*
 * Keeps program-wide screen state: every registered custom form plus the subset that are TForm,
 * the active and focused forms and control, and the monitors, cursors and keyboard layout read
 * from the system. Forms enter through AddForm and leave through RemoveForm, which clears the
 * active, focused and main-form references to them before calling UpdateLastActive to raise any
 * change events. Monitors are enumerated lazily, and cursor handles are looked up by index with
 * the default cursor as the fallback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// The screen the program runs on: its forms in most-recently-active order, the active and
	/// focused forms, the monitors, the resolution, the cursors and the input methods.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	public class TScreen : Component
	{
		/// <summary>
		/// Holds only forms that are TForm; FCustomForms holds every form added, so a TForm sits in
		/// both lists.
		/// </summary>
		internal TList FForms;
		internal TList FCustomForms;
		internal TList FSaveFocusedList;
		internal TList FMonitors;
		internal TWinControl FActiveControl;
		/// <summary>
		/// Together with FLastActiveCustomForm, these are the values UpdateLastActive last
		/// reported; an event fires only when the current value differs.
		/// </summary>
		internal TWinControl FLastActiveControl;
		internal TCustomForm FActiveCustomForm;
		internal TCustomForm FLastActiveCustomForm;
		internal TForm FActiveForm;
		internal TCustomForm FFocusedForm;
		internal TCursor FCursor;
		/// <summary>
		/// Cursor handles by cursor index; index 0 is never stored here but goes to FDefaultCursor
		/// instead.
		/// </summary>
		internal Dictionary<int, IntPtr> FCursors;
		[THandle]
		internal IntPtr FDefaultCursor;
		internal int FPixelsPerInch;
		internal TFont FMenuFont;
		internal TStringList FImes;
		internal string FDefaultIme;
		[THandle]
		internal IntPtr FDefaultKbLayout;
		internal TNotifyEvent FOnActiveControlChange;
		internal TNotifyEvent FOnActiveFormChange;

		static TScreen()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Forms).TypeHandle);
		}

		public TScreen(Component AOwner)
		{
			TComponentHelper.Create(this, AOwner);
			FForms = new TList();
			FCustomForms = new TList();
			FSaveFocusedList = new TList();
			FMonitors = new TList();
			FCursors = new Dictionary<int, IntPtr>();
			FMenuFont = new TFont();
			FImes = new TStringList();
			FDefaultIme = "";
			// The whole-screen device context is borrowed only long enough to read the value kept
			// as PixelsPerInch, then released at once.
			IntPtr DC = Windows.GetDC(IntPtr.Zero);
			FPixelsPerInch = Windows.GetDeviceCaps(DC, 90);
			Windows.ReleaseDC(IntPtr.Zero, DC);
			InitCursors();
			FDefaultKbLayout = Windows.GetKeyboardLayout(0);
		}

		protected override void Dispose(bool Disposing)
		{
			if (Disposing)
			{
				FMenuFont.Free();
				FImes.Free();
			}
			base.Dispose(Disposing);
		}

		/// <summary>The stock cursors by index; crDefault is the arrow.</summary>
		internal void InitCursors()
		{
			FDefaultCursor = Windows.LoadCursor(IntPtr.Zero, 32512);
			// Each pair maps a cursor index to a stock cursor id, loaded from the system's own
			// resources because the instance handle is null.
			int[][] LStock = {
				new int[] { -2, 32512 }, new int[] { -3, 32515 }, new int[] { -4, 32513 }, new int[] { -6, 32643 },
				new int[] { -7, 32645 }, new int[] { -8, 32642 }, new int[] { -9, 32644 }, new int[] { -10, 32516 },
				new int[] { -11, 32514 }, new int[] { -18, 32648 }, new int[] { -19, 32650 }, new int[] { -20, 32651 },
				new int[] { -21, 32649 }, new int[] { -22, 32646 } };
			foreach (int[] LPair in LStock)
			{
				FCursors[LPair[0]] = Windows.LoadCursor(IntPtr.Zero, LPair[1]);
			}
		}

		/// <summary>Reads the monitors from the system again, in the order it reports them.</summary>
		public void GetMonitors()
		{
			// Clearing first means a second call reflects the current monitors instead of
			// appending duplicates.
			FMonitors.Clear();
			MultiMon.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, new TMonitorEnumProc(EnumMonitorsProc), IntPtr.Zero);
		}

		private LongBool EnumMonitorsProc([THandle] IntPtr hMonitor, IntPtr hdcMonitor, IntPtr lprcMonitor, IntPtr dwData)
		{
			TMonitor LMonitor = new TMonitor();
			LMonitor.FHandle = hMonitor;
			FMonitors.Add(LMonitor);
			// A nonzero return lets EnumDisplayMonitors go on to the next monitor, so the whole
			// set is collected.
			LongBool Result = (LongBool) 1;
			return Result;
		}

		public void AddForm(TCustomForm AForm)
		{
			FCustomForms.Add(AForm);
			if (AForm is TForm)
			{
				FForms.Add(AForm);
			}
		}

		/// <summary>Takes a form out of the lists and out of the active and focused places it held.</summary>
		public void RemoveForm(TCustomForm AForm)
		{
			FCustomForms.Remove(AForm);
			FForms.Remove(AForm);
			FSaveFocusedList.Remove(AForm);
			if (object.Equals(FActiveCustomForm, AForm))
			{
				FActiveCustomForm = null;
				FActiveControl = null;
			}
			if (object.Equals(FActiveForm, AForm))
			{
				FActiveForm = null;
			}
			// The application's main form is forgotten too, so it does not keep pointing at a
			// removed form.
			if (object.Equals(Forms.Application.FMainForm, AForm))
			{
				Forms.Application.FMainForm = null;
			}
			if (object.Equals(FFocusedForm, AForm))
			{
				FFocusedForm = null;
			}
			if (object.Equals(FLastActiveCustomForm, AForm))
			{
				FLastActiveCustomForm = null;
			}
			UpdateLastActive();
		}

		/// <summary>
		/// Lays out the top-level forms that have an Align, in the primary monitor's work area, the
		/// way a parent aligns its children: top, bottom, left, right, then client.
		/// </summary>
		public void AlignForm(TCustomForm AForm)
		{
			// Without a primary monitor, the rectangle falls back to the system metrics at indexes
			// 0 and 1, used as the right and bottom edges from the origin.
			TRect LRect = PrimaryMonitor != null ? PrimaryMonitor.WorkareaRect : Types.Rect(0, 0, MultiMon.GetSystemMetrics(0), MultiMon.GetSystemMetrics(1));
			TAlign[] LOrder = { TAlign.alTop, TAlign.alBottom, TAlign.alLeft, TAlign.alRight, TAlign.alClient };
			// Each pass narrows LRect for the next one. In a work area of 0,0,1920,1040, a top
			// form 100 tall is placed at 0,0 with width 1920, and Top becomes 100. A left form 300
			// wide is then placed at 0,100 with height 940, and Left becomes 300. A client form
			// fills the 1620 by 940 that remain.
			foreach (TAlign LAlign in LOrder)
			{
				int I;
				int LLast;
				for (I = 0, LLast = FCustomForms.Count - 1; I <= LLast; ++I)
				{
					TCustomForm LForm = FCustomForms[I] as TCustomForm;
					// Child forms, invisible or minimized forms, and forms of another alignment
					// are skipped; forms of the same alignment stack in list order.
					if (LForm.Parent == null && LForm.Align == LAlign && LForm.Visible && LForm.WindowState != TWindowState.wsMinimized)
					{
						switch (LAlign)
						{
							case TAlign.alTop:
								LForm.SetBounds(LRect.Left, LRect.Top, LRect.Right - LRect.Left, LForm.Height);
								LRect.Top += LForm.Height;
								break;
							case TAlign.alBottom:
								LForm.SetBounds(LRect.Left, LRect.Bottom - LForm.Height, LRect.Right - LRect.Left, LForm.Height);
								LRect.Bottom -= LForm.Height;
								break;
							case TAlign.alLeft:
								LForm.SetBounds(LRect.Left, LRect.Top, LForm.Width, LRect.Bottom - LRect.Top);
								LRect.Left += LForm.Width;
								break;
							case TAlign.alRight:
								LForm.SetBounds(LRect.Right - LForm.Width, LRect.Top, LForm.Width, LRect.Bottom - LRect.Top);
								LRect.Right -= LForm.Width;
								break;
							default:
								// Client forms are not stacked: each one gets the whole remaining
								// rectangle.
								LForm.SetBounds(LRect.Left, LRect.Top, LRect.Right - LRect.Left, LRect.Bottom - LRect.Top);
								break;
						}
					}
				}
			}
		}

		/// <summary>Tells the listeners when the active form or the active control changed since the last call.</summary>
		public void UpdateLastActive()
		{
			// An event fires only when the current value differs from the last one reported, so
			// repeated calls with no change raise nothing.
			if (!object.Equals(FLastActiveCustomForm, FActiveCustomForm))
			{
				FLastActiveCustomForm = FActiveCustomForm;
				if (FOnActiveFormChange != null)
				{
					FOnActiveFormChange(this);
				}
			}
			if (!object.Equals(FLastActiveControl, FActiveControl))
			{
				FLastActiveControl = FActiveControl;
				if (FOnActiveControlChange != null)
				{
					FOnActiveControlChange(this);
				}
			}
		}

		public int FormCount
		{
			get { return FForms.Count; }
		}

		public TForm get_Forms(int Index)
		{
			TForm Result = FForms[Index] as TForm;
			return Result;
		}

		public int CustomFormCount
		{
			get { return FCustomForms.Count; }
		}

		public TCustomForm get_CustomForms(int Index)
		{
			TCustomForm Result = FCustomForms[Index] as TCustomForm;
			return Result;
		}

		public TForm ActiveForm
		{
			get { return FActiveForm; }
		}

		public TCustomForm ActiveCustomForm
		{
			get { return FActiveCustomForm; }
		}

		public TWinControl ActiveControl
		{
			get { return FActiveControl; }
		}

		public TCustomForm FocusedForm
		{
			get { return FFocusedForm; }
		}

		public int MonitorCount
		{
			get
			{
				// Monitors are enumerated on first use; an empty list is taken to mean they have
				// not been enumerated yet.
				if (FMonitors.Count == 0)
				{
					GetMonitors();
				}
				int Result = FMonitors.Count;
				return Result;
			}
		}

		public TMonitor get_Monitors(int Index)
		{
			if (FMonitors.Count == 0)
			{
				GetMonitors();
			}
			TMonitor Result = FMonitors[Index] as TMonitor;
			return Result;
		}

		public TMonitor PrimaryMonitor
		{
			get
			{
				int I;
				int LLast;
				// Returns the first monitor whose flag marks it as primary, or null when none has
				// the flag; each check asks the system again.
				for (I = 0, LLast = MonitorCount - 1; I <= LLast; ++I)
				{
					if (get_Monitors(I).Primary)
					{
						return get_Monitors(I);
					}
				}
				return null;
			}
		}

		public int PixelsPerInch
		{
			get { return FPixelsPerInch; }
		}

		/// <summary>The cursor the whole program shows; crDefault lets each control choose.</summary>
		public TCursor Cursor
		{
			get { return FCursor; }
			set
			{
				// SetCursor runs only when the value changes; the handle comes from get_Cursors,
				// so an unknown index shows the default cursor.
				if (FCursor != value)
				{
					FCursor = value;
					Windows.SetCursor(get_Cursors((int) value));
				}
			}
		}

		[return: THandle]
		public IntPtr get_Cursors(int Index)
		{
			IntPtr Result;
			// Index 0 and any index with no stored handle both return the default cursor.
			if (Index == 0 || !FCursors.TryGetValue(Index, out Result))
			{
				Result = FDefaultCursor;
			}
			return Result;
		}

		public void set_Cursors(int Index, [THandle] IntPtr Handle)
		{
			if (Index == 0)
			{
				FDefaultCursor = Handle;
			}
			else
			{
				FCursors[Index] = Handle;
			}
		}

		public TFont MenuFont
		{
			get { return FMenuFont; }
			// Copies into the screen's own font, so the object MenuFont returns stays the same.
			set { FMenuFont.Assign(value); }
		}

		/// <summary>The input method of the default keyboard layout; empty, as no input method is installed here.</summary>
		public string DefaultIme
		{
			get { return FDefaultIme; }
		}

		[THandle]
		public IntPtr DefaultKbLayout
		{
			get { return FDefaultKbLayout; }
		}

		/// <summary>The installed input methods by name, each with its keyboard layout; none here.</summary>
		public TStrings Imes
		{
			get { return FImes; }
		}

		public TNotifyEvent get_OnActiveControlChange()
		{
			return FOnActiveControlChange;
		}

		public void set_OnActiveControlChange(TNotifyEvent Value)
		{
			FOnActiveControlChange = Value;
		}

		public event TNotifyEvent OnActiveControlChange
		{
			// Adding replaces any earlier handler, since only one is held; removing clears the
			// handler only if that same delegate is the one held.
			add { set_OnActiveControlChange(value); }
			remove { if (FOnActiveControlChange == value) set_OnActiveControlChange(null); }
		}

		public TNotifyEvent get_OnActiveFormChange()
		{
			return FOnActiveFormChange;
		}

		public void set_OnActiveFormChange(TNotifyEvent Value)
		{
			FOnActiveFormChange = Value;
		}

		public event TNotifyEvent OnActiveFormChange
		{
			add { set_OnActiveFormChange(value); }
			remove { if (FOnActiveFormChange == value) set_OnActiveFormChange(null); }
		}
	}
}
