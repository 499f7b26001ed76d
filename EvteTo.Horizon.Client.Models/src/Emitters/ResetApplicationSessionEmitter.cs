/*
 * Waits for the next EntitlementLoadedEvent before resetting a server's application sessions.
 * ResetApplicationSessions sets up a one-shot UI-thread subscription, and PerformReset does the
 * reset when the event arrives and then clears IsInProcess.
 */
using System;
using System.Linq;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Models.Emitters
{
    internal class ResetApplicationSessionEmitter
    {
        private IEventAggregator eventAggregator;
        private SubscriptionToken subscriptionToken;

        public bool IsInProcess;

        public ResetApplicationSessionEmitter(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public void ResetApplicationSessions()
        {
            // Drops any earlier pending subscription, so repeated calls leave only one handler
            // waiting.
            if (subscriptionToken != null)
            {
                eventAggregator.GetEvent<EntitlementLoadedEvent>().Unsubscribe(subscriptionToken);
            }

            subscriptionToken = eventAggregator.GetEvent<EntitlementLoadedEvent>().Subscribe(PerformReset, ThreadOption.UIThread);
        }

        private void PerformReset(IServer server)
        {
            // Unsubscribing first makes the handler run only once per ResetApplicationSessions
            // call.
            eventAggregator.GetEvent<EntitlementLoadedEvent>().Unsubscribe(subscriptionToken);
            eventAggregator.GetEvent<ResetApplicationsEvent>().Publish(server);

            foreach (IEntitlement entitlement in server.MeaningfulApplicationSessions)
            {
                server.ResetAppSession(entitlement.Id);
            }

            // ToList copies the sessions, so the loop does not enumerate the live collection while
            // each session disconnects.
            foreach (ISession session in server.MultiLaunchSessions.ToList())
            {
                session.Disconnect();
            }

            IsInProcess = false;
        }
    }
}
