using System;

namespace Elrevia.Delphi
{
	/// <summary>
	/// A class reference: the type its instances have and the class reference of its parent.
	/// Each class declares a nested subclass with one shared instance.
	/// </summary>
	[TUnitName("Elrevia.Delphi.System")]
	public class TMetaClass
	{
		public RuntimeTypeHandle FInstanceTypeHandle;
		public TMetaClass FClassParent;
	}
}
