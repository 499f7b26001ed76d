/*
 * Entitlement action that asks for a desktop log-off by publishing LogoffDesktopRequestEvent with
 * the entitlement's Id and the server. Lookup is by the Entitlement name. An unknown name
 * publishes EntitlementNotFoundEvent and returns false, while a found one returns true as soon as
 * the request is published.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Prism.Events;

namespace Horizon.Client.Models.Requests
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

            eventAggregator.GetEvent<LogoffDesktopRequestEvent>().Publish(new LogoffDesktopRequestEventArgs{ EntitlementId = entitlement.Id, Server = server });
            return true;
        }
    }
}
