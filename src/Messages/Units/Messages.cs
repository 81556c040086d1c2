using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	/// <summary>The Messages unit: message ids and the calls that pass messages around as records.</summary>
	[TUnitName("Elrevia.Vcl.Messages")]
	public sealed class Messages
	{
		public const uint WM_LBUTTONDOWN = 0x0201;
		public const uint WM_QUERYNEWPALETTE = 0x030F;

		static Messages()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.Units.System).TypeHandle);
			Initialize();
		}

		/// <summary>
		/// Sends a message whose LParam is a string: the text is passed as a zero-terminated UTF-16
		/// buffer that lives for the duration of the call.
		/// </summary>
		[return: THandle]
		public static IntPtr SendTextMessage([THandle] IntPtr Handle, uint Msg, [THandle] IntPtr WParam, string LParam)
		{
			IntPtr Text = Marshal.StringToHGlobalUni(LParam ?? "");
			try
			{
				IntPtr Result = Windows.SendMessage(Handle, Msg, WParam, Text);
				return Result;
			}
			finally
			{
				Marshal.FreeHGlobal(Text);
			}
		}

		/// <summary>
		/// The TMessage behind a message record (a TMessage is its own). It shares its values with
		/// the record, so a Result set on it is the record's Result too.
		/// </summary>
		public static TMessage UnwrapMessage(object Message)
		{
			TMessageRecord Record = Message as TMessageRecord;
			TMessage Result = Record == null ? null : Record.OriginalMessage;
			return Result;
		}

		public static void Initialize()
		{
		}
	}
}
