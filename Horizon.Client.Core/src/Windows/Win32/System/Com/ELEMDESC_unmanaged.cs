using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Windows.Win32.System.Ole;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/oaidl/ns-oaidl-elemdesc
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public struct ELEMDESC_unmanaged {
    public TYPEDESC tdesc;

    public _Anonymous_e__Union_unmanaged Anonymous;

    [StructLayout(LayoutKind.Explicit), GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
    public struct _Anonymous_e__Union_unmanaged {
        [FieldOffset(0)] public IDLDESC idldesc;
        [FieldOffset(0)] public PARAMDESC_unmanaged paramdesc;
    }
}
