#pragma warning disable
#nullable disable
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.System.Com.StructuredStorage;
using Windows.Win32.System.SystemInformation;
using Windows.Win32.UI.HiDpi;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Windows.Win32;

/// <summary>
/// The Win32 exports the client calls. They exist on Windows only.
/// </summary>
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public static partial class PInvoke {
    // KERNEL32.dll

    // https://learn.microsoft.com/en-us/windows/console/attachconsole
    [DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.1.2600")]
    public static extern BOOL AttachConsole(uint dwProcessId);

    // https://learn.microsoft.com/en-us/windows/console/freeconsole
    [DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    public static extern BOOL FreeConsole();

    // https://learn.microsoft.com/en-us/windows/console/getconsolewindow
    [DllImport("KERNEL32.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    public static extern HWND GetConsoleWindow();

    // https://learn.microsoft.com/en-us/windows/win32/api/sysinfoapi/nf-sysinfoapi-getcomputernameexw
    [DllImport("KERNEL32.dll", ExactSpelling = true, EntryPoint = "GetComputerNameExW", SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    public static extern unsafe BOOL GetComputerNameEx(COMPUTER_NAME_FORMAT NameType, PWSTR lpBuffer, uint* nSize);

    public static unsafe BOOL GetComputerNameEx(COMPUTER_NAME_FORMAT NameType, PWSTR lpBuffer, ref uint nSize) {
        fixed (uint* nSizeLocal = &nSize) {
            return GetComputerNameEx(NameType, lpBuffer, nSizeLocal);
        }
    }

    // USER32.dll

    // https://learn.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-getsystemmetrics
    [DllImport("USER32.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    public static extern int GetSystemMetrics(SYSTEM_METRICS_INDEX nIndex);

    // https://learn.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-enumdisplaymonitors
    [SupportedOSPlatform("windows5.0")]
    public static unsafe BOOL EnumDisplayMonitors(HDC hdc, RECT? lprcClip, MONITORENUMPROC lpfnEnum, LPARAM dwData) {
        RECT lprcClipLocal = lprcClip ?? default;
        return LocalExternFunction(hdc, lprcClip.HasValue ? &lprcClipLocal : null, lpfnEnum, dwData);

        [DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "EnumDisplayMonitors"), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern unsafe BOOL LocalExternFunction(HDC hdc, RECT* lprcClip, MONITORENUMPROC lpfnEnum, LPARAM dwData);
    }

    // https://learn.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-getmonitorinfow
    [DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "GetMonitorInfoW"), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    public static extern unsafe BOOL GetMonitorInfo(HMONITOR hMonitor, MONITORINFO* lpmi);

    public static unsafe BOOL GetMonitorInfo(HMONITOR hMonitor, ref MONITORINFO lpmi) {
        fixed (MONITORINFO* lpmiLocal = &lpmi) {
            return GetMonitorInfo(hMonitor, lpmiLocal);
        }
    }

    // https://learn.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-monitorfrompoint
    [DllImport("USER32.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    public static extern HMONITOR MonitorFromPoint(global::System.Drawing.Point pt, MONITOR_FROM_FLAGS dwFlags);

    // https://learn.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-monitorfromwindow
    [DllImport("USER32.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    public static extern HMONITOR MonitorFromWindow(HWND hwnd, MONITOR_FROM_FLAGS dwFlags);

    // https://learn.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-getdc
    [DllImport("USER32.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    public static extern HDC GetDC(HWND hWnd);

    // https://learn.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-releasedc
    [DllImport("USER32.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    public static extern int ReleaseDC(HWND hWnd, HDC hDC);

    // https://learn.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-getdesktopwindow
    [DllImport("USER32.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    public static extern HWND GetDesktopWindow();

    // https://learn.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-destroywindow
    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    public static extern BOOL DestroyWindow(HWND hWnd);

    // GDI32.dll

    // https://learn.microsoft.com/en-us/windows/win32/api/wingdi/nf-wingdi-getdevicecaps
    [DllImport("GDI32.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    public static extern int GetDeviceCaps(HDC hdc, GET_DEVICE_CAPS_INDEX index);

    // api-ms-win-shcore-scaling-l1-1-1.dll

    // https://learn.microsoft.com/en-us/windows/win32/api/shellscalingapi/nf-shellscalingapi-getdpiformonitor
    [DllImport("api-ms-win-shcore-scaling-l1-1-1.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows8.1")]
    public static extern unsafe HRESULT GetDpiForMonitor(HMONITOR hmonitor, MONITOR_DPI_TYPE dpiType, uint* dpiX, uint* dpiY);

    public static unsafe HRESULT GetDpiForMonitor(HMONITOR hmonitor, MONITOR_DPI_TYPE dpiType, out uint dpiX, out uint dpiY) {
        fixed (uint* dpiYLocal = &dpiY) {
            fixed (uint* dpiXLocal = &dpiX) {
                return GetDpiForMonitor(hmonitor, dpiType, dpiXLocal, dpiYLocal);
            }
        }
    }

    // SHELL32.dll

    // https://learn.microsoft.com/en-us/windows/win32/api/shobjidl_core/nf-shobjidl_core-setcurrentprocessexplicitappusermodelid
    [DllImport("SHELL32.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows6.1")]
    public static extern unsafe HRESULT SetCurrentProcessExplicitAppUserModelID(char* AppID);

    public static unsafe HRESULT SetCurrentProcessExplicitAppUserModelID(string AppID) {
        fixed (char* AppIDLocal = AppID) {
            return SetCurrentProcessExplicitAppUserModelID(AppIDLocal);
        }
    }

    // OLE32.dll

    // https://learn.microsoft.com/en-us/windows/win32/api/combaseapi/nf-combaseapi-propvariantclear
    [DllImport("OLE32.dll", ExactSpelling = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.0")]
    public static extern unsafe HRESULT PropVariantClear(PROPVARIANT* pvar);

    public static unsafe HRESULT PropVariantClear(ref PROPVARIANT pvar) {
        fixed (PROPVARIANT* pvarLocal = &pvar) {
            return PropVariantClear(pvarLocal);
        }
    }

    // CRYPTUI.dll

    // https://learn.microsoft.com/en-us/windows/win32/api/cryptuiapi/nf-cryptuiapi-cryptuidlgviewcontext
    [DllImport("CRYPTUI.dll", ExactSpelling = true, SetLastError = true), DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [SupportedOSPlatform("windows5.1.2600")]
    public static extern unsafe BOOL CryptUIDlgViewContext(uint dwContextType, void* pvContext, HWND hwnd, char* pwszTitle, uint dwFlags, void* pvReserved);
}
