/*
 * Entitlement action that logs off the desktop named by Entitlement on the given server,
 * addressing it by the found entitlement's Id, and returns true. An unknown name publishes
 * EntitlementNotFoundEvent and returns false.
 */
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Parametric.Requests
{
    internal class EntitlementLogOffRequest : IEntitlementAction
    {
        private readonly IEventAggregator eventAggregator;

        public string Entitlement { get; set; }

        public EntitlementLogOffRequest(IEventAggregator eventAggregator)
        {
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

            server.LogoffDesktop(entitlement.Id);
            return true;
        }
    }
}
