namespace Horizon.Client.SDK
{
    /// <summary>
    ///  The client update action.
    /// </summary>
    public enum HorizonAutoUpdateAction
    {
        /// <summary>
        /// Downloading package.
        /// </summary>
        Downloading,
        /// <summary>
        /// Verifying package.
        /// </summary>
        Verifying,
        /// <summary>
        /// Extracting files from package.
        /// </summary>
        Extracting,
        /// <summary>
        /// Installing update.
        /// </summary>
        Installing
    }
}
