using System.CodeDom.Compiler;

namespace Windows.Win32.Foundation;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public readonly struct BOOL {
    private readonly int value;

    public int Value => this.value;

    public BOOL(bool value) => this.value = value ? 1 : 0;

    public BOOL(int value) => this.value = value;

    public static implicit operator bool(BOOL value) => value.Value != 0;

    public static implicit operator BOOL(bool value) => new BOOL(value);

    public static explicit operator BOOL(int value) => new BOOL(value);
}
