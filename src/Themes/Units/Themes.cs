using System;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	/// <summary>Visual styles: the theme services object and the checks controls make before drawing themed.</summary>
	[TUnitName("Elrevia.Vcl.Themes")]
	public sealed class Themes
	{
		private static TThemeServices FThemeServices;

		static Themes()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Controls).TypeHandle);
			Initialize();
		}

		/// <summary>The one theme services object, made on first use.</summary>
		public static TThemeServices ThemeServices()
		{
			if (FThemeServices == null)
			{
				FThemeServices = new TThemeServices();
			}
			TThemeServices Result = FThemeServices;
			return Result;
		}

		/// <summary>True when AControl is to be drawn with the theme: themes are on and no unthemed designer shows it.</summary>
		public static bool ThemeControl(TControl AControl)
		{
			bool Result = AControl != null && ThemeServices().ThemesEnabled &&
				((TComponentHelper.get_ComponentState(AControl) & TComponentState.csDesigning) == 0 || !UnthemedDesigner(AControl));
			return Result;
		}

		/// <summary>
		/// True when AControl sits on a form shown by a designer that draws without themes. No
		/// designer runs in this library, so no control has one.
		/// </summary>
		public static bool UnthemedDesigner(TControl AControl)
		{
			bool Result = false;
			return Result;
		}

		public static void Initialize()
		{
		}
	}
}
