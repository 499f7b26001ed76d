using Avalonia;

namespace Horizon.Client.Extensions;

/// <summary>
/// Provides extension methods for the <see cref="Point"/> and <see cref="PixelPoint"/> types,
/// enabling easier conversion between the two representations.
/// </summary>
public static class PointExtensions
{
    /// <summary>
    /// Converts this point from logical (DPI-independent) units to device (raster) units.
    /// </summary>
    /// <param name="this">The logical point to cast.</param>
    /// <returns>A new instance of <see cref="PixelPoint"/> converted from logical units to raster units.</returns>
    public static PixelPoint ToPixelPoint(this Point @this) =>
        new(@this.X.ToInt32(), @this.Y.ToInt32());

    /// <summary>
    /// Converts this point from device (raster) units to logical (DPI-independent) units.
    /// </summary>
    /// <param name="this">The raster point to cast.</param>
    /// <returns>A new instance of <see cref="Point"/> converted from raster units to logical units.</returns>
    public static Point ToPoint(this PixelPoint @this) =>
        new(@this.X, @this.Y);
}
