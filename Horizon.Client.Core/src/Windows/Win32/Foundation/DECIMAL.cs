using System.CodeDom.Compiler;

namespace Windows.Win32.Foundation;

// https://learn.microsoft.com/en-us/windows/win32/api/wtypes/ns-wtypes-decimal
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public struct DECIMAL {
    public ushort wReserved;
    public ushort signscale;
    public uint Hi32;
    public ulong Lo64;
}
