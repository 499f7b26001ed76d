namespace Horizon.Client.SDK
{
    /// <summary>
    /// identifies the type of entitlement.
    /// </summary>
    public enum HorizonEntitlementType
    {
        /// <summary>
        /// Unknown type.
        /// </summary>
        Unknown,
        /// <summary>
        /// The entitlement is a virtual desktop.
        /// </summary>
        Desktop,
        /// <summary>
        /// The entitlemnt is an application.
        /// </summary>
        Application
    }

}
