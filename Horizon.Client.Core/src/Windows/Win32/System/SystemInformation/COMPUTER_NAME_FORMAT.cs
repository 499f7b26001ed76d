using System.CodeDom.Compiler;

namespace Windows.Win32.System.SystemInformation;

// https://learn.microsoft.com/en-us/windows/win32/api/sysinfoapi/ne-sysinfoapi-computer_name_format
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public enum COMPUTER_NAME_FORMAT {
    ComputerNameDnsFullyQualified = 3,
}
