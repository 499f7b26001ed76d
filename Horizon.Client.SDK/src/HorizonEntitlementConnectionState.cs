using System.ComponentModel.DataAnnotations;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// The entitlement connection state.
    /// </summary>
    public enum HorizonEntitlementConnectionState
    {
        /// <summary>
        /// Unknown state.
        /// </summary>
        Unknown,
        /// <summary>
        /// The entitlement is disconnected.
        /// </summary>
        Disconnected,
        /// <summary>
        /// The entitlement is connected.
        /// </summary>
        Connected
    }

}
