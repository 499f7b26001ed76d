/*
 * Entitlement action that browses a named entitlement on a server; the name is set through
 * Entitlement after construction.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Prism.Events;

namespace Horizon.Client.Models.Requests
{
    internal class EntitlementBrowseRequest : IEntitlementAction
    {
        private readonly IServerService serverService;
        private readonly IEventAggregator eventAggregator;
        public string Entitlement { get; set; }

        public EntitlementBrowseRequest(IServerService serverService,
            IEventAggregator eventAggregator)
        {
            this.serverService = serverService;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// An unknown name publishes EntitlementNotFoundEvent and returns false. Otherwise the
        /// server service browses the found entitlement and the method returns true.
        /// </summary>
        public bool Execute(IServer server)
        {
            var entitlement = server.LookupEntitlement(Entitlement);
            if (entitlement == null)
            {
                eventAggregator.GetEvent<EntitlementNotFoundEvent>().Publish();
                return false;
            }

            serverService.BrowseEntitlement(server, entitlement);
            return true;
        }

    }
}
