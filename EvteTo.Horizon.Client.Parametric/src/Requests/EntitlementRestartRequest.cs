/*
 * Entitlement action that restarts the named desktop on the given server by its Id and returns
 * true. When the name is not found it returns false, and unlike the other entitlement requests
 * here it publishes no not-found event.
 */
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Parametric.Requests
{
    internal class EntitlementRestartRequest : IEntitlementAction
    {
        private readonly IEventAggregator eventAggregator;

        public string Entitlement { get; set; }

        public EntitlementRestartRequest(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public bool Execute(IServer server)
        {
            var entitlement = server.LookupEntitlement(Entitlement);
            if (entitlement == null)
            {
                return false;
            }

            server.RestartDesktop(entitlement.Id);
            return true;
        }
    }
}
