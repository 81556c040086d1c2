using System;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	/// <summary>The help system: the one help manager that passes help requests to the help viewers.</summary>
	[TUnitName("Elrevia.Vcl.HelpIntfs")]
	public sealed class HelpIntfs
	{
		private static THelpManager FHelpManager;

		static HelpIntfs()
		{
			RuntimeHelpers.RunClassConstructor(typeof(SysUtils).TypeHandle);
			Initialize();
		}

		/// <summary>The help system, made on first use; false when there is none.</summary>
		public static bool GetHelpSystem(out IHelpSystem System)
		{
			if (FHelpManager == null)
			{
				FHelpManager = new THelpManager();
			}
			System = FHelpManager;
			bool Result = System != null;
			return Result;
		}

		public static void Initialize()
		{
		}
	}
}
