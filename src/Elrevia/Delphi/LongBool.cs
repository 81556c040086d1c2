using System.Runtime.InteropServices;

namespace Elrevia.Delphi
{
	/// <summary>A 32-bit boolean as the system calls pass it: 0 is false, any other value true (true is sent as -1).</summary>
	[TUnitName("Elrevia.Delphi.System")]
	[StructLayout(LayoutKind.Sequential)]
	public struct LongBool
	{
		public int Value;

		public static explicit operator LongBool(int AValue)
		{
			LongBool Result;
			Result.Value = AValue;
			return Result;
		}

		public static explicit operator int(LongBool AValue)
		{
			int Result = AValue.Value;
			return Result;
		}

		public static implicit operator bool(LongBool AValue)
		{
			bool Result = AValue.Value != 0;
			return Result;
		}
	}
}
