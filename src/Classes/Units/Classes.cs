using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.Classes")]
	public sealed class Classes
	{
		internal const string SInvalidName = "'%s' is not a valid component name";
		internal const string SDuplicateName = "A component named %s already exists";
		internal const string SAssignError = "Cannot assign a %s to a %s";
		internal const string SReadError = "Stream read error";
		internal const string SInvalidPropertyValue = "Invalid property value";

		/// <summary>Held for writing while components are created or destroyed.</summary>
		public static ReaderWriterLock GlobalNameSpace;

		static Classes()
		{
			RuntimeHelpers.RunClassConstructor(typeof(SysUtils).TypeHandle);
			Initialize();
		}

		/// <summary>
		/// Drops the pending references to Root (to its component RootName when not empty) that
		/// reading left to resolve. The readers here resolve none later, so none is ever pending.
		/// </summary>
		public static void RemoveFixupReferences(Component Root, string RootName)
		{
		}

		public static void Initialize()
		{
			GlobalNameSpace = new ReaderWriterLock();
		}
	}
}
