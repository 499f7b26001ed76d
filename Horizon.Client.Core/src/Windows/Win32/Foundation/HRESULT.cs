using System.CodeDom.Compiler;
using System.Runtime.InteropServices;

namespace Windows.Win32.Foundation;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public readonly struct HRESULT {
    public readonly int Value;

    public HRESULT(int value) => this.Value = value;

    public static implicit operator int(HRESULT value) => value.Value;

    public static explicit operator HRESULT(int value) => new HRESULT(value);

    public bool Succeeded => this.Value >= 0;

    public bool Failed => this.Value < 0;

    public HRESULT ThrowOnFailure() {
        Marshal.ThrowExceptionForHR(this.Value);
        return this;
    }
}
