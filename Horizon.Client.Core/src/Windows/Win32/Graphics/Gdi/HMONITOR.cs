using System.CodeDom.Compiler;

namespace Windows.Win32.Graphics.Gdi;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public readonly struct HMONITOR : IEquatable<HMONITOR> {
    public readonly IntPtr Value;

    public HMONITOR(IntPtr value) => this.Value = value;

    public static implicit operator IntPtr(HMONITOR value) => value.Value;

    public static explicit operator HMONITOR(IntPtr value) => new HMONITOR(value);

    public static bool operator ==(HMONITOR left, HMONITOR right) => left.Value == right.Value;

    public static bool operator !=(HMONITOR left, HMONITOR right) => !(left == right);

    public bool Equals(HMONITOR other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is HMONITOR other && this.Equals(other);

    public override int GetHashCode() => this.Value.GetHashCode();
}
