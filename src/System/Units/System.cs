using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Delphi.Units
{
	/// <summary>The System unit: class references and the runtime's helpers.</summary>
	[TUnitName("Elrevia.Delphi.System")]
	public sealed class System
	{
		private static readonly Dictionary<RuntimeTypeHandle, TMetaClass> FClassRefs = new Dictionary<RuntimeTypeHandle, TMetaClass>();
		private static readonly Dictionary<Type, Func<object, object>> FClassHelpers = new Dictionary<Type, Func<object, object>>();

		/// <summary>The exception a handler is working on; catch blocks set it and clear it.</summary>
		[ThreadStatic]
		public static object CurrentException;

		static System()
		{
			Initialize();
		}

		/// <summary>
		/// The class reference of a type: the shared instance of the class reference the type
		/// declares, else one made for it.
		/// </summary>
		public static TMetaClass ClassRefOfType(RuntimeTypeHandle ATypeHandle)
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
					// No class reference of its own: one of the kind its nearest ancestor declares,
					// so a subclass can still be used as its parent's class reference.
					Type RefType = typeof(TMetaClass);
					if (AType.BaseType != null)
					{
						TMetaClass Parent = ClassRefOfType(AType.BaseType.TypeHandle);
						RefType = Parent.GetType();
						if (RefType.IsAbstract || RefType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) == null)
						{
							RefType = typeof(TMetaClass);
						}
						Result = (TMetaClass)Activator.CreateInstance(RefType, true);
						Result.FClassParent = Parent;
					}
					else
					{
						Result = new TMetaClass();
					}
					Result.FInstanceTypeHandle = ATypeHandle;
				}
				FClassRefs[ATypeHandle] = Result;
				return Result;
			}
		}

		/// <summary>The class reference of an object's type; null for a null object.</summary>
		public static TMetaClass ClassRefOf(object AObject)
		{
			TMetaClass Result = AObject == null ? null : ClassRefOfType(AObject.GetType().TypeHandle);
			return Result;
		}

		/// <summary>
		/// A text of a unit's resource strings: the key is "Unit:Name", and the unit class holds a
		/// string constant of that name. A key it does not hold gives an empty string.
		/// </summary>
		public static string LoadResString(Type AUnit, string AKey)
		{
			string Result = "";
			string Name = AKey.Substring(AKey.IndexOf(':') + 1);
			RuntimeHelpers.RunClassConstructor(AUnit.TypeHandle);
			FieldInfo Field = AUnit.GetField(Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
			if (Field != null && Field.FieldType == typeof(string))
			{
				Result = (string)Field.GetValue(null);
			}
			return Result;
		}

		/// <summary>Compares two strings ordinally: less than 0, 0 or more than 0; null is empty.</summary>
		public static int CompareStrings(string S1, string S2)
		{
			int Result = string.CompareOrdinal(S1 ?? "", S2 ?? "");
			return Result;
		}

		/// <summary>Lets a class helper say how an object is served through it (see ServedByHelper).</summary>
		public static void RegisterClassHelper(Type AHelper, Func<object, object> AServe)
		{
			lock (FClassHelpers)
			{
				FClassHelpers[AHelper] = AServe;
			}
		}

		/// <summary>
		/// The object as its class helper serves it: the helper's registered function, which gives
		/// the object itself when the object implements the helper's methods and otherwise a stand-in
		/// that runs the helper's defaults. With no registered helper, the object itself.
		/// </summary>
		public static object ServedByHelper(object AObject, Type AHelper)
		{
			RuntimeHelpers.RunClassConstructor(AHelper.TypeHandle);
			Func<object, object> Serve;
			lock (FClassHelpers)
			{
				FClassHelpers.TryGetValue(AHelper, out Serve);
			}
			object Result = Serve != null && AObject != null ? Serve(AObject) : AObject;
			return Result;
		}

		/// <summary>
		/// Converts a set from one layout to another: ASet holds elements from ASrcLow in ASrcSize
		/// bytes; the result holds them from ADstLow in ADstSize bytes, dropping those that do not fit.
		/// </summary>
		public static ulong ConvertSet(ulong ASet, int ASrcSize, int ASrcLow, int ADstSize, int ADstLow)
		{
			ulong Result = 0;
			int Bits = ASrcSize * 8;
			for (int I = 0; I < Bits && I < 64; I++)
			{
				if ((ASet & (1UL << I)) != 0)
				{
					int Bit = I + ASrcLow - ADstLow;
					if (Bit >= 0 && Bit < ADstSize * 8 && Bit < 64)
					{
						Result |= 1UL << Bit;
					}
				}
			}
			return Result;
		}

		public static void Initialize()
		{
		}
	}
}
