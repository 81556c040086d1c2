/*
 * A control type that, when constructed, adds csAcceptsControls to the control style it inherits.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>A custom control that holds other controls.</summary>
	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public class TCustomPanel : TCustomControl
	{
		static TCustomPanel()
		{
			// Runs the ExtCtrls unit's static constructor before this class is first used.
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.ExtCtrls).TypeHandle);
		}

		public TCustomPanel(Component AOwner) : base(AOwner)
		{
			ControlStyle = ControlStyle | TControlStyle.csAcceptsControls;
		}
	}
}
