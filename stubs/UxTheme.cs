// Stand-in for the Windows system libraries (uxtheme): managed code under the names and
// signatures the library calls. Nothing is drawn with visual styles here; a window's chosen theme
// names are kept as Windows keeps them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	[TUnitName("Elrevia.Vcl.UxTheme")]
	public sealed class UxTheme
	{
		public const int S_OK = 0;

		// The application and class-list names each window was given.
		internal static readonly Dictionary<IntPtr, string[]> WindowThemes = new Dictionary<IntPtr, string[]>();

		static UxTheme()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Windows).TypeHandle);
		}

		public static int SetWindowTheme([THandle] IntPtr hwnd, string pszSubAppName, string pszSubIdList)
		{
			lock (WindowThemes)
			{
				WindowThemes[hwnd] = new string[] { pszSubAppName, pszSubIdList };
			}
			int Result = S_OK;
			return Result;
		}
	}
}
