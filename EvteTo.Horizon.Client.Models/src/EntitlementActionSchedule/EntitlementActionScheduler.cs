/*
 * Coordinates entitlement actions for one server, deciding which handler may act whenever a
 * subscribed event for that server arrives. Start builds the handlers and subscribes Process to
 * loading, session, prelaunch, request and refresh events. Process runs them in a fixed
 * precedence: a pending refresh or auth-status request blocks everything, a launch already in
 * flight only lets queued general actions run, and otherwise at most one launch handler returns
 * true per pass. RequestAction routes launch, refresh and auth-status requests to their handlers
 * and queues anything else for Process to drain. Stop and Dispose remove the subscriptions and the
 * refresh handler.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.Models.Requests;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule {
    public class EntitlementActionScheduler : IEntitlementActionScheduler, IDisposable {
        private readonly ILogger logger;
        private readonly IServer server;
        private readonly IGroupPolicies groupPolicies;
        private readonly IEventAggregator eventAggregator;
        private readonly IServerService serverService;

        private EntitlementRefreshHandler entitlementRefreshHandler;
        private GPOLockedLaunchHandler gpoLockedLaunchHandler;
        private SingleAutoLaunchHandler singleAutoLaunchHandler;
        private ParametricLaunchHandler parametricLaunchHandler;
        private UserManualLaunchHandler userManualLaunchHandler;
        private DesktopAutoLaunchHandler desktopAutoLaunchHandler;
        private AutoResumptionLaunchHandler autoResumptionLaunchHandler;
        private AutoPreLaunchHandler autoPreLaunchHandler;
        private GetAuthStatusHandler getAuthStatusHandler;
        private bool disposed;

        /// <summary>
        /// Tokens from every Start subscription; Stop disposes and clears them so each handler
        /// stops receiving events.
        /// </summary>
        protected List<SubscriptionToken> subscriptionTokens = new List<SubscriptionToken>();

        /// <summary>
        /// Non-launch actions from RequestAction, drained in FIFO order by ExecuteGeneralActions.
        /// </summary>
        private ConcurrentQueue<IEntitlementAction> generalActions = new ConcurrentQueue<IEntitlementAction>();

        public EntitlementActionScheduler(ILogger logger, IServer server, IGroupPolicies groupPolicies,
                                          IEventAggregator eventAggregator, IServerService serverService) {
            this.logger = logger;
            this.server = server;
            this.groupPolicies = groupPolicies;
            this.eventAggregator = eventAggregator;
            this.serverService = serverService;
            // Built once here rather than in Start, so the parametric handler and any request it
            // holds survive Stop and Start.
            parametricLaunchHandler = new ParametricLaunchHandler(logger, server, serverService, groupPolicies, eventAggregator);
        }

        #region IEntitlementActionScheduler implementation

        /// <summary>
        /// Start the scheduler which start to observe following events:
        /// - EntitlementPostLoadedEvent
        /// - SessionConnectedEvent
        /// - PrelaunchFailedEvent
        /// - EntitlementRequestEvent
        /// - EntitlementRefreshEvent
        /// - CancelAppResumptionEvent
        /// When the observed event happens then decide what actions to take.
        /// </summary>
        public void Start() {
            // Stopping first disposes the previous tokens and refresh handler, so a second Start
            // does not subscribe twice.
            Stop();
            logger.For().Debug("EntitlementActionScheduler is starting ...");

            // Fresh handlers on each Start; since Clear nulls the one-shot ones once done, a new
            // Start re-arms GPO, single, desktop and pre-launch auto launches.
            entitlementRefreshHandler = new EntitlementRefreshHandler(logger, server, eventAggregator);
            gpoLockedLaunchHandler = new GPOLockedLaunchHandler(logger, server, serverService, groupPolicies);
            singleAutoLaunchHandler = new SingleAutoLaunchHandler(logger, server, serverService);
            userManualLaunchHandler = new UserManualLaunchHandler(logger, server, serverService, groupPolicies, eventAggregator);
            desktopAutoLaunchHandler = new DesktopAutoLaunchHandler(logger, server, serverService);
            autoResumptionLaunchHandler = new AutoResumptionLaunchHandler(logger, server, serverService);
            autoPreLaunchHandler = new AutoPreLaunchHandler(logger, server, serverService);
            getAuthStatusHandler = new GetAuthStatusHandler(logger, server, eventAggregator);

            // Passed as Prism's keepSubscriberReferenceAlive, so the subscriptions hold strong
            // references and last until Stop disposes their tokens.
            bool doUIThead = true;
            subscriptionTokens.Add(eventAggregator.GetEvent<EntitlementPostLoadedEvent>()
                .Subscribe((s) => {
                    if (s == server) {
                        logger.For().Debug("The server {ServerUri} received {EventName}.", server.Uri, nameof(EntitlementPostLoadedEvent));
                        // Removing the finished refresh before Process matters: otherwise the
                        // refresh handler would still report a pending request and block every
                        // other action.
                        entitlementRefreshHandler?.RefreshDone(server);
                        Process();
                    }
                }, ThreadOption.UIThread, doUIThead));

            subscriptionTokens.Add(eventAggregator.GetEvent<SessionConnectedEvent>()
                .Subscribe((session) => {
                    // A null session is ignored by the null-conditional check.
                    if (session?.Server == server) {
                        logger.For().Debug("The server {ServerUri} received {EventName}.", server.Uri, nameof(SessionConnectedEvent));
                        Process();
                    }
                }, ThreadOption.UIThread, doUIThead));

            subscriptionTokens.Add(eventAggregator.GetEvent<PrelaunchFailedEvent>()
                .Subscribe((args) => {
                    if (args.Server == server) {
                        logger.For().Debug("The server {ServerUri} received {EventName}.", server.Uri, nameof(PrelaunchFailedEvent));
                        Process();
                    }
                }, ThreadOption.UIThread, doUIThead));

            subscriptionTokens.Add(eventAggregator.GetEvent<EntitlementRequestEvent>()
                .Subscribe((s) => {
                    if (s == server) {
                        logger.For().Debug("The server {ServerUri} received {EventName}.", server.Uri, nameof(EntitlementRequestEvent));
                        Process();
                    }
                }, ThreadOption.UIThread, doUIThead));

            subscriptionTokens.Add(eventAggregator.GetEvent<EntitlementRefreshEvent>()
                .Subscribe((s) => {
                    if (s == server) {
                        logger.For().Debug("The server {ServerUri} received {EventName}.", server.Uri, nameof(EntitlementRefreshEvent));
                        Process();
                    }
                }, ThreadOption.UIThread, doUIThead));

            subscriptionTokens.Add(eventAggregator.GetEvent<CancelAppResumptionEvent>()
                .Subscribe((s) => {
                    if (s == server) {
                        logger.For().Debug("The server {ServerUri} received {EventName}.", server.Uri, nameof(CancelAppResumptionEvent));
                        // Only cancels resumption; Process is not run for this event.
                        autoResumptionLaunchHandler?.Cancel();
                    }
                }, ThreadOption.UIThread, doUIThead));
            logger.For().Debug("EntitlementActionScheduler started.");
        }

        /// <summary>
        /// Launch handlers are not cleared here, so Process still works if called directly after
        /// Stop, just without refresh handling or events.
        /// </summary>
        public void Stop() {
            entitlementRefreshHandler?.Dispose();
            entitlementRefreshHandler = null;

            // Disposing each token unsubscribes that handler from the event aggregator.
            subscriptionTokens.ForEach((token) => {
                token.Dispose();
            });
            subscriptionTokens.Clear();

            logger.For().Debug("EntitlementActionScheduler stopped.");
        }
        #endregion

        #region Internal Functionality

        /// <summary>
        /// Process
        /// Precedence Order
        /// 1. Refresh Request
        /// 2. Auth Status Request
        /// 3. GPO
        /// 4. Single Auto Launch
        /// 5. Parametric
        /// 6. User Manual
        /// 7. Pre Launch
        /// 8. General Actions
        /// </summary>
        public void Process() {
            // Refresh is only considered when no launch is pending; while a refresh request is
            // queued, Execute returns true on every call, so all later steps wait until
            // RefreshDone removes it.
            if (!server.HasPendingLaunch && entitlementRefreshHandler?.Execute() == true) {
                logger.For().Debug("There is pending refresh request, other actions have to wait.");
                return;
            }
            // True both on the call that sends the request and on every later call until the done
            // event clears it.
            if (getAuthStatusHandler?.Execute() == true) {
                logger.For().Debug("There get authentication status request is in progress, other actions have to wait.");
                return;
            }
            // A launch already in flight means no new launch may start; only queued general
            // actions are run.
            if (server.HasPendingLaunch) {
                ExecuteGeneralActions();
                return;
            }
            // at this stage the refresh shouldn't have pending requests
            if (gpoLockedLaunchHandler?.Execute() == true) {
                CancelLaunch(); 
            }
            // Checked after GPO; a successful single auto launch likewise calls Cancel on all
            // launch handlers.
            if (singleAutoLaunchHandler?.Execute() == true) {
                CancelLaunch();
            }
            // Frees GPO, single, desktop and pre-launch handlers that have finished, so the chain
            // below sees null for them.
            Clear();

            // only one launch is permitted. launcheable action should call CancelAll(bool isReAuthentication=false) to cancel all launch actions meanwhile keep general actions for later process
            if (
             parametricLaunchHandler?.Execute() == true
             || userManualLaunchHandler?.Execute() == true
             || desktopAutoLaunchHandler?.Execute() == true
             || autoResumptionLaunchHandler?.Execute() == true
             || autoPreLaunchHandler?.Execute() == true
            ) {
                // Short-circuiting || means only the first handler returning true runs its launch;
                // for example, if the user-manual handler returns true, desktop auto, resumption
                // and pre-launch handlers are not executed until a later Process call.
                logger.For().Debug("EntitlementActionScheduler Process succeeds.");
            }else{
                logger.For().Debug("EntitlementActionScheduler Process ends.");
            }

            // Frees handlers that finished in the chain above; parametric, user-manual and
            // resumption handlers are never freed here.
            Clear();
            // All queued general actions run at the end of Process.
            ExecuteGeneralActions();
        }

        /// <summary>
        /// Only handlers with IsDone set are released; nulling them means Process and CancelLaunch
        /// skip them through the null-conditional calls.
        /// </summary>
        private void Clear() {
            if (gpoLockedLaunchHandler?.IsDone == true) {
                logger.For().Debug("GPOLockedLaunchHandler freed!");
                gpoLockedLaunchHandler = null;
            }

            if (singleAutoLaunchHandler?.IsDone == true) {
                logger.For().Debug("SingleAutoLaunchHandler freed!");
                singleAutoLaunchHandler = null;
            }

            if (desktopAutoLaunchHandler?.IsDone == true) {
                logger.For().Debug("DesktopAutoLaunchHandler freed!");
                desktopAutoLaunchHandler = null;
            }

            if (autoPreLaunchHandler?.IsDone == true) {
                logger.For().Debug("AutoPreLaunchHandler freed!");
                autoPreLaunchHandler = null;
            }
        }

        /// <summary>
        /// Cancel all action handlers including refresh and launch.
        /// </summary>
        public void CancelAll(bool isReAuthentication = false) {
            // Queued general actions are dropped; the refresh and auth-status handlers keep
            // whatever they hold.
            generalActions?.Clear();

            CancelLaunch(isReAuthentication);
        }

        /// <summary>
        /// Cancel only launch handlers that launch handlers are expected to be launched and obvserved by the scheduler.
        /// </summary>
        /// <param name="isReAuthentication">If it is re-authentication requests or not.</param>
        internal void CancelLaunch(bool isReAuthentication = false) {
            // Each handler's own Cancel decides what is dropped; the flag is forwarded unchanged.
            gpoLockedLaunchHandler?.Cancel(isReAuthentication);
            singleAutoLaunchHandler?.Cancel(isReAuthentication);
            parametricLaunchHandler?.Cancel(isReAuthentication);
            userManualLaunchHandler?.Cancel(isReAuthentication);
            desktopAutoLaunchHandler?.Cancel(isReAuthentication);
            autoResumptionLaunchHandler?.Cancel(isReAuthentication);
            autoPreLaunchHandler?.Cancel(isReAuthentication);
        }

        /// <summary>
        /// Request an action that is specific to the server.
        /// </summary>
        /// <param name="action">the requested action</param>
        public void RequestAction(IEntitlementAction action) {
            // Launch requests never reach the general queue; they go to one of two handlers.
            if (action is EntitlementLaunchRequest) {
                var request = action as EntitlementLaunchRequest;
                // A parametric preference or high priority routes the request to the parametric
                // handler, which Process tries before the user-manual one.
                if (request.ParametricPreference != null || request.HighPriority) {
                    parametricLaunchHandler?.RequestLaunch(action);
                }else{
                    userManualLaunchHandler?.RequestLaunch(action);
                }
                return;
            }
            if (action is EntitlementRefreshRequest) {
                entitlementRefreshHandler?.RequestAction(action);
                return;
            }
            if (action is GetAuthStatusRequest) {
                getAuthStatusHandler?.RequestAction(action);
                return;
            }
            // If the refresh or auth-status handler is null, those requests are silently dropped
            // above rather than queued here.
            logger.For().Debug("Server Request general action for '{Entitlement}'", action.Entitlement);
            // Any other action type goes to a queue that Process drains on each call.
            generalActions.Enqueue(action);
        }

        /// <summary>
        /// Execute any non-launch requests.
        /// Those actions are handled without any new constraints (e.g. launch requests).
        /// </summary>
        internal void ExecuteGeneralActions() {
            logger.For().Debug("Server process non-launch requests");
            // Drains until empty, including actions enqueued while draining.
            while (generalActions.TryDequeue(out var action)) {
                // Actions without an entitlement name are dequeued and dropped without running.
                if (string.IsNullOrEmpty(action.Entitlement)) {
                    continue;
                }
                logger.For().Debug("Server handle non-launch for '{Entitlement}'.", action.Entitlement);
                // A failed action is only logged; it is not re-queued.
                if (!action.Execute(server)) {
                    logger.For().Error("Server fails to handle non-launch for '{Entitlement}'.", action.Entitlement);
                }
            }
        }
        #endregion

        #region Dispose
        protected virtual void Dispose(bool disposing) {
            // Repeated Dispose calls return here, so Stop runs at most once through this path.
            if (disposed) {
                return;
            }
            if (disposing) {
                // Call corresponding method to dispose decendent classes
                Stop();
            }

            // Set even when disposing is false, marking the instance disposed either way.
            disposed = true;
        }

        public void Dispose() {
            // Do not change this code. Put clean-up code in Dispose(bool disposing) above.
            Dispose(true);
        }
        #endregion
    }
}
