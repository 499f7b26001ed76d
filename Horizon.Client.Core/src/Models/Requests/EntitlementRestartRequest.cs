/*
 * Entitlement action that requests a restart of a named entitlement by publishing events, with no
 * split between desktops and applications. A missing name logs a warning, publishes
 * EntitlementNotFoundEvent and returns false.
 */
using System;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Events;

namespace Horizon.Client.Models.Requests
{
    internal class EntitlementRestartRequest : IEntitlementAction
    {
        private readonly IEventAggregator eventAggregator;
        private readonly ILogger logger;
        public string Entitlement { get; set; }

        public EntitlementRestartRequest(IEventAggregator eventAggregator, ILogger logger)
        {
            this.eventAggregator = eventAggregator;
            this.logger = logger;
        }

        public bool Execute(IServer server)
        {
            var entitlement = server.LookupEntitlement(Entitlement);
            if (entitlement == null)
            {
                logger.For(nameof(Execute), 48)
                    .Warn("Restart request skipped: entitlement '{Entitlement}' not found on server.", Entitlement);
                eventAggregator.GetEvent<EntitlementNotFoundEvent>().Publish();
                return false;
            }

            // A disallowed restart is still reported as handled: DesktopActionNotAllowedEvent is
            // published with the Restart action and true is returned. Callers therefore see false
            // only for a missing entitlement.
            if (!entitlement.CanRestart)
            {
                logger.For(nameof(Execute), 61)
                    .Info("Restart not allowed for entitlement '{Id}': publishing DesktopActionNotAllowedEvent.", entitlement.Id);

                eventAggregator.GetEvent<DesktopActionNotAllowedEvent>().Publish(new DesktopActionNotAllowedEventArgs
                {
                    EntitlementId = entitlement.Id,
                    Server = server,
                    Action = DesktopActionType.Restart,
                });
                return true;
            }

            logger.For(nameof(Execute), 74)
                .Info("Requesting restart confirmation for entitlement '{Id}'.", entitlement.Id);

            // An allowed restart is not performed here. RestartDesktopRequestEvent hands the Id
            // and the server to subscribers, in line with the confirmation message logged just
            // above.
            eventAggregator.GetEvent<RestartDesktopRequestEvent>().Publish(new RestartDesktopRequestEventArgs
            {
                EntitlementId = entitlement.Id,
                Server = server
            });
            return true;
        }
    }
}
