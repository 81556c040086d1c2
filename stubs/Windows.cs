// Stand-in for the Windows system libraries (user32, gdi32, kernel32): managed code under the
// names and signatures the library calls, doing the plain work on this machine.
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.Windows")]
	public sealed partial class Windows
	{
		static Windows()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.Units.System).TypeHandle);
		}
	}
}
