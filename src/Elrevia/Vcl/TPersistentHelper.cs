using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// The persistent-object methods for any MarshalByRefObject; the virtual ones of the other
	/// object are reached through IPersistStream.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public static class TPersistentHelper
	{
		static TPersistentHelper()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		public static void Create(MarshalByRefObject Self)
		{
		}

		/// <summary>Copies Source into Self: the source's AssignTo does it, or says it cannot.</summary>
		public static void Assign(MarshalByRefObject Self, MarshalByRefObject Source)
		{
			if (Source is IPersistStream LSource)
			{
				LSource.AssignTo(Self);
			}
			else
			{
				AssignError(Self, Source);
			}
		}

		/// <summary>What no subclass handled: Self cannot be assigned to Dest.</summary>
		public static void AssignTo(MarshalByRefObject Self, MarshalByRefObject Dest)
		{
			AssignError(Dest, Self);
		}

		private static void AssignError(object Dest, object Source)
		{
			string SourceName = Source != null ? Source.GetType().Name : "nil";
			string DestName = Dest != null ? Dest.GetType().Name : "nil";
			throw new EConvertError(SysUtils.Format(Elrevia.Vcl.Units.Classes.SAssignError, new object[] { SourceName, DestName }));
		}

		public static void DefineProperties(MarshalByRefObject Self, TFiler Filer)
		{
		}

		public static MarshalByRefObject GetOwner(MarshalByRefObject Self)
		{
			return null;
		}

		/// <summary>The class name, after the owner's name path and a dot when the owner has one.</summary>
		public static string GetNamePath(MarshalByRefObject Self)
		{
			string Result = Self.GetType().Name;
			MarshalByRefObject LOwner = (Self as IPersistStream)?.GetOwner();
			if (LOwner != null)
			{
				string S = CallPublic(LOwner, "GetNamePath") as string;
				if (LOwner is Component && S == null)
				{
					S = TComponentHelper.GetNamePath((Component)LOwner);
				}
				if (!string.IsNullOrEmpty(S))
				{
					Result = S + "." + Result;
				}
			}
			return Result;
		}

		/// <summary>The owner's root designer, asked up the owner chain; null at the top.</summary>
		public static IDesignerNotify GetRootDesigner(MarshalByRefObject Self)
		{
			IDesignerNotify Result = null;
			MarshalByRefObject LOwner = (Self as IPersistStream)?.GetOwner();
			if (LOwner != null)
			{
				Result = CallPublic(LOwner, "GetRootDesigner") as IDesignerNotify;
			}
			return Result;
		}

		/// <summary>The object's own public method of that name without arguments; null when it has none.</summary>
		private static object CallPublic(object AObject, string AName)
		{
			MethodInfo Method = AObject.GetType().GetMethod(AName, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
			object Result = null;
			if (Method != null)
			{
				try
				{
					Result = Method.Invoke(AObject, null);
				}
				catch (TargetInvocationException E) when (E.InnerException != null)
				{
					global::System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(E.InnerException).Throw();
				}
			}
			return Result;
		}
	}
}
