/*
 * Queries Win32 for the attached monitors and wraps each one as a MonitorInfo with its bounds,
 * work area, horizontal DPI, primary flag and handle, and AllMonitors redoes this enumeration on
 * every read. Point and window lookups ask Win32 for a monitor handle, read its bounds and return
 * the snapshot entry with equal bounds. Work-area conversions shift a point by the gap between the
 * top-left corners of the work area and the bounds of the monitor under it. MonitorHelper picks
 * from a supplied array by containment or by largest overlap.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Avalonia;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Windows.Interop;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.UI.HiDpi;
using Windows.Win32.UI.WindowsAndMessaging;


namespace Horizon.Client.Essentials;

[EditorBrowsable(EditorBrowsableState.Never)]
sealed class DeviceDisplayImplementation : IDeviceDisplay
{
    public IMonitor[] AllMonitors => EnumAllMonitors();

    public event EventHandler DisplayChanged;

    public void RaiseDisplayChanged() => DisplayChanged?.Invoke(this, EventArgs.Empty);

    unsafe static IMonitor[] EnumAllMonitors()
    {
        // The array is sized from the system monitor count. A monitor whose GetMonitorInfo call
        // fails is skipped, which leaves a null slot at the end.
        var cMonitors = PInvoke.GetSystemMetrics(SYSTEM_METRICS_INDEX.SM_CMONITORS);
        var screens = new IMonitor[cMonitors];

        // Captured by the callback and advanced only for monitors that were read, so it is both
        // the array slot and MonitorInfo.Index.
        int index = 0;

        PInvoke.EnumDisplayMonitors(default, null, (monitor, hdcMonitor, lprcMonitor, lParam) =>
        {
            var mi = new Windows.Win32.Graphics.Gdi.MONITORINFO();
            // GetMonitorInfo requires cbSize to hold the struct size before the call.
            mi.cbSize = (uint)Marshal.SizeOf(typeof(Windows.Win32.Graphics.Gdi.MONITORINFO));

            if (PInvoke.GetMonitorInfo(monitor, ref mi))
            {
                uint dpiX = 96;

                if (PInvoke.GetDpiForMonitor(monitor, MONITOR_DPI_TYPE.MDT_EFFECTIVE_DPI, out var tempDx, out var _)
                    .Succeeded)
                {
                    dpiX = tempDx;
                }
                else
                {
                    // Fallback when the per-monitor query fails: scale 96 by the desktop width
                    // over HORZRES of the whole-screen DC, e.g. 96 * 2880 / 1920 = 144. The DC is
                    // released afterwards.
                    var hdc = PInvoke.GetDC((HWND)0);
                    var physicalWidthInPixel = PInvoke.GetDeviceCaps(hdc, GET_DEVICE_CAPS_INDEX.HORZRES);
                    var actualWidthInPixel = PInvoke.GetDeviceCaps(hdc, GET_DEVICE_CAPS_INDEX.DESKTOPHORZRES);
                    dpiX = (uint)(96d * actualWidthInPixel / physicalWidthInPixel);
                    PInvoke.ReleaseDC((HWND)0, hdc);
                }

                var bounds = mi.rcMonitor.ToRect();
                var workingArea = mi.rcWork.ToRect();

                // A dwFlags value of 1 is MONITORINFOF_PRIMARY.
                var isPrimary = mi.dwFlags == 1;
                screens[index] = new MonitorInfo(index, dpiX, bounds, workingArea, isPrimary, monitor);

                index++;
            }
            // Returning true keeps the enumeration going.
            return (BOOL)true;
        }, 0);

        return screens;
    }

    public IMonitor MonitorFromPoint(Point point, DefaultTo defaultTo = DefaultTo.Nearest)
    {
        // DefaultTo is cast straight to MONITOR_FROM_FLAGS, so its values must match the Win32
        // flags.
        var hMonitor = PInvoke.MonitorFromPoint(new System.Drawing.Point(point.X.ToInt32(), point.Y.ToInt32()), (MONITOR_FROM_FLAGS)defaultTo);
        return FindMonitor(hMonitor);
    }

    public IMonitor MonitorFromWindow(nint window,  DefaultTo defaultTo = DefaultTo.Nearest)
    {
        var monitor = PInvoke.MonitorFromWindow(new HWND(window), (MONITOR_FROM_FLAGS)defaultTo);
        return FindMonitor(monitor);
    }

    /// <summary>
    /// Maps a native handle to an entry of a fresh snapshot by comparing bounds. A null handle, a
    /// failed info read or no match yields null, and monitors with identical bounds resolve to the
    /// earliest one.
    /// </summary>
    IMonitor FindMonitor(HMONITOR monitor)
    {
        if (monitor != default)
        {
            var mi = new MONITORINFO();
            mi.cbSize = (uint)Marshal.SizeOf(typeof(MONITORINFO));

            if (PInvoke.GetMonitorInfo(monitor, ref mi))
            {
                var bounds = mi.rcMonitor.ToRect();
                return AllMonitors?.FirstOrDefault(m => m.Bounds == bounds);
            }
        }

        return null;
    }

    void GetWorkAreaOffset(Point point, out double deltaX, out double deltaY)
    {
        deltaX = 0;
        deltaY = 0;

        // DefaultTo.Null keeps both offsets at zero for a point that lies outside every monitor.
        var monitor = MonitorFromPoint(point, DefaultTo.Null);
        if (monitor != null)
        {
            deltaX = monitor.WorkingArea.Left - monitor.Bounds.Left;
            deltaY = monitor.WorkingArea.Top - monitor.Bounds.Top;
        }
    }

    /// <summary>
    /// E.g. a monitor with bounds top 0 and work-area top 40 maps screen point (100, 100) to (100,
    /// 60).
    /// </summary>
    public Point ScreenPointToWorkArea(Point point)
    {
        GetWorkAreaOffset(point, out double deltaX, out double deltaY);

        return new Point(point.X - deltaX, point.Y - deltaY);
    }

    /// <summary>
    /// The monitor is looked up at the given point itself, before the offset is added.
    /// </summary>
    public Point WorkAreaPointToScreen(Point point)
    {
        GetWorkAreaOffset(point, out double deltaX, out double deltaY);

        return new Point(point.X + deltaX, point.Y + deltaY);
    }


    public bool HasRetinaScreen() => false;
}

static class MonitorHelper
{
    /// <summary>
    /// Returns the first screen whose bounds contain the point under ContainsExclusive, else null.
    /// </summary>
    public static IMonitor? ScreenFromPoint(Point point, IMonitor[] screens)
    {
        foreach (var screen in screens.OrEmpty())
        {
            if (screen.Bounds.ContainsExclusive(point))
                return screen;
        }

        return null;
    }

    /// <summary>
    /// Clamps the rectangle's edges into each screen to get the overlapping part. The first
    /// difference is its width and the second its height. The largest positive overlap wins, ties
    /// keep the earlier screen, and no overlap returns null. E.g. X 1800 with width 400 on a screen
    /// spanning 0 to 1920 gives an overlap 120 wide.
    /// </summary>
    public static IMonitor? ScreenFromRect(Rect bounds, IMonitor[] screens)
    {
        IMonitor? result = null;
        double area = 0;

        foreach (var screen in screens.OrEmpty())
        {
            var left = bounds.X.Clamp(screen.Bounds.X, screen.Bounds.X + screen.Bounds.Width);
            var top = bounds.Y.Clamp(screen.Bounds.Y, screen.Bounds.Y + screen.Bounds.Height);
            var right = (bounds.X + bounds.Width).Clamp(screen.Bounds.X, screen.Bounds.X + screen.Bounds.Width);
            var bottom = (bounds.Y + bounds.Height).Clamp(screen.Bounds.Y, screen.Bounds.Y + screen.Bounds.Height);
            var verticalIntersectionSize = right - left;
            var horizontalIntersectionSize = bottom - top;
            var intersectionArea = verticalIntersectionSize * horizontalIntersectionSize;

            if (intersectionArea > area)
            {
                area = intersectionArea;
                result = screen;
            }
        }

        return result;
    }
}

class MonitorInfo(int index, uint dpi, Rect bounds, Rect workingArea, bool isPrimary, nint handle) : IMonitor
{
    public nint Handle => handle;
    public int Index => index;
    public Rect Bounds => bounds;

    public Rect WorkingArea => workingArea;
    public bool IsPrimary { get; internal set; } = isPrimary;

    /// <summary>
    /// DeviceName and BitsPerPixel throw NotSupportedException when read.
    /// </summary>
    public string DeviceName => throw new NotSupportedException();

    public int BitsPerPixel => throw new NotSupportedException();

    public uint Dpi => dpi;
    /// <summary>
    /// Divides by 96, so 144 DPI gives a scaling of 1.5.
    /// </summary>
    public double Scaling => dpi / DeviceDisplay.BaseLogicalDpi;
}
