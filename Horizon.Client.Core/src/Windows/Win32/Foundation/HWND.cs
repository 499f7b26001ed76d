using System.CodeDom.Compiler;

namespace Windows.Win32.Foundation;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public readonly struct HWND : IEquatable<HWND> {
    public readonly IntPtr Value;

    public HWND(IntPtr value) => this.Value = value;

    public static implicit operator IntPtr(HWND value) => value.Value;

    public static explicit operator HWND(IntPtr value) => new HWND(value);

    public static bool operator ==(HWND left, HWND right) => left.Value == right.Value;

    public static bool operator !=(HWND left, HWND right) => !(left == right);

    public bool Equals(HWND other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is HWND other && this.Equals(other);

    public override int GetHashCode() => this.Value.GetHashCode();
}
