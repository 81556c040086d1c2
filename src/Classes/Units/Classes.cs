using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.Classes")]
	public sealed class Classes
	{
		static Classes()
		{
			RuntimeHelpers.RunClassConstructor(typeof(SysUtils).TypeHandle);
			Initialize();
		}

		public static void Initialize()
		{
		}
	}
}
