using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>A window procedure that is a method: it gets the message as a record.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public delegate void TWndMethod(ref TMessage Message);
}
