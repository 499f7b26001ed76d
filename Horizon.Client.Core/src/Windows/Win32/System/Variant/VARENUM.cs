using System.CodeDom.Compiler;

namespace Windows.Win32.System.Variant;

// https://learn.microsoft.com/en-us/windows/win32/api/wtypes/ne-wtypes-varenum
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public enum VARENUM : ushort {
    VT_EMPTY = 0,
    VT_LPWSTR = 31,
}
