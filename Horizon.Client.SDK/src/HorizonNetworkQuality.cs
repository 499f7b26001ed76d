namespace Horizon.Client.SDK
{
    /// <summary>
    /// Network quality.
    /// </summary>
    public enum HorizonNetworkQuality
    {
        /// <summary>
        /// None.
        /// </summary>
        None,
        /// <summary>
        /// Good.
        /// </summary>
        Good,
        /// <summary>
        /// Ok.
        /// </summary>
        Ok,
        /// <summary>
        /// Bad.
        /// </summary>
        Bad
    }
}
