using System;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// The theme services: whether visual styles can be used and are on, and drawing of themed
	/// parts. This machine has no theme data, so themes are neither available nor enabled and
	/// the drawing calls leave the device context as it is (controls then draw plainly).
	/// </summary>
	[TUnitName("Elrevia.Vcl.Themes")]
	public class TThemeServices
	{
		internal bool FThemesAvailable;
		internal bool FUseThemes;

		static TThemeServices()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Themes).TypeHandle);
		}

		public TThemeServices()
		{
			FThemesAvailable = false;
			FUseThemes = false;
		}

		public bool ThemesAvailable
		{
			get
			{
				bool Result = FThemesAvailable;
				return Result;
			}
		}

		public bool ThemesEnabled
		{
			get
			{
				bool Result = FThemesAvailable && FUseThemes;
				return Result;
			}
		}

		public TThemedElementDetails GetElementDetails(TThemedEdit Detail)
		{
			TThemedElementDetails Result;
			Result.Element = TThemedElement.teEdit;
			switch (Detail)
			{
				case TThemedEdit.teEditTextNormal:
					// The edit text part in its normal state.
					Result.Part = 1;
					Result.State = 1;
					break;
				default:
					Result.Part = 0;
					Result.State = 0;
					break;
			}
			return Result;
		}

		public TThemedElementDetails GetElementDetails(TThemedRebar Detail)
		{
			TThemedElementDetails Result;
			Result.Element = TThemedElement.teRebar;
			switch (Detail)
			{
				case TThemedRebar.trGripper:
					Result.Part = 1;
					Result.State = 0;
					break;
				default:
					Result.Part = 0;
					Result.State = 0;
					break;
			}
			return Result;
		}

		/// <summary>Draws the part in R of DC; with themes off there is no theme to draw it from.</summary>
		public void DrawElement([THandle] IntPtr DC, TThemedElementDetails Details, TRect R)
		{
		}

		/// <summary>
		/// Paints the background of Window's parent into Target; false when nothing was painted, as
		/// always with themes off.
		/// </summary>
		public bool DrawParentBackground([THandle] IntPtr Window, [THandle] IntPtr Target, IntPtr Details, bool OnlyIfTransparent)
		{
			bool Result = false;
			return Result;
		}

		/// <summary>Paints Control's themed border in its non-client area; with themes off the plain border stays.</summary>
		public void PaintBorder(TWinControl Control, bool EraseLRCorner)
		{
		}
	}

	/// <summary>A themed part: its element (window class) with the part and state numbers inside it.</summary>
	[TUnitName("Elrevia.Vcl.Themes")]
	public struct TThemedElementDetails
	{
		public TThemedElement Element;
		public int Part;
		public int State;
	}

	[TUnitName("Elrevia.Vcl.Themes")]
	public enum TThemedElement : byte
	{
		teEdit,
		teRebar
	}

	[TUnitName("Elrevia.Vcl.Themes")]
	public enum TThemedEdit : byte
	{
		teEditDontCare,
		teEditRoot,
		teEditTextNormal
	}

	[TUnitName("Elrevia.Vcl.Themes")]
	public enum TThemedRebar : byte
	{
		trRebarDontCare,
		trRebarRoot,
		trGripper
	}
}
