/*
 * Defines an attribute that records another Type on a class, struct or enum, plus a nested
 * metaclass that can construct the attribute. Loading the attribute first runs the static
 * constructor of Elrevia.Delphi.Units.System, and the metaclass's static constructor fills its
 * singleton before running the attribute's.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Elrevia.Delphi
{
	[global::System.AttributeUsage(global::System.AttributeTargets.Class|global::System.AttributeTargets.Struct|global::System.AttributeTargets.Enum)]
	[TUnitName("Elrevia.Delphi.System")]
	public class TAliasAttribute : Attribute
	{
		private Type FOriginalType;
		public TAliasAttribute(Type AOriginalType)
		{
			// Stored as given, null included; OriginalType hands it back unchanged.
			FOriginalType = AOriginalType;
		}

		[Browsable(false)]
		public Type OriginalType
		{
			get
			{
				Type Result = FOriginalType;
				return Result;
			}
		}

		static TAliasAttribute()
		{
			RuntimeHelpers.RunClassConstructor(typeof (Elrevia.Delphi.Units.System).TypeHandle);
		}

		[ComVisible(false), global::System.CLSCompliant(false)]
		public class MetaClass : TMetaClass
		{
			public static Elrevia.Delphi.TAliasAttribute.MetaClass Instance;
			public MetaClass () : base()
			{
				FInstanceTypeHandle = typeof (Elrevia.Delphi.TAliasAttribute).TypeHandle;
			}

			static MetaClass()
			{
				// Static field access triggers this constructor first, so Instance is set before
				// any reader sees it.
				Elrevia.Delphi.TAliasAttribute.MetaClass.Instance = new Elrevia.Delphi.TAliasAttribute.MetaClass();
				global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof (Elrevia.Delphi.TAliasAttribute).TypeHandle);
			}

			/// <summary>
			/// Returns the new attribute typed as object, so code holding only the metaclass can
			/// build one.
			/// </summary>
			public virtual object CreateInstance(Type AOriginalType)
			{
				object Result = new TAliasAttribute(AOriginalType);
				return Result;
			}
		}

	}
}
