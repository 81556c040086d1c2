using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.Math")]
	public sealed class Math
	{
		/// <summary>The tolerance IsZero uses when none is given.</summary>
		private const double DoubleResolution = 1E-15 * 1000;

		static Math()
		{
			RuntimeHelpers.RunClassConstructor(typeof(SysUtils).TypeHandle);
			Initialize();
		}

		public static int Max(int A, int B)
		{
			int Result = A > B ? A : B;
			return Result;
		}

		public static double Max(double A, double B)
		{
			double Result = A > B ? A : B;
			return Result;
		}

		public static int Min(int A, int B)
		{
			int Result = A < B ? A : B;
			return Result;
		}

		public static double Min(double A, double B)
		{
			double Result = A < B ? A : B;
			return Result;
		}

		public static int Abs(int A)
		{
			int Result = A < 0 ? -A : A;
			return Result;
		}

		public static double Abs(double A)
		{
			double Result = A < 0 ? -A : A;
			return Result;
		}

		/// <summary>Rounds to the nearest whole number, halves to the even one.</summary>
		public static long Round(double A)
		{
			long Result = (long)System.Math.Round(A, System.MidpointRounding.ToEven);
			return Result;
		}

		/// <summary>Whether A is within Epsilon of zero; an Epsilon of 0 stands for a small default.</summary>
		public static bool IsZero(double A, double Epsilon = 0)
		{
			if (Epsilon == 0)
			{
				Epsilon = DoubleResolution;
			}
			bool Result = System.Math.Abs(A) <= Epsilon;
			return Result;
		}

		public static void Initialize()
		{
		}
	}
}
