using System.CodeDom.Compiler;

namespace Windows.Win32.System.Variant;

// https://learn.microsoft.com/en-us/windows/win32/api/oaidl/ns-oaidl-variant
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public struct VARIANT_unmanaged {
    public VARENUM vt;
    public ushort wReserved1;
    public ushort wReserved2;
    public ushort wReserved3;
    /// <summary>
    /// The value union is two pointers wide (a record is a pointer and a type info).
    /// </summary>
    public nint data0;
    public nint data1;
}
