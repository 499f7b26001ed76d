using System.Runtime.InteropServices;

namespace Horizon.Client.SDK
{
    /// <summary>Launch protocol switch information.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct HzSwitchProtocolInfo
    {
        /// <summary>Retry Entitlement Id.</summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string launchItemId;
        /// <summary>The existing launch protocol.</summary>
        public HorizonProtocol existingProtocol;
    }
}
