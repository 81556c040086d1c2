using System;

namespace Elrevia.Delphi
{
	/// <summary>Names the unit a class belongs to.</summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class TUnitName : Attribute
	{
		public readonly string UnitName;
		public TUnitName(string AUnitName)
		{
			UnitName = AUnitName;
		}
	}

	/// <summary>Marks a method with its kind flags (class method, virtual...).</summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, Inherited = false)]
	public sealed class TMethodAttribute : Attribute
	{
		public readonly uint Flags;
		public TMethodAttribute(uint AFlags)
		{
			Flags = AFlags;
		}
		public TMethodAttribute(ushort AFlags)
		{
			Flags = AFlags;
		}
	}

	/// <summary>Names the type a value stands for where the declared type is its alias.</summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class TAliasType : Attribute
	{
		public readonly Type AliasType;
		public TAliasType(Type AAliasType)
		{
			AliasType = AAliasType;
		}
	}

	/// <summary>The message id a handler answers; TObjectHelper.Dispatch finds handlers by it.</summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = true)]
	public sealed class MessageMethod : Attribute
	{
		public readonly int Id;
		public MessageMethod(int AId)
		{
			Id = AId;
		}
	}
}
