using System;
using System.Linq;

using Avalonia;
using Avalonia.Controls;
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;

using Rect = Avalonia.Rect;

namespace Horizon.Client.Extensions;

/// <summary>
/// Extension methods for <see cref="Window"/>.
/// </summary>
public static class WindowExtensions
{
    /// <summary>
    /// Gets the monitor a window is on.
    /// </summary>
    /// <param name="this">Window to extend.</param>
    /// <returns>The monitor, or null if none was found.</returns>
    public static IMonitor? GetMonitor(this Window? @this) => @this.GetMonitor(DeviceDisplay.Current);

    /// <summary>
    /// Gets the monitor a window is on.
    /// </summary>
    /// <param name="this">Window to extend.</param>
    /// <param name="deviceDisplay">Instance of displays.</param>
    /// <returns>The monitor, or null if none was found.</returns>
    public static IMonitor? GetMonitor(this Window? @this, IDeviceDisplay deviceDisplay)
    {
        if (@this is null)
            return null;

        // Reading the screens of a window that has already been disposed throws
        // ObjectDisposedException, which is treated here as finding no monitor.
        try
        {
            var current = @this.Screens.ScreenFromWindow(@this);
            if (current is not null)
            {
                var bounds = current.Bounds.ToRect();
                // A monitor is matched only when its Bounds equal the screen's pixel bounds
                // exactly, after the integer values are widened to a Rect. If no monitor matches,
                // or AllMonitors is null, the result is null.
                return deviceDisplay.AllMonitors?.FirstOrDefault(m => m.Bounds == bounds);
            }
        }
        catch (ObjectDisposedException)
        {
        }

        return null;
    }

    /// <summary>
    /// Finds the monitor containing the specified window position.
    /// </summary>
    internal static IMonitor? FindMonitorFromWindowPosition(PixelPoint position, Size clientSize, IMonitor[]? monitors)
    {
        if (monitors is null || monitors.Length == 0)
        {
            return null;
        }

        var point = new Point(position.X, position.Y);
        // The exclusive test runs first, so a point on an edge shared by two monitors resolves to
        // the monitor that holds it strictly inside. The inclusive test is used only when no
        // monitor holds it strictly inside.
        var monitor =
            monitors.FirstOrDefault(m => m.Bounds.ContainsExclusive(point)) ??
            monitors.FirstOrDefault(m => m.Bounds.Contains(point));

        if (monitor is not null)
        {
            return monitor;
        }

        // The window center is used when the top-left corner is off every monitor. A window at
        // (-50, 0) with size 200x100 is checked at (50, 50).
        var center = new Point(position.X + (clientSize.Width / 2), position.Y + (clientSize.Height / 2));

        return monitors.FirstOrDefault(m => m.Bounds.ContainsExclusive(center)) ??
               monitors.FirstOrDefault(m => m.Bounds.Contains(center));
    }
}
