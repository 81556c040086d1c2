/*
 * Hands out a viewer object through an interface-ID query. GetXPSViewerHwnd compares the requested
 * IID with the GUID that WPFUtil reads from IXpsViewer's GuidAttribute, and creates a
 * TXpsViewerHwnd only when they match. The static constructor first forces the class constructors
 * of the units this code relies on, then calls Initialize.
 */
using System;
using System.Windows.Markup;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Elrevia.Delphi;
using Elrevia.Vcl;

namespace HwndSourceMain.Units
{
    public sealed class HwndSourceMain
    {
        private sealed class ViewerHolder
        {
            private IXpsViewer IXpsViewer;
            private TXpsViewerHwnd TXpsViewerHwnd;
        }


        static HwndSourceMain()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.Units.System).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Windows).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Dialogs).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.SysUtils).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(WPFUtil.Units.WPFUtil).TypeHandle);
            Initialize();
        }



        public static void GetXPSViewerHwnd([MarshalAs(UnmanagedType.LPStruct)] System.Guid IID, out IXpsViewer Viewer)
        {
            System.Guid ViewerIID = WPFUtil.Units.WPFUtil.GetInterfaceIID(typeof(IXpsViewer));

            // Any IID other than the one declared on IXpsViewer yields null rather than an
            // exception, so callers must check Viewer before using it.
            if (IID.Equals(ViewerIID))
            {
                Viewer = new TXpsViewerHwnd();

            }
            else
            {
                Viewer = null;
            }

        }

        public static void Initialize()
        {
        }
    }
}
