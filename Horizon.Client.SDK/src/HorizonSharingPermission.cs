namespace Horizon.Client.SDK
{
    /// <summary>
    /// States of sharing permission.
    /// </summary>
    public enum HorizonSharingPermission
    {
        /// <summary>
        /// CHXSharingPermission_Invalid.
        /// </summary>
        None = -1,
        /// <summary>
        /// CHXSharingPermission_Denied.
        /// </summary>
        Deny = 0,
        /// <summary>
        /// CHXSharingPermission_Approved.
        /// </summary>
        Allow = 1,
    }
}
