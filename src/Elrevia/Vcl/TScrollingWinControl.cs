using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// A windowed control whose contents can be larger than its client area: two scroll bars,
	/// and with AutoScroll their ranges follow the children's extent.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	public class TScrollingWinControl : TWinControl
	{
		internal TControlScrollBar FHorzScrollBar;
		internal TControlScrollBar FVertScrollBar;
		internal bool FAutoScroll;
		internal bool FUpdatingScrollBars;

		static TScrollingWinControl()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Forms).TypeHandle);
		}

		public TScrollingWinControl(Component AOwner) : base(AOwner)
		{
			FHorzScrollBar = new TControlScrollBar(this, TScrollBarKind.sbHorizontal);
			FVertScrollBar = new TControlScrollBar(this, TScrollBarKind.sbVertical);
			FAutoScroll = true;
		}

		protected internal override void CreateWnd()
		{
			base.CreateWnd();
			UpdateScrollBars();
		}

		/// <summary>Children are laid out over the whole scrolled area, shifted by the scroll positions.</summary>
		protected internal override void AdjustClientRect(ref TRect Rect)
		{
			int LLeft = -FHorzScrollBar.ScrollPos;
			int LTop = -FVertScrollBar.ScrollPos;
			Rect = Types.Rect(LLeft, LTop, LLeft + global::System.Math.Max(FHorzScrollBar.Range, ClientWidth), LTop + global::System.Math.Max(FVertScrollBar.Range, ClientHeight));
			base.AdjustClientRect(ref Rect);
		}

		protected internal override void AlignControls(TControl AControl, ref TRect Rect)
		{
			base.AlignControls(AControl, ref Rect);
			CalcAutoRange();
		}

		internal bool AutoScrollEnabled()
		{
			bool Result = !AutoSize && !(FDockSite && FUseDockManager);
			return Result;
		}

		/// <summary>
		/// With AutoScroll, each range becomes the far edge of the children, counted unscrolled,
		/// plus the bar's margin; children stretched along a bar or tied to its far side do not
		/// count for it.
		/// </summary>
		internal void CalcAutoRange()
		{
			if (FAutoScroll && AutoScrollEnabled())
			{
				int LHRange = 0;
				int LVRange = 0;
				int I;
				int LLast;
				for (I = 0, LLast = ControlCount - 1; I <= LLast; ++I)
				{
					TControl LControl = get_Controls(I);
					if (LControl.Visible || (TComponentHelper.get_ComponentState(LControl) & TComponentState.csDesigning) != 0)
					{
						TAlign LAlign = LControl.Align;
						if (LAlign == TAlign.alNone || LAlign == TAlign.alLeft || LAlign == TAlign.alCustom)
						{
							LHRange = global::System.Math.Max(LHRange, LControl.Left + LControl.Width + FHorzScrollBar.ScrollPos + FHorzScrollBar.Margin);
						}
						if (LAlign == TAlign.alNone || LAlign == TAlign.alTop || LAlign == TAlign.alCustom)
						{
							LVRange = global::System.Math.Max(LVRange, LControl.Top + LControl.Height + FVertScrollBar.ScrollPos + FVertScrollBar.Margin);
						}
					}
				}
				FHorzScrollBar.FRange = LHRange;
				FVertScrollBar.FRange = LVRange;
			}
			UpdateScrollBars();
		}

		internal void UpdateScrollBars()
		{
			if (!FUpdatingScrollBars && HandleAllocated())
			{
				FUpdatingScrollBars = true;
				try
				{
					FVertScrollBar.Update();
					FHorzScrollBar.Update();
				}
				finally
				{
					FUpdatingScrollBars = false;
				}
			}
		}

		/// <summary>Scrolls a focused control into view unless either side is still loading.</summary>
		protected internal void AutoScrollInView(TControl AControl)
		{
			if (AControl != null && (TComponentHelper.get_ComponentState(AControl) & TComponentState.csLoading) == 0 && (TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)
			{
				ScrollInView(AControl);
			}
		}

		/// <summary>Scrolls so that the control, which may sit deeper inside, is wholly in the client area where it fits.</summary>
		public void ScrollInView(TControl AControl)
		{
			if (AControl != null)
			{
				TRect LRect = AControl.BoundsRect;
				TWinControl LParent = AControl.Parent;
				while (LParent != null && !object.Equals(LParent, this))
				{
					LRect = Types.Rect(LRect.Left + LParent.Left, LRect.Top + LParent.Top, LRect.Right + LParent.Left, LRect.Bottom + LParent.Top);
					LParent = LParent.Parent;
				}
				if (LParent != null)
				{
					ScrollBarInView(FHorzScrollBar, LRect.Left, LRect.Right, ClientWidth);
					ScrollBarInView(FVertScrollBar, LRect.Top, LRect.Bottom, ClientHeight);
				}
			}
		}

		private static void ScrollBarInView(TControlScrollBar ScrollBar, int AStart, int AEnd, int ASize)
		{
			if (ScrollBar.IsScrollBarVisible())
			{
				if (AStart < 0 || AEnd - AStart > ASize)
				{
					ScrollBar.Position = ScrollBar.Position + AStart - ScrollBar.Margin;
				}
				else if (AEnd > ASize)
				{
					ScrollBar.Position = ScrollBar.Position + AEnd - ASize + ScrollBar.Margin;
				}
			}
		}

		/// <summary>
		/// Scales fixed scroll ranges by M/D; both bars go back to position 0 first, so the
		/// children are scaled unscrolled.
		/// </summary>
		protected internal void ScaleScrollBars(int M, int D)
		{
			FHorzScrollBar.Position = 0;
			FVertScrollBar.Position = 0;
			if (M != D && !FAutoScroll)
			{
				FHorzScrollBar.FRange = Windows.MulDiv(FHorzScrollBar.FRange, M, D);
				FVertScrollBar.FRange = Windows.MulDiv(FVertScrollBar.FRange, M, D);
			}
			UpdateScrollBars();
		}

		[MessageMethod(5)]
		public override void WMSize(ref TWMSize Message)
		{
			base.WMSize(ref Message);
			UpdateScrollBars();
		}

		/// <summary>The window's own scroll bars scroll the contents; a scroll bar control's message goes on to it.</summary>
		[MessageMethod(276)]
		public override void WMHScroll(ref TWMScroll Message)
		{
			if (Message.ScrollBar == IntPtr.Zero && FHorzScrollBar.Visible)
			{
				FHorzScrollBar.ScrollMessage(Message);
			}
			else
			{
				base.WMHScroll(ref Message);
			}
		}

		[MessageMethod(277)]
		public override void WMVScroll(ref TWMScroll Message)
		{
			if (Message.ScrollBar == IntPtr.Zero && FVertScrollBar.Visible)
			{
				FVertScrollBar.ScrollMessage(Message);
			}
			else
			{
				base.WMVScroll(ref Message);
			}
		}

		public bool AutoScroll
		{
			get { return FAutoScroll; }
			set
			{
				if (FAutoScroll != value)
				{
					FAutoScroll = value;
					if (value)
					{
						CalcAutoRange();
					}
					else
					{
						FHorzScrollBar.Range = 0;
						FVertScrollBar.Range = 0;
					}
				}
			}
		}

		public TControlScrollBar HorzScrollBar
		{
			get { return FHorzScrollBar; }
			set { FHorzScrollBar.Assign(value); }
		}

		public TControlScrollBar VertScrollBar
		{
			get { return FVertScrollBar; }
			set { FVertScrollBar.Assign(value); }
		}

		[ComVisible(false), CLSCompliant(false)]
		public class MetaClass : TWinControl.MetaClass
		{
			public static TScrollingWinControl.MetaClass Instance;

			static MetaClass()
			{
				TScrollingWinControl.MetaClass.Instance = new TScrollingWinControl.MetaClass();
				RuntimeHelpers.RunClassConstructor(typeof(TScrollingWinControl).TypeHandle);
			}

			public MetaClass()
			{
				FInstanceTypeHandle = typeof(TScrollingWinControl).TypeHandle;
				FClassParent = TWinControl.MetaClass.Instance;
			}

			public override object CreateInstance(Component AOwner)
			{
				object Result = Create(AOwner);
				return Result;
			}

			public virtual object Create(Component AOwner)
			{
				object Result = new TScrollingWinControl(AOwner);
				return Result;
			}
		}
	}
}
