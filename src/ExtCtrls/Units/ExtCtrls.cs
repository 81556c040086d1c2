using System;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	/// <summary>The ExtCtrls unit: panels, the grid panel, the control bar and the timer.</summary>
	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public sealed partial class ExtCtrls
	{
		static ExtCtrls()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Forms).TypeHandle);
		}

		/// <summary>A grid panel's columns, rows or controls changed: it sizes its cells and lays them out again.</summary>
		internal static void GridPanelChanged(TCustomGridPanel GridPanel)
		{
			if (GridPanel != null)
			{
				GridPanel.FRecalcCellSizes = true;
				GridPanel.Realign();
			}
		}
	}
}
