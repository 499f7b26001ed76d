// https://github.com/microsoft/win32metadata/blob/main/generation/WinSDK/RecompiledIdlHeaders/shared/shellapi.cs#L67-L78

using Windows.Win32.Foundation;

namespace Windows.Win32;

public struct APPBARDATA64 {
    /// <summary>
    /// The caller sets cbSize to this struct's byte size before passing it to the shell.
    /// </summary>
    public uint cbSize;
    public HWND hWnd;
    public uint uCallbackMessage;
    public uint uEdge;
    public RECT rc;
    public LPARAM lParam;
}
