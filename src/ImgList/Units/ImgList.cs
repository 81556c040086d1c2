/*
 * Runs the Graphics unit's class constructor first, then this unit's Initialize, which does
 * nothing.
 */
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.ImgList")]
	public sealed class ImgList
	{
		static ImgList()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Graphics).TypeHandle);
			Initialize();
		}

		public static void Initialize()
		{
		}
	}
}
