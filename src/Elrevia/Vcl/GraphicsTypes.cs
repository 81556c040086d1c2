using System;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>
	/// A colour: 0x00BBGGRR, or a system colour as 0xFF0000xx (xx the system colour index), or
	/// one of the two special values clNone and clDefault.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public enum TColor : int
	{
		clBlack = 0x000000,
		clMaroon = 0x000080,
		clGreen = 0x008000,
		clOlive = 0x008080,
		clNavy = 0x800000,
		clPurple = 0x800080,
		clTeal = 0x808000,
		clGray = 0x808080,
		clSilver = 0xC0C0C0,
		clRed = 0x0000FF,
		clLime = 0x00FF00,
		clYellow = 0x00FFFF,
		clBlue = 0xFF0000,
		clFuchsia = 0xFF00FF,
		clAqua = 0xFFFF00,
		clWhite = 0xFFFFFF,
		clActiveCaption = unchecked((int) 0xFF000002),
		clMenu = unchecked((int) 0xFF000004),
		clWindow = unchecked((int) 0xFF000005),
		clMenuText = unchecked((int) 0xFF000007),
		clWindowText = unchecked((int) 0xFF000008),
		clAppWorkSpace = unchecked((int) 0xFF00000C),
		clHighlight = unchecked((int) 0xFF00000D),
		clHighlightText = unchecked((int) 0xFF00000E),
		clBtnFace = unchecked((int) 0xFF00000F),
		clBtnShadow = unchecked((int) 0xFF000010),
		clGrayText = unchecked((int) 0xFF000011),
		clBtnText = unchecked((int) 0xFF000012),
		clBtnHighlight = unchecked((int) 0xFF000014),
		clNone = 0x1FFFFFFF,
		clDefault = 0x20000000
	}

	/// <summary>The parts of a canvas that are ready: its DC, and the font, pen and brush selected into it.</summary>
	[Flags]
	[TUnitName("Elrevia.Vcl.Graphics")]
	public enum TCanvasState : byte
	{
		csHandleValid = 1,
		csFontValid = 2,
		csPenValid = 4,
		csBrushValid = 8
	}

	/// <summary>tmAuto takes the transparent colour from the image (its bottom-left pixel), tmFixed keeps the one set.</summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public enum TTransparentMode : byte
	{
		tmAuto,
		tmFixed
	}

	/// <summary>bmDIB: the image is a DIB section; bmDDB: a device bitmap.</summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public enum TBitmapHandleType : byte
	{
		bmDIB,
		bmDDB
	}

	/// <summary>pfDevice is a device bitmap; the others are DIB sections of that many bits per pixel.</summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public enum TPixelFormat : byte
	{
		pfDevice,
		pf1bit,
		pf4bit,
		pf8bit,
		pf15bit,
		pf16bit,
		pf24bit,
		pf32bit,
		pfCustom
	}

	/// <summary>The line styles, in the order of the system's pen styles (psClear draws nothing).</summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public enum TPenStyle : byte
	{
		psSolid,
		psDash,
		psDot,
		psDashDot,
		psDashDotDot,
		psClear,
		psInsideFrame
	}

	/// <summary>Solid, clear (nothing is filled) and the six hatches, in the order of the system's hatch styles.</summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public enum TBrushStyle : byte
	{
		bsSolid,
		bsClear,
		bsHorizontal,
		bsVertical,
		bsFDiagonal,
		bsBDiagonal,
		bsCross,
		bsDiagCross
	}

	[Flags]
	[TUnitName("Elrevia.Vcl.Graphics")]
	public enum TFontStyles : byte
	{
		fsBold = 1,
		fsItalic = 2,
		fsUnderline = 4,
		fsStrikeOut = 8
	}

	/// <summary>Raised for data that is no image of the kind expected.</summary>
	[TUnitName("Elrevia.Vcl.Graphics")]
	public class EInvalidGraphic : Exception
	{
		static EInvalidGraphic()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Graphics).TypeHandle);
		}

		public EInvalidGraphic(string Msg) : base(Msg)
		{
		}
	}
}
