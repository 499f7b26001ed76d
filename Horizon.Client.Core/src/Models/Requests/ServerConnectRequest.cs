/*
 * Server action for connecting to a server. Invoke passes the request itself to RequestConnect
 * with false, so the service reads the server, the parametric preference and the follow-up
 * entitlement action from it.
 */
using Horizon.Client.Contracts;

namespace Horizon.Client.Models.Requests
{
    public class ServerConnectRequest : IServerAction
    {
        readonly IServerService serverService;
        public IServer Server { get; private set; }
        public IParametricPreference ParametricPreference { get; set; }
        public IEntitlementAction EntitlementAction { get; set; }

        public ServerConnectRequest(IServer server,
            IServerService serverService)
        {
            this.serverService = serverService;
            Server = server;
        }

        public bool Invoke()
        {
            return serverService.RequestConnect(this, false);
        }
    }
}
