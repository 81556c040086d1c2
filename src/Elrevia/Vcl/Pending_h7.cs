using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>
	/// A help context number (any int); the code casts it to and from int. Pending: belongs with
	/// the Classes unit's types, declared here until its owner has it.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public enum THelpContext : int
	{
	}
}
