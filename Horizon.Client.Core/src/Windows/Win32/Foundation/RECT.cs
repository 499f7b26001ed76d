using System.CodeDom.Compiler;

namespace Windows.Win32.Foundation;

// https://learn.microsoft.com/en-us/windows/win32/api/windef/ns-windef-rect
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public partial struct RECT {
    public int left;
    public int top;
    public int right;
    public int bottom;

    public readonly int X => this.left;

    public readonly int Y => this.top;
}
