/*
 * Gives Delphi-style runtime helpers: string comparison, raising errors from the last system call,
 * a Format routine, and locale and platform facts. Format walks the format string and reads each
 * specifier's index, width and precision through ReadFormatNumber, then renders the argument with
 * FormatArg. Malformed specifiers, missing arguments and wrong argument types become
 * EConvertError. The static constructor runs the System unit's class constructor before
 * Initialize, which fills SysLocale, Win32Platform and Win32MajorVersion.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	/// <summary>The locale facts the code reads: language ids and whether the script is Far or Middle Eastern.</summary>
	[TUnitName("Elrevia.Vcl.SysUtils")]
	public struct TSysLocale
	{
		public int DefaultLCID;
		public int PriLangID;
		public int SubLangID;
		public bool FarEast;
		public bool MiddleEast;
	}

	[TUnitName("Elrevia.Vcl.SysUtils")]
	public sealed class SysUtils
	{
		/// <summary>
		/// RaiseLastOSError fills this template through Format, for example as "System error 5: "
		/// followed by the system's text.
		/// </summary>
		private const string SOSError = "System error %d: %s";
		private const string SUnkOSError = "A call to an operating system function failed";
		private const string SInvalidFormat = "Format '%s' invalid or incompatible with argument";

		public static TSysLocale SysLocale;
		/// <summary>VER_PLATFORM_WIN32_NT: the library runs on Windows NT or on its stand-in.</summary>
		public static int Win32Platform;
		public static int Win32MajorVersion;

		static SysUtils()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.Units.System).TypeHandle);
			Initialize();
		}

		/// <summary>Compares two strings ignoring case: less than 0, 0 or more than 0; null is empty.</summary>
		public static int CompareText(string S1, string S2)
		{
			// Ordinal, so the result does not depend on the user's culture; CompareText(null, "")
			// is 0.
			int Result = string.Compare(S1 ?? "", S2 ?? "", StringComparison.OrdinalIgnoreCase);
			return Result;
		}

		/// <summary>Compares two strings by the user's locale, ignoring case; null is empty.</summary>
		public static int WideCompareText(string S1, string S2)
		{
			int Result = string.Compare(S1 ?? "", S2 ?? "", CultureInfo.CurrentCulture, CompareOptions.IgnoreCase);
			return Result;
		}

		/// <summary>Frees the object and clears the reference, the reference first.</summary>
		public static void FreeAndNil(ref object Obj)
		{
			// The reference is cleared before Free runs, so Obj is already null even if Free
			// throws.
			object Temp = Obj;
			Obj = null;
			Temp.Free();
		}

		/// <summary>The system's text for an error code.</summary>
		public static string SysErrorMessage(int ErrorCode)
		{
			string Result = new global::System.ComponentModel.Win32Exception(ErrorCode).Message;
			return Result;
		}

		/// <summary>Raises EOSError for the last error a system call left.</summary>
		public static void RaiseLastOSError()
		{
			// When the last error is 0, the generic message is used, and ErrorCode is still set to
			// 0.
			int LastError = Marshal.GetLastWin32Error();
			EOSError Error;
			if (LastError != 0)
			{
				Error = new EOSError(Format(SOSError, new object[] { LastError, SysErrorMessage(LastError) }));
			}
			else
			{
				Error = new EOSError(SUnkOSError);
			}
			Error.ErrorCode = LastError;
			throw Error;
		}

		public static void RaiseLastWin32Error()
		{
			RaiseLastOSError();
		}

		/// <summary>
		/// Formats like Delphi's Format: "%" [index ":"] ["-"] [width] ["." precision] type, with
		/// the types d, u, x, e, f, g, n, m, p, s; "*" takes a width or precision from the
		/// arguments, and "%%" is a percent sign.
		/// </summary>
		public static string Format(string AFormat, object[] Args)
		{
			// For example, Format("%-5d|", {42}) gives "42   |": no index follows '%', '-' sets
			// LeftAlign, 5 is the width, and "42" is padded on the right.
			StringBuilder Result = new StringBuilder();
			int ArgIndex = 0;
			int I = 0;
			int Len = AFormat.Length;
			while (I < Len)
			{
				char C = AFormat[I];
				if (C != '%')
				{
					Result.Append(C);
					I++;
					continue;
				}
				int Start = I;
				I++;
				if (I < Len && AFormat[I] == '%')
				{
					Result.Append('%');
					I++;
					continue;
				}
				bool LeftAlign = false;
				int Width = -1;
				int Prec = -1;
				// This number is an index if a ':' follows it, otherwise the width.
				int Number = ReadFormatNumber(AFormat, ref I, Args, ref ArgIndex);
				if (I < Len && AFormat[I] == ':')
				{
					// "%:s" with no digits starts again at argument 0; "%1:s %0:s" with {"a", "b"}
					// gives "b a".
					ArgIndex = Number < 0 ? 0 : Number;
					I++;
					Number = -1;
				}
				// '-' is only read before a width, so in "%5-d" the '-' is taken as the type and
				// is rejected.
				if (Number < 0 && I < Len && AFormat[I] == '-')
				{
					LeftAlign = true;
					I++;
				}
				if (Number < 0)
				{
					Number = ReadFormatNumber(AFormat, ref I, Args, ref ArgIndex);
				}
				Width = Number;
				if (I < Len && AFormat[I] == '.')
				{
					I++;
					Prec = ReadFormatNumber(AFormat, ref I, Args, ref ArgIndex);
					// A '.' with no digits means precision 0.
					if (Prec < 0)
					{
						Prec = 0;
					}
				}
				// Also rejects a specifier cut off at the end of the string, as in "abc %5".
				if (I >= Len || Args == null || ArgIndex >= Args.Length)
				{
					throw new EConvertError(Format(SInvalidFormat, new object[] { AFormat }));
				}
				// The type letter is case-insensitive: "%D" and "%d" are the same.
				char Kind = char.ToLowerInvariant(AFormat[I]);
				I++;
				string Text = FormatArg(Kind, Args[ArgIndex], Prec, AFormat);
				ArgIndex++;
				// Width only pads; text longer than the width is kept whole.
				if (Width > Text.Length)
				{
					Text = LeftAlign ? Text.PadRight(Width) : Text.PadLeft(Width);
				}
				Result.Append(Text);
			}
			return Result.ToString();
		}

		/// <summary>A number or "*" in a format specifier; -1 when there is neither.</summary>
		private static int ReadFormatNumber(string AFormat, ref int I, object[] Args, ref int ArgIndex)
		{
			int Result = -1;
			if (I < AFormat.Length && AFormat[I] == '*')
			{
				// A '*' takes the next argument, which must be an integer, so "%*d" with {6, 42}
				// consumes two arguments.
				if (Args == null || ArgIndex >= Args.Length || !IsInteger(Args[ArgIndex]))
				{
					throw new EConvertError(Format(SInvalidFormat, new object[] { AFormat }));
				}
				Result = Convert.ToInt32(Args[ArgIndex]);
				ArgIndex++;
				I++;
				return Result;
			}
			while (I < AFormat.Length && AFormat[I] >= '0' && AFormat[I] <= '9')
			{
				// Digits build up left to right: "12" gives 1, then 1 * 10 + 2 = 12.
				Result = (Result < 0 ? 0 : Result * 10) + (AFormat[I] - '0');
				I++;
			}
			return Result;
		}

		private static string FormatArg(char Kind, object Arg, int Prec, string AFormat)
		{
			string Result;
			// Floating and currency types use the user's culture; the integer, hex and pointer
			// types use the invariant culture.
			CultureInfo Culture = CultureInfo.CurrentCulture;
			try
			{
				switch (Kind)
				{
					case 'd':
					case 'u':
						if (!IsInteger(Arg))
						{
							throw new EConvertError(Format(SInvalidFormat, new object[] { AFormat }));
						}
						long Value = Convert.ToInt64(Arg);
						if (Kind == 'u' && Value < 0)
						{
							// A negative value under 'u' is read as 32 bits unsigned: -1 gives
							// 4294967295.
							Value = Value & 0xFFFFFFFFL;
						}
						// The sign is added after zero padding, so "%.4d" of -7 gives "-0007";
						// long.MinValue overflows in Abs and becomes an EConvertError through the
						// catch.
						Result = global::System.Math.Abs(Value).ToString(CultureInfo.InvariantCulture);
						if (Prec > Result.Length)
						{
							Result = Result.PadLeft(Prec, '0');
						}
						if (Value < 0)
						{
							Result = "-" + Result;
						}
						break;
					case 'x':
						if (!IsInteger(Arg))
						{
							throw new EConvertError(Format(SInvalidFormat, new object[] { AFormat }));
						}
						long XValue = Convert.ToInt64(Arg);
						// Values narrower than 64 bits are shown as 32 bits: int -1 gives
						// "FFFFFFFF", while long -1 gives sixteen F's.
						Result = (Arg is long || Arg is ulong ? XValue : XValue & 0xFFFFFFFFL).ToString("X", CultureInfo.InvariantCulture);
						if (Prec > Result.Length)
						{
							Result = Result.PadLeft(Prec, '0');
						}
						break;
					case 'e':
						// The precision counts significant digits, so the mantissa gets Prec - 1
						// decimals; with no precision it gets 15.
						Result = Convert.ToDouble(Arg).ToString("E" + (Prec < 0 ? 15 : Prec - 1).ToString() , Culture);
						break;
					case 'f':
						Result = Convert.ToDouble(Arg).ToString("F" + (Prec < 0 ? 2 : Prec).ToString(), Culture);
						break;
					case 'g':
						Result = Convert.ToDouble(Arg).ToString("G" + (Prec < 0 ? 15 : Prec).ToString(), Culture);
						break;
					case 'n':
						Result = Convert.ToDouble(Arg).ToString("N" + (Prec < 0 ? 2 : Prec).ToString(), Culture);
						break;
					case 'm':
						// With no precision, the culture's own number of currency decimals is
						// used.
						Result = Convert.ToDecimal(Arg).ToString("C" + (Prec < 0 ? "" : Prec.ToString()), Culture);
						break;
					case 'p':
						long PValue = Arg is IntPtr ? ((IntPtr)Arg).ToInt64() : Convert.ToInt64(Arg);
						// Padded to the pointer width: 16 hex digits when IntPtr.Size is 8.
						Result = PValue.ToString("X" + (IntPtr.Size * 2).ToString(), CultureInfo.InvariantCulture);
						break;
					case 's':
						Result = Arg == null ? "" : Arg is IFormattable ? ((IFormattable)Arg).ToString(null, Culture) : Arg.ToString();
						// For strings, precision truncates: "%.3s" of "abcdef" gives "abc".
						if (Prec >= 0 && Prec < Result.Length)
						{
							Result = Result.Substring(0, Prec);
						}
						break;
					default:
						throw new EConvertError(Format(SInvalidFormat, new object[] { AFormat }));
				}
			}
			catch (Exception E) when (E is InvalidCastException || E is FormatException || E is OverflowException)
			{
				// Failed conversions, such as "%f" of "x", are reported like a bad specifier.
				throw new EConvertError(Format(SInvalidFormat, new object[] { AFormat }));
			}
			return Result;
		}

		private static bool IsInteger(object Arg)
		{
			// Enums count as integers, but bool and char do not.
			bool Result = Arg is sbyte || Arg is byte || Arg is short || Arg is ushort || Arg is int || Arg is uint
				|| Arg is long || Arg is ulong || (Arg != null && Arg.GetType().IsEnum);
			return Result;
		}

		public static void Initialize()
		{
			int LCID = CultureInfo.CurrentCulture.LCID;
			SysLocale.DefaultLCID = LCID;
			// For LCID 0x0409, PriLangID is 0x09 and SubLangID is 0x01.
			SysLocale.PriLangID = LCID & 0x3FF;
			SysLocale.SubLangID = LCID >> 10;
			// Chinese, Japanese and Korean; Arabic, Hebrew, Urdu and Farsi.
			SysLocale.FarEast = SysLocale.PriLangID == 0x04 || SysLocale.PriLangID == 0x11 || SysLocale.PriLangID == 0x12;
			SysLocale.MiddleEast = SysLocale.PriLangID == 0x01 || SysLocale.PriLangID == 0x0D || SysLocale.PriLangID == 0x20 || SysLocale.PriLangID == 0x29;
			Win32Platform = 2;
			// Off Windows the stand-in plays an NT 6 system.
			OperatingSystem OS = Environment.OSVersion;
			Win32MajorVersion = OS.Platform == PlatformID.Win32NT ? OS.Version.Major : 6;
		}
	}
}
