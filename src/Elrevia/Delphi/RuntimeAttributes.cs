using System;

namespace Elrevia.Delphi
{
	/// <summary>Marks a string as a component name.</summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	[TUnitName("Elrevia.Delphi.System")]
	public sealed class TComponentNameAttribute : Attribute
	{
	}

	/// <summary>Marks a string as an identifier (a constructor's Delphi name, for one).</summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	[TUnitName("Elrevia.Delphi.System")]
	public sealed class TIdentifierAttribute : Attribute
	{
		public readonly string Identifier;

		public TIdentifierAttribute(string AIdentifier)
		{
			Identifier = AIdentifier;
		}
	}

	/// <summary>Marks a string as the name of an input method editor.</summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	[TUnitName("Elrevia.Delphi.System")]
	public sealed class TImeNameAttribute : Attribute
	{
	}

	/// <summary>Marks an object as an interface reference.</summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	[TUnitName("Elrevia.Delphi.System")]
	public sealed class IInterfaceAttribute : Attribute
	{
	}

	/// <summary>Marks an int as a COM result code.</summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	[TUnitName("Elrevia.Delphi.System")]
	public sealed class HRESULTAttribute : Attribute
	{
	}

	/// <summary>Marks an object as a variant.</summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	[TUnitName("Elrevia.Delphi.System")]
	public sealed class VariantAttribute : Attribute
	{
	}
}
