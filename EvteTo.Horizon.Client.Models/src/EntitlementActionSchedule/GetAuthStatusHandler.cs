/*
 * Keeps at most one get-authentication-status request for one server and reports whether the
 * scheduler must wait for it. RequestAction stores a request only while the server is logged in
 * and none is held. Execute sends it once, marks it in progress and returns true until
 * GetAuthStatusDoneEvent for this server arrives. That event handler clears the state and
 * publishes EntitlementRequestEvent, which makes the scheduler run Process again. The subscription
 * is made in the constructor and removed by Dispose.
 */
using System;
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.Models.Requests;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule {
    /// <summary>
    /// Class to handle get authentication status.
    /// </summary>
    public class GetAuthStatusHandler {
        private readonly ILogger logger;
        private readonly IServer server;
        private readonly IEventAggregator eventAggregator;
        private SubscriptionToken eventToken;
        /// <summary>
        /// inProgress is true from sending until the done event; it keeps Execute from sending the
        /// same request twice.
        /// </summary>
        private bool disposed, inProgress;
        private GetAuthStatusRequest request;
        protected virtual void Dispose(bool disposing) {
            if (disposed) {
                return;
            }

            if (disposing) {
                eventToken.Dispose();
                logger.For().Trace("Disposing GetAuthStatusHandler.");
            }

            disposed = true;
        }

        public void Dispose() {
            Dispose(true);
        }

        /// <summary>
        /// GetAuthStatusHandler constructor.
        /// </summary>
        /// <param name="logger">logger</param>
        /// <param name="server">server</param>
        /// <param name="eventAggregator">evnetAggregator</param>
        public GetAuthStatusHandler(ILogger logger, IServer server, IEventAggregator eventAggregator) {
            this.logger = logger;
            this.server = server;
            this.eventAggregator = eventAggregator;
            // Subscribed on the UI thread with a strong reference, so it stays active until
            // Dispose disposes the token.
            eventToken = this.eventAggregator.GetEvent<GetAuthStatusDoneEvent>().Subscribe(GetAuthStatusDone, ThreadOption.UIThread, true);
        }

        /// <summary>
        /// Execute get auth status request.
        /// </summary>
        internal bool Execute() {
            // While a request is outstanding, report busy so the scheduler holds back launches and
            // general actions.
            if (inProgress) {
                return true;
            }
            // No stored request means nothing to block; the scheduler carries on.
            if (request == null) {
                return false;
            }
            logger.For().Debug("GetAuthStatus request is sent to {ServerURL}.", server.Uri);
            // Set before sending, so any Process call before the done event returns true without
            // resending.
            this.inProgress = true;
            request.Execute(server);
            return true;
        }

        /// <summary>
        /// Request an action.
        /// </summary>
        /// <param name="action">Entitlement refresh action.</param>
        internal void RequestAction(IEntitlementAction action) {
            if (!(action is GetAuthStatusRequest request)) {
                return;
            }
            if (!server.IsLoggedIn) {
                logger.For().Debug("Ignore GetAuthStatus request due to {ServerURL} is not logged in.", server.Uri);
                return;
            }
            // Only the first request is kept; further ones are dropped until the done event clears
            // this field.
            if (this.request == null) {
                logger.For().Debug("GetAuthStatus request is enqueued to {ServerURL}.", server.Uri);
                this.request = request;
            } else {
                logger.For().Debug("Ignore the GetAuthStatus request due to there is alreay one in {ServerURL}.", server.Uri);
                return;
            }
        }

        /// <summary>
        /// GetAuthStatus done
        /// </summary>
        /// <param name="server">server</param>
        private void GetAuthStatusDone(IServer server) {
            // Done events from other servers are ignored, leaving this request in progress.
            if (this.server != server) {
                return;
            }
            logger.For().Debug("GetAuthStatus request is done in {ServerURL}.", server.Uri);
            this.inProgress = false;
            // Clearing the request and the flag lets a new request be accepted and stops Execute
            // from blocking the scheduler.
            request = null;
            eventAggregator.GetEvent<EntitlementRequestEvent>().Publish(server);  // to retrigger EntitlementActionScheduler process
        }
    }
}
