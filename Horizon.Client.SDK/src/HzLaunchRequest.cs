using System.Runtime.InteropServices;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// Entitlement connection request.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct HzLaunchRequest
    {
        /// <summary>
        /// The Entitlement id.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string launchItemId;
        /// <summary>
        /// The desktop launch protcol
        /// </summary>
        public HorizonProtocol launchProtocol;
        /// <summary>
        /// The desktop launch layout
        /// </summary>
        public HorizonDesktopLayout launchLayout;
        /// <summary>
        /// The SAML artifact.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string samlArtifact;
    }
}
