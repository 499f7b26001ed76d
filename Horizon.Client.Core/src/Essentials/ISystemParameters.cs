/*
 * Gives window chrome sizes and per-monitor small and large display sizes; GetWindowSize works out
 * a window size from a monitor and a display size.
 */
using Avalonia;
using Horizon.Client.Contracts;

namespace Horizon.Client.Essentials
{
    public interface ISystemParameters
    {
        double WindowTitleBarHeight { get; }

        Size WindowFrameBorderSize { get; }

        Size GetWindowSmallDisplaySize(IMonitor monitor);

        Size GetWindowLargeDisplaySize(IMonitor monitor);

        Size GetWindowSize(IMonitor monitor, Size diaplaySize);

    }
}
