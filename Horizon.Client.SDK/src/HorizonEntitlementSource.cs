namespace Horizon.Client.SDK
{
    /// <summary>
    /// The source of the entitlement.
    /// </summary>
    public enum HorizonEntitlementSource
    {
        /// <summary>
        /// Default.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Windows365.
        /// </summary>
        W365 = 1
    }

}
