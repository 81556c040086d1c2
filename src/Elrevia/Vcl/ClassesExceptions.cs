using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>An operation the object's state does not allow.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class EInvalidOperation : Exception
	{
		[ComVisible(false), CLSCompliant(false)]
		public class MetaClass : TMetaClass
		{
			public static MetaClass Instance = new MetaClass();

			public MetaClass()
			{
				FInstanceTypeHandle = typeof(EInvalidOperation).TypeHandle;
			}

			static MetaClass()
			{
				RuntimeHelpers.RunClassConstructor(typeof(EInvalidOperation).TypeHandle);
			}
		}

		static EInvalidOperation()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		public EInvalidOperation(string Msg) : base(Msg)
		{
		}

		public static EInvalidOperation CreateRes(MetaClass Self, string Msg)
		{
			EInvalidOperation Result = (EInvalidOperation)ExceptionHelper.CreateRes(Self, Msg);
			return Result;
		}

		public static EInvalidOperation CreateFmt(MetaClass Self, string Msg, object[] Args)
		{
			EInvalidOperation Result = (EInvalidOperation)ExceptionHelper.CreateFmt(Self, Msg, Args);
			return Result;
		}
	}

	/// <summary>A system resource (a window, a device context, an icon) that could not be had.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class EOutOfResources : OutOfMemoryException
	{
		[ComVisible(false), CLSCompliant(false)]
		public class MetaClass : TMetaClass
		{
			public static MetaClass Instance = new MetaClass();

			public MetaClass()
			{
				FInstanceTypeHandle = typeof(EOutOfResources).TypeHandle;
			}

			static MetaClass()
			{
				RuntimeHelpers.RunClassConstructor(typeof(EOutOfResources).TypeHandle);
			}
		}

		static EOutOfResources()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		public EOutOfResources(string Msg) : base(Msg)
		{
		}

		public static EOutOfResources CreateRes(MetaClass Self, string Msg)
		{
			EOutOfResources Result = (EOutOfResources)ExceptionHelper.CreateRes(Self, Msg);
			return Result;
		}
	}

	/// <summary>A component name that is not valid or is taken.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class EComponentError : Exception
	{
		static EComponentError()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		public EComponentError(string Msg) : base(Msg)
		{
		}
	}

	/// <summary>A stream that ended before the data asked for, or data that is not what the reader expects.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class EReadError : Exception
	{
		static EReadError()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		public EReadError(string Msg) : base(Msg)
		{
		}
	}
}
