/*
 * Static facade that forwards every monitor query to the IDeviceDisplay held by an
 * OverridableSingleton. Its default factory builds the Win32 implementation, and SetCurrent hands
 * an override to that holder. Each call resolves the implementation again through holder.Current.
 * BaseLogicalDpi is the divisor MonitorInfo uses for Scaling, so 96 DPI maps to a scaling of 1.0.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Avalonia;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Windows.Win32;
using Windows.Win32.Graphics.Gdi;

namespace Horizon.Client.Essentials;

public static class DeviceDisplay
{
    internal const float BaseLogicalDpi = 96f;

    private static readonly OverridableSingleton<IDeviceDisplay> holder =
        new(() => new DeviceDisplayImplementation());
    
    public static IDeviceDisplay Current => holder.Current;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static void SetCurrent(IDeviceDisplay implementation) => holder.SetOverride(implementation);

    public static IMonitor[] AllMonitors => Current.AllMonitors;

    public static IMonitor MonitorFromWindow(nint window, DefaultTo defaultTo = DefaultTo.Nearest)
        => Current.MonitorFromWindow(window, defaultTo);
    
    public static IMonitor MonitorFromPoint(Point point, DefaultTo defaultTo = DefaultTo.Nearest)
        => Current.MonitorFromPoint(point, defaultTo);

    public static Point ScreenPointToWorkArea(Point point) => Current.ScreenPointToWorkArea(point);

    public static Point WorkAreaPointToScreen(Point point) => Current.WorkAreaPointToScreen(point);
}
