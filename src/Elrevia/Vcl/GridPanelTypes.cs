using System;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>How a grid panel's column or row gets its size: a fixed Value, a share of the free space, or its largest control.</summary>
	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public enum TSizeStyle : byte
	{
		ssAbsolute,
		ssPercent,
		ssAuto
	}

	/// <summary>What a full grid panel adds for a new control: a row (the default), a column, or nothing.</summary>
	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public enum TExpandStyle : byte
	{
		emAddRows,
		emAddColumns,
		emFixedSize
	}
}
