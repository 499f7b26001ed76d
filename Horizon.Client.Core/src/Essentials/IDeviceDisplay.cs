/*
 * Queries monitors: all of them, the one for a window handle or a point, and conversion between
 * screen and work-area coordinates. RaiseDisplayChanged is exposed beside the DisplayChanged
 * event.
 */
using System;

using Avalonia;

using Horizon.Client.Contracts;

namespace Horizon.Client.Essentials
{
    /// <summary>
    /// Passed to MonitorFromWindow and MonitorFromPoint, which both default to Nearest; as a uint
    /// enum the members are 0, 1 and 2.
    /// </summary>
    public enum DefaultTo : uint
    {
        Null,
        Primary,
        Nearest
    }

    public interface IDeviceDisplay
    {
        event EventHandler DisplayChanged;

        IMonitor[] AllMonitors { get; }

        IMonitor MonitorFromWindow(nint window, DefaultTo defaultTo = DefaultTo.Nearest);

        IMonitor MonitorFromPoint(Point point, DefaultTo defaultTo = DefaultTo.Nearest);

        Point ScreenPointToWorkArea(Point point);
        Point WorkAreaPointToScreen(Point point);

        void RaiseDisplayChanged();

        bool HasRetinaScreen();
    }
}
