using System.CodeDom.Compiler;

namespace Windows.Win32.Foundation;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public readonly struct CHAR {
    public readonly byte Value;

    public CHAR(byte value) => this.Value = value;
}
