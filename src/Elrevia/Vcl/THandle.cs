using System;

namespace Elrevia.Vcl
{
	/// <summary>Marks an integer value as a window or GDI handle.</summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class THandle : Attribute
	{
	}
}
