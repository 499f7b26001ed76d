/*
 * Reports the default X screen as the only monitor. Every read of AllMonitors opens a fresh X
 * connection and closes it before returning. The point, window and work-area lookups all go
 * through AllMonitors, so each costs one connection; with no display they get no monitor.
 */
using System.Runtime.InteropServices;
using Avalonia;
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;

namespace Horizon.Client.Platforms.Linux.Services;

/// <summary>
/// The X screen as the one monitor: its size in pixels, and its DPI from its size in millimetres.
/// No X display gives no monitor.
/// </summary>
internal sealed class LinuxDeviceDisplay : IDeviceDisplay
{
    private const string XLibName = "libX11.so.6";

    public event EventHandler? DisplayChanged;

    public IMonitor[] AllMonitors
    {
        get
        {
            var display = Interop.XLib.XOpenDisplay(0);
            if (display == 0)
            {
                return [];
            }

            try
            {
                var screen = XDefaultScreen(display);
                var width = XDisplayWidth(display, screen);
                var height = XDisplayHeight(display, screen);
                var widthMM = XDisplayWidthMM(display, screen);
                // DPI is horizontal pixels per inch: width × 25.4 / width in millimetres, rounded.
                // For example, 1920 px over 508 mm gives 96. A reported width of 0 mm falls back
                // to DeviceDisplay.BaseLogicalDpi.
                var dpi = widthMM > 0 ? (uint)Math.Round(width * 25.4 / widthMM) : (uint)DeviceDisplay.BaseLogicalDpi;
                var bounds = new Rect(0, 0, width, height);
                return [new MonitorInfo(0, dpi, bounds, bounds, true, screen)];
            }
            finally
            {
                // Runs even when a query throws, so the connection is always closed.
                Interop.XLib.XCloseDisplay(display);
            }
        }
    }

    /// <summary>
    /// The window handle is never read. Null gives null; any other choice gives the one monitor, or
    /// null when no display opens.
    /// </summary>
    public IMonitor MonitorFromWindow(nint window, DefaultTo defaultTo = DefaultTo.Nearest) =>
        defaultTo == DefaultTo.Null ? null! : AllMonitors.FirstOrDefault()!;

    /// <summary>
    /// With any choice but Null the point is ignored. Only with Null must the bounds contain it, so
    /// (2000, 10) on a 1920-wide screen gives null.
    /// </summary>
    public IMonitor MonitorFromPoint(Point point, DefaultTo defaultTo = DefaultTo.Nearest) =>
        AllMonitors.FirstOrDefault(m => defaultTo != DefaultTo.Null || m.Bounds.Contains(point))!;

    public Point ScreenPointToWorkArea(Point point) =>
        MonitorFromPoint(point) is { } monitor ? point - (monitor.WorkingArea.Position - monitor.Bounds.Position) : point;

    public Point WorkAreaPointToScreen(Point point) =>
        MonitorFromPoint(point) is { } monitor ? point + (monitor.WorkingArea.Position - monitor.Bounds.Position) : point;

    public void RaiseDisplayChanged() => DisplayChanged?.Invoke(this, EventArgs.Empty);

    public bool HasRetinaScreen() => false;

    [DllImport(XLibName)] private static extern int XDefaultScreen(nint display);
    [DllImport(XLibName)] private static extern int XDisplayWidth(nint display, int screen);
    [DllImport(XLibName)] private static extern int XDisplayHeight(nint display, int screen);
    [DllImport(XLibName)] private static extern int XDisplayWidthMM(nint display, int screen);
}
