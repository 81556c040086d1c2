using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	/// <summary>The Types unit: building and testing points and rectangles.</summary>
	[TUnitName("Elrevia.Vcl.Types")]
	public sealed class Types
	{
		static Types()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.Units.System).TypeHandle);
			Initialize();
		}

		public static TPoint Point(int AX, int AY)
		{
			TPoint Result = new TPoint(AX, AY);
			return Result;
		}

		public static TRect Rect(int ALeft, int ATop, int ARight, int ABottom)
		{
			TRect Result = new TRect(ALeft, ATop, ARight, ABottom);
			return Result;
		}

		/// <summary>Splits a packed position: X in the low word, Y in the high word, both signed.</summary>
		public static TSmallPoint SmallPoint(uint XY)
		{
			TSmallPoint Result;
			Result.X = unchecked((short) (XY & 0xFFFF));
			Result.Y = unchecked((short) (XY >> 16));
			return Result;
		}

		public static bool IsRectEmpty(TRect R)
		{
			bool Result = R.Right <= R.Left || R.Bottom <= R.Top;
			return Result;
		}

		public static bool PtInRect(TRect R, TPoint P)
		{
			bool Result = P.X >= R.Left && P.X < R.Right && P.Y >= R.Top && P.Y < R.Bottom;
			return Result;
		}

		public static bool OffsetRect(ref TRect R, int DX, int DY)
		{
			R.Left += DX;
			R.Right += DX;
			R.Top += DY;
			R.Bottom += DY;
			return true;
		}

		/// <summary>The overlap of R1 and R2; an empty overlap gives an all-zero rectangle and false.</summary>
		public static bool IntersectRect(out TRect Rect, TRect R1, TRect R2)
		{
			Rect = new TRect(global::System.Math.Max(R1.Left, R2.Left), global::System.Math.Max(R1.Top, R2.Top), global::System.Math.Min(R1.Right, R2.Right), global::System.Math.Min(R1.Bottom, R2.Bottom));
			bool Result = !IsRectEmpty(Rect);
			if (!Result)
				Rect = new TRect(0, 0, 0, 0);
			return Result;
		}

		public static void Initialize()
		{
		}
	}
}
