using System.CodeDom.Compiler;

namespace Windows.Win32.UI.WindowsAndMessaging;

// https://learn.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-getsystemmetrics
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public enum SYSTEM_METRICS_INDEX {
    SM_CMONITORS = 80,
}
