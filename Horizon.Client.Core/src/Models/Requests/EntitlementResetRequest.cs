/*
 * Entitlement action that resets a named entitlement. Execute looks it up and then takes one of
 * four paths: publish a desktop reset request, report that reset is not allowed, reset application
 * sessions directly, or reject any other kind.
 */
using System;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Events;

namespace Horizon.Client.Models.Requests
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
            // A missing name publishes EntitlementNotFoundEvent and fails.
            if (entitlement == null)
            {
                eventAggregator.GetEvent<EntitlementNotFoundEvent>().Publish();
                return false;
            }

            // Desktops go through events. When CanReset is false, DesktopActionNotAllowedEvent is
            // published and true is returned, because the request counts as handled. Otherwise
            // ResetDesktopRequestEvent carries the Id and the server for confirmation.
            if (entitlement.IsDesktop)
            {
                if (!entitlement.CanReset)
                {
                    logger.For(nameof(Execute), 60)
                        .Info("Reset not allowed for entitlement '{Id}': publishing DesktopActionNotAllowedEvent.", entitlement.Id);

                    eventAggregator.GetEvent<DesktopActionNotAllowedEvent>().Publish(new DesktopActionNotAllowedEventArgs
                    {
                        EntitlementId = entitlement.Id,
                        Server = server,
                        Action = DesktopActionType.Reset,
                    });
                    return true;
                }

                logger.For(nameof(Execute), 73)
                    .Info("Requesting reset confirmation for entitlement '{Id}'.", entitlement.Id);

                eventAggregator.GetEvent<ResetDesktopRequestEvent>().Publish(new ResetDesktopRequestEventArgs
                {
                    EntitlementId = entitlement.Id,
                    Server = server
                });
            }
            else if (entitlement.IsApplication)
            {
                // Application entitlements reset every application session on the server, not just
                // the named one.
                server.ResetAllApplicationSessions();
            }
            else
            {
                // Log can't reset this desktop
                logger.For(nameof(Execute), 88)
                    .Warn("The requested reset action is not applicable to {e}", entitlement.Name);

                // Entitlements that are neither desktop nor application end here and fail with
                // false.
                return false;
            }

            return true;
        }
    }
}
