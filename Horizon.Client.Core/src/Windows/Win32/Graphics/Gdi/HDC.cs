using System.CodeDom.Compiler;

namespace Windows.Win32.Graphics.Gdi;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public readonly struct HDC : IEquatable<HDC> {
    public readonly IntPtr Value;

    public HDC(IntPtr value) => this.Value = value;

    public static implicit operator IntPtr(HDC value) => value.Value;

    public static explicit operator HDC(IntPtr value) => new HDC(value);

    public static bool operator ==(HDC left, HDC right) => left.Value == right.Value;

    public static bool operator !=(HDC left, HDC right) => !(left == right);

    public bool Equals(HDC other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is HDC other && this.Equals(other);

    public override int GetHashCode() => this.Value.GetHashCode();
}
