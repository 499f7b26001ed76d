using Avalonia.Controls;
using Horizon.Client.UI;

namespace Horizon.Client.Services;

/// <summary>
/// Knows the client's main window, once the application has built it.
/// </summary>
public class WindowManager : IWindowManager
{
    public IWindow? MainWindow => (Avalonia.Application.Current as App)?.MainWindow is { } window ? new AvaloniaWindow(window) : null;
}
