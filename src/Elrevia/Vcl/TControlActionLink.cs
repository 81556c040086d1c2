/*
 * Links an action to the control that shows it. AssignClient keeps the client in FClient, and each
 * link class has a MetaClass whose shared Instance names the type it stands for.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>The link between an action and the control that shows it.</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public class TControlActionLink : TBasicActionLink
	{
		/// <summary>
		/// Null when the client given is not a TControl, since AssignClient casts it with as.
		/// </summary>
		internal TControl FClient;

		static TControlActionLink()
		{
			// Runs the Controls unit's static setup first, so it is ready whenever this class is
			// first used.
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Controls).TypeHandle);
		}

		public TControlActionLink(object AClient) : base(AClient)
		{
		}

		protected internal override void AssignClient(object AClient)
		{
			FClient = AClient as TControl;
		}

		[ComVisible(false), CLSCompliant(false)]
		public class MetaClass : TBasicActionLink.MetaClass
		{
			/// <summary>
			/// Hides the base Instance, so TControlActionLink.MetaClass.Instance gives this class's
			/// metaclass.
			/// </summary>
			public static new TControlActionLink.MetaClass Instance = new TControlActionLink.MetaClass();

			public MetaClass()
			{
				FInstanceTypeHandle = typeof(TControlActionLink).TypeHandle;
			}
		}
	}

	/// <summary>The link between an action and a windowed control.</summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public class TWinControlActionLink : TControlActionLink
	{
		public TWinControlActionLink(object AClient) : base(AClient)
		{
		}

		[ComVisible(false), CLSCompliant(false)]
		public class MetaClass : TControlActionLink.MetaClass
		{
			public static TWinControlActionLink.MetaClass Instance = new TWinControlActionLink.MetaClass();

			public MetaClass()
			{
				FInstanceTypeHandle = typeof(TWinControlActionLink).TypeHandle;
			}
		}
	}
}
