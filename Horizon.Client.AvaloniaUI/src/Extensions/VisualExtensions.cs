using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.VisualTree;

namespace Horizon.Client.Extensions;

/// <summary>
/// Provides extension methods for the <see cref="Visual"/> class,
/// enabling easier manipulation and interaction with visual elements.
/// </summary>
public static class VisualExtensions
{
    /// <summary>
    /// Converts a logical unit into a device unit.
    /// </summary>
    /// <param name="this">The instance to extend.</param>
    /// <param name="logicalUnits">The logical unit.</param>
    /// <returns>The device unit.</returns>
    public static Point LogicalToDeviceUnits(this Visual @this, Point logicalUnits) =>
        DpiExtensions.LogicalToDeviceUnits(logicalUnits, @this.GetDesktopScaling());

    /// <summary>
    /// Converts a logical unit into a device unit.
    /// </summary>
    /// <param name="this">The instance to extend.</param>
    /// <param name="logicalUnits">The logical unit.</param>
    /// <returns>The device unit.</returns>
    public static Size LogicalToDeviceUnits(this Visual @this, Size logicalUnits) =>
        DpiExtensions.LogicalToDeviceUnits(logicalUnits, @this.GetDesktopScaling());

    /// <summary>
    /// Converts a logical unit into a device unit.
    /// </summary>
    /// <param name="this">The instance to extend.</param>
    /// <param name="logicalUnits">The logical unit.</param>
    /// <returns>The device unit.</returns>
    public static Rect LogicalToDeviceUnits(this Visual @this, Rect logicalUnits) =>
        DpiExtensions.LogicalToDeviceUnits(logicalUnits, @this.GetDesktopScaling());

    /// <summary>
    /// Converts a device unit into a logical unit.
    /// </summary>
    /// <param name="this">The instance to extend.</param>
    /// <param name="deviceUnits">The device unit.</param>
    /// <returns>The logical unit.</returns>
    public static Point DeviceToLogicalUnits(this Visual @this, Point deviceUnits) =>
        DpiExtensions.DeviceToLogicalUnits(deviceUnits, @this.GetDesktopScaling());

    /// <summary>
    /// Converts a device unit into a logical unit.
    /// </summary>
    /// <param name="this">The instance to extend.</param>
    /// <param name="deviceUnits">The device unit.</param>
    /// <returns>The logical unit.</returns>
    public static Size DeviceToLogicalUnits(this Visual @this, Size deviceUnits) =>
        DpiExtensions.DeviceToLogicalUnits(deviceUnits, @this.GetDesktopScaling());

    /// <summary>
    /// Converts a device unit into a logical unit.
    /// </summary>
    /// <param name="this">The instance to extend.</param>
    /// <param name="deviceUnits">The device unit.</param>
    /// <returns>The logical unit.</returns>
    public static Rect DeviceToLogicalUnits(this Visual @this, Rect deviceUnits) =>
        DpiExtensions.DeviceToLogicalUnits(deviceUnits, @this.GetDesktopScaling());

    /// <summary>
    /// A visual whose top level is not a Window, or that is not attached to one, converts with
    /// scaling 1.0. Logical and device units then come back unchanged, for example (100, 50) stays
    /// (100, 50).
    /// </summary>
    private static double GetDesktopScaling(this Visual visual) =>
        TopLevel.GetTopLevel(visual) is Window window ? window.DesktopScaling : 1.0;

    /// <summary>
    /// Gets the visual parent of a visual object.
    /// </summary>
    /// <param name="visual">The visual object.</param>
    /// <returns>The visual parent or null.</returns>
    public static Visual? GetVisualParent(Visual visual) =>
        Avalonia.VisualTree.VisualExtensions.GetVisualParent(visual);
}
