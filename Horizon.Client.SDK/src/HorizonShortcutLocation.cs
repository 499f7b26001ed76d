namespace Horizon.Client.SDK
{
    /// <summary>
    /// Bit mask of shortcut locations.
    /// </summary>
    public enum HorizonShortcutLocation
    {
        /// <summary>
        /// Shortcut in Start Menu.
        /// </summary>
        StartMenu = (1 << 0),
        /// <summary>
        /// Sortcut on desktop.
        /// </summary>
        Desktop = (1 << 1)
    };
}
