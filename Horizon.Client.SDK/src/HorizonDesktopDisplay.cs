namespace Horizon.Client.SDK;

/// <summary>
/// Interface for horizon desktop type handling
/// </summary>
public class HorizonDesktopDisplay
{
    /// <summary>
    /// Desktop Layout setting
    /// </summary>
    public HorizonDesktopLayout Layout { get; set; }
    /// <summary>
    /// Desktop size setting.
    /// Only in Wyse.
    /// </summary>
    public HorizonSize Size { get; set; }
    /// <summary>
    /// Desktop specific monitor settings.
    /// The item in this list is the index of the display in the monitor list,
    /// which will be sent to the server.
    /// </summary>
    public IList<int> Monitors { get; set; }

    /// <summary>
    /// Converts a layout to the native layout code. The mapping is many-to-one and cannot be
    /// reversed: MultiMonitor and Fullscreen both give 1, and FullscreenSingle and
    /// FullscreenSelected both give 2.
    /// </summary>
    public static int ToHzDesktopLayout(HorizonDesktopLayout layout)
    {
        switch (layout)
        {
            case HorizonDesktopLayout.MultiMonitor:
            case HorizonDesktopLayout.Fullscreen:
                return 1;
            case HorizonDesktopLayout.FullscreenSingle:
            case HorizonDesktopLayout.FullscreenSelected:
                return 2;
            case HorizonDesktopLayout.Maximized:
                return 3;
            case HorizonDesktopLayout.WindowSmall:
                return 4;
            case HorizonDesktopLayout.Windowed:
                return 5;
        }
        // Any layout without a case, including a value outside the enum, falls back to 1, the same
        // code as Fullscreen.
        return 1;
    }
}
