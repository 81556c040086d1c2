/*
 * Holds four edge distances for a control and converts between the control's own bounds and bounds
 * that include them. TMargins starts at 3 on every side, and TPadding at 0 by overriding
 * InitDefaults, which the base constructor calls. The conversions add or subtract the margins only
 * when the control has csAlignWithMargins; otherwise they pass its bounds through unchanged.
 * TSizeConstraints keeps minimum and maximum width and height, 0 meaning no limit. Each class
 * reports changes through a single OnChange handler.
 */
using System;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>
	/// Space kept around a control when it is aligned with csAlignWithMargins. The Control*
	/// members give the control's bounds with the margins added.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public class TMargins : MarshalByRefObject
	{
		/// <summary>
		/// May be null; SetControlBounds then does nothing and WithMargins is false.
		/// </summary>
		internal TControl FControl;
		internal int FLeft;
		internal int FTop;
		internal int FRight;
		internal int FBottom;
		internal TNotifyEvent FOnChange;

		static TMargins()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Controls).TypeHandle);
		}

		public TMargins(TControl Control)
		{
			FControl = Control;
			InitDefaults();
		}

		protected internal virtual void InitDefaults()
		{
			FLeft = 3;
			FTop = 3;
			FRight = 3;
			FBottom = 3;
		}

		protected internal void Change()
		{
			if (FOnChange != null)
				FOnChange(this);
		}

		public void Free()
		{
			TObjectHelper.Free(this);
		}

		public void Assign(object Source)
		{
			TMargins LSource = Source as TMargins;
			// Any other source is ignored; a TMargins source always fires Change, even with equal
			// values.
			if (LSource != null)
			{
				FLeft = LSource.FLeft;
				FTop = LSource.FTop;
				FRight = LSource.FRight;
				FBottom = LSource.FBottom;
				Change();
			}
		}

		public void SetBounds(int ALeft, int ATop, int ARight, int ABottom)
		{
			// Change fires only when at least one edge differs, so the single-edge setters below
			// stay silent for an unchanged value.
			if (ALeft != FLeft || ATop != FTop || ARight != FRight || ABottom != FBottom)
			{
				FLeft = ALeft;
				FTop = ATop;
				FRight = ARight;
				FBottom = ABottom;
				Change();
			}
		}

		private bool WithMargins
		{
			get
			{
				return FControl != null && (FControl.ControlStyle & TControlStyle.csAlignWithMargins) != 0;
			}
		}

		/// <summary>
		/// Sets the control's bounds from bounds that include the margins. While the parent aligns
		/// (Aligning) the control's anchor rules stay as they are.
		/// </summary>
		public void SetControlBounds(int ALeft, int ATop, int AWidth, int AHeight, bool Aligning = false)
		{
			if (FControl == null)
				return;
			// FAnchorMove is set for the call and cleared in finally, even when SetBounds throws.
			if (Aligning)
				FControl.FAnchorMove = true;
			try
			{
				// Margins come off only when the control has a parent: margins of 3 and bounds
				// (10, 10, 100, 50) give the control (13, 13, 94, 44).
				if (WithMargins && FControl.Parent != null)
					FControl.SetBounds(ALeft + FLeft, ATop + FTop, AWidth - (FLeft + FRight), AHeight - (FTop + FBottom));
				else
					FControl.SetBounds(ALeft, ATop, AWidth, AHeight);
			}
			finally
			{
				if (Aligning)
					FControl.FAnchorMove = false;
			}
		}

		public void SetControlBounds(TRect ARect, bool Aligning = false)
		{
			// Right and bottom become width and height.
			SetControlBounds(ARect.Left, ARect.Top, ARect.Right - ARect.Left, ARect.Bottom - ARect.Top, Aligning);
		}

		public int ControlLeft
		{
			get
			{
				// The reverse of SetControlBounds: a control at left 13 with a left margin of 3
				// reports 10.
				return WithMargins ? FControl.Left - FLeft : FControl.Left;
			}
		}

		public int ControlTop
		{
			get
			{
				return WithMargins ? FControl.Top - FTop : FControl.Top;
			}
		}

		public int ControlWidth
		{
			get
			{
				// A control 94 wide with left and right margins of 3 reports 100.
				return WithMargins ? FControl.Width + FLeft + FRight : FControl.Width;
			}
		}

		public int ControlHeight
		{
			get
			{
				return WithMargins ? FControl.Height + FTop + FBottom : FControl.Height;
			}
		}

		/// <summary>The control's explicit (not aligned) size with the margins.</summary>
		public int ExplicitWidth
		{
			get
			{
				return WithMargins ? FControl.ExplicitWidth + FLeft + FRight : FControl.ExplicitWidth;
			}
		}

		public int ExplicitHeight
		{
			get
			{
				return WithMargins ? FControl.ExplicitHeight + FTop + FBottom : FControl.ExplicitHeight;
			}
		}

		public int Left
		{
			get { return FLeft; }
			set { SetBounds(value, FTop, FRight, FBottom); }
		}

		public int Top
		{
			get { return FTop; }
			set { SetBounds(FLeft, value, FRight, FBottom); }
		}

		public int Right
		{
			get { return FRight; }
			set { SetBounds(FLeft, FTop, value, FBottom); }
		}

		public int Bottom
		{
			get { return FBottom; }
			set { SetBounds(FLeft, FTop, FRight, value); }
		}

		public TNotifyEvent get_OnChange()
		{
			return FOnChange;
		}

		public void set_OnChange(TNotifyEvent Value)
		{
			FOnChange = Value;
		}
	}

	/// <summary>Space kept inside a windowed control's client area; none by default.</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public class TPadding : TMargins
	{
		public TPadding(TControl Control) : base(Control)
		{
		}

		protected internal override void InitDefaults()
		{
			FLeft = 0;
			FTop = 0;
			FRight = 0;
			FBottom = 0;
		}
	}

	/// <summary>Limits of a control's size; 0 is no limit.</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public class TSizeConstraints : MarshalByRefObject
	{
		internal TControl FControl;
		internal int FMinWidth;
		internal int FMinHeight;
		internal int FMaxWidth;
		internal int FMaxHeight;
		internal TNotifyEvent FOnChange;

		static TSizeConstraints()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Controls).TypeHandle);
		}

		public TSizeConstraints(TControl Control)
		{
			// All four limits start at 0, no limit.
			FControl = Control;
		}

		protected internal void Change()
		{
			if (FOnChange != null)
				FOnChange(this);
		}

		public void Free()
		{
			TObjectHelper.Free(this);
		}

		public void Assign(object Source)
		{
			TSizeConstraints LSource = Source as TSizeConstraints;
			if (LSource != null)
			{
				FMinWidth = LSource.FMinWidth;
				FMinHeight = LSource.FMinHeight;
				FMaxWidth = LSource.FMaxWidth;
				FMaxHeight = LSource.FMaxHeight;
				Change();
			}
		}

		/// <summary>A maximum below the minimum raises the maximum, and the other way round.</summary>
		private void SetConstraints(int Index, int Value)
		{
			// Index picks the limit: 0 max height, 1 max width, 2 min height, 3 min width; an
			// unchanged value returns before Change.
			switch (Index)
			{
			case 0:
				if (Value == FMaxHeight)
					return;
				FMaxHeight = Value;
				// A positive maximum below the minimum pulls the minimum down to it: MinHeight
				// 100, then MaxHeight 50, leaves both at 50. A maximum of 0 leaves the minimum
				// alone.
				if (Value > 0 && Value < FMinHeight)
					FMinHeight = Value;
				break;
			case 1:
				if (Value == FMaxWidth)
					return;
				FMaxWidth = Value;
				if (Value > 0 && Value < FMinWidth)
					FMinWidth = Value;
				break;
			case 2:
				if (Value == FMinHeight)
					return;
				FMinHeight = Value;
				// A minimum above a set maximum pushes the maximum up: MaxHeight 150, then
				// MinHeight 200, leaves both at 200; with no maximum (0) nothing else changes.
				if (FMaxHeight > 0 && Value > FMaxHeight)
					FMaxHeight = Value;
				break;
			case 3:
				if (Value == FMinWidth)
					return;
				FMinWidth = Value;
				if (FMaxWidth > 0 && Value > FMaxWidth)
					FMaxWidth = Value;
				break;
			}
			Change();
		}

		public int MaxHeight
		{
			get { return FMaxHeight; }
			set { SetConstraints(0, value); }
		}

		public int MaxWidth
		{
			get { return FMaxWidth; }
			set { SetConstraints(1, value); }
		}

		public int MinHeight
		{
			get { return FMinHeight; }
			set { SetConstraints(2, value); }
		}

		public int MinWidth
		{
			get { return FMinWidth; }
			set { SetConstraints(3, value); }
		}

		public TNotifyEvent get_OnChange()
		{
			return FOnChange;
		}

		public void set_OnChange(TNotifyEvent Value)
		{
			FOnChange = Value;
		}
	}
}
