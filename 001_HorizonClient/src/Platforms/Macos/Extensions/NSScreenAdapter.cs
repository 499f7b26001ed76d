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
    /// MainScreen is the screen holding the key window, so this can change with focus. It is not
    /// necessarily the menu-bar screen.
    /// </summary>
    public bool IsPrimary => _screen.Frame == NSScreen.MainScreen.Frame;
    public string DeviceName => _screen.LocalizedName;
    public Rect Bounds => _screen.Frame.ToRect();
    public int BitsPerPixel { get; }
    public uint Dpi { get; }
    public double Scaling => _screen.UserSpaceScaleFactor;
}
