using Elrevia.Delphi;

// Pending (h5): the Classes unit's TAlignment, which TWinControl.cs and TControl name; move it to
// the Classes types when their owner declares it.
namespace Elrevia.Vcl
{
	[TUnitName("Elrevia.Vcl.Classes")]
	public enum TAlignment : byte
	{
		taLeftJustify = 0,
		taRightJustify = 1,
		taCenter = 2
	}
}
