/*
 * Reads the GUID a type declares through GuidAttribute; HwndSourceMain uses it to match a
 * requested interface ID.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Elrevia.Delphi;
using Elrevia.Vcl;

namespace WPFUtil.Units
{
    public sealed class WPFUtil
    {
        static WPFUtil()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Delphi.Units.System).TypeHandle);
            Initialize();
        }

        public static System.Guid GetInterfaceIID(System.Type X)
        {

            // Without a GuidAttribute on X this is null and the next line throws; a malformed GUID
            // string makes the Guid constructor throw FormatException.
            System.Attribute xAttribute = Attribute.GetCustomAttribute(X, typeof(GuidAttribute));
            System.Guid Result = new System.Guid(((GuidAttribute)xAttribute).Value);
            return Result;
        }

        public static void Initialize()
        {
        }
    }
}
