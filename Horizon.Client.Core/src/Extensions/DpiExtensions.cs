using Avalonia;
using Avalonia.Media.Imaging;

namespace Horizon.Client.Extensions;

public static class DpiExtensions
{
    /// <summary>
    ///     Converts a point in logical units (px) to device units (px).
    /// </summary>
    /// <param name="logicalUnits">The point in logical units.</param>
    /// <param name="dpiScale">The DPI scaling factor (e.g., 1.0 for 96 DPI, 2.0 for 192 DPI).</param>
    /// <returns>The point in device units.</returns>
    public static Point LogicalToDeviceUnits(this Point logicalUnits, double dpiScale)
    {
        // With a scale of 1.5, the point (10, 20) maps to (15, 30).
        return Matrix.CreateScale(dpiScale, dpiScale).Transform(logicalUnits);
    }

    /// <summary>
    ///     Converts a size in logical units (px) to device units (px).
    /// </summary>
    /// <param name="logicalUnits">The size in logical units.</param>
    /// <param name="dpiScale">The DPI scaling factor (e.g., 1.0 for 96 DPI, 2.0 for 192 DPI).</param>
    /// <returns>The size in device units.</returns>
    public static Size LogicalToDeviceUnits(this Size logicalUnits, double dpiScale)
    {
        // The size is scaled by going through a point, so width and height are each multiplied by
        // dpiScale.
        var transformed = new Point(logicalUnits.Width, logicalUnits.Height).LogicalToDeviceUnits(dpiScale);

        return new Size(transformed.X, transformed.Y);
    }

    /// <summary>
    ///     Converts a rectangle in logical units (px) to device units (px).
    /// </summary>
    /// <param name="logicalUnits">The rectangle in logical units.</param>
    /// <param name="dpiScale">The DPI scaling factor (e.g., 1.0 for 96 DPI, 2.0 for 192 DPI).</param>
    /// <returns>The rectangle in device units.</returns>
    public static Rect LogicalToDeviceUnits(this Rect logicalUnits, double dpiScale)
    {
        // Both corners are transformed, so the width and height scale as well; a rectangle at
        // (10,10) of size 20×20 at scale 2 becomes one at (20,20) of size 40×40.
        return new Rect(
            logicalUnits.TopLeft.LogicalToDeviceUnits(dpiScale),
            logicalUnits.BottomRight.LogicalToDeviceUnits(dpiScale)
        );
    }

    /// <summary>
    ///     Converts a point in device units (px) to logical units (px).
    /// </summary>
    /// <param name="deviceUnits">The point in device units.</param>
    /// <param name="dpiScale">The DPI scaling factor (e.g., 1.0 for 96 DPI, 2.0 for 192 DPI).</param>
    /// <returns>The point in logical units.</returns>
    public static Point DeviceToLogicalUnits(this Point deviceUnits, double dpiScale)
    {
        // A dpiScale of zero produces infinite coordinates; it does not throw.
        return Matrix.CreateScale(1.0 / dpiScale, 1.0 / dpiScale).Transform(deviceUnits);
    }

    /// <summary>
    ///     Converts a size in device units (px) to logical units (px).
    /// </summary>
    /// <param name="deviceUnits">The size in device units.</param>
    /// <param name="dpiScale">The DPI scaling factor (e.g., 1.0 for 96 DPI, 2.0 for 192 DPI).</param>
    /// <returns>The size in logical units.</returns>
    public static Size DeviceToLogicalUnits(this Size deviceUnits, double dpiScale)
    {
        var transformed = new Point(deviceUnits.Width, deviceUnits.Height).DeviceToLogicalUnits(dpiScale);

        return new Size(transformed.X, transformed.Y);
    }

    /// <summary>
    ///     Converts a rectangle in device units (px) to logical units (px).
    /// </summary>
    /// <param name="deviceUnits">The rectangle in device units.</param>
    /// <param name="dpiScale">The DPI scaling factor (e.g., 1.0 for 96 DPI, 2.0 for 192 DPI).</param>
    /// <returns>The rectangle in logical units.</returns>
    public static Rect DeviceToLogicalUnits(this Rect deviceUnits, double dpiScale)
    {
        // This is the inverse of the rectangle overload above: both corners are divided by
        // dpiScale.
        return new Rect(
            deviceUnits.TopLeft.DeviceToLogicalUnits(dpiScale),
            deviceUnits.BottomRight.DeviceToLogicalUnits(dpiScale)
        );
    }
}
