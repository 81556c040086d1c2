using System;

namespace Elrevia.Delphi
{
	/// <summary>The conversions and comparisons of handles (IntPtr) that the code spells as operator calls.</summary>
	[TUnitName("Elrevia.Delphi.System")]
	public static class THandleHelper
	{
		public static IntPtr op_Implicit(int AValue)
		{
			IntPtr Result = new IntPtr(AValue);
			return Result;
		}

		public static IntPtr op_Implicit(uint AValue)
		{
			IntPtr Result = new IntPtr(AValue);
			return Result;
		}

		public static IntPtr op_Explicit(LongBool AValue)
		{
			IntPtr Result = new IntPtr(AValue.Value);
			return Result;
		}

		public static bool op_Inequality(IntPtr AHandle, long AValue)
		{
			bool Result = AHandle.ToInt64() != AValue;
			return Result;
		}
	}
}
