/*
 * Entitlement action that refreshes the server's launch item list. Execute always returns true,
 * and Entitlement is null because no single entitlement is targeted.
 */
using Horizon.Client.Contracts;

namespace Horizon.Client.Models.Requests
{
    public class EntitlementRefreshRequest : IEntitlementAction
    {
        public bool Forcibly { get; private set; }
        public string Entitlement => null;

        public EntitlementRefreshRequest(bool forcibly)
        {
            Forcibly = forcibly;
        }

        public bool Execute(IServer server)
        {
            server.RefreshLaunchItemList();
            return true;
        }
    }
}
