/*
 * Wraps an HWND as an Avalonia platform handle whose destruction calls Win32 DestroyWindow on it.
 */
using Avalonia.Controls.Platform;
using Avalonia.Platform;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace Horizon.Client.Services;

internal class Win32PlatformHandle(nint handle) : PlatformHandle(handle, "HWND"), INativeControlHostDestroyableControlHandle
{
    public void Destroy() => PInvoke.DestroyWindow((HWND)this.Handle);
}
