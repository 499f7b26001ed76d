using Horizon.Client.Contracts;
using Horizon.Client.UI;

namespace Horizon.Client.Services;

/// <summary>
/// Holds the window that the grab-desktop key brings to the front; the key itself reaches the
/// client through <see cref="HotKeyPressed"/>, as no system-wide registration is made.
/// </summary>
public class HotKeyService : IHotKeyService
{
    private IWindow? grabDesktopWindow;

    public void RegisterDesktopHotKeys(ISession session)
    {
    }

    public void RegisterGrabDesktopHotKey(IWindow window) => grabDesktopWindow = window;

    public void UnregisterGrabDesktopHotKey(IWindow window)
    {
        if (grabDesktopWindow == window)
        {
            grabDesktopWindow = null;
        }
    }

    public void HotKeyPressed(object sender, uint key, uint modifier)
    {
        if (grabDesktopWindow is { IsWindow: true } window)
        {
            window.Activate();
            window.EnsureForeground();
        }
    }

    public void RegisterKeyComboFilters(ISession session)
    {
    }
}
