using System.Runtime.CompilerServices;

// Tests read the stand-in's state (tray icons, open dialogs) through its internal members.
[assembly: InternalsVisibleTo("XpsViewer.Tests")]
