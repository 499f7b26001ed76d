using Avalonia;
using Avalonia.Media.Imaging;
using Horizon.Client.Contracts;

namespace Horizon.Client.ViewModels.Remote;

/// <summary>
///     Represents a monitor entry in the monitor selector.
/// </summary>
/// <remarks>
///     Bounds are in the monitor shift space (primary monitor at 0,0, others shifted accordingly).
///     In that space, multi-monitor layouts always have no gaps, so they are suitable for
///     orientation detection and relative position rendering without any transformation.
/// </remarks>
public class MonitorDisplayItem
{
    /// <summary>
    ///     The monitor contract this item represents.
    /// </summary>
    public required IMonitor Monitor { get; init; }

    /// <summary>
    ///     Display label for the monitor (e.g. "1", "2").
    /// </summary>
    public required string Label { get; init; }

    /// <summary>
    ///     Bounds of this monitor in the monitor shift space.
    ///     Suitable for orientation detection and relative position layout.
    /// </summary>
    public required Rect ShiftedBounds { get; init; }

    /// <summary>
    ///     Thumbnail screenshot of the remote monitor's desktop.
    ///     Null if not yet captured.
    /// </summary>
    public Bitmap? Thumbnail { get; init; }
}
