using System;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>What FindItem compares: the item's command id, its submenu handle or its shortcut.</summary>
	[TUnitName("Elrevia.Vcl.Menus")]
	public enum TFindItemKind : byte
	{
		fkCommand,
		fkHandle,
		fkShortCut
	}

	/// <summary>The state of an owner-drawn item, bit for bit as the system's ODS_ flags.</summary>
	[Flags]
	[TUnitName("Elrevia.Vcl.Menus")]
	public enum TOwnerDrawState : ushort
	{
		odSelected = 1,
		odGrayed = 2,
		odDisabled = 4,
		odChecked = 8,
		odFocused = 16,
		odDefault = 32,
		odHotLight = 64,
		odInactive = 128,
		odNoAccel = 256,
		odNoFocusRect = 512,
		odReserved1 = 1024,
		odReserved2 = 2048,
		odComboBoxEdit = 4096
	}

	/// <summary>Draws an owner-drawn menu item in ARect of ACanvas.</summary>
	[TUnitName("Elrevia.Vcl.Menus")]
	public delegate void TMenuDrawItemEvent(object Sender, TCanvas ACanvas, TRect ARect, bool Selected);

	/// <summary>Gives the size of an owner-drawn menu item.</summary>
	[TUnitName("Elrevia.Vcl.Menus")]
	public delegate void TMenuMeasureItemEvent(object Sender, TCanvas ACanvas, ref int Width, ref int Height);

	/// <summary>What a form asks of an owner-drawn item of its menu.</summary>
	[TUnitName("Elrevia.Vcl.Menus")]
	public interface IMenuItem
	{
		void MeasureItem(TCanvas ACanvas, ref int Width, ref int Height);
	}
}
