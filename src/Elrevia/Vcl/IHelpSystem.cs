using System;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>The help system as the library asks it for help.</summary>
	[TUnitName("Elrevia.Vcl.HelpIntfs")]
	public interface IHelpSystem
	{
		/// <summary>Passes a help command (WinHelp style: Command and Data) for HelpFile; true when a viewer handled it.</summary>
		bool Hook(int Handle, string HelpFile, ushort Comand, int Data);

		/// <summary>Shows the topic of the keyword in HelpFile; true when a viewer showed it.</summary>
		bool ShowHelp(string HelpKeyword, string HelpFileName);
	}

	/// <summary>
	/// The help manager behind GetHelpSystem. It would hand each request to a help viewer; no
	/// viewer exists in this library, so every request is reported as not handled.
	/// </summary>
	[TUnitName("Elrevia.Vcl.HelpIntfs")]
	internal sealed class THelpManager : IHelpSystem
	{
		public bool Hook(int Handle, string HelpFile, ushort Comand, int Data)
		{
			bool Result = false;
			return Result;
		}

		public bool ShowHelp(string HelpKeyword, string HelpFileName)
		{
			bool Result = false;
			return Result;
		}
	}
}
