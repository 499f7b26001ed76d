namespace Horizon.Client.SDK
{
    /// <summary>
    /// The client update interface.
    /// </summary>
    public interface IHorizonClientUpdater
    {
        /// <summary>
        /// Raised when new version is detected.
        /// </summary>
        event HorizonEventHandler<HorizonClientVersion> NewVersionDetected;

        /// <summary>
        /// The update manifest is not found.
        /// </summary>
        event HorizonEventHandler NewVersionNotFound;

        /// <summary>
        /// The update progress event.
        /// </summary>
        event HorizonEventHandler<IHorizonClientUpdateTask> UpdateProgress;

        /// <summary>
        /// Raise when attempted to download the client update package.
        /// </summary>
        event HorizonEventHandler<bool> DownloadResult;

        /// <summary>
        /// Raised when attempted to install the client update.
        /// </summary>
        event HorizonEventHandler<bool> InstallResult;

        /// <summary>
        /// Connect to download server.
        /// </summary>
        /// <param name="url">The update manifest URL.</param>
        bool Connect(string url);

        /// <summary>
        /// Check if there is newer version available.
        /// </summary>
        bool Search();

        /// <summary>
        /// Download the available update.
        /// </summary>
        bool Download();

        /// <summary>
        /// Install the update.
        /// </summary>
        /// <param name="installPath">The install workspace.</param>
        bool Install(string installPath);

        /// <summary>
        /// Abort the running deployment task.
        /// </summary>
        bool Abort();
    }
}
