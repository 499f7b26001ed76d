/*
 * Adapts an Avalonia window to the client window contract; a missing platform handle reads as 0.
 */
using Avalonia.Controls;
using Horizon.Client.UI;

namespace Horizon.Client.Services;

/// <summary>
/// An Avalonia window seen as a client window.
/// </summary>
public class AvaloniaWindow(Window window) : IWindow
{
    public Window Window { get; } = window;

    public nint Handle => Window.TryGetPlatformHandle()?.Handle ?? 0;

    public bool IsWindow => Window.PlatformImpl is not null;

    public bool IsActive => Window.IsActive;

    public void Activate() => Window.Activate();

    public void EnsureForeground()
    {
        // Setting Topmost on and then off lifts the window above others without leaving it pinned
        // there.
        Window.Topmost = true;
        Window.Topmost = false;
        Window.Activate();
    }
}
