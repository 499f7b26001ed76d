/*
 * Defers a reset of application sessions until the next EntitlementLoadedEvent.
 * ResetApplicationSessions subscribes a one-shot handler on the UI thread. When entitlements load,
 * PerformReset unsubscribes, publishes ResetApplicationsEvent, and resets each meaningful
 * application session by id; if there are none, it disconnects matching application sessions
 * directly. It then disconnects every multi-launch session and clears IsInProcess.
 */
namespace Horizon.Client.Models.Emitters
{
    using System.Linq;
    using Client.Contracts;
    using Events;
    using Extensions;
    using Microsoft.Extensions.Logging;
    using Prism.Events;

    internal class ResetApplicationSessionEmitter
    {
        private IEventAggregator eventAggregator;
        private ILogger logger;
        private SubscriptionToken subscriptionToken;
        /// <summary>
        /// This class only clears the flag, at the end of PerformReset; if any step before that
        /// throws, the flag keeps its value.
        /// </summary>
        public bool IsInProcess;

        public ResetApplicationSessionEmitter(IEventAggregator eventAggregator, ILogger logger)
        {
            this.eventAggregator = eventAggregator;
            this.logger = logger;
        }

        public void ResetApplicationSessions()
        {
            // Subscribes on the UI thread; the handler unsubscribes itself, so pending calls trigger
            // one reset on the next load.
            if (subscriptionToken != null)
            {
                // Without this, an earlier pending subscription would stay active alongside the
                // new one.
                eventAggregator.GetEvent<EntitlementLoadedEvent>().Unsubscribe(subscriptionToken);
            }

            subscriptionToken = eventAggregator.GetEvent<EntitlementLoadedEvent>().Subscribe(PerformReset, ThreadOption.UIThread);
        }

        private void PerformReset(IServer server)
        {
            // Unsubscribing first means a later load event does not run the reset again unless
            // ResetApplicationSessions is called again.
            eventAggregator.GetEvent<EntitlementLoadedEvent>().Unsubscribe(subscriptionToken);
            eventAggregator.GetEvent<ResetApplicationsEvent>().Publish(server);

            logger.For().Info("Reset: Found {meaningfulSessions} meaningful application sessions", server.MeaningfulApplicationSessions.Count());

            if (server.MeaningfulApplicationSessions.Any())
            {
                foreach (var appSession in server.MeaningfulApplicationSessions)
                {
                    server.ResetAppSession(appSession.Id);
                }
            }
            else
            {
                // Fallback: Try to find sessions directly if entitlement IDs are not working
                logger.For().Info("Reset: No meaningful sessions found via entitlements, trying fallback approach");
                
                // The fallback keeps only application sessions that are meaningful and have
                // remotable content, and it disconnects them instead of calling ResetAppSession; a
                // null RemoteContext excludes a session.
                var directSessions = server.Sessions.Where(session => 
                    session.IsApplication && 
                    session.IsMeaningful && 
                    session.RemoteContext?.HasRemotableContent == true).ToList();
                
                logger.For().Info("Reset: Fallback found {fallbackSessions} application sessions to reset", directSessions.Count);
                    
                foreach (var session in directSessions)
                {
                    logger.For().Info("Reset: Fallback disconnecting application session {sessionId}", session.Id);
                    session.Disconnect();
                }
            }

            // ToList takes a copy first, so the loop does not enumerate the live collection while
            // it disconnects sessions.
            foreach (var session in server.MultiLaunchSessions.ToList())
            {
                session.Disconnect();
            }

            IsInProcess = false;
        }
    }
}
