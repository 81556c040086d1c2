/*
 * Raises OnTimer at a set interval through a hidden window. The constructor allocates that window
 * with WndProc as its procedure, and WndProc turns WM_TIMER into a call to Timer. UpdateTimer
 * re-arms system timer 1 whenever Enabled, Interval or the handler changes. Dispose runs once and
 * switches the timer off before it frees the window.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// Fires OnTimer every Interval milliseconds while Enabled, from the WM_TIMER that the message
	/// loop delivers to its own hidden window.
	/// </summary>
	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public class TTimer : Component, IDisposable
	{
		internal uint FInterval;
		internal IntPtr FWindowHandle;
		internal TNotifyEvent FOnTimer;
		internal bool FEnabled;
		protected internal bool Disposed_;

		static TTimer()
		{
			RuntimeHelpers.RunClassConstructor(typeof(ExtCtrls).TypeHandle);
		}

		public TTimer(Component AOwner)
		{
			TComponentHelper.Create(this, AOwner);
			FEnabled = true;
			FInterval = 1000;
			// No timer runs yet although Enabled is true, because UpdateTimer needs a handler:
			// setting OnTimer is what starts it.
			FWindowHandle = WinUtils.AllocateHWnd(new TWndMethod(WndProc));
		}

		public virtual void Dispose()
		{
			if (!Disposed_)
			{
				// FEnabled is cleared first so that UpdateTimer only kills the timer before the
				// window is freed.
				FEnabled = false;
				UpdateTimer();
				WinUtils.DeallocateHWnd(FWindowHandle);
				base.Dispose();
				Disposed_ = true;
			}
		}

		protected internal void WndProc(ref TMessage Msg)
		{
			// 0x113 is WM_TIMER.
			if (Msg.Msg == 0x113)
			{
				Timer();
			}
			else
			{
				Msg.Result = Windows.DefWindowProc(FWindowHandle, (uint) Msg.Msg, Msg.WParam, Msg.LParam);
			}
		}

		/// <summary>The system timer (id 1 on the window) runs only with an interval, Enabled and a handler.</summary>
		protected internal void UpdateTimer()
		{
			// Killing first leaves at most one timer, and none when Interval is 0, Enabled is
			// false or there is no handler.
			Windows.KillTimer(FWindowHandle, 1);
			if (FInterval != 0 && FEnabled && FOnTimer != null)
			{
				Windows.SetTimer(FWindowHandle, 1, FInterval, null);
			}
		}

		protected internal virtual void Timer()
		{
			if (FOnTimer != null)
			{
				FOnTimer(this);
			}
		}

		public bool Enabled
		{
			get
			{
				bool Result = FEnabled;
				return Result;
			}
			set
			{
				if (value != FEnabled)
				{
					FEnabled = value;
					UpdateTimer();
				}
			}
		}

		public uint Interval
		{
			get
			{
				uint Result = FInterval;
				return Result;
			}
			set
			{
				if (value != FInterval)
				{
					FInterval = value;
					UpdateTimer();
				}
			}
		}

		public TNotifyEvent get_OnTimer()
		{
			return FOnTimer;
		}

		public void set_OnTimer(TNotifyEvent Value)
		{
			FOnTimer = Value;
			UpdateTimer();
		}

		public event TNotifyEvent OnTimer
		{
			add
			{
				// Adding replaces the handler rather than chaining it: after two adds, only the
				// second one fires.
				set_OnTimer(value);
			}
			remove
			{
				// Removing a handler other than the current one changes nothing.
				if (FOnTimer == value)
				{
					set_OnTimer(null);
				}
			}
		}
	}
}
