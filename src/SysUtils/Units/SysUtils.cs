using System;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.SysUtils")]
	public sealed class SysUtils
	{
		static SysUtils()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.Units.System).TypeHandle);
			Initialize();
		}

		/// <summary>Compares two strings ignoring case: less than 0, 0 or more than 0; null is empty.</summary>
		public static int CompareText(string S1, string S2)
		{
			int Result = string.Compare(S1 ?? "", S2 ?? "", StringComparison.OrdinalIgnoreCase);
			return Result;
		}

		public static void Initialize()
		{
		}
	}
}
