using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>A point in pixels.</summary>
	[TUnitName("Elrevia.Vcl.Types")]
	[StructLayout(LayoutKind.Sequential)]
	public struct TPoint
	{
		public int X;
		public int Y;

		public TPoint(int AX, int AY)
		{
			X = AX;
			Y = AY;
		}
	}

	/// <summary>A point packed in two 16-bit halves, as mouse messages carry it.</summary>
	[TUnitName("Elrevia.Vcl.Types")]
	[StructLayout(LayoutKind.Sequential)]
	public struct TSmallPoint
	{
		public short X;
		public short Y;
	}

	/// <summary>A rectangle; Right and Bottom lie just outside it.</summary>
	[TUnitName("Elrevia.Vcl.Types")]
	[StructLayout(LayoutKind.Sequential)]
	public struct TRect
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public TRect(int ALeft, int ATop, int ARight, int ABottom)
		{
			Left = ALeft;
			Top = ATop;
			Right = ARight;
			Bottom = ABottom;
		}

		public TPoint TopLeft
		{
			get
			{
				TPoint Result = new TPoint(Left, Top);
				return Result;
			}
			set
			{
				Left = value.X;
				Top = value.Y;
			}
		}

		public TPoint BottomRight
		{
			get
			{
				TPoint Result = new TPoint(Right, Bottom);
				return Result;
			}
			set
			{
				Right = value.X;
				Bottom = value.Y;
			}
		}
	}
}
