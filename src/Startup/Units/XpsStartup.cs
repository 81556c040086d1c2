/*
 * Forces, in a fixed order, the static constructors of the runtime, SysUtils, Classes,
 * HwndSourceMain and WPFUtil units, then runs its own empty Initialize, so that touching
 * XpsStartup brings those units up first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;
using Elrevia.Vcl;
using HwndSourceMain.Units;
using WPFUtil.Units;

namespace Startup.Units
{
    public sealed class XpsStartup
    {
        static XpsStartup()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.Units.System).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.SysUtils).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
            // A class constructor runs at most once, so units that HwndSourceMain forces again are
            // not re-run.
            RuntimeHelpers.RunClassConstructor(typeof(HwndSourceMain.Units.HwndSourceMain).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(WPFUtil.Units.WPFUtil).TypeHandle);
            Initialize();
        }



        public static void Initialize()
        {
        }
    }
}
