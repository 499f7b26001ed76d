using System.CodeDom.Compiler;
using System.Runtime.InteropServices;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/wtypes/ns-wtypes-cy
// https://stackoverflow.com/a/9973098
[StructLayout(LayoutKind.Explicit), GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public struct CY {
    [FieldOffset(0)] public long int64;

    [FieldOffset(0)] public _Anonymous_e__Struct Anonymous;
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
    public struct _Anonymous_e__Struct {
        public uint Lo;
        public int Hi;
    }
}
