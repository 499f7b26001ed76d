namespace Horizon.Client.SDK
{
    /// <summary>
    /// FolderRedirectionMode
    /// </summary>
    public enum HorizonFolderRedirectionMode
    {
        /// <summary>
        /// user can turn it on or off.
        /// </summary>
        Normal,
        /// <summary>
        /// agent control it.
        /// </summary>
        ForcedByAgent,
    }
}
