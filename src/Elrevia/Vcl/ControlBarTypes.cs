using System;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>How many pixels the rounded band frame cuts off each corner.</summary>
	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public enum TCornerEdge : byte
	{
		ceNone = 0,
		ceSmall = 1,
		ceMedium = 2,
		ceLarge = 3
	}

	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public enum TBandDrawingStyle : byte
	{
		dsNormal = 0,
		dsGradient = 1
	}

	/// <summary>What PaintControlFrame draws for a band (a set).</summary>
	[Flags]
	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public enum TBandPaintOptions : byte
	{
		bpoGrabber = 1,
		bpoFrame = 2,
		bpoGradient = 4,
		bpoRoundRect = 8
	}

	/// <summary>1..MaxInt: the height of a control bar row in pixels.</summary>
	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public enum TRowSize : int
	{
		MinValue = 1,
		MaxValue = int.MaxValue
	}

	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public delegate void TBandDragEvent(object Sender, TControl Control, ref bool Drag);

	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public delegate void TBandInfoEvent(object Sender, TControl Control, ref TRect Insets, ref int PreferredSize, ref int RowCount);

	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public delegate void TBandMoveEvent(object Sender, TControl Control, ref TRect ARect);

	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public delegate void TBandPaintEvent(object Sender, TControl Control, TCanvas Canvas, ref TRect ARect, ref TBandPaintOptions Options);

	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public delegate void TBeginBandMoveEvent(object Sender, TControl Control, ref bool AllowMove);

	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public delegate void TEndBandMoveEvent(object Sender, TControl Control);

	/// <summary>
	/// One row of a band on a control bar. Pos and Width are the band's wanted place (the
	/// control's bounds widened by Insets); TempPos and TempWidth are where the last layout put
	/// it. A band of several rows has one item per row: the first holds the control, and each
	/// further row is a SubItem whose Parent is the row above. Break starts a new row.
	/// </summary>
	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public class TDockPos
	{
		public TControl Control;
		public TDockPos Parent;
		public TDockPos SubItem;
		public bool Break;
		public bool TempBreak;
		public bool Visible;
		public TPoint Pos;
		public TPoint TempPos;
		public int Width;
		public int TempWidth;
		public int Height;
		public TRect Insets;
		public int RowCount;

		/// <summary>An item holds nothing to release; the list owner drops it.</summary>
		public void Free()
		{
		}
	}
}
