using System.CodeDom.Compiler;

namespace Windows.Win32.UI.HiDpi;

// https://learn.microsoft.com/en-us/windows/win32/api/shellscalingapi/ne-shellscalingapi-monitor_dpi_type
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public enum MONITOR_DPI_TYPE {
    MDT_EFFECTIVE_DPI = 0,
}
