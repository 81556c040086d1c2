using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Elrevia.Delphi
{
	/// <summary>
	/// The TObject methods, for any object, worked out from its class reference's type and parent.
	/// </summary>
	[TUnitName("Elrevia.Delphi.System")]
	public static class TObjectHelper
	{
		private const BindingFlags AllDeclared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<(Type, int), MethodInfo> FHandlers = new Dictionary<(Type, int), MethodInfo>();

		static TObjectHelper()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Units.System).TypeHandle);
		}

		/// <summary>Disposes the object; a null object is left alone.</summary>
		public static void Free(this object Self)
		{
			if (Self is IDisposable Disposable)
			{
				Disposable.Dispose();
			}
		}

		public static TMetaClass ClassType(object Self)
		{
			TMetaClass Result = Units.System.ClassRefOf(Self);
			return Result;
		}

		public static string ClassName(TMetaClass Self)
		{
			string Result = ClassInfo(Self).Name;
			return Result;
		}

		public static bool ClassNameIs(TMetaClass Self, string Name)
		{
			bool Result = string.Equals(ClassName(Self), Name, StringComparison.OrdinalIgnoreCase);
			return Result;
		}

		/// <summary>The declared parent, else the class reference of the base type; null above the root.</summary>
		public static TMetaClass ClassParent(TMetaClass Self)
		{
			TMetaClass Result = Self.FClassParent;
			if (Result == null)
			{
				Type BaseType = ClassInfo(Self).BaseType;
				if (BaseType != null)
				{
					Result = Units.System.ClassRefOfType(BaseType.TypeHandle);
				}
			}
			return Result;
		}

		public static Type ClassInfo(TMetaClass Self)
		{
			Type Result = Type.GetTypeFromHandle(Self.FInstanceTypeHandle);
			return Result;
		}

		public static bool InheritsFrom(TMetaClass Self, TMetaClass AClass)
		{
			bool Result = AClass != null && ClassInfo(AClass).IsAssignableFrom(ClassInfo(Self));
			return Result;
		}

		/// <summary>The method of that name (any case) in the class or its parents, or null.</summary>
		public static MemberInfo MethodAddress(TMetaClass Self, string AName)
		{
			for (Type T = ClassInfo(Self); T != null; T = T.BaseType)
			{
				foreach (MethodInfo Method in T.GetMethods(AllDeclared))
				{
					if (string.Equals(Method.Name, AName, StringComparison.OrdinalIgnoreCase))
					{
						return Method;
					}
				}
			}
			return null;
		}

		/// <summary>The name of a method of the class or its parents, or an empty string.</summary>
		public static string MethodName(TMetaClass Self, MemberInfo ACode)
		{
			string Result = "";
			if (ACode != null && ACode.DeclaringType != null && ACode.DeclaringType.IsAssignableFrom(ClassInfo(Self)))
			{
				Result = ACode.Name;
			}
			return Result;
		}

		/// <summary>The value of the field of that name (any case) in the object's class or its parents, or null.</summary>
		public static object FieldAddress(object Self, string AName)
		{
			for (Type T = Self.GetType(); T != null; T = T.BaseType)
			{
				foreach (FieldInfo Field in T.GetFields(AllDeclared))
				{
					if (string.Equals(Field.Name, AName, StringComparison.OrdinalIgnoreCase))
					{
						return Field.GetValue(Field.IsStatic ? null : Self);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Calls the handler marked with the message's id (its Msg member), most derived first, or
		/// the object's DefaultHandler when none is. A handler that takes another message record
		/// gets one made from the message.
		/// </summary>
		public static void Dispatch(object Self, ref object Message)
		{
			MethodInfo Handler = FindHandler(Self.GetType(), MessageId(Message));
			if (Handler == null)
			{
				MethodInfo Default = Self.GetType().GetMethod("DefaultHandler", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(object).MakeByRefType() }, null);
				if (Default != null)
				{
					object[] DefaultArgs = { Message };
					Default.Invoke(Self, DefaultArgs);
					Message = DefaultArgs[0];
				}
				return;
			}
			Type ParamType = Handler.GetParameters()[0].ParameterType;
			if (ParamType.IsByRef)
			{
				ParamType = ParamType.GetElementType();
			}
			bool Same = ParamType.IsInstanceOfType(Message);
			object[] Args = { Same ? Message : Activator.CreateInstance(ParamType, Message) };
			try
			{
				Handler.Invoke(Self, Args);
			}
			catch (TargetInvocationException E) when (E.InnerException != null)
			{
				global::System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(E.InnerException).Throw();
			}
			if (Same)
			{
				Message = Args[0];
			}
		}

		private static int MessageId(object Message)
		{
			// The most derived Msg: a record may redeclare it with another integer type.
			for (Type T = Message.GetType(); ; T = T.BaseType)
			{
				FieldInfo Field = T.GetField("Msg", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				PropertyInfo Property = T.GetProperty("Msg", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (Field != null || Property != null)
				{
					return unchecked((int) Convert.ToInt64(Field != null ? Field.GetValue(Message) : Property.GetValue(Message)));
				}
			}
		}

		private static MethodInfo FindHandler(Type AType, int Id)
		{
			lock (FHandlers)
			{
				if (FHandlers.TryGetValue((AType, Id), out MethodInfo Result))
				{
					return Result;
				}
				for (Type T = AType; T != null && Result == null; T = T.BaseType)
				{
					foreach (MethodInfo Method in T.GetMethods(AllDeclared))
					{
						MessageMethod Attr = (MessageMethod)Attribute.GetCustomAttribute(Method, typeof(MessageMethod), true);
						if (Attr != null && Attr.Id == Id && !Method.IsStatic && Method.GetParameters().Length == 1)
						{
							Result = Method;
							break;
						}
					}
				}
				FHandlers[(AType, Id)] = Result;
				return Result;
			}
		}
	}
}
