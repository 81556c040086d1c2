/*
 * Loads the XPS document named by the first argument through a viewer interface, prints its page
 * count, renders page 0 to the image file named by the second argument and closes the document.
 * Fewer than two arguments end with exit code 2, a missing file or type during viewing ends with
 * 1, and success returns 0.
 */
using System;
using System.Runtime.CompilerServices;
using HwndSourceMain;

namespace XpsHost
{
    /// <summary>
    /// Does the native host's part: XpsHost FILE.xps IMAGE.png
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: XpsHost FILE.xps IMAGE.png");
                return 2;
            }
            // Forces the startup unit's static constructor to run before the interface id is
            // looked up and the viewer is requested.
            RuntimeHelpers.RunClassConstructor(typeof(Startup.Units.XpsStartup).TypeHandle);
            Guid iid = WPFUtil.Units.WPFUtil.GetInterfaceIID(typeof(IXpsViewer));
            try
            {
                HwndSourceMain.Units.HwndSourceMain.GetXPSViewerHwnd(iid, out IXpsViewer viewer);
                viewer.LoadDocument(args[0]);
                Console.WriteLine("pages: " + viewer.PageCount());
                viewer.RenderPageToFile(0, args[1], 800, 800);
                Console.WriteLine("page 0 written to " + args[1]);
                viewer.CloseDocument();
            }
            catch (Exception e) when (e is System.IO.FileNotFoundException || e is TypeLoadException)
            {
                // Mono has no WPF: the viewer stops at its first WPF type.
                Console.WriteLine("stopped: WPF is not available here (" + e.Message + ")");
                return 1;
            }
            return 0;
        }
    }
}
