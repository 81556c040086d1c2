using System;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>A failed conversion: a bad format, or an object that cannot be assigned to another.</summary>
	[TUnitName("Elrevia.Vcl.SysUtils")]
	public class EConvertError : Exception
	{
		static EConvertError()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.SysUtils).TypeHandle);
		}

		public EConvertError(string Msg) : base(Msg)
		{
		}
	}

	/// <summary>A failed system call, with the system's error code.</summary>
	[TUnitName("Elrevia.Vcl.SysUtils")]
	public class EOSError : Exception
	{
		public int ErrorCode;

		static EOSError()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.SysUtils).TypeHandle);
		}

		public EOSError(string Msg) : base(Msg)
		{
		}
	}
}
