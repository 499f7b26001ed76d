/*
 * Wraps a native HzLaunchRequest in a read-only object. The constructor copies the launch item id,
 * protocol and layout, and turns the SAML artifact into a SecureString. Only getters are exposed,
 * so the values are fixed once the object is constructed.
 */
using Horizon.Client.SDK.NativeApi;
using Horizon.Client.SDK.Extensions;

using System.Security;

namespace Horizon.Client.SDK
{
    public class HorizonLaunchRequest
    {
        private string entitlementId;
        private HorizonProtocol protocol;
        private HorizonDesktopLayout desktopLayout;
        private SecureString samlArtifact;

        public HorizonLaunchRequest(HzLaunchRequest info)
        {
            entitlementId = info.launchItemId;
            protocol = info.launchProtocol;
            desktopLayout = info.launchLayout;
            // A null or empty artifact leaves SAMLArtifact null rather than holding an empty
            // SecureString, so callers must null-check it.
            samlArtifact = ((!string.IsNullOrEmpty(info.samlArtifact)) 
                ? info.samlArtifact.ToSecureString() : null);
        }
        public string EntitlementId
        {
            get { return entitlementId; }
        }
        public HorizonProtocol Protocol
        {
            get { return protocol; }
        }
        public HorizonDesktopLayout DesktopLayout
        {
            get { return desktopLayout; }
        }
        public SecureString SAMLArtifact
        {
            get { return samlArtifact; }
        }
    }
}
