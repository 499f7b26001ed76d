using System.CodeDom.Compiler;

namespace Windows.Win32.Foundation;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public readonly struct VARIANT_BOOL {
    public readonly short Value;

    public VARIANT_BOOL(short value) => this.Value = value;
}
