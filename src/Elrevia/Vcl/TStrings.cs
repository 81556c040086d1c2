using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>A list of strings, each with an object (the Classes unit's; Screen.Imes is one).</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class TStrings : MarshalByRefObject
	{
		internal List<string> FStrings;
		internal List<object> FObjects;

		static TStrings()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		public TStrings()
		{
			FStrings = new List<string>();
			FObjects = new List<object>();
		}

		public int Count
		{
			get
			{
				int Result = FStrings.Count;
				return Result;
			}
		}

		public int AddObject(string S, object AObject)
		{
			FStrings.Add(S);
			FObjects.Add(AObject);
			int Result = FStrings.Count - 1;
			return Result;
		}

		/// <summary>The index of the string, compared without case; -1 when it is not there.</summary>
		public int IndexOf(string S)
		{
			int Result = FStrings.FindIndex(Item => string.Equals(Item, S, StringComparison.OrdinalIgnoreCase));
			return Result;
		}

		public object get_Objects(int Index)
		{
			object Result = FObjects[Index];
			return Result;
		}
	}

	[TUnitName("Elrevia.Vcl.Classes")]
	public class TStringList : TStrings
	{
	}
}
