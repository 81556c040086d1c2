/*
 * Static construction runs the Menus unit's setup first, then this unit's Initialize, which does
 * nothing.
 */
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.ActnList")]
	public sealed class ActnList
	{
		static ActnList()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Menus).TypeHandle);
			Initialize();
		}

		public static void Initialize()
		{
		}
	}
}
