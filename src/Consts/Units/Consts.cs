/*
 * Holds the library's user-facing message texts as compile-time constants, where Format fills each
 * %s and %d placeholder with a string or integer argument in order. Static construction runs the
 * System unit's class constructor first and then Initialize, which has nothing to set up.
 */
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	/// <summary>
	/// The library's resource strings. LoadResString(typeof(Consts), "Elrevia.Vcl.Consts:Name")
	/// reads the constant Name; the placeholders are those its caller formats.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Consts")]
	public sealed class Consts
	{
		public const string SCannotFocus = "A window that is disabled or not visible cannot take the focus";
		public const string SDuplicateMenus = "Menu '%s' already belongs to another form";
		public const string SMDIChildNotVisible = "An MDI child form cannot be hidden";
		public const string SParentRequired = "Control '%s' needs a parent window";
		public const string SWindowDCError = "Could not get a device context for the window";
		public const string SScanLine = "Scan line index out of range";
		public const string SUnknownClipboardFormat = "Clipboard format not supported";
		public const string SInvalidTaskDlgButtonCaption = "A task dialog button needs a caption";
		public const string SPropertyOutOfRange = "%s property value out of range";
		/// <summary>
		/// Takes two integers, lower bound first: Format with 1 and 10 gives "Value must lie
		/// between 1 and 10".
		/// </summary>
		public const string SOutOfRange = "Value must lie between %d and %d";
		/// <summary>
		/// Takes one integer: Format with 3 gives "Button 3".
		/// </summary>
		public const string STaskDlgButtonCaption = "Button %d";
		public const string STrayIconCreateError = "Could not add the tray icon";
		public const string STrayIconRemoveError = "Could not remove the tray icon";
		/// <summary>
		/// Each of these three takes a single integer, such as a row or column index.
		/// </summary>
		public const string sInvalidColumnIndex = "Column index %d out of range";
		public const string sInvalidRowIndex = "Row index %d out of range";
		public const string sCellRow = "Row %d";
		public const string sCannotDeleteRow = "Only an empty row can be deleted";
		public const string SNoCanvasHandle = "Canvas does not allow drawing";
		public const string SInvalidPixelFormat = "Invalid pixel format";
		public const string SOutOfResources = "Out of system resources";
		public const string SCannotShowModal = "A visible or disabled window cannot be made modal";
		public const string SVisibleChanged = "Visible cannot be changed in OnShow or OnHide";
		public const string SNoMDIForm = "No MDI form is active to create this form in";

		static Consts()
		{
			// Runs the System unit's static constructor now, so it has completed before this
			// unit's Initialize.
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.Units.System).TypeHandle);
			Initialize();
		}

		public static void Initialize()
		{
		}
	}
}
