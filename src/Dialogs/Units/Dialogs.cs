using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.Dialogs")]
	public sealed class Dialogs
	{
		static Dialogs()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Classes).TypeHandle);
			Initialize();
		}

		public static void Initialize()
		{
		}
	}
}
