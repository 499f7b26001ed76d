using System.CodeDom.Compiler;

namespace Windows.Win32.System.Com.StructuredStorage;

// https://learn.microsoft.com/en-us/windows/win32/api/propidlbase/ns-propidlbase-propvariant
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public struct PROPVARIANT_unmanaged {
    public PROPVARIANT._Anonymous_e__Union Anonymous;
}
