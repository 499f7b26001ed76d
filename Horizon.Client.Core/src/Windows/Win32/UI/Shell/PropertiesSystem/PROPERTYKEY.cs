using System.CodeDom.Compiler;

namespace Windows.Win32.UI.Shell.PropertiesSystem;

// https://learn.microsoft.com/en-us/windows/win32/api/wtypes/ns-wtypes-propertykey
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public struct PROPERTYKEY {
    public Guid fmtid;
    public uint pid;
}
