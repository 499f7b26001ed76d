using Avalonia;
using Rect = Avalonia.Rect;

namespace Horizon.Client.Extensions;

/// <summary>
/// Provides extension methods for the <see cref="Rect"/> and <see cref="PixelRect"/> types,
/// enabling easier conversion between the two representations.
/// </summary>
public static class RectExtensions
{
    /// <summary>
    /// Converts this rectangle from logical (DPI-independent) units to device (raster) units.
    /// </summary>
    /// <param name="this">The logical rectangle to cast.</param>
    /// <returns>A new instance of <see cref="PixelRect"/> converted from logical units to raster units.</returns>
    public static PixelRect ToPixelRect(this Rect @this) =>
        new(@this.X.ToInt32(), @this.Y.ToInt32(), @this.Width.ToInt32(), @this.Height.ToInt32());

    /// <summary>
    /// Converts this rectangle from device (raster) units to logical (DPI-independent) units.
    /// </summary>
    /// <param name="this">The raster rectangle to cast.</param>
    /// <returns>A new instance of <see cref="Rect"/> converted from device units to logical units.</returns>
    public static Rect ToRect(this PixelRect @this) =>
        new(@this.X, @this.Y, @this.Width, @this.Height);
}
