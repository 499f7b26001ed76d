using AppKit;

using Avalonia;

using Horizon.Client.Contracts;

namespace Horizon.Client.Platforms.Macos.Extensions;

internal class NSScreenAdapter : IMonitor
{
    private NSScreen _screen;
    private int _index;

    public NSScreenAdapter(NSScreen screen, int index)
    {
        _screen = screen;
        _index = index;
    }

    public int Index => _index;
    public Rect WorkingArea => _screen.VisibleFrame.ToRect();
    /// <summary>
    /// The first entry of Screens is the menu-bar screen, so this does not change with focus.
    /// </summary>
    public bool IsPrimary => _screen.Frame == NSScreen.Screens[0].Frame;
    public string DeviceName => _screen.LocalizedName;
    public Rect Bounds => _screen.Frame.ToRect();
    public int BitsPerPixel { get; }
    public uint Dpi { get; }
    public double Scaling => _screen.BackingScaleFactor;
}
