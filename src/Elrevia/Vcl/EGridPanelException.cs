using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>A grid panel asked for a column or row it does not have, or to drop a row that is not empty.</summary>
	[TUnitName("Elrevia.Vcl.ExtCtrls")]
	public class EGridPanelException : Exception
	{
		[ComVisible(false), CLSCompliant(false)]
		public class MetaClass : TMetaClass
		{
			public static MetaClass Instance = new MetaClass();

			public MetaClass()
			{
				FInstanceTypeHandle = typeof(EGridPanelException).TypeHandle;
			}

			static MetaClass()
			{
				RuntimeHelpers.RunClassConstructor(typeof(EGridPanelException).TypeHandle);
			}
		}

		public EGridPanelException(string Msg) : base(Msg)
		{
		}

		public static EGridPanelException CreateFmt(MetaClass Self, string Msg, object[] Args)
		{
			EGridPanelException Result = (EGridPanelException)ExceptionHelper.CreateFmt(Self, Msg, Args);
			return Result;
		}
	}
}
