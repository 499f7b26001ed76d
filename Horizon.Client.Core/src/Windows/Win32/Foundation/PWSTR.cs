using System.CodeDom.Compiler;

namespace Windows.Win32.Foundation;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public unsafe readonly struct PWSTR {
    public readonly char* Value;

    public PWSTR(char* value) => this.Value = value;

    public static implicit operator char*(PWSTR value) => value.Value;

    public static implicit operator PWSTR(char* value) => new PWSTR(value);

    /// <summary>
    /// Characters before the null terminator; zero for a null pointer.
    /// </summary>
    public int Length {
        get {
            char* p = this.Value;
            if (p is null)
                return 0;
            while (*p != '\0')
                p++;
            return checked((int)(p - this.Value));
        }
    }

    public override string? ToString() => this.Value is null ? null : new string(this.Value);
}
