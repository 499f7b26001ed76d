/*
 * Entitlement action that resets the named entitlement on the given server and returns whether a
 * reset was requested. An unknown name publishes EntitlementNotFoundEvent and returns false.
 */
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric.Requests
{
    internal class EntitlementResetRequest : IEntitlementAction
    {
        private readonly IEventAggregator eventAggregator;
        private readonly ILogger logger;

        public string Entitlement { get; set; }

        public EntitlementResetRequest(IEventAggregator eventAggregator, ILogger logger)
        {
            this.eventAggregator = eventAggregator;
            this.logger = logger;
        }

        public bool Execute(IServer server)
        {
            var entitlement = server.LookupEntitlement(Entitlement);
            if (entitlement == null)
            {
                eventAggregator.GetEvent<EntitlementNotFoundEvent>().Publish();
                return false;
            }

            if (entitlement.IsDesktop)
            {
                server.ResetDesktop(entitlement.Id);
            }
            else if (entitlement.IsApplication)
            {
                // For an application, every application session on the server is reset, not just
                // the named one.
                server.ResetAllApplicationSessions();
            }
            else
            {
                // An entitlement that is neither desktop nor application is logged as a warning
                // and yields false without publishing any event.
                logger.For().Warn("The requested reset action is not applicable to {e}", entitlement.Name);
                return false;
            }

            return true;
        }
    }
}
