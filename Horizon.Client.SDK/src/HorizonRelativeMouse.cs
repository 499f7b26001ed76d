namespace Horizon.Client.SDK
{
    /// <summary>
    /// Protocol supports relative mouse.
    /// </summary>
    public enum HorizonRelativeMouse
    {
        /// <summary>
        /// Not determine yet.
        /// </summary>
        Unknown,
        /// <summary>
        /// Supports relative mouse.
        /// </summary>
        Supported,
        /// <summary>
        /// Does not support relative mouse.
        /// </summary>
        Unsupported,
    }
}
