using System;
using System.Collections.Generic;
using System.Reflection;
using Elrevia.Delphi;

namespace Elrevia.Delphi.Units
{
	/// <summary>The System unit: class references and the runtime's helpers.</summary>
	[TUnitName("Elrevia.Delphi.System")]
	public sealed class System
	{
		private static readonly Dictionary<RuntimeTypeHandle, TMetaClass> FClassRefs = new Dictionary<RuntimeTypeHandle, TMetaClass>();

		static System()
		{
			Initialize();
		}

		/// <summary>
		/// The class reference of a type: the shared instance of the class reference the type
		/// declares, else one made for it.
		/// </summary>
		public static TMetaClass cac(RuntimeTypeHandle ATypeHandle)
		{
			lock (FClassRefs)
			{
				if (FClassRefs.TryGetValue(ATypeHandle, out TMetaClass Result))
				{
					return Result;
				}
				Type AType = Type.GetTypeFromHandle(ATypeHandle);
				foreach (Type Nested in AType.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!typeof(TMetaClass).IsAssignableFrom(Nested))
					{
						continue;
					}
					foreach (FieldInfo Field in Nested.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
					{
						if (Field.GetValue(null) is TMetaClass Shared && Shared.FInstanceTypeHandle.Equals(ATypeHandle))
						{
							Result = Shared;
							break;
						}
					}
					if (Result != null)
					{
						break;
					}
				}
				if (Result == null)
				{
					Result = new TMetaClass();
					Result.FInstanceTypeHandle = ATypeHandle;
				}
				FClassRefs[ATypeHandle] = Result;
				return Result;
			}
		}

		/// <summary>The class reference of an object's type; null for a null object.</summary>
		public static TMetaClass cad(object AObject)
		{
			TMetaClass Result = AObject == null ? null : cac(AObject.GetType().TypeHandle);
			return Result;
		}

		public static void Initialize()
		{
		}
	}
}
