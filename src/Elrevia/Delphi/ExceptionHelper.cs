using System;
using System.Reflection;

namespace Elrevia.Delphi
{
	/// <summary>The Delphi constructors of exceptions: a new exception of the class a class reference names.</summary>
	[TUnitName("Elrevia.Delphi.System")]
	public static class ExceptionHelper
	{
		/// <summary>A new exception of the class AClass names, with the message Msg.</summary>
		public static Exception Create(TMetaClass AClass, string Msg)
		{
			Type AType = TObjectHelper.ClassInfo(AClass);
			Exception Result;
			try
			{
				Result = (Exception)Activator.CreateInstance(AType, new object[] { Msg });
			}
			catch (TargetInvocationException E) when (E.InnerException != null)
			{
				global::System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(E.InnerException).Throw();
				throw;
			}
			return Result;
		}

		public static Exception CreateFmt(TMetaClass AClass, string Msg, object[] Args)
		{
			Exception Result = Create(AClass, Elrevia.Vcl.Units.SysUtils.Format(Msg, Args));
			return Result;
		}

		/// <summary>Msg is the resource string's text, already loaded.</summary>
		public static Exception CreateRes(TMetaClass AClass, string Msg)
		{
			Exception Result = Create(AClass, Msg);
			return Result;
		}

		public static Exception CreateResFmt(TMetaClass AClass, string Msg, object[] Args)
		{
			Exception Result = CreateFmt(AClass, Msg, Args);
			return Result;
		}
	}
}
