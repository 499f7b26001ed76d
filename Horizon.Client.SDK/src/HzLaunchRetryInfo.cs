using System.Runtime.InteropServices;

namespace Horizon.Client.SDK
{
    /// <summary>Launch retry information.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct HzLaunchRetryInfo
    {
		/// <summary>Retry Entitlement Id.</summary>
		[MarshalAs(UnmanagedType.LPWStr)]
        public string EntitlementId;
        /// <summary>Retry Timeout in Seconds.</summary>
        public uint TimeoutSeconds;
    }
}
