using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// One scroll bar of a scrolling control: the range of its contents, the position it is
	/// scrolled to, and the window scroll bar that shows them.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	public class TControlScrollBar : MarshalByRefObject
	{
		internal TScrollingWinControl FControl;
		internal TScrollBarKind FKind;
		internal int FIncrement;
		internal int FPosition;
		internal int FRange;
		internal int FMargin;
		internal bool FVisible;
		internal bool FTracking;

		static TControlScrollBar()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Forms).TypeHandle);
		}

		internal TControlScrollBar(TScrollingWinControl AControl, TScrollBarKind AKind)
		{
			FControl = AControl;
			FKind = AKind;
			FIncrement = 8;
			FVisible = true;
		}

		public void Assign(MarshalByRefObject Source)
		{
			if (Source is TControlScrollBar)
			{
				TControlScrollBar LSource = (TControlScrollBar) Source;
				FIncrement = LSource.FIncrement;
				FMargin = LSource.FMargin;
				FTracking = LSource.FTracking;
				FVisible = LSource.FVisible;
				Range = LSource.FRange;
				Position = LSource.FPosition;
			}
			else
			{
				TPersistentHelper.Assign(this, Source);
			}
		}

		/// <summary>The client extent along this bar.</summary>
		internal int ControlSize()
		{
			int Result = FKind == TScrollBarKind.sbHorizontal ? FControl.ClientWidth : FControl.ClientHeight;
			return Result;
		}

		/// <summary>How far the contents can scroll: the range beyond the client extent.</summary>
		internal int CalcRange()
		{
			int Result = 0;
			if (FVisible)
			{
				Result = global::System.Math.Max(0, FRange - ControlSize());
			}
			return Result;
		}

		public bool IsScrollBarVisible()
		{
			bool Result = CalcRange() > 0;
			return Result;
		}

		/// <summary>Keeps the position inside the range and shows the bar on the window, hidden when all fits.</summary>
		internal void Update()
		{
			int LCalcRange = CalcRange();
			if (FPosition > LCalcRange)
			{
				SetPosition(LCalcRange);
			}
			if (FControl.HandleAllocated())
			{
				tagSCROLLINFO LInfo = new tagSCROLLINFO();
				LInfo.cbSize = (uint) Marshal.SizeOf(typeof(tagSCROLLINFO));
				LInfo.fMask = 0x17;
				LInfo.nMin = 0;
				if (LCalcRange > 0)
				{
					LInfo.nMax = FRange - 1;
					LInfo.nPage = (uint) ControlSize();
				}
				else
				{
					LInfo.nMax = 0;
					LInfo.nPage = 0;
				}
				LInfo.nPos = FPosition;
				Windows.SetScrollInfo(FControl.Handle, FKind == TScrollBarKind.sbHorizontal ? 0 : 1, ref LInfo, (LongBool) (-1));
			}
		}

		/// <summary>Scrolls the control's children by the change and moves the bar's thumb.</summary>
		internal void SetPosition(int Value)
		{
			if (Value < 0)
			{
				Value = 0;
			}
			if (Value != FPosition)
			{
				int LOldPos = FPosition;
				FPosition = Value;
				if (FKind == TScrollBarKind.sbHorizontal)
				{
					FControl.ScrollBy(LOldPos - Value, 0);
				}
				else
				{
					FControl.ScrollBy(0, LOldPos - Value);
				}
				if (FControl.HandleAllocated())
				{
					Windows.SetScrollPos(FControl.Handle, FKind == TScrollBarKind.sbHorizontal ? 0 : 1, FPosition, (LongBool) (-1));
				}
			}
		}

		/// <summary>
		/// A scroll message (WM_HSCROLL/WM_VSCROLL: the code in the low word, the thumb position
		/// in the high word) moves the position by a line, a page, or to the thumb.
		/// </summary>
		internal void ScrollMessage(TMessageRecord Message)
		{
			int LCode = (short) ((long) Message.WParam & 0xffff);
			int LPos = (short) (((long) Message.WParam >> 16) & 0xffff);
			switch (LCode)
			{
				case 0:
					Position = FPosition - FIncrement;
					break;
				case 1:
					Position = FPosition + FIncrement;
					break;
				case 2:
					Position = FPosition - ControlSize();
					break;
				case 3:
					Position = FPosition + ControlSize();
					break;
				case 4:
					Position = LPos;
					break;
				case 5:
					if (FTracking)
					{
						Position = LPos;
					}
					break;
				case 6:
					Position = 0;
					break;
				case 7:
					Position = CalcRange();
					break;
			}
		}

		public int Increment
		{
			get { return FIncrement; }
			set { FIncrement = value; }
		}

		public int Margin
		{
			get { return FMargin; }
			set { FMargin = value; }
		}

		public int Position
		{
			get { return FPosition; }
			set { SetPosition(global::System.Math.Min(value, CalcRange())); }
		}

		/// <summary>The extent of the contents; set by the control itself while it scrolls automatically.</summary>
		public int Range
		{
			get { return FRange; }
			set
			{
				FRange = global::System.Math.Max(0, value);
				FControl.UpdateScrollBars();
			}
		}

		public bool Tracking
		{
			get { return FTracking; }
			set { FTracking = value; }
		}

		public bool Visible
		{
			get { return FVisible; }
			set
			{
				FVisible = value;
				FControl.UpdateScrollBars();
			}
		}

		/// <summary>The position the contents are scrolled to, 0 while the bar is hidden.</summary>
		public int ScrollPos
		{
			get
			{
				int Result = FVisible ? FPosition : 0;
				return Result;
			}
		}
	}
}
