/*
 * Holds a read-only copy of a native HzLaunchRetryInfo. The constructor copies the entitlement id
 * and the timeout in seconds, and the getters return them unchanged.
 */
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK
{
    public class HorizonLaunchRetryInfo
    {
        private string entitlementId;
        private uint timeoutSeconds;

        public HorizonLaunchRetryInfo(HzLaunchRetryInfo info)
        {
            entitlementId = info.EntitlementId;
            timeoutSeconds = info.TimeoutSeconds;
        }
        public string EntitlementId
        {
            get { return entitlementId; }
        }
        public uint TimeoutSeconds
        {
            get { return timeoutSeconds; }
        }
    }
}
