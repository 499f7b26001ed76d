/*
 * Entitlement action that looks up its named entitlement on the given server and asks the server
 * service to browse it, returning true. When the name is not found it publishes
 * EntitlementNotFoundEvent and returns false without browsing.
 */
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Parametric.Requests
{
    internal class EntitlementBrowseRequest : IEntitlementAction
    {
        private readonly IServerService serverService;
        private readonly IEventAggregator eventAggregator;

        public string Entitlement { get; set; }

        public EntitlementBrowseRequest(IServerService serverService, IEventAggregator eventAggregator)
        {
            this.serverService = serverService;
            this.eventAggregator = eventAggregator;
        }

        public bool Execute(IServer server)
        {
            var entitlement = server.LookupEntitlement(Entitlement);
            if (entitlement == null)
            {
                eventAggregator.GetEvent<EntitlementNotFoundEvent>().Publish();
                return false;
            }

            // The server service performs the browse, so it is handed both the server and the
            // found entitlement.
            serverService.BrowseEntitlement(server, entitlement);
            return true;
        }
    }
}
