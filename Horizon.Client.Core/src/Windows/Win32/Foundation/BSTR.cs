using System.CodeDom.Compiler;

namespace Windows.Win32.Foundation;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public unsafe readonly struct BSTR {
    public readonly char* Value;

    public BSTR(char* value) => this.Value = value;

    public static explicit operator IntPtr(BSTR value) => new IntPtr(value.Value);

    public static explicit operator BSTR(IntPtr value) => new BSTR((char*)value);
}
