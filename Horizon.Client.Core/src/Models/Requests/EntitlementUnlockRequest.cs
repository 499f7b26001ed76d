/*
 * Holds two server-level entitlement actions: unlocking a desktop session and requesting auth
 * status. Both Execute methods always return true.
 */
using Horizon.Client.Contracts;

namespace Horizon.Client.Models.Requests
{
    public class EntitlementUnlockRequest : IEntitlementAction
    {
        public string Entitlement { get; set; }
        public IParametricPreference ParametricPreference { get; set; }

        public bool Execute(IServer server)
        {
            server.UnlockDesktop(ParametricPreference?.SessionGUID, 
                ParametricPreference?.Ticket, ParametricPreference?.SAMLart);

            // Sensitive data is cleared only after UnlockDesktop has read the session GUID, ticket
            // and SAML artifact. The session named by Entitlement is then switched to if it
            // exists.
            ParametricPreference?.ClearSensitiveInfo();
            
            server.LookupSession(Entitlement)?.SwitchTo();
            return true;
        }
    }

    public class GetAuthStatusRequest : IEntitlementAction
    {
        public string Entitlement => null;

        public bool Execute(IServer server)
        {
            server.RequestGetAuthStatus();
            return true;
        }
    }
}
