/*
 * Coordinates the pending actions of one server. It owns one handler per kind of action, routes
 * incoming requests to them, and works through them in a fixed priority order each time Process
 * runs. Start builds the handlers and subscribes to the server's events on the UI thread, and each
 * matching event re-enters Process, so work resumes when a refresh, status check or launch
 * finishes. A queued refresh or an unfinished status check holds back everything else. After those
 * come the enforced launches, then the first requested launch that runs, then the queued general
 * actions.
 */
using System.Collections.Concurrent;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Models.Requests;
using Microsoft.Extensions.Logging;
using Prism.Events;

namespace Horizon.Client.Models.EntitlementActionSchedule;

/// <summary>
/// Schedules one server's pending actions. Refresh runs first, then the sign-in status check, then
/// enforced and requested launches, then the queued general actions.
/// </summary>
public class EntitlementActionScheduler : IEntitlementActionScheduler, IDisposable
{
    private readonly ILogger logger;
    private readonly IServer server;
    private readonly IGroupPolicies groupPolicies;
    private readonly IEventAggregator eventAggregator;
    private readonly IServerService serverService;
    protected List<SubscriptionToken> subscriptionTokens = new List<SubscriptionToken>();

    /// <summary>
    /// Holds requests that are not launches, refreshes or status checks; RequestAction fills it,
    /// and ExecuteGeneralActions or CancelAll empty it.
    /// </summary>
    private ConcurrentQueue<IEntitlementAction> generalActions = new ConcurrentQueue<IEntitlementAction>();
    /// <summary>
    /// Created in Start and nulled in Stop. The GPO, single-auto, desktop-auto and pre-launch
    /// handlers are also nulled by Clear once done, so each acts at most once per Start.
    /// </summary>
    private EntitlementRefreshHandler? entitlementRefreshHandler;
    private GPOLockedLaunchHandler? gpoLockedLaunchHandler;
    private SingleAutoLaunchHandler? singleAutoLaunchHandler;
    private ParametricLaunchHandler? parametricLaunchHandler;
    private UserManualLaunchHandler? userManualLaunchHandler;
    private DesktopAutoLaunchHandler? desktopAutoLaunchHandler;
    private AutoResumptionLaunchHandler? autoResumptionLaunchHandler;
    private AutoPreLaunchHandler? autoPreLaunchHandler;
    private GetAuthStatusHandler? getAuthStatusHandler;

    private bool disposed = false;

    public EntitlementActionScheduler(ILogger logger, IServer server, IGroupPolicies groupPolicies, IEventAggregator eventAggregator, IServerService serverService)
    {
        this.logger = logger;
        this.server = server;
        this.groupPolicies = groupPolicies;
        this.eventAggregator = eventAggregator;
        this.serverService = serverService;

        // Unlike the other launch handlers, this one is built only here and is never recreated by
        // Start, so parametric requests accepted before Start or across a restart stay queued.
        this.parametricLaunchHandler = new ParametricLaunchHandler(logger, server, serverService, groupPolicies, eventAggregator);
    }

    public void Start()
    {
        // Stopping first keeps a repeated Start from adding a second set of subscriptions. The new
        // handlers below replace the earlier ones, which brings back the one-shot handlers that
        // Clear released.
        Stop();

        logger.For().Debug("EntitlementActionScheduler is starting ...");

        entitlementRefreshHandler = new EntitlementRefreshHandler(logger, server, eventAggregator);
        gpoLockedLaunchHandler = new GPOLockedLaunchHandler(logger, server, serverService, groupPolicies);
        singleAutoLaunchHandler = new SingleAutoLaunchHandler(logger, server, serverService);
        userManualLaunchHandler = new UserManualLaunchHandler(logger, server, serverService, groupPolicies, eventAggregator);
        desktopAutoLaunchHandler = new DesktopAutoLaunchHandler(logger, server, serverService, eventAggregator);
        autoResumptionLaunchHandler = new AutoResumptionLaunchHandler(logger, server, serverService);
        autoPreLaunchHandler = new AutoPreLaunchHandler(logger, server, serverService);

        getAuthStatusHandler = new GetAuthStatusHandler(logger, server, eventAggregator);

        bool useBackground = true;
        // Each callback runs on the UI thread and reacts only to events for this scheduler's own
        // server instance. The third argument keeps a strong reference to the callback, so it
        // stays subscribed until Stop disposes its token.
        subscriptionTokens.Add(eventAggregator.GetEvent<EntitlementPostLoadedEvent>().Subscribe(s =>
        {
            if (s == server)
            {
                logger.For().Debug("The server {ServerUri} received {EventName}.", server.Uri, "EntitlementPostLoadedEvent");
                // Marks the current refresh finished before Process, so the refresh handler no
                // longer holds back the other actions.
                entitlementRefreshHandler?.RefreshDone(server);
                Process();
            }
        }, ThreadOption.UIThread, useBackground));
        subscriptionTokens.Add(eventAggregator.GetEvent<SessionConnectedEvent>().Subscribe(session =>
        {
            if (session?.Server == server)
            {
                logger.For().Debug("The server {ServerUri} received {EventName}.", server.Uri, "SessionConnectedEvent");
                Process();
            }
        }, ThreadOption.UIThread, useBackground));
        subscriptionTokens.Add(eventAggregator.GetEvent<PrelaunchFailedEvent>().Subscribe(args =>
        {
            if (args.Server == server)
            {
                logger.For().Debug("The server {ServerUri} received {EventName}.", server.Uri, "PrelaunchFailedEvent");
                Process();
            }
        }, ThreadOption.UIThread, useBackground));
        subscriptionTokens.Add(eventAggregator.GetEvent<EntitlementRequestEvent>().Subscribe(s =>
        {
            if (s == server)
            {
                logger.For().Debug("The server {ServerUri} received {EventName}.", server.Uri, "EntitlementRequestEvent");
                Process();
            }
        }, ThreadOption.UIThread, useBackground));
        subscriptionTokens.Add(eventAggregator.GetEvent<EntitlementRefreshEvent>().Subscribe(s =>
        {
            if (s == server)
            {
                logger.For().Debug("The server {ServerUri} received {EventName}.", server.Uri, "EntitlementRefreshEvent");
                Process();
            }
        }, ThreadOption.UIThread, useBackground));
        subscriptionTokens.Add(eventAggregator.GetEvent<CancelAppResumptionEvent>().Subscribe(s =>
        {
            if (s == server)
            {
                logger.For().Debug("The server {ServerUri} received {EventName}.", server.Uri, "CancelAppResumptionEvent");
                autoResumptionLaunchHandler?.Cancel(false);
            }
        }, ThreadOption.UIThread, useBackground));
        
        logger.For().Debug("EntitlementActionScheduler started.");
    }

    public void Stop()
    {
        // Only the refresh handler and the subscriptions are removed; the launch and status-check
        // handlers stay in place.
        entitlementRefreshHandler?.Dispose();
        entitlementRefreshHandler = null;

        subscriptionTokens.ForEach(token => token.Dispose());
        subscriptionTokens.Clear();

        logger.For().Debug("EntitlementActionScheduler stopped.");
    }

    /// <summary>
    /// Process the entitlement action in the queue. Such as refresh, auto logon, auto reconnect etc.
    /// </summary>
    public void Process()
    {
        // A refresh is started only when no launch is pending. A true result means a refresh
        // request is still queued, and it stays queued until RefreshDone removes it.
        if (!server.HasPendingLaunch)
        {
            // Refresh has high priority than others..
            if (entitlementRefreshHandler?.Execute() == true)
            {
                logger.For().Debug("There is pending refresh request, other actions have to wait.");
                return;
            }
        }

        // GetAuthStatus has high priority
        if (getAuthStatusHandler?.Execute() == true)
        {
            // Execute also returns true while an earlier status request awaits its done event, so
            // every Process call stops here until that event arrives.
            logger.For().Debug("There get authentication status request is in progress, other actions have to wait.");
            return;
        }

        // While a launch is pending, no further launches start; only the general actions are run.
        if (server.HasPendingLaunch)
        {
            ExecuteGeneralActions();
            return;
        }

        // If the GPO handler reports that it launched the locked desktop, CancelLaunch drops every
        // other handler's pending launch; the single-auto handler below follows the same rule.
        if (gpoLockedLaunchHandler?.Execute() == true)
        {
            CancelLaunch();
        }

        if (singleAutoLaunchHandler?.Execute() == true)
        {
            CancelLaunch();
        }

        // Releases the finished one-shot handlers, so the chain below and later calls skip them.
        Clear();
        // The chain short-circuits: the first handler that reports a launch ends this round, and
        // the later handlers wait for the next Process call. For example, after a parametric
        // request runs, queued manual launches are tried only on the next event.
        if (parametricLaunchHandler?.Execute() == true
            || userManualLaunchHandler?.Execute() == true
            || desktopAutoLaunchHandler?.Execute() == true
            || autoResumptionLaunchHandler?.Execute() == true
            || autoPreLaunchHandler?.Execute() == true)
        {
            logger.For().Debug("EntitlementActionScheduler Process succeeds.");
        }
        else
        {
            logger.For().Debug("EntitlementActionScheduler Process ends.");
        }

        // Clear runs again because the chain may have finished the desktop-auto or pre-launch
        // handler.
        Clear();
        ExecuteGeneralActions();
    }

    /// <summary>
    /// Releases only the GPO, single-auto, desktop-auto and pre-launch handlers. The manual and
    /// resumption handlers last until Start recreates them, and the parametric one is never
    /// replaced.
    /// </summary>
    private void Clear()
    {
        if (gpoLockedLaunchHandler?.IsDone == true)
        {
            logger.For().Debug("GPOLockedLaunchHandler freed!");
            gpoLockedLaunchHandler = null;
        }

        if (singleAutoLaunchHandler?.IsDone == true)
        {
            logger.For().Debug("SingleAutoLaunchHandler freed!");
            singleAutoLaunchHandler = null;
        }

        if (desktopAutoLaunchHandler?.IsDone == true)
        {
            logger.For().Debug("DesktopAutoLaunchHandler freed!");
            desktopAutoLaunchHandler = null;
        }

        if (autoPreLaunchHandler?.IsDone == true)
        {
            logger.For().Debug("AutoPreLaunchHandler freed!");
            autoPreLaunchHandler = null;
        }
    }

    /// <summary>
    /// Empties the general queue and cancels launches, but leaves a queued refresh or status check
    /// as is. The flag lets the parametric handler decide whether to keep a URI launch.
    /// </summary>
    public void CancelAll(bool isReAuthentication = false)
    {
        generalActions?.Clear();
        CancelLaunch(isReAuthentication);
    }
    
    internal void CancelLaunch(bool isReAuthentication = false)
    {
        gpoLockedLaunchHandler?.Cancel(isReAuthentication);
        singleAutoLaunchHandler?.Cancel(isReAuthentication);

        parametricLaunchHandler?.Cancel(isReAuthentication);
        userManualLaunchHandler?.Cancel(isReAuthentication);
        desktopAutoLaunchHandler?.Cancel(isReAuthentication);
        autoResumptionLaunchHandler?.Cancel(isReAuthentication);
        autoPreLaunchHandler?.Cancel(isReAuthentication);
    }

    /// <summary>
    /// Routes by request type: launches go to a launch handler, refreshes and status checks go to
    /// their own handlers, and anything else goes to the general queue.
    /// </summary>
    public void RequestAction(IEntitlementAction action)
    {
        if (action is EntitlementLaunchRequest)
        {
            EntitlementLaunchRequest request = action as EntitlementLaunchRequest;
            // A parametric preference or the high-priority flag sends the launch to the parametric
            // handler. Any other launch is a manual one, and before Start such a launch is dropped
            // because the manual handler is still null.
            if (request.ParametricPreference != null || request.HighPriority == true)
            {
                parametricLaunchHandler?.RequestLaunch(action);
                return;
            }
            else
            {
                userManualLaunchHandler?.RequestLaunch(action);
                return;
            }
        }
        else if (action is EntitlementRefreshRequest)
        {
            // The refresh handler exists only between Start and Stop, so a refresh request needs a
            // started scheduler.
            entitlementRefreshHandler!.RequestAction(action);
            return;
        }
        else if (action is GetAuthStatusRequest)
        {
            getAuthStatusHandler?.RequestAction(action);
            return;
        }

        logger.For().Debug("Server Request general action for '{Entitlement}'", action.Entitlement);
        generalActions.Enqueue(action);
    }

    /// <summary>
    /// Runs whenever Process gets past the refresh and status-check gates. A failed action is
    /// logged and not requeued.
    /// </summary>
    internal void ExecuteGeneralActions()
    {
        logger.For().Debug("Server process non-launch requests");

        // Every queued action runs; an action with no entitlement is dropped without being run.
        while (generalActions.TryDequeue(out var action))
        {
            if (string.IsNullOrEmpty(action.Entitlement))
            {
                continue;
            }

            logger.For().Debug("Server handle non-launch for '{Entitlement}'.", action.Entitlement);
            if (!action.Execute(server))
            {
                logger.For().Error("Server fails to handle non-launch for '{Entitlement}'.", action.Entitlement);
            }
        }
    }

    // Dispose() calls Dispose(true)
    protected virtual void Dispose(bool disposing)
    {
        // Disposing only stops the scheduler; the disposed flag makes a second call do nothing.
        if (disposed == true)
        {
            return;
        }

        if (disposing)
        {
            this.Stop();
        }

        disposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
    }
}
