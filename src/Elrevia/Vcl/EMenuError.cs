using System;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>A menu could not do what was asked of it.</summary>
	[TUnitName("Elrevia.Vcl.Menus")]
	public class EMenuError : Exception
	{
		static EMenuError()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Menus).TypeHandle);
		}

		public EMenuError(string Msg) : base(Msg)
		{
		}
	}
}
