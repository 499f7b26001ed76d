/*
 * Coordinates the client's link to one broker server at a time and turns that server's callbacks
 * into application events on the event aggregator. `Current` holds the active server; connect
 * requests that cannot run yet go into the `pendingActions` queue, and error callbacks that must
 * show a confirmation after a disconnect enqueue that confirmation and then disconnect. `Startup`
 * and `LoggedOut` replay queued work one item per call through `ProcessPendingAction`. Shutdown
 * and background paths arm a timed watchdog before disconnecting, and every quit published by this
 * class goes through `PublishClientQuitOnce`. The flags `isBackground` and `isShuttingDown` and
 * the watchdog token decide whether the main window may be brought back.
 */
using Horizon.Client.Extensions;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Models.Requests;
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;

namespace Horizon.Client.Models.Services
{
    /// <summary>
    /// Holds all of its state in the instance fields below, which are shared by the public request
    /// methods and by the server callbacks in the Event Handling region; many of those callbacks
    /// run on the UI thread, while the watchdog continuation runs on the thread pool.
    /// </summary>
    public class ServerService : IServerService
    {
        private readonly IApplication app;
        private readonly IEventAggregator eventAggregator;
        private readonly IClientApplicationStartupMode startupMode;
        private readonly IContainerExtension container;
        private readonly IGroupPolicies groupPolicies;
        private readonly ILogger logger;
        private readonly IPreference preference;
        private readonly IProcessIdentity processIdentity;
        private readonly ISavePasswordService savePasswordService;
        /// <summary>
        /// FIFO of deferred work. RequestConnect adds to it before Startup or before replacing a
        /// different connection, and several error callbacks add a confirmation before
        /// disconnecting. ProcessPendingAction removes one entry per call, CancelPendingActions
        /// empties it, and a forcible Shutdown clears it.
        /// </summary>
        private readonly Queue<IServerAction> pendingActions = new();
        /// <summary>
        /// Backing field for IsBackground. When true, ShowClient ignores show requests, LoggedOut
        /// publishes the quit event instead of ServerLoggedOutEvent, and AllSessionsEnded schedules
        /// a delayed disconnect.
        /// </summary>
        private bool isBackground = false;
        /// <summary>
        /// Set once by the first Startup call and never reset; until then RequestConnect queues
        /// every request and returns false.
        /// </summary>
        private bool isReady = false;
        /// <summary>
        /// Set only by Shutdown on the paths that go on to quit. Once true, AllSessionsEnded and
        /// OnSessionEmptied return before they can bring the window back, and nothing in this class
        /// clears it again.
        /// </summary>
        private bool isShuttingDown = false;
        /// <summary>
        /// Tracks the user whose credentials are saved for the lock process.
        /// If a Horizon session belonging to that user appears on an existing connection,
        /// that matching connection may be reused instead of forcing a disconnect.
        /// </summary>
        private (Uri, IParametricPreference)? lockedUserConnection;

        /// <summary>
        /// Maximum time to wait for the broker logout to complete before quitting the client anyway.
        /// </summary>
        private const int BrokerLogoutWatchdogMs = 12000;

        /// <summary>
        /// Cancelled by LoggedOut; if it fires the broker logout is assumed to
        /// have hung and the client is asked to quit without a tray interaction.
        /// </summary>
        private CancellationTokenSource? brokerLogoutWatchdogCts;
        /// <summary>
        /// Ensures only one exit path publishes <see cref="ClientQuitEvent"/>. Different broker cleanup
        /// paths can each reach the "no session, exit now" decision within the same logout.
        /// </summary>
        private int clientQuitPublished;

        /// <summary>
        /// Stores the dependencies and subscribes two handlers on the UI thread. ShutdownEvent
        /// triggers a forcible Shutdown, which clears pending actions and disconnects even while
        /// sessions are open. SessionEmptiedEvent goes to OnSessionEmptied.
        /// </summary>
        public ServerService(IApplication app, IClientApplicationStartupMode startupMode, IContainerExtension container, IGroupPolicies groupPolicies, IPreference preference, IEventAggregator eventAggregator, IProcessIdentity processIdentity, ILoggerFactory loggerFactory, ISavePasswordService savePasswordService)
        {
            this.app = app;
            this.startupMode = startupMode;
            this.container = container;
            this.groupPolicies = groupPolicies;
            logger = loggerFactory.GetLogger<ServerService>();
            this.preference = preference;
            this.eventAggregator = eventAggregator;
            this.processIdentity = processIdentity;
            this.savePasswordService = savePasswordService;
            eventAggregator.GetEvent<ShutdownEvent>().Subscribe(() =>
            {
                Shutdown(true);
            }, ThreadOption.UIThread);

            // When a remote-app session window is closed, emptying a meaningful session should
            // bring the client window back so the user can launch additional apps (HVD-22923).
            eventAggregator.GetEvent<SessionEmptiedEvent>().Subscribe(OnSessionEmptied, ThreadOption.UIThread);
        }

        /// <summary>
        /// The single active server. Connecting and Connect set it; Shutdown and LoggedOut clear
        /// it. Most request methods act on it and either log or do nothing when it is null.
        /// </summary>
        public IServer Current { get; set; }

        public bool IsBackgroundEnforced { get; set; }

        /// <summary>
        /// The setter ORs the assigned value with IsBackgroundEnforced, so while enforcement is on,
        /// every assignment stores true. Example: with IsBackgroundEnforced true, `IsBackground =
        /// false` still leaves isBackground true. Turning enforcement off does not change the
        /// stored value until the next assignment.
        /// </summary>
        public bool IsBackground
        {
            get => isBackground;
            set => isBackground = IsBackgroundEnforced | value;
        }

        public bool? LaunchAnonymousLoginEnabled { get; set; }

        /// <summary>
        /// Builds a new server object for each saved server URI through CreateServer and drops
        /// entries whose URI is null. The query is lazy, so each enumeration resolves fresh
        /// instances from the container.
        /// </summary>
        private IEnumerable<IServer> CreateAllServers()
        {
            return preference.Servers.Select((s) => CreateServer(s.Uri)).Where(s => s != null);
        }

        /// <summary>
        /// Only the first call does any work. It marks the service ready, merges policy default
        /// servers into preferences, replays one queued request, and removes app associations when
        /// drive or file redirection is turned off.
        /// </summary>
        public void Startup()
        {
            if (isReady) return;

            isReady = true;

            logger.For(nameof(Startup)).Debug("The service is ready to serve.");

            // The policy value is a semicolon-separated list. It is applied only when it is not
            // blank and differs from the stored GlobalDefaultServer, and the stored value is
            // updated first so the same policy is not applied again on the next start.
            var defaultServers = groupPolicies.DefaultServer;

            if (preference.GlobalDefaultServer.Compare(defaultServers) != 0 && !string.IsNullOrWhiteSpace(defaultServers))
            {
                preference.GlobalDefaultServer = defaultServers;
                var servers = defaultServers.Split(";",StringSplitOptions.RemoveEmptyEntries);
                // Entries are saved in reverse order. Example: the policy "a;b" saves b first and
                // a last. Each entry is trimmed, and entries for which BuildHttpsUri returns null
                // are skipped.
                Array.Reverse(servers);
                foreach (var server in servers)
                {
                    var serverUri = server.Trim().BuildHttpsUri();
                    if (serverUri != null)
                    {
                        var serverInfo = preference.LoadServer(serverUri);
                        preference.SaveServer(serverInfo);
                    }
                }
            }

            // Only one queued action runs here, because ProcessPendingAction dequeues a single
            // item. Any further queued requests wait for a later call, such as the one in
            // LoggedOut.
            if (pendingActions.Any())
            {
                ProcessPendingAction();
            }

            // A drive-redirection group policy value, when set, replaces the user preference
            // through `??`. The file-redirection policy counts only when it is explicitly true. If
            // either one applies, every saved server unregisters its app associations without
            // waiting for the work to finish.
            if ((groupPolicies.DisableClientDriveRedirection ?? preference.DisableClientDriveRedirection) || groupPolicies.DisableFileRedirection == true)
            {
                foreach (var server in CreateAllServers())
                {
                    server.UnregisterAppAssociationsAsync();
                }
            }
        }

        /// <summary>
        /// Handles a cancelled launch that may end the client. It acts only while the client is in
        /// the background and has a current server. With no meaningful sessions it arms the
        /// watchdog and disconnects, and LoggedOut then takes its background quit branch. Otherwise
        /// it only hides the client again.
        /// </summary>
        public void Cancelled()
        {
            if (!IsBackground)
            {
                logger.For(nameof(Cancelled)).Info("The client is not in background.");
                return;
            }

            if (Current == null)
            {
                logger.For(nameof(Cancelled)).Warn("The current server is already invalid.");
                return;
            }

            if (!Current.MeaningfulSessions.Any())
            {
                logger.For(nameof(Cancelled)).Info("The client is in background with no sessions. Will quit after logged out.");

                // The watchdog lets the client quit anyway if the broker has not produced
                // LoggedOut within BrokerLogoutWatchdogMs.
                StartBrokerLogoutWatchdog();
                Current.Disconnect(false);
            }
            else
            {
                logger.For(nameof(Cancelled)).Info("The client has meaningful sessions. Will hide client again.");
                eventAggregator.GetEvent<ClientHideEvent>().Publish();
            }
        }

        /// <summary>
        /// Returns true when a quit is under way and false when the server is kept running in the
        /// background. IsBackground is set first on every path, so later ShowClient calls are
        /// suppressed and LoggedOut goes to its quit branch. A forcible call also empties the
        /// queue, so LoggedOut's ProcessPendingAction finds nothing to replay.
        /// </summary>
        public bool Shutdown(bool forcibly)
        {
            IsBackground = true;
            if (forcibly)
            {
                logger.For(nameof(Shutdown)).Info("The client is forcibly shutting down, clear all pending actions...");
                pendingActions.Clear();
            }
            else
            {
                logger.For(nameof(Shutdown)).Info("The client is about to shutdown...");
            }

            // With no server there is no broker logout to wait for, so the quit event is published
            // at once and no watchdog is needed.
            if (Current == null)
            {
                logger.For(nameof(Shutdown)).Info("The client has no connection. Will quit immediately.");
                isShuttingDown = true;
                PublishClientQuitOnce("no connection");
            }
            else if (!Current.MeaningfulSessions.Any() || forcibly)
            {
                if (!forcibly)
                {
                    logger.For(nameof(Shutdown)).Info("The server {uri} has no session. Will quit after logged out.", Current?.Uri);
                }
                else
                {
                    logger.For(nameof(Shutdown)).Info("The server {uri} has sessions. But will quit forcedly after logged out.", Current?.Uri);
                }

                // isShuttingDown is set and the watchdog armed before Disconnect, so an
                // AllSessionsEnded raised by the disconnect does not bring the window back, and
                // the client can still quit if logout never completes. Clearing Current right
                // after also makes the delayed disconnect in AllSessionsEnded skip this server.
                isShuttingDown = true;
                StartBrokerLogoutWatchdog();
                Current.Disconnect(false);
                Current = null;
            }
            else
            {
                logger.For(nameof(Shutdown)).Info("The server {uri} has sessions. Will keep the server running in background.", Current?.Uri);
                // On this path no watchdog is armed and isShuttingDown stays false. The client
                // only keeps running hidden, because IsBackground was already set to true above.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the synchronous variants for every saved server, so each one finishes its cleanup
        /// before the next server is handled.
        /// </summary>
        public void Uninstall()
        {
            foreach (var server in CreateAllServers())
            {
                server.UnregisterAppAssociations();
                server.UninstallShortcuts();
            }
        }

        public IServer CreateServer(Uri uri)
        {
            if (uri == null)
            {
                return null;
            }
            var server = container.Resolve<Server>(
                (typeof(Uri), new Uri(uri.GetLeftPart(UriPartial.Authority)))
            );

            if (lockedUserConnection is (Uri atUri, IParametricPreference savedPreference) &&
                atUri.IsSameHostAndPort(uri))
            {
                server.RememberedLockPreference = savedPreference;
            }

            return server;
        }
                

        /// <summary>
        /// Request connection for a connection request.
        /// </summary>
        /// <param name="connectRequest">An connection request.</param>
        /// <returns>true if the connection can start, false if it is pending for later processing.</returns>
        public bool RequestConnect(IServerAction connectRequest, bool retry = false)
        {
            var server = connectRequest.Server;
            var parametricPreference = connectRequest.ParametricPreference;
            // The lock-user preference is remembered for the rest of the service's life, so later
            // CreateServer calls for the same host and port carry it. Nothing in this class clears
            // it.
            if (parametricPreference?.LockUserName == true)
            {
                lockedUserConnection = (server.Uri, parametricPreference);
            }

            logger.For(nameof(RequestConnect)).Info("Request connection to {server} by {parametricType}", server.Uri, parametricPreference?.ParametricType ?? default(ParametricType));
            // Before Startup the request is only queued, and the false result tells the caller it
            // has not started. Startup later replays the first queued item.
            if (!isReady)
            {
                logger.For(nameof(RequestConnect)).Debug("Enqueue the connection to pending actions due to the service is not ready yet.");
                pendingActions.Enqueue(connectRequest);
                return false;
            }

            // With no current server, the connect runs later on the application dispatcher and the
            // method returns true before anything has been attempted. The entitlement action is
            // handed to the new server right after its Connect call.
            if (Current == null)
            {
                // No existing connection, just connect to it.
                logger.For(nameof(RequestConnect)).Info("No existing connection, request connection directly.");
                app.InvokeAsync(() =>
                {
                    server.Connect(parametricPreference);
                    if (connectRequest.EntitlementAction != null)
                    {
                        server.RequestEntitlementAction(connectRequest.EntitlementAction);
                    }
                });
                return true;
            }

            bool isSecondaryServer = false;
            // Unless the HideSecondaryServer feature is disabled, the current server counts as the
            // same connection when its URI is recorded as the requested server's secondary URI.
            // Connected stores that secondary URI from EffectiveUrl, so a URI mismatch alone does
            // not force a reconnect.
            if (!groupPolicies.IsFeatureDisabled(Features.HideSecondaryServer))
            {
                isSecondaryServer = server.ServerPreference!.IsSecondaryUri(Current.Uri);
            }
           
            
            // A retry, a different non-secondary URI, or a different user all count as a different
            // connection. The request is queued for LoggedOut to replay. The lambda reads Current
            // when the dispatcher runs it, not at this moment.
            if (retry ||
                (Current.Uri != server.Uri && !isSecondaryServer) ||
                !Current.ServerConnection.IsSameUser(connectRequest.ParametricPreference))
            {
                // Different connection, disconnect current first then connect again.
                logger.For(nameof(RequestConnect)).Info("It is different connection, request connection after disconnecting the existing.");
                pendingActions.Enqueue(connectRequest);

                app.InvokeAsync(() =>
                {
                    RequestDisconnect(Current);
                });
                return true;
            }
            else
            {
                // Same connection.
                if (connectRequest.EntitlementAction != null)
                {
                    // With entitlement
                    Current.RequestEntitlementAction(connectRequest.EntitlementAction);
                }
                
                // In the same-connection case the entitlement action has already been passed to
                // Current above, so it stays with the server even when this check or the
                // entitlement check below returns early.
                if (Current.IsLoggedIn == false)
                {
                    // Not logged in.
                    logger.For(nameof(RequestConnect)).Debug("The server {ServerUri} is not logged in.", Current.Uri);
                    ShowClient();
                    return true;
                }

                if (Current.GetEntitlements().Any() == false)
                {
                    // The entitlement set is not ready yet.
                    // Client behaviour will be implemented when server entitlement is received.
                    logger.For(nameof(RequestConnect)).Debug("The entitlements of server {ServerUri} are not received.", Current.Uri);
                    // Returns true even though nothing happens now. EntitlementsUpdated later
                    // publishes the same EntitlementRequestEvent once entitlements arrive.
                    return true;
                }


                // Servers in IsWs1Mode skip this shortcut and publish EntitlementRequestEvent even
                // when no entitlement action was given.
                if (connectRequest.EntitlementAction == null && !server.IsWs1Mode)
                {
                    // No entitlement to connect, just bring the main window to foreground.
                    logger.For(nameof(RequestConnect)).Debug("Current request does not contain entitlement item, bring main window to foreground.");
                    ShowClient();
                    return true;
                }

                logger.For(nameof(RequestConnect)).Debug("ServerService.RequestConnect Publish EntitlementRequestEvent.");
                eventAggregator.GetEvent<EntitlementRequestEvent>().Publish(Current);                
                return true;
            }
        }

        /// <summary>
        /// Replaces Current with a new server object before connecting, so a null URI leaves
        /// Current null. Returns true only when Connect reports true.
        /// </summary>
        public bool Connect(Uri uri)
        {                          
            Current = CreateServer(uri);
            return Current?.Connect() == true;
        }

        /// <summary>
        /// Only publishes the request; the actual disconnect is left to the event's subscribers.
        /// The signOut flag is passed through unchanged.
        /// </summary>
        public void RequestDisconnect(IServer server, bool signOut = false)
        {
            eventAggregator
                .GetEvent<ServerDisconnectRequestEvent>()
                .Publish(new ServerDisconnectRequestEventArgs() { Server = server, SignOut = signOut });
        }

        /// <summary>
        /// Dequeues exactly one action and returns its Invoke result. LoggedOut treats false as
        /// "nothing was replayed", so an action whose Invoke returns false also leads LoggedOut
        /// into its quit or logged-out handling.
        /// </summary>
        public bool ProcessPendingAction()
        {
            if (pendingActions.Any())
            {
                logger.For(nameof(ProcessPendingAction)).Debug("Process pending action now.");
                var action = pendingActions.Dequeue();
                return action.Invoke();
            }
            else
            {
                logger.For(nameof(ProcessPendingAction)).Debug("Process pending action later.");
                // With an empty queue the entitlement request is processed later on the
                // dispatcher. Current is read when that lambda runs, so it acts on whichever
                // server is current then, or on none.
                app.InvokeAsync(()=>
                {
                    Current?.ProcessEntitlementRequest();
                });
                return false;
            }
        }

        /// <summary>
        /// Each queued action's server, when present, is asked to cancel its entitlement actions
        /// before the queue is emptied, so queued launches are not left half-requested on those
        /// servers.
        /// </summary>
        public void CancelPendingActions()
        {

            foreach(var action in pendingActions)
            {
                action.Server?.CancelEntitlementActions();
            }

            pendingActions.Clear();
        }


        /// <summary>
        /// Request entitlement action.
        /// </summary>
        /// <param name="request">An entitlement action.</param>
        public void RequestEntitlementAction(IEntitlementAction request)
        {
            // Without a current server the action is neither queued nor retried; only a warning is
            // logged.
            if (Current != null)
            {
                Current.RequestEntitlementAction(request);
            }
            else
            {
                logger.For(nameof(RequestEntitlementAction)).Warn("Ignore an entitlement action ({action}: {entitlement}) due to the current server is null.", request.GetType().Name, request.Entitlement);
            }
        }

        /// <summary>
        /// Builds a throwaway server object to drive the cleanup and returns false only for a null
        /// URI. IsDeleteServer is set before the asynchronous unregister and uninstall calls start.
        /// The preference and the saved credential are then removed by the normalized URI.
        /// </summary>
        public bool DeleteServer(Uri serverUri)
        {
            var server = CreateServer(serverUri);
            if (server == null) 
            {
                return false;
            }

            server.IsDeleteServer = true;
            server.UnregisterAppAssociationsAsync();
            server.UninstallShortcutsAsync();
            preference.RemoveServer(server.Uri);
            savePasswordService.RemoveSavedCredential(server);
            return true;
        }
        #region Event Handling
        public void AuthenticationRequired(IServer server, IHorizonAuthentication authentication)
        {
            eventAggregator.GetEvent<ServerAuthenticateEvent>().Publish(new ServerAuthenticateEventArgs(server, authentication));
        }

        public void Authenticating(IServer server)
        {
            eventAggregator.GetEvent<ServerAuthenticatingEvent>().Publish(new ServerAuthenticatingEventArgs() { Server = server });
        }

        public void OnFileInstallInfoAllReady(IServer server)
        {
            logger.For(nameof(OnFileInstallInfoAllReady)).Debug("File installation information ready");
            eventAggregator.GetEvent<FileInstallInfoAllReadyEvent>().Publish(new FileInstallInfoAllReadyEventArgs() { Server = server });
        }

        public void OnFileInstallDone(IServer server, IHorizonPluginInfo plugin)
        {
            logger.For(nameof(OnFileInstallDone)).Debug("File installation done");
            eventAggregator.GetEvent<FileInstallDoneEvent>().Publish(new FileInstallDoneEventArgs() { Info = plugin, Server = server });
        }

        public void OnFileInstallAllDone(IServer server)
        {
            logger.For(nameof(OnFileInstallAllDone)).Debug("All file installations done");
            eventAggregator.GetEvent<FileInstallAllDoneEvent>().Publish(new FileInstallAllDoneEventArgs() { Server = server });
        }

        /// <summary>
        /// The process identity is updated before ServerLoggedInEvent is published, so the identity
        /// already reflects the server's state when the event goes out.
        /// </summary>
        public void LoggedIn(IServer server)
        {
            processIdentity.UpdateServerConnection(server);
            eventAggregator.GetEvent<ServerLoggedInEvent>().Publish(server);
        }

        /// <summary>
        /// Publishes the loaded and post-loaded events, and then the same EntitlementRequestEvent
        /// that RequestConnect publishes for a server whose entitlements are ready. This covers
        /// requests that returned early while entitlements were still empty.
        /// </summary>
        public void EntitlementsUpdated(IServer server)
        {
            eventAggregator.GetEvent<EntitlementLoadedEvent>().Publish(server);
            eventAggregator.GetEvent<EntitlementPostLoadedEvent>().Publish(server);
            logger.For(nameof(EntitlementsUpdated)).Debug("ServerService.RequestConnect Publish EntitlementRequestEvent.");
            eventAggregator.GetEvent<EntitlementRequestEvent>().Publish(server);
        }

        public void WarnClientVersionRestricted(IServer server, HorizonError warning)
        {
            eventAggregator.GetEvent<ClientVersionWarningEvent>().Publish(new ClientVersionWarningEventArgs() { Server = server, Title = Resources.WarningMessageTitle_Text, Warning = warning.Message });
        }

        /// <summary>
        /// This is where a server started by RequestConnect's direct Connect path becomes Current.
        /// </summary>
        public void Connecting(IServer server)
        {
            processIdentity.UpdateServerConnection(server);
            Current = server;
            eventAggregator
                .GetEvent<ServerConnectingEvent>()
                .Publish(server);
        }

        /// <summary>
        /// Saves the server's GUID, host name and secondary URI to preferences before publishing
        /// ServerConnectedEvent. The secondary URI is the authority of EffectiveUrl, or null when
        /// EffectiveUrl is missing or BuildHttpsUri rejects it.
        /// </summary>
        public void Connected(IServer server)
        {
            logger.For(nameof(Connected)).Debug("{Server} connected.", server.Uri);
            processIdentity.UpdateServerConnection(server);
            var serverPref = server.ServerPreference!;
            serverPref.Guid = server.Guid;
            serverPref.WorkspaceOneHost = server.WorkspaceOneHostname;
            serverPref.SetSecondaryUri(server.EffectiveUrl?.BuildHttpsUri()?.Authority());
            preference.SaveServer(serverPref);
            eventAggregator.GetEvent<ServerConnectedEvent>().Publish(server);
        }

        public void Unlocking(IServer server)
        {
            eventAggregator.GetEvent<ServerUnlockingEvent>().Publish(server);
        }

        public void LoggingOut(IServer server)
        {
            logger.For(nameof(LoggingOut)).Debug("The server {uri} is logging out.", server.Uri);
            processIdentity.UpdateServerConnection(server);
            eventAggregator.GetEvent<ServerLoggingOutEvent>().Publish(server);
        }

        public void UpdateServerConnection(IServer server)
        {
            logger.For(nameof(UpdateServerConnection)).Debug("Updating connection state for server {uri} without an application event.", server.Uri);
            processIdentity.UpdateServerConnection(server);
        }

        /// <summary>
        /// Opens the logout URL on a thread-pool task and blocks the caller until that task
        /// finishes. A URL that BuildUri cannot parse is ignored without logging.
        /// </summary>
        public void LogoutRequired(IServer server, string logoutUrl)
        {
            logger.For(nameof(LogoutRequired)).Debug("The server {uri} is going to logout from {logoutUrl}.", server.Uri, logoutUrl);
            Task.Run(() =>
            {
                var uri = logoutUrl.BuildUri();
                if (uri == null)
                {
                    return;
                }
                uri.Open(true);
            })?.Wait();
        }

        /// <summary>
        /// Stops the watchdog, clears Current and replays one queued action. If nothing was
        /// replayed, it quits when in the background or when the parametric Once flag is set. It
        /// also quits for unattended, IsWs1Mode, IsWS1Access or enforced-URL cases when no
        /// all-sessions-disconnected behaviour is configured. Otherwise it publishes
        /// ServerLoggedOutEvent.
        /// </summary>
        public void LoggedOut(IServer server)
        {
            logger.For(nameof(LoggedOut)).Info("The server {uri} has been logged out.", server?.Uri);

            // Cancelling makes the pending delay end as cancelled, so its continuation returns
            // without quitting. Setting the field to null also tells AllSessionsEnded that no
            // broker logout is pending any more.
            brokerLogoutWatchdogCts?.Cancel();
            brokerLogoutWatchdogCts?.Dispose();
            brokerLogoutWatchdogCts = null;
            // Cleared before the replay, so a replayed connect request finds no current server.
            Current = null;
            if (!ProcessPendingAction())
            {
                logger.For(nameof(LoggedOut)).Info("There are no pending actions.");
                if (IsBackground || server?.ParametricPreference?.Once == true)
                {
                    logger.For(nameof(LoggedOut)).Info("The client is in background, will quit immediately.");
                    PublishClientQuitOnce("LoggedOut while in background");
                    return;
                }

                if (startupMode.Unattended ||
                    server?.IsWs1Mode == true ||
                    server?.IsWS1Access == true ||
                    !string.IsNullOrWhiteSpace(groupPolicies.EnforcedServerURL))
                {
                    // Quitting here requires that neither the group policy nor the parametric
                    // preference sets AllSessionsDisconnectedBehavior. If either one does, the
                    // method falls through to ServerLoggedOutEvent.
                    if (!groupPolicies.AllSessionsDisconnectedBehavior.HasValue && server?.ParametricPreference?.AllSessionsDisconnectedBehavior == null)
                    {
                        // The server is locked, quit the client immediately.
                        logger.For(nameof(LoggedOut)).Info("The server {url} is locked, will quit immediately.", server?.Uri);
                        PublishClientQuitOnce("LoggedOut for locked server");
                        return;
                    }
                }

                eventAggregator.GetEvent<ServerLoggedOutEvent>().Publish(server);
            }
        }

        /// <summary>
        /// Starts a one-shot watchdog that quits the client if the broker has not produced
        /// LoggedOut soon after Disconnect was issued.
        /// </summary>
        private void StartBrokerLogoutWatchdog()
        {
            brokerLogoutWatchdogCts?.Cancel();
            brokerLogoutWatchdogCts?.Dispose();

            // The token is captured in a local before the field is replaced, so an older delay
            // still sees its own cancelled token even after a later call has installed a new
            // source.
            var watchdogCts = new CancellationTokenSource();
            brokerLogoutWatchdogCts = watchdogCts;
            var watchdogToken = watchdogCts.Token;

            Task.Delay(BrokerLogoutWatchdogMs, watchdogToken).ContinueWith(t =>
            {
                if (t.IsCanceled)
                {
                    return;
                }

                try
                {
                    logger.For(nameof(StartBrokerLogoutWatchdog))
                        .Warn("Broker DoLogout did not complete within {Time}ms; quitting anyway.", BrokerLogoutWatchdogMs);

                    PublishClientQuitOnce("broker-logout watchdog");
                }
                catch (Exception ex)
                {
                    logger.For(nameof(StartBrokerLogoutWatchdog)).Error("Broker-logout watchdog publish failed: {Error}", ex.ToString());
                }
            }, TaskScheduler.Default);
        }

        /// <summary>
        /// Interlocked.Exchange stores 1 and returns the previous value in one atomic step, so only
        /// the first caller sees 0 and publishes. This holds across the thread-pool watchdog and
        /// the UI thread. The flag is never reset, so later calls only log at debug level.
        /// </summary>
        private void PublishClientQuitOnce(string reason)
        {
            if (Interlocked.Exchange(ref clientQuitPublished, 1) == 0)
            {
                logger.For(nameof(PublishClientQuitOnce)).Info("Publishing ClientQuitEvent ({Reason}).", reason);
                eventAggregator.GetEvent<ClientQuitEvent>().Publish();
            }
            else
            {
                logger.For(nameof(PublishClientQuitOnce)).Debug("ClientQuitEvent already published; suppressing duplicate ({Reason}).", reason);
            }
        }

        /// <summary>
        /// ConnectSession passes a null error, in which case the event's ErrorMessage is null.
        /// </summary>
        public void LaunchFailed(IServer server, HorizonError error)
        {
            logger.For(nameof(LaunchFailed)).Error($"Launch failed: {error}");
            eventAggregator.GetEvent<LaunchFailedEvent>().Publish(new LaunchFailedEventArgs() { ErrorMessage = error?.Message, Server = server });
        }

        public void PrelaunchFailed(IServer server, HorizonError error)
        {
            logger.For(nameof(PrelaunchFailed)).Error("Pre-launch failed: {Error}", error);
            eventAggregator.GetEvent<PrelaunchFailedEvent>().Publish(new PrelaunchFailedEventArgs() { ErrorMessage = error?.Message, Server = server });
        }

        /// <summary>
        /// The confirmation is queued before the disconnect, so it is shown when LoggedOut replays
        /// it, after the server has logged out. CodeMonitorError, UnsupportedVersionError,
        /// SmartCardRemovedConfirm, NetworkValidationFailed and the second branch of ServerTimedOut
        /// follow the same pattern.
        /// </summary>
        public void NotInComplianceError(IServer server, HorizonError error)
        {
            logger.For(nameof(NotInComplianceError)).Debug($"Compliance check error: {error}");
            pendingActions.Enqueue(new ServerNotInComplianceConfirm(server, error?.Message,eventAggregator));
            server.Disconnect(false);
        }

        public void EntitlementLaunching(IServer server, IHorizonEntitlement entitlement)
        {
            eventAggregator.GetEvent<SessionLaunchingEvent>().Publish(new SessionLaunchingEventArgs() { Server = server, Entitlement = entitlement });
        }

        public void BrowseEntitlement(IServer server, IHorizonEntitlement entitlement)
        {
            eventAggregator.GetEvent<EntitlementBrowseEvent>().Publish(new EntitlementBrowseEventArgs() { Server = server, Entitlement = entitlement.Name });
        }

        public void ConnectionFailed(IServer server, HorizonError error)
        {
            logger.For(nameof(ConnectionFailed)).Error($"Connection failed: {error}");
            eventAggregator.GetEvent<ServerConnetionFailedEvent>().Publish(new ConnectionFailedEventArgs() { Server = server, Error = error?.Message });
        }

        /// <summary>
        /// ShowClient runs before the failure event but does nothing while the client is in the
        /// background; the failure event is published either way.
        /// </summary>
        public void AuthenticationFailed(IServer server, HorizonError error)
        {
            logger.For(nameof(AuthenticationFailed)).Error("Authehtication failed: " + error.Message);
            ShowClient();
            eventAggregator.GetEvent<ServerAuthenticationFailedEvent>().Publish(new ServerAuthenticationFailedEventArgs() { Server = server, Error = error?.Message });
        }

        public void GeneralError(IServer server, HorizonError error)
        {
            logger.For(nameof(GeneralError)).Error($"General error: {error}");
            eventAggregator.GetEvent<ServerGeneralErrorEvent>().Publish(new ServerGeneralErrorEventArgs { Server = server, Kind = ErrorTypes.NotSpecified, Message = error?.Message });
        }

        public void CodeMonitorError(IServer server, HorizonError error)
        {
            logger.For(nameof(CodeMonitorError)).Error($"Code Monitor error: {error}");
            pendingActions.Enqueue(new CodeMonitorErrorConfirm(server, eventAggregator, error.Message));
            server.Disconnect(false);
        }

        /// <summary>
        /// When a forever session exists and the login is not anonymous, the broker stays
        /// connected. Non-forever sessions are disconnected, the process identity is stopped, and
        /// the timeout confirmation runs at once. The flag set here makes AllSessionsEnded
        /// disconnect the server later. Otherwise the confirmation is queued and the server
        /// disconnected.
        /// </summary>
        public void ServerTimedOut(IServer server, HorizonError warning)
        {
            logger.For(nameof(ServerTimedOut)).Info("The server {uri} has timed out.", server.Uri);

            if (server.HasMeaningfulForeverSession && !server.IsAnonymousAuthenticated)
            {
                logger.For(nameof(ServerTimedOut)).Debug("The server has meaningful forever session and is not logged in with anonymous authentication.");
                server.BrokerSessionTimedOutWithForeverSessionExisting = true;
                foreach (var _session in server.Sessions)
                {
                    if (_session.IsForeverSession == false)
                    {
                        _session.Disconnect();
                    }
                }

                processIdentity?.Stop();

                var timeoutConfirm = new BrokerSessionTimeoutConfirm(server, eventAggregator, warning.Message);
                timeoutConfirm.Invoke();
            }
            else
            {
                pendingActions.Enqueue(new BrokerSessionTimeoutConfirm(server, eventAggregator, warning.Message));
                server.Disconnect(false);
            }

        }

        /// <summary>
        /// A session ID the server already knows is ignored, so repeated ready notifications do not
        /// create a second session. New sessions come from a factory delegate resolved from the
        /// container.
        /// </summary>
        public void SessionReadyToConnect(IServer server, IHorizonSession horizonSession)
        {
            if (server.LookupSession(horizonSession.Id) != null)
            {
                return;
            }
            var session = container.Resolve<Func<IServer, IHorizonSession, ISession>>().Invoke(server, horizonSession);
            ConnectSession(server, session);
        }

        /// <summary>
        /// On success the server is told about the new session. On failure during prelaunch only an
        /// error is logged, and any other failure becomes LaunchFailed with a null error.
        /// </summary>
        private void ConnectSession(IServer server, ISession session)
        {
            if (session.Connect(preference))
            {
                server.OnSessionCreated(session);
            }
            else
            {
                if (session.InPrelaunchMode)
                {
                    logger.For(nameof(ConnectSession))
                        .Error("Session created with error during PreLaunch for {SessionId}.", session.Id);
                }
                else
                {
                    LaunchFailed(server, null);
                }
            }
        }

        /// <summary>
        /// HideClientAfterLaunchSession forces background mode, and any background state hides the
        /// window. ShowEntitlementsEvent is published in every case.
        /// </summary>
        public void SessionConnected(IServer server)
        {
            if (server.HideClientAfterLaunchSession)
            {
                logger.For(nameof(SessionConnected)).Info("Hide client after launch session.");
                IsBackground = true;
            }
            
            if(IsBackground)
            {
                logger.For(nameof(SessionConnected)).Info("Hide client due to it is in background.");
                eventAggregator.GetEvent<ClientHideEvent>().Publish();
            }
            
            logger.For(nameof(SessionConnected)).Trace("Publish ShowEntitlementsEvent.");
            eventAggregator.GetEvent<ShowEntitlementsEvent>().Publish(server);
        }

        /// <summary>
        /// A server that timed out while keeping a forever session is disconnected first. Then
        /// nothing else happens while shutting down or while a broker logout is pending. In
        /// interactive mode the configured behaviour decides whether to show the client; otherwise,
        /// or when behaviour is Quit, a background client is disconnected after a delay.
        /// </summary>
        public void AllSessionsEnded(IServer server, HorizonSessionDisconnectReason.Code disconnectReason = HorizonSessionDisconnectReason.Code.None)
        {
            if (server.BrokerSessionTimedOutWithForeverSessionExisting)
            {
                server.Disconnect(false);
            }

            // If the client is shutting down, do not pull the window back in response to sessions
            // disconnecting for whatever reason. The graceful shutdown is already driving toward exit.
            if (isShuttingDown)
            {
                logger.For(nameof(AllSessionsEnded)).Info("All sessions ended while the client is shutting down; skipping show client.");
                return;
            }

            // A broker logout is already pending. Showing the client here would cancel the quit.
            if (brokerLogoutWatchdogCts != null)
            {
                logger.For(nameof(AllSessionsEnded)).Info("A broker logout is already pending; skipping show client on all sessions ended.");
                return;
            }

            // Non-interactive and unattended starts, IsWs1Mode servers, and a DesktopName policy
            // all skip this block and go straight to the background check below.
            if (!startupMode.NonInteractive && !startupMode.Unattended && !server.IsWs1Mode && string.IsNullOrEmpty(groupPolicies.DesktopName))
            {
                // The group policy value takes precedence over the parametric preference. Logoff
                // shows the client and disconnects, Keep only shows the client, and Quit sets
                // background mode and falls through to the delayed disconnect.
                AllSessionsDisconnectedBehavior? behavior = groupPolicies.AllSessionsDisconnectedBehavior ?? server?.ParametricPreference?.AllSessionsDisconnectedBehavior;
                if (behavior != null)
                {
                    logger.For(nameof(AllSessionsEnded)).Debug("All sessions are disconnected, client behaves per allSessionsDisconnectedBehavior setting:{setting}.", behavior.ToString());
                    if (behavior == AllSessionsDisconnectedBehavior.Logoff)
                    {
                        IsBackground = false;
                        ShowClient();
                        server.Disconnect(false);
                        return;
                    }
                    else if (behavior == AllSessionsDisconnectedBehavior.Keep)
                    {
                        IsBackground = false;
                        ShowClient();
                        return;
                    }
                    else if (behavior == AllSessionsDisconnectedBehavior.Quit)
                    {
                        IsBackground = true;
                    }
                }
                else if (disconnectReason == HorizonSessionDisconnectReason.Code.RDPDisconnectedBecauseStolen)
                {
                    // All sessions were stolen. Showing the client here would pull the window back. Skip it.
                    logger.For(nameof(AllSessionsEnded)).Info("All sessions were stolen; skipping show client so the client can log off and exit.");
                }
                else if (IsBackground)
                {
                    // The client is in background; keep it hidden so it can quit silently.
                    logger.For(nameof(AllSessionsEnded)).Info("All sessions disconnected while the client is in background and no allSessionsDisconnectedBehavior is configured; keeping the client hidden so it can quit silently.");
                }
                else
                {
                    logger.For(nameof(AllSessionsEnded)).Info("All sessions are disconnected, no allSessionsDisconnectedBehavior configured, showing client.");
                    IsBackground = false;
                    ShowClient();
                    return;
                }
            }

            // A background client disconnects a two-second delay later, unless the server is
            // resuming from wake-up. Stolen sessions and an unconfigured background state without
            // a behaviour also reach this point.
            if (IsBackground)
            {
                if(server.IsResumingFromWakeUpUnderProgress)
                {
                    logger.For(nameof(AllSessionsEnded)).Info("Resuming from wake up is under progress, do not disconnect.");
                    return;
                }
                Task.Delay(2000).ContinueWith((Task task, object args) =>
                {
                    app.Invoke(() =>
                    {
                        // Checked on the UI thread after the delay. If Shutdown, LoggedOut or a
                        // new connection changed Current in the meantime, nothing is disconnected.
                        if (server == Current)
                        {
                            // Ensure the watchdog is armed before Disconnect, so the client
                            // can still quit if the broker logout hangs.
                            StartBrokerLogoutWatchdog();
                            Current?.Disconnect(false);
                        }
                    });
                }, TaskContinuationOptions.OnlyOnRanToCompletion);
            }
        }

        /// <summary>
        /// Client-level session-emptied hook (HVD-22923). For a remote-app client whose main window was
        /// previously hidden, emptying a meaningful session means the user has closed the remote app and
        /// should be brought back to the main window so they can launch additional apps.
        /// </summary>
        /// <param name="session">The session which has just been emptied.</param>
        private void OnSessionEmptied(ISession session)
        {
            var server = session?.Server;
            if (server == null)
            {
                return;
            }

            // During shutdown the window must not be resurrected.
            if (isShuttingDown)
            {
                return;
            }

            // Only foreground-bring-up for the last meaningful (non-forever) session.
            if (session.IsForeverSession)
            {
                return;
            }

            // Any other meaningful session with a different ID keeps the window hidden; only the
            // last meaningful session brings it back.
            if (server.MeaningfulSessions.Any(s => s.Id != session.Id))
            {
                return;
            }

            // Skip for non-interactive / unattended / WS1 launches where the client stays hidden by design.
            if (!startupMode.NonInteractive && !startupMode.Unattended && !server.IsWs1Mode)
            {
                logger.For(nameof(OnSessionEmptied)).Info("A remote application session was emptied and no meaningful sessions remain, showing client.");
                // IsBackground is cleared first because ShowClient ignores requests while in the
                // background.
                IsBackground = false;
                ShowClient();
            }
        }

        /// <summary>
        /// The LaunchItemNotFound exit code travels with the event to its subscribers.
        /// </summary>
        public void NotEntitledError(IServer server, string error)
        {
            logger.For(nameof(NotEntitledError)).Error("BrokerErrorNotEntitled: " + error);
            eventAggregator.GetEvent<ServerGeneralErrorEvent>().Publish(new ServerGeneralErrorEventArgs
            {
                Server = server,
                Kind = ErrorTypes.NotEntitled,
                Message = error,
                ExitCode = ExitCode.LaunchItemNotFound
            });
        }

        public void UnsupportedVersionError(IServer server, string error)
        {
            logger.For(nameof(UnsupportedVersionError)).Error("UnsupportedVersionError: " + error);
            pendingActions.Enqueue(new BrokerUnsupportedVersionErrorAlert(server, eventAggregator, error));
            server?.Disconnect(false);
        }

        /// <summary>
        /// Unlike the other broker errors here, a kill-session error is published as a warning
        /// event, not an error event.
        /// </summary>
        public void KillSessionError(IServer server, string error)
        {
            logger.For(nameof(KillSessionError)).Error("BrokerErrorKillSession: " + error);
            eventAggregator.GetEvent<ServerGeneralWarningEvent>().Publish(new ServerGeneralWarningEventArgs()
            {
                Server = server,
                Kind = ErrorTypes.KillSession,
                Message = error
            });
        }

        public void ConfigurationError(IServer server, string error)
        {
            logger.For(nameof(ConfigurationError)).Error("BrokerErrorConfiguration: " + error);
            eventAggregator.GetEvent<ServerGeneralErrorEvent>().Publish(new ServerGeneralErrorEventArgs
            {
                Server = server,
                Kind = ErrorTypes.Configuration,
                Message = error
            });
        }

        public void NotAuthenticatedError(IServer server, string error)
        {
            logger.For(nameof(NotAuthenticatedError)).Error("BrokerErrorNotAuthenticated: " + error);
            eventAggregator.GetEvent<ServerGeneralErrorEvent>().Publish(new ServerGeneralErrorEventArgs
            {
                Server = server,
                Kind = ErrorTypes.NotAuthenticated,
                Message = error
            });
        }

        public void Warning(IServer server, HorizonError message)
        {
            logger.For(nameof(Warning)).Error("{Warning}", message);
            eventAggregator.GetEvent<ServerGeneralWarningEvent>().Publish(new ServerGeneralWarningEventArgs() { Server = server, Kind = ErrorTypes.NotSpecified, Message = message.Message });
        }

        public void IdleTimeoutWarning(IServer server)
        {
            eventAggregator.GetEvent<IdleTimeoutWarningEvent>().Publish(new IdleTimeoutWarningEventArgs() { Server = server });
        }

        public void IdleTimeout(IServer server)
        {
            eventAggregator.GetEvent<IdleTimeoutEvent>().Publish(server);
        }

        public void TunnelNetwworkInterrupted(IServer server, HorizonError error)
        {
            logger.For(nameof(TunnelNetwworkInterrupted)).Error($"Encountered tunnel error: {error}");

            // The session list is copied before the loop, so disconnects that change
            // server.Sessions do not disturb the enumeration.
            foreach (var session in server.Sessions.ToList())
            {
                session.Disconnect();
            }

            // A launch in progress is reported as a failed launch.
            if (server.HasPendingLaunch)
            {
                LaunchFailed(server, error);
                return;
            }

            eventAggregator.GetEvent<ServerGeneralErrorEvent>().Publish(new ServerGeneralErrorEventArgs()
            {
                Server = server,
                Kind = ErrorTypes.Tunnel,
                Message = error.Message,
                ExitCode = ExitCode.Timeout
            });
        }

        /// <summary>
        /// Always disconnects every session from a copied list and reports the TunnelFailure exit
        /// code, whether or not a launch is pending.
        /// </summary>
        public void TunnelSocketError(IServer server, HorizonError error)
        {
            logger.For(nameof(TunnelSocketError)).Error($"Encountered tunnel error: {error}");
            server.Sessions.ToList().ForEach(session =>
            {
                session.Disconnect();
            });
            eventAggregator.GetEvent<ServerGeneralErrorEvent>().Publish(new ServerGeneralErrorEventArgs()
            {
                Server = server,
                Kind = ErrorTypes.Tunnel,
                Message = error.Message,
                ExitCode = ExitCode.TunnelFailure
            });
        }

        /// <summary>
        /// Unlike the other two tunnel handlers, this one disconnects no sessions itself; it only
        /// publishes the tunnel error with the Timeout exit code.
        /// </summary>
        public void TunnelDisconnectAndLogOff(IServer server, HorizonError error)
        {
            logger.For(nameof(TunnelDisconnectAndLogOff)).Error($"Encountered tunnel error: {error}");
            eventAggregator.GetEvent<ServerGeneralErrorEvent>().Publish(new ServerGeneralErrorEventArgs()
            {
                Server = server,
                Kind = ErrorTypes.Tunnel,
                Message = error.Message,
                ExitCode = ExitCode.Timeout
            });
        }

        /// <summary>
        /// Cancelled runs before the event is published, so a background client with no meaningful
        /// sessions has already armed the watchdog and started disconnecting when subscribers see
        /// the cancellation.
        /// </summary>
        public void EntitlementLaunchCancelled(IServer server, bool canExitClient = true)
        {
            if (canExitClient)
            {
                Cancelled();
            }

            eventAggregator.GetEvent<EntitlementLaunchCancelledEvent>().Publish(server);

        }

        public void EntitlementLaunchRetrying(IServer server, string id, uint retryTimeoutSeconds)
        {
            eventAggregator.GetEvent<EntitlementLaunchRetryEvent>().Publish(new EntitlementLaunchRetryEventArgs
            {
                Server = server,
                EntitlementId = id,
                RetryTimeoutSeconds = retryTimeoutSeconds
            });
        }

        /// <summary>
        /// Returns true only when a handoff URL was opened. The host name is copied into the server
        /// preference first, even on the early false returns, but it is saved only after a
        /// successful open. A provided SAMLart, an empty host name or a host that BuildHttpsUri
        /// rejects all return false without opening anything.
        /// </summary>
        public bool Handoff(IServer server, IParametricPreference parametricPreference)
        {
            server.ServerPreference!.WorkspaceOneHost = server.WorkspaceOneHostname;
            if (string.IsNullOrEmpty(server.WorkspaceOneHostname))
            {
                logger.For(nameof(Handoff)).Info("The server is not in Workspace One mode.");
                return false;
            }

            if (parametricPreference?.SAMLart != null)
            {
                logger.For(nameof(Handoff)).Info("A SAML is provided for Workspace One: {WorkspaceOne}.", server.WorkspaceOneHostname);
                return false;
            }

            var builder = server.WorkspaceOneHostname.BuildHttpsUri();
            if (builder == null)
            {
                logger.For(nameof(Handoff)).Error("Invalid Workspace One hostname: {WorkspaceOne}", server.WorkspaceOneHostname);
                return false;
            }
            
            try
            {
                var uriBuilder = new UriBuilder(builder);
                // Without an Entitlement the bare host URI is opened with no path or query.
                if (!string.IsNullOrEmpty(parametricPreference?.Entitlement))
                {
                    uriBuilder.AppendPath($"SAAS/API/1.0/GET/apps/launch/sp-init/{parametricPreference.Entitlement}");

                    // spID and launchMinimized come from the server's own ParametricPreference,
                    // while the entitlement, file paths, command line and url come from the
                    // argument. Values that are already escaped with Uri.EscapeDataString are
                    // encoded again by AddQueryString. Example: a space becomes %20 and then
                    // %2520.
                    var queryString = QueryHelpers.AddQueryString("", "spURL", server.Uri.Authority);
                    queryString = QueryHelpers.AddQueryString(queryString, "spID", server.ParametricPreference?.SPID ?? "");
                    if (parametricPreference?.FilePaths != null && parametricPreference.FilePaths.Any())
                    {
                        // The file paths is URL encoded and merged by a comma.
                        queryString = QueryHelpers.AddQueryString(queryString, "filePath", string.Join(",", parametricPreference.FilePaths.Select(f => Uri.EscapeDataString(f))));
                    }
                    if (parametricPreference?.AppCmdLine != null)
                    {
                        // Entitlement command line is URL encoded.
                        queryString = QueryHelpers.AddQueryString(queryString, "args", Uri.EscapeDataString(parametricPreference.AppCmdLine));
                    }
                    if (startupMode.Unattended)
                    {
                        queryString = QueryHelpers.AddQueryString(queryString, "unattended", "true");
                    }
                    if (server.ParametricPreference?.LaunchMinimized == true)
                    {
                        queryString = QueryHelpers.AddQueryString(queryString, "launchMinimized", "true");
                    }
                    if (parametricPreference?.Url != null)
                    {
                        queryString = QueryHelpers.AddQueryString(queryString, "url", Uri.EscapeDataString(parametricPreference.Url));
                    }
                    uriBuilder.Query = queryString;
                }

                logger.For(nameof(Handoff)).Info("Handing off to {WorkspaceOne}", uriBuilder.Uri);
                // After the URL is opened, the stored host name is cleared and saved, so the next
                // connection to this server does not hand off again. A client that is not logged
                // in then shuts down forcibly.
                uriBuilder.Uri.Open(true);
                server.ServerPreference.WorkspaceOneHost = "";
                preference.SaveServer(server.ServerPreference);
                if (server.IsLoggedIn)
                {
                    logger.For(nameof(Handoff)).Info("Will not quit client as server is logged in.");
                }
                else
                {
                    Shutdown(true);
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.For(nameof(Handoff)).Exception(ex, "Failed to handoff for Workspace One mode.");        
            }
            return false;
        }

        /// <summary>
        /// Without an IDPUrl it delegates to the server's InitiateSamlUnlock, and both log branches
        /// lead to the same call. With an IDPUrl it builds an sp-init unlock URL carrying the
        /// session GUID and the plain-text ticket, wraps it as the dest of a forced-login URL on
        /// the same host, and opens that URL.
        /// </summary>
        public bool TrueSSOUnlock(IServer server, string name, string session, System.Security.SecureString ticket)
        {
            var param = server.ParametricPreference;
            if (string.IsNullOrEmpty(param?.IDPUrl))
            {
                if (!string.IsNullOrEmpty(server.WorkspaceOneHostname))
                {
                    logger.For(nameof(TrueSSOUnlock)).Info("SP-initiated SAML detected via WorkspaceOneHostname; calling InitiateSamlUnlock");
                }
                else
                {
                    logger.For(nameof(TrueSSOUnlock)).Info("AuthnRequest TrueSSO Unlock detected; calling InitiateSamlUnlock");
                }
                return server.InitiateSamlUnlock(session, ticket);
            }
            
            try
            {
                // Setting Path replaces any path already present in IDPUrl; only its scheme, host
                // and port are kept.
                var innerUriBuilder = new UriBuilder(param.IDPUrl)
                {
                    Path = $"/SAAS/API/1.0/GET/apps/launch/sp-init/{name}"
                };
                innerUriBuilder.Query = QueryHelpers.AddQueryString("", new Dictionary<string, string>
                {
                    { "spID", server.ParametricPreference?.SPID ?? "" },
                    { "action", "unlock" },
                    { "sessionGUID", session },
                    { "ticket", ticket.ToPlainString() }
                });

                var uriBuilder = new UriBuilder(param.IDPUrl)
                {
                    Path = "/SAAS/auth/login",
                    Query = QueryHelpers.AddQueryString("", new Dictionary<string, string>
                    {
                        { "forceNewAuthentication", "true" },
                        { "dest", innerUriBuilder.Uri.ToString() }
                    })
                };

                // Logging only up to the path keeps the query, which holds the ticket, out of the
                // log.
                logger.For(nameof(TrueSSOUnlock)).Info("Handing off to {WorkspaceOne} to unlock {Session}", uriBuilder.Uri.GetLeftPart(UriPartial.Path), session);
                uriBuilder.Uri.Open(false);
                return true;
            }
            catch (Exception ex)
            {
                logger.For(nameof(TrueSSOUnlock)).Exception(ex, "Failed to handoff to Workspace One for unlocking.");
            }
            return false;
        }

        /// <summary>
        /// Switches to the last desktop session in the order of Current.Sessions, ignoring
        /// collaboration sessions. Nothing happens if there is no such session or no current
        /// server.
        /// </summary>
        public void GrabLastLaunchedDesktop()
        {
            Current?.Sessions
                ?.Where(s=> s.IsDesktop && !s.IsCollaboration)
                ?.LastOrDefault()
                ?.SwitchTo();
        }


        /// <summary>
        /// Callers that must show the window while in the background, such as AllSessionsEnded and
        /// OnSessionEmptied, set IsBackground to false before calling.
        /// </summary>
        public void ShowClient()
        {
            // A session disconnect can race with the background shutdown transition and request the client
            // window back. If the client has already been hidden, honor that and do not bring it up again.
            if (IsBackground)
            {
                logger.For(nameof(ShowClient)).Debug("The client is in background; suppressing show client request.");
                return;
            }
            eventAggregator.GetEvent<ClientShowEvent>().Publish();
        }

        public void GetAuthStatusDone(IServer server)
        {
            eventAggregator.GetEvent<GetAuthStatusDoneEvent>().Publish(server);
        }

        /// <summary>
        /// Like the other confirm handlers, it queues the confirmation for LoggedOut to replay and
        /// then disconnects, here using Disconnect's default argument.
        /// </summary>
        public void SmartCardRemovedConfirm(IServer server)
        {
            pendingActions.Enqueue(new SmartCardRemovedConfirm(server,eventAggregator));
            server.Disconnect();
        }

        public void NetworkValidationFailed(IServer server, HorizonError error)
        {
            pendingActions.Enqueue(new NetworkValidationFailedConfirm(server, eventAggregator, error.Message));
            server.Disconnect(false);
        }
        #endregion

    }
}
