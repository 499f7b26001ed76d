/*
 * Keeps the pending entitlement refresh requests for one server and tells the scheduler whether
 * other actions must wait. RequestAction queues a forced refresh every time but a normal one only
 * when the queue is empty. Execute runs the request at the head without removing it and returns
 * true while any request is queued. RefreshDone, called when entitlements finish loading for the
 * same server, removes that head, letting the next queued refresh or other actions proceed.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.Models.Requests;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule {
    /// <summary>
    /// This class is to handle entitlement refresh.
    /// </summary>
    public class EntitlementRefreshHandler {
        private readonly ILogger logger;
        private readonly IServer server;
        private readonly IEventAggregator eventAggregator;
        private bool disposed;
        /// <summary>
        /// Disposes every token in the list and clears it; later calls return early.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposed) {
                return;
            }

            if (disposing) {
                subscriptionTokens.ForEach((token) => {
                    token.Dispose();
                });
                subscriptionTokens.Clear();

                logger.For().Debug("Disposing EntitlementRefreshHandler.");
            }

            disposed = true;
        }

        public void Dispose() {
            Dispose(true);
        }

        /// <summary>
        /// A queue to contain entitlement refreshment actions.
        /// </summary>
        private ConcurrentQueue<IEntitlementAction> refreshActions = new ConcurrentQueue<IEntitlementAction>();

        protected System.Collections.Generic.List<SubscriptionToken> subscriptionTokens = new System.Collections.Generic.List<SubscriptionToken>();

        /// <summary>
        /// EntitlementRefreshHandler constructor.
        /// </summary>
        /// <param name="logger">logger</param>
        /// <param name="server">server</param>
        /// <param name="eventAggregator">evnetAggregator</param>
        public EntitlementRefreshHandler(ILogger logger, IServer server, IEventAggregator eventAggregator) {
            this.logger = logger;
            this.server = server;
            this.eventAggregator = eventAggregator;
        }

        public void RefreshDone(IServer server) {
            // Completion for another server is ignored, leaving this queue untouched.
            if (this.server != server) {
                return;
            }
            logger.For().Debug("The server {ServerUri} received {EventName}.", server.Uri, nameof(EntitlementLoadedEvent));

            if (refreshActions.IsEmpty) {
                return;
            }
            logger.For().Debug("The refresh request will be removed as refreshment done.");
            // Removes only one request; with two forced refreshes queued, the second is still
            // pending and runs on the next Execute.
            refreshActions.TryDequeue(out var action);
        }

        /// <summary>
        /// Request an entitlement refresh so an action is enqueued.
        /// </summary>
        /// <param name="action">Entitlement refresh action.</param>
        internal void RequestAction(IEntitlementAction action) {
            if (!(action is EntitlementRefreshRequest request)) {
                return;
            }
            // A forced refresh is queued even behind others, so it always runs after the current
            // one.
            if (request.Forcibly) {
                logger.For().Trace("Force refresh request is enqueued.");
                refreshActions.Enqueue(action);
            } else {
                // A normal refresh is dropped whenever any refresh is already pending, for example
                // when one is in progress.
                if (refreshActions.IsEmpty) {
                    logger.For().Trace("Normal refresh request is enqueued.");
                    refreshActions.Enqueue(action);
                } else {
                    logger.For().Trace("Normal refresh request is ignored.");
                }
            }
        }

        internal bool Execute() {
            if (refreshActions.IsEmpty) {
                logger.For().Trace("There is no pending refresh request.");
                return false;
            }
            // Peek, not dequeue: the request stays at the head and is executed again on every
            // Execute call until RefreshDone removes it.
            if (!refreshActions.TryPeek(out var action)) {
                logger.For().Error("Failed to peek the refresh request from the queue.");
                return false;
            }

            logger.For().Info("Start the refresh request.");
            // The result of Execute is not checked; true is returned either way so the scheduler
            // keeps waiting.
            action.Execute(server);

            return true;
        }
    }
}
