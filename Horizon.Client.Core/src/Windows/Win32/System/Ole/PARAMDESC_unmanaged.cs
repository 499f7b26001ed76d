using System.CodeDom.Compiler;

namespace Windows.Win32.System.Ole;

// https://learn.microsoft.com/en-us/windows/win32/api/oaidl/ns-oaidl-paramdesc
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public unsafe struct PARAMDESC_unmanaged {
    public void* pparamdescex;
    public ushort wParamFlags;
}
