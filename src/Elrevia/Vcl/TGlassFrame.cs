using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// The part of a form's client area that the window frame extends into: margins on each
	/// side, or the whole client as one sheet of glass.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	public class TGlassFrame : MarshalByRefObject
	{
		internal TCustomForm FClient;
		internal bool FEnabled;
		internal int FLeft;
		internal int FTop;
		internal int FRight;
		internal int FBottom;
		internal bool FSheetOfGlass;
		internal TNotifyEvent FOnChange;

		static TGlassFrame()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Forms).TypeHandle);
		}

		public TGlassFrame(TCustomForm Client)
		{
			FClient = Client;
		}

		/// <summary>Copies another frame's settings and reports one change.</summary>
		public void Assign(MarshalByRefObject Source)
		{
			if (Source is TGlassFrame)
			{
				TGlassFrame LSource = (TGlassFrame) Source;
				FEnabled = LSource.FEnabled;
				FLeft = LSource.FLeft;
				FTop = LSource.FTop;
				FRight = LSource.FRight;
				FBottom = LSource.FBottom;
				FSheetOfGlass = LSource.FSheetOfGlass;
				Change();
			}
			else
			{
				TPersistentHelper.Assign(this, Source);
			}
		}

		/// <summary>True when glass really shows: enabled, with composition on, and some margin or the whole sheet.</summary>
		public bool FrameExtended()
		{
			bool Result = FEnabled && DwmApi.DwmCompositionEnabled() && (FSheetOfGlass || FLeft > 0 || FTop > 0 || FRight > 0 || FBottom > 0);
			return Result;
		}

		protected internal void Change()
		{
			if (FOnChange != null)
			{
				FOnChange(this);
			}
		}

		public TNotifyEvent get_OnChange()
		{
			TNotifyEvent Result = FOnChange;
			return Result;
		}

		public void set_OnChange(TNotifyEvent Value)
		{
			FOnChange = Value;
		}

		public event TNotifyEvent OnChange
		{
			add { set_OnChange(value); }
			remove { if (FOnChange == value) set_OnChange(null); }
		}

		public bool Enabled
		{
			get { return FEnabled; }
			set
			{
				if (FEnabled != value)
				{
					FEnabled = value;
					// Glass and a colour key cannot be used together, so enabling glass turns the key off.
					if (FEnabled && FClient != null && FClient.TransparentColor)
					{
						FClient.TransparentColor = false;
					}
					Change();
				}
			}
		}

		public int Left
		{
			get { return FLeft; }
			set { SetMargin(ref FLeft, value); }
		}

		public int Top
		{
			get { return FTop; }
			set { SetMargin(ref FTop, value); }
		}

		public int Right
		{
			get { return FRight; }
			set { SetMargin(ref FRight, value); }
		}

		public int Bottom
		{
			get { return FBottom; }
			set { SetMargin(ref FBottom, value); }
		}

		public bool SheetOfGlass
		{
			get { return FSheetOfGlass; }
			set
			{
				if (FSheetOfGlass != value)
				{
					FSheetOfGlass = value;
					Change();
				}
			}
		}

		private void SetMargin(ref int AField, int Value)
		{
			if (AField != Value)
			{
				AField = Value;
				Change();
			}
		}
	}
}
