using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>The icon a balloon hint shows; its value is the shell's NIIF_ flag.</summary>
	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public enum TBalloonFlags : byte
	{
		bfNone,
		bfInfo,
		bfWarning,
		bfError
	}
}
