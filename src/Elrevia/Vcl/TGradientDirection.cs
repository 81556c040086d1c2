using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>The way a gradient runs: left to right, or top to bottom.</summary>
	[TUnitName("Elrevia.Vcl.GraphUtil")]
	public enum TGradientDirection : byte
	{
		gdHorizontal,
		gdVertical
	}
}
