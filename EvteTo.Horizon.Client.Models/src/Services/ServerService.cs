/*
 * Coordinates the client's server connections and turns callbacks from IServer objects into Prism
 * events published through the event aggregator. Resolve keeps one IServer per URI authority, and
 * Current holds the server being connected. Connection requests that arrive before Startup, or
 * while a different server or user is connected, wait in pendingActions. Error paths that must
 * disconnect first queue a confirm action and then call Disconnect. LoggedOut clears Current and
 * replays the oldest queued action through ProcessPendingAction. The IsBackground flag decides
 * whether logout or the end of all sessions quits the client, hides it or shows it again.
 */
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.Models.Requests;

namespace EvteTo.Horizon.Client.Models.Services
{
    /// <summary>
    /// Holds the connection state shared by every member: Current, the background flag, the ready
    /// flag, the pending-action queue and the server cache.
    /// </summary>
    public class ServerService : IServerService
    {
        private readonly IApplication app;
        private readonly IEventAggregator eventAggregator;
        private readonly IStringLocalizer localizer;
        private readonly ILogger logger;
        private readonly IGroupPolicies groupPolicies;
        private readonly IPreference preference;
        private readonly IProcessIdentity processIdentity;
        private readonly IServerFactory serverFactory;

        public ServerService(
            IApplication app,
            IEventAggregator eventAggregator,
            IServerFactory serverFactory,
            IProcessIdentity processIdentity,
            IStringLocalizer localizer)
        {
            this.app = app;
            // The logger, policies and preferences all come from the application object, so only
            // the services that are not reachable through it are injected.
            logger = app.GetLogger<ServerService>();
            groupPolicies = app.Policies;
            preference = app.Preference;
            this.eventAggregator = eventAggregator;
            this.serverFactory = serverFactory;
            this.processIdentity = processIdentity;
            this.localizer = localizer;
            // A ShutdownEvent always leads to a forced shutdown on the UI thread, which drops
            // queued requests and disconnects even when sessions are still running.
            eventAggregator.GetEvent<ShutdownEvent>().Subscribe(() =>
            {
                Shutdown(true);
            }, ThreadOption.UIThread);
        }

        // The server connected by the client.
        public IServer Current { get; set; }

        /// <summary>
        /// While this is true, IsBackground cannot be set back to false.
        /// </summary>
        public bool IsBackgroundEnforced { get; set; } = false;

        public bool IsBackground
        {
            get { return isBackground; }
            // The setter ORs in IsBackgroundEnforced: with the enforced flag true, assigning false
            // still stores true; with it false, the assigned value is stored as given.
            set { isBackground = IsBackgroundEnforced || value; }
        }

        /// <summary>
        /// Maps each saved server preference to its cached IServer through Resolve, keeping the
        /// order of preference.Servers; a preference whose Uri is null adds a null entry.
        /// </summary>
        public IList<IServer> GetAll()
        {
            var servers = new List<IServer>();
            foreach (var serverPreference in preference.Servers)
            {
                var server = Resolve(serverPreference.Uri);
                servers.Add(server);
            }
            return servers;
        }

        public void Startup()
        {
            // Startup runs its body only once; later calls return at once because isReady stays
            // true.
            if (isReady)
            {
                return;
            }
            isReady = true;
            logger.For().Debug("The service is ready to serve.");
            var defaultServer = groupPolicies.DefaultServer;
            // The policy default server is imported only when it is not blank and Compare reports
            // that it differs from the stored global default, so an unchanged policy value is not
            // re-saved on each start.
            if (preference.GlobalDefaultServer.Compare(defaultServer) != 0
                && !string.IsNullOrWhiteSpace(defaultServer))
            {
                preference.GlobalDefaultServer = defaultServer;
                // The policy value may list several servers separated by ';'; empty entries are
                // dropped, and the list is reversed so the servers are saved last to first, e.g.
                // "a;b;c" saves c, then b, then a.
                var servers = defaultServer.Split(';', StringSplitOptions.RemoveEmptyEntries);
                Array.Reverse(servers);
                foreach (var server in servers)
                {
                    // Each entry is trimmed and built into an https URI; entries that give no URI
                    // are skipped without error.
                    var uri = server.Trim().BuildHttpsUri();
                    if (uri is not null)
                    {
                        var serverPref = preference.LoadServer(uri);
                        preference.SaveServer(serverPref);
                    }
                }
            }
            // With nothing queued, ServerLoggedOutEvent is published with a null server to report
            // the idle state; otherwise the oldest request queued before Startup is replayed now
            // that isReady is true.
            if (!pendingActions.Any())
            {
                eventAggregator.GetEvent<ServerLoggedOutEvent>().Publish(null);
            }
            else
            {
                ProcessPendingAction();
            }

            // A policy value that is null counts as not disabled. When either policy is on, app
            // associations are removed for every saved server; the async calls are started but not
            // awaited.
            if ((groupPolicies.DisableSharing ?? false)
                || (groupPolicies.DisableFileRedirection ?? false))
            {
                var servers = GetAll();
                foreach (var s in servers)
                {
                    s?.UnregisterAppAssociationsAsync();
                }
            }
        }

        /// <summary>
        /// Cancelled acts only in background mode. With a current server that has no meaningful
        /// sessions it disconnects, and LoggedOut then quits because IsBackground is still true;
        /// with sessions left it hides the client again.
        /// </summary>
        public void Cancelled()
        {
            if (!IsBackground)
            {
                logger.For().Info("The client is not in background.");
                return;
            }
            if (Current is null)
            {
                logger.For().Warn("The current server is already invalid.");
                return;
            }
            if (!Current.MeaningfulSessions.Any())
            {
                logger.For().Info("The client is in background with no sessions. Will quit after logged out.");
                Current.Disconnect();
                return;
            }
            logger.For().Info("The client has meaningful sessions. Will hide client again.");
            eventAggregator.GetEvent<ClientHideEvent>().Publish();
        }

        public bool Shutdown(bool forcibly)
        {
            // Background mode is set first so that the LoggedOut that follows a disconnect quits
            // the client rather than showing the logged-out screen.
            IsBackground = true;
            if (forcibly)
            {
                logger.For().Info("The client is forcibly shutting down, clear all pending actions...");
                // Clearing the queue matters: LoggedOut replays a pending action in place of
                // quitting, so a queued connect would otherwise keep the client alive.
                pendingActions.Clear();
            }
            else
            {
                logger.For().Info("The client is about to shutdown...");
            }
            // The return value is true when a quit or a disconnect was started and false only when
            // a non-forced shutdown finds sessions and leaves the server running in background.
            if (Current is null)
            {
                logger.For().Info("The client has no connection. Will quit immediately.");
                eventAggregator.GetEvent<ClientQuitEvent>().Publish();
            }
            else if (!Current.MeaningfulSessions.Any())
            {
                logger.For().Info("The server {uri} has no session. Will quit after logged out.", Current?.Uri);
                Current.Disconnect();
            }
            else if (forcibly)
            {
                logger.For().Info("The server {uri} has sessions. But will quit forcedly after logged out.", Current?.Uri);
                Current.Disconnect();
            }
            else
            {
                logger.For().Info("The server {uri} has sessions. Will keep the server running in background.", Current?.Uri);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs synchronously over every saved server, removing its app associations and its
        /// shortcuts.
        /// </summary>
        public void Uninstall()
        {
            foreach (var server in GetAll())
            {
                server.UnregisterAppAssociations();
                server.UninstallShortcuts();
            }
        }

        /// <summary>
        /// Returns null for a null URI. Otherwise it reduces the URI to scheme, host and port, so
        /// any path or query is dropped and all URIs on the same authority share one IServer built
        /// once by the factory.
        /// </summary>
        public IServer Resolve(Uri uri)
        {
            if (uri is null)
            {
                return null;
            }
            var authority = new Uri(uri.GetLeftPart(UriPartial.Authority));
            if (servers.ContainsKey(authority))
            {
                return servers[authority];
            }
            var server = serverFactory.Create(authority);
            servers.Add(authority, server);
            return server;
        }

        public void Release(IServer server)
        {
            // Removes the cache entry keyed by server.Uri; a later Resolve of that key builds a
            // new IServer from the factory.
            servers.Remove(server.Uri);
        }

        /// <summary>
        /// Returns false only when the request is queued because Startup has not run yet; every
        /// other path returns true, including those that queue the request or merely show the
        /// client.
        /// </summary>
        public bool RequestConnect(IServerAction connectRequest)
        {
            var server = connectRequest.Server;
            var parametricPreference = connectRequest.ParametricPreference;
            logger.For().Info("Request connection to {server} by {parametricType}", server.Uri, parametricPreference?.ParametricType ?? ParametricType.NONE);
            // Requests arriving before Startup wait in the queue, and Startup replays the first
            // one.
            if (!isReady)
            {
                logger.For().Debug("Enqueue the connection to pending actions due to the service is not ready yet.");
                pendingActions.Enqueue(connectRequest);
                return false;
            }
            // With no connection the server connects on the UI thread, and any entitlement action
            // is requested only after Connect has been called.
            if (Current is null)
            {
                logger.For().Info("No existing connection, request connection directly.");
                app.RunOnUIThread(() =>
                {
                    server.Connect(parametricPreference);
                    if (connectRequest.EntitlementAction is not null)
                    {
                        server.RequestEntitlementAction(connectRequest.EntitlementAction);
                    }
                });
                return true;
            }

            bool isSecondaryUri = false;

            // The secondary-URI match is checked only while the Token_Directly_Login feature is
            // not disabled; when it is disabled, any URI that differs from Current.Uri counts as a
            // different server.
            if (!this.groupPolicies.IsFeatureDisabled(Features.Token_Directly_Login))
            {
                isSecondaryUri = server.ServerPreference.IsSecondaryUri(Current.Uri);
            }

            // A different server, or the same server with a different user, queues the request and
            // asks for the current server to be disconnected; LoggedOut later clears Current and
            // replays the request, which then takes the direct-connect path.
            if (((Current.Uri != server.Uri) && !isSecondaryUri)
                || !Current.ServerConnection.IsSameUser(connectRequest.ParametricPreference))
            {
                // It is a different server connection.
                logger.For().Info("It is different connection, request connection after disconnecting the existing.");
                pendingActions.Enqueue(connectRequest);
                app.RunOnUIThread(() =>
                {
                    RequestDisconnect(Current);
                });
                return true;
            }

            // For the same connection the entitlement action goes to Current at once, before the
            // login and entitlement checks below, so it is handed over even when those checks
            // return early.
            if (connectRequest.EntitlementAction is not null)
            {
                Current.RequestEntitlementAction(connectRequest.EntitlementAction);
            }

            // Same server connection
            if (!Current.IsLoggedIn)
            {
                logger.For().Debug("The server {ServerUri} is not logged in.", Current.Uri);
                ShowClient();
                return true;
            }

            // Until entitlements arrive nothing more is done here; EntitlementsUpdated publishes
            // EntitlementRequestEvent once they are loaded.
            if (!Current.GetEntitlements().Any())
            {
                logger.For().Debug("The entitlements of server {ServerUri} are not received.", Current.Uri);
                return true;
            }

            // A request without an entitlement action only brings the client forward, except in
            // Ws1 mode, which falls through to EntitlementRequestEvent.
            if (connectRequest.EntitlementAction is null
                && !server.IsWs1Mode)
            {
                // Requested from login, bring client to foreground.
                logger.For().Debug("Current request does not contain entitlement item, bring main window to foreground.");
                ShowClient();
                return true;
            }

            logger.For().Debug("ServerService.RequestConnect Publish EntitlementRequestEvent.");
            eventAggregator.GetEvent<EntitlementRequestEvent>().Publish(Current);
            return true;
        }

        /// <summary>
        /// Does not disconnect by itself; it publishes ServerDisconnectRequestEvent and leaves the
        /// disconnect to the event's subscribers.
        /// </summary>
        public void RequestDisconnect(IServer server, bool signOut = false)
        {
            eventAggregator.GetEvent<ServerDisconnectRequestEvent>()
                .Publish(new ServerDisconnectRequestEventArgs { Server = server, SignOut = signOut});
        }

        /// <summary>
        /// Runs only the oldest queued action and returns its result. With an empty queue it asks
        /// Current, on the UI thread, to process its entitlement requests and returns false.
        /// LoggedOut reads false as "nothing was queued".
        /// </summary>
        public bool ProcessPendingAction()
        {
            if (pendingActions.Any())
            {
                logger.For().Debug("Process pending action now.");
                return pendingActions.Dequeue().Invoke();
            }
            logger.For().Debug("Process pending action later.");

            // When reached from LoggedOut, Current has just been set to null, so this call does
            // nothing unless a server becomes current before the UI thread runs it.
            app.RunOnUIThread(() =>
            {
                Current?.ProcessEntitlementRequest();
            });
            return false;
        }

        /// <summary>
        /// Each queued action's server is told to cancel its entitlement actions before the queue
        /// is emptied; actions without a server are skipped.
        /// </summary>
        public void CancelPendingActions()
        {
            foreach (var action in pendingActions)
            {
                action.Server?.CancelEntitlementActions();
            }
            pendingActions.Clear();
        }

        /// <summary>
        /// An action that arrives while no server is current is logged and dropped, not queued.
        /// </summary>
        public void RequestEntitlementAction(IEntitlementAction request)
        {
            if (Current is not null)
            {
                Current.RequestEntitlementAction(request);
                return;
            }
            logger.For().Warn("Ignore an entitlement action ({action}: {entitlement}) due to the current server is null.",
                request.GetType().Name,
                request.Entitlement);
        }

        /// <summary>
        /// Removes the server from preferences and from the cache, then publishes
        /// ServersChangedEvent; the association and shortcut cleanup calls are started without
        /// waiting for them.
        /// </summary>
        public void DeleteServer(IServer server)
        {
            server.UnregisterAppAssociationsAsync();
            server.UninstallShortcutsAsync();
            preference.RemoveServer(server.Uri);
            Release(server);
            eventAggregator.GetEvent<ServersChangedEvent>().Publish();
        }

        public void AuthenticationRequired(IAuthenticationScreen authenticationScreen)
        {
            eventAggregator.GetEvent<ServerAuthenticateEvent>().Publish(authenticationScreen);
        }

        public void Authenticating(IServer server)
        {
            eventAggregator.GetEvent<ServerAuthenticatingEvent>().Publish(new ServerAuthenticatingEventArgs { Server = server });
        }

        public void OnFileInstallInfoAllReady(IServer server)
        {
            eventAggregator.GetEvent<FileInstallInfoAllReadyEvent>().Publish(new FileInstallInfoAllReadyEventArgs { Server = server });
        }

        public void OnFileInstallDone(IServer server, IInstallationInfo installationInfo)
        {
            eventAggregator.GetEvent<FileInstallDoneEvent>().Publish(new FileInstallDoneEventArgs { Info = installationInfo, Server = server });
        }

        public void OnFileInstallAllDone(IServer server)
        {
            eventAggregator.GetEvent<FileInstallAllDoneEvent>().Publish(new FileInstallAllDoneEventArgs { Server = server });
        }

        public void LoggedIn(IServer server)
        {
            // The process identity gets the server's connection info before the event goes out, so
            // subscribers see it already updated.
            processIdentity.SetServerConnectionInfo(server);
            eventAggregator.GetEvent<ServerLoggedInEvent>().Publish(server);
        }

        public void EntitlementsUpdated(IServer server)
        {
            processIdentity.SetServerConnectionInfo(server);
            logger.For().Debug("ServerService.EntitlementsUpdated Publish EntitlementLoadedEvent.");
            // Three events go out in order: loaded, post-loaded, then EntitlementRequestEvent,
            // which makes the server process the entitlement requests that were waiting for the
            // list.
            eventAggregator.GetEvent<EntitlementLoadedEvent>().Publish(server);
            eventAggregator.GetEvent<EntitlementPostLoadedEvent>().Publish(server);

            logger.For().Debug("ServerService.RequestConnect Publish EntitlementRequestEvent.");
            eventAggregator.GetEvent<EntitlementRequestEvent>().Publish(server);
        }

        public void WarnClientVersionRestricted(IServer server, string warningMessage, IClientUpdateInfo clientUpdateInfo)
        {
            // The update button is offered only when ShouldAddUpdateButton accepts the update
            // info.
            var showUpdateButton = ShouldAddUpdateButton(clientUpdateInfo);
            eventAggregator.GetEvent<ClientVersionWarningEvent>().Publish(
                new ClientVersionWarningEventArgs {
                    Server = server,
                    Title = localizer["WarningMessageTitle.Text"],
                    WarningMessage = warningMessage,
                    ShouldShowUpdateButton = showUpdateButton,
                    ClientUpdateInfo = clientUpdateInfo
                }
            );
        }

        public void Connecting(IServer server)
        {
            // Current changes to this server as soon as connecting starts, before login, so
            // RequestConnect treats it as the existing connection from then on.
            Current = server;
            eventAggregator.GetEvent<ServerConnectingEvent>().Publish(server);
        }

        public void Connected(IServer server)
        {
            logger.For().Debug("The server {server} has been connected.", server.Uri);
            processIdentity.SetServerConnectionInfo(server);
            eventAggregator.GetEvent<ServerConnectedEvent>().Publish(server);
        }

        public void Unlocking(IServer server)
        {
            eventAggregator.GetEvent<ServerUnlockingEvent>().Publish(server);
        }

        public void LoggingOut(IServer server)
        {
            logger.For().Debug("The server {uri} is logging out.", server.Uri);
            processIdentity.SetServerConnectionInfo(server);
            eventAggregator.GetEvent<ServerLoggingOutEvent>().Publish(server);
        }

        public void LogoutRequired(IServer server, string logoutUrl)
        {
            logger.For().Debug("The server {uri} is going to logout from {logoutUrl}.", server.Uri, logoutUrl);
            // The logout URL is opened on a thread-pool task, and the caller blocks until it
            // finishes; a URL that BuildUri cannot parse is skipped silently.
            Task.Run(() =>
            {
                var uri = logoutUrl.BuildUri();
                if (uri is null)
                {
                    return;
                }
                uri.Open(true);
            })?.Wait();
        }

        public void LoggedOut(IServer server)
        {
            logger.For().Info("The server {uri} has been logged out.", server?.Uri);
            // Current is cleared before pending actions run so a replayed RequestConnect takes the
            // direct-connect path.
            Current = null;
            // When nothing was queued, background mode quits. A server launched with parametric
            // settings, or an enforced server URL, also quits unless
            // AllSessionsDisconnectedBehavior is set. In every other case ServerLoggedOutEvent is
            // published.
            if (!ProcessPendingAction())
            {
                logger.For().Info("There are no pending actions.");
                if (IsBackground)
                {
                    logger.For().Info("The client is in background, will quit immediately.");
                    eventAggregator.GetEvent<ClientQuitEvent>().Publish();
                    return;
                }
                else if (server.ParametricPreference is not null
                    || !string.IsNullOrWhiteSpace(groupPolicies.EnforcedServerURL))
                {
                    if (!groupPolicies.AllSessionsDisconnectedBehavior.HasValue)
                    {
                        logger.For().Info("The server {url} is locked, will quit immediately.", server.Uri);
                        eventAggregator.GetEvent<ClientQuitEvent>().Publish();
                        return;
                    }
                }
                eventAggregator.GetEvent<ServerLoggedOutEvent>().Publish(server);
            }
        }

        public void LaunchFailed(IServer server, string error)
        {
            logger.For().Error("Launch failed: " + error);
            eventAggregator.GetEvent<LaunchFailedEvent>().Publish(
                new LaunchFailedEventArgs {
                    ErrorMessage = error,
                    Server = server
                }
            );
        }

        /// <summary>
        /// Same as the two-argument overload, but it also passes update info and whether the update
        /// button should appear.
        /// </summary>
        public void LaunchFailed(IServer server, string error, IClientUpdateInfo clientUpdateInfo)
        {
            logger.For().Error("Launch failed: " + error);
            var showUpdateButton = ShouldAddUpdateButton(clientUpdateInfo);
            eventAggregator.GetEvent<LaunchFailedEvent>().Publish(
                new LaunchFailedEventArgs
                {
                    ErrorMessage = error,
                    Server = server,
                    ShouldShowUpdateButton = showUpdateButton,
                    ClientUpdateInfo = clientUpdateInfo
                }
            );
        }

        public void PrelaunchFailed(IServer server, string error)
        {
            logger.For().Error("Pre-launch failed: {Error}", error);
            eventAggregator.GetEvent<PrelaunchFailedEvent>().Publish(new PrelaunchFailedEventArgs
            {
                ErrorMessage = error,
                Server = server
            });
        }

        public void NotInComplianceError(IServer server, string error)
        {
            logger.For().Debug("Compliance check error: " + error);
            // The confirm action is queued before Disconnect, so it is already waiting by the time
            // the logout reaches LoggedOut, which runs it in place of quitting or showing the
            // logged-out screen.
            pendingActions.Enqueue(new ServerNotInComplianceConfirm(server, error, eventAggregator));
            server.Disconnect();
        }

        public void EntitlementLaunching(IServer server, IEntitlement entitlement)
        {
            eventAggregator.GetEvent<SessionLaunchingEvent>().Publish(
                new SessionLaunchingEventArgs
                {
                    Server = server,
                    Entitlement = entitlement
                }
            );
        }

        public void BrowseEntitlement(IServer server, IEntitlement entitlement)
        {
            // Only the entitlement's name is passed on to subscribers, not the entitlement object.
            eventAggregator.GetEvent<EntitlementBrowseEvent>().Publish(new EntitlementBrowseEventArgs() 
            { 
                Server = server,
                Entitlement = entitlement.Name
            });
        }

        public void ConnectionFailed(IServer server, string error)
        {
            logger.For().Error("Connection failed: " + error);
            eventAggregator.GetEvent<ServerConnetionFailedEvent>().Publish(new ConnectionFailedEventArgs
            {
                Server = server,
                Error = error
            });
        }

        public void AuthenticationFailed(IServer server, string error)
        {
            logger.For().Error("Authehtication failed: " + error);
            // The client is shown before the failure event is published, so the error appears in a
            // visible window even from background mode.
            ShowClient();
            eventAggregator.GetEvent<ServerAuthenticationFailedEvent>().Publish(new ServerAuthenticationFailedEventArgs
            {
                Server = server,
                Error = error
            });
        }

        public void GeneralError(IServer server, string error)
        {
            logger.For().Error("General error: " + error);
            eventAggregator.GetEvent<ServerGeneralErrorEvent>().Publish(new ServerGeneralErrorEventArgs
            {
                Server = server,
                Kind = ErrorTypes.GeneralError,
                Message = error
            });
        }

        public void CodeMonitorError(IServer server, string error)
        {
            logger.For().Error("Code Monitor error: " + error);
            // Same queue-then-disconnect order as NotInComplianceError, so the confirm is shown
            // after logout.
            pendingActions.Enqueue(new CodeMonitorErrorConfirm(server, eventAggregator, error));
            server.Disconnect();
        }

        public void ServerTimedOut(IServer server, string message)
        {
            logger.For().Info("The server {uri} has timed out.", server.Uri);
            // Forever sessions survive a broker timeout only for non-anonymous logins. The server
            // is flagged, only its non-forever sessions are disconnected, and the client goes to
            // background and hides. The confirm is shown at once because the server stays
            // connected and LoggedOut will not run yet.
            if (server.HasMeaningfulForeverSession && !server.IsAnonymousAuthenticated)
            {
                logger.For().Debug("The server has meaningful forever session and is not logged in with anonymous authentication.");
                // AllSessionsEnded reads this flag and disconnects the server once the remaining
                // sessions end.
                server.BrokerSessionTimedOutWithForeverSessionExisting = true;
                foreach (var session in server.Sessions)
                {
                    if (!session.IsForeverSession)
                    {
                        session.Disconnect();
                    }
                }
                IsBackground = true;
                eventAggregator.GetEvent<ClientHideEvent>().Publish();
                processIdentity?.Stop();
                new BrokerSessionTimeoutConfirm(server, eventAggregator, message).Invoke();
                return;
            }
            // Without a forever session the confirm is queued and shown after the disconnect
            // reaches LoggedOut.
            pendingActions.Enqueue(new BrokerSessionTimeoutConfirm(server, eventAggregator, message));
            server.Disconnect();
        }

        public void SessionConnected(IServer server)
        {
            // A server that asks to hide after launch switches the client to background, which
            // then hides it on this and later session connections.
            if (server.HideClientAfterLaunchSession)
            {
                logger.For().Info("Hide client after launch session.");
                IsBackground = true;
            }
            if (IsBackground)
            {
                logger.For().Info("Hide client due to it is in background.");
                eventAggregator.GetEvent<ClientHideEvent>().Publish();
            }
            eventAggregator.GetEvent<ShowServerHomeEvent>().Publish(server);
        }

        public void AllSessionsEnded(IServer server)
        {
            // After a broker timeout that kept forever sessions alive, the server is disconnected
            // once those sessions end as well.
            if (server.BrokerSessionTimedOutWithForeverSessionExisting)
            {
                server.Disconnect();
            }
            // The all-sessions-disconnected policy applies only in interactive, attended, non-Ws1
            // mode with no DesktopName policy set. LOCK shows the client and disconnects,
            // DO_NOTHING only shows it, and LOGOUT sets background mode so the delayed disconnect
            // below runs.
            if (!app.NonInteractive
                && !app.Unattended
                && !server.IsWs1Mode
                && string.IsNullOrEmpty(groupPolicies.DesktopName))
            {
                if (groupPolicies.AllSessionsDisconnectedBehavior is not null)
                {
                    logger.For().Debug("All sessions are disconnected, client behaves per allSessionsDisconnectedBehavior setting:{setting}.",
                            groupPolicies.AllSessionsDisconnectedBehavior.ToString());
                    if (groupPolicies.AllSessionsDisconnectedBehavior.Equals(AllSessionsDisconnectedBehavior.LOCK))
                    {
                        IsBackground = false;
                        ShowClient();
                        server.Disconnect();
                        return;
                    }
                    else if (groupPolicies.AllSessionsDisconnectedBehavior.Equals(AllSessionsDisconnectedBehavior.DO_NOTHING))
                    {
                        IsBackground = false;
                        ShowClient();
                        return;
                    }
                    else if (groupPolicies.AllSessionsDisconnectedBehavior.Equals(AllSessionsDisconnectedBehavior.LOGOUT))
                    {
                        IsBackground = true;
                    }
                }
            }
            if (IsBackground)
            {
                // In background mode the server is disconnected after 2000 ms on the UI thread,
                // but only if it is still Current, so a server that was replaced during the delay
                // is left alone; the continuation runs only when the delay completes normally.
                Task.Delay(2000).ContinueWith((task, args) =>
                {
                    app.RunOnUIThread(() =>
                    {
                        if (server == Current)
                        {
                            Current?.Disconnect();
                        }
                    }, false);
                }, TaskContinuationOptions.OnlyOnRanToCompletion);
            }
        }

        public void NotEntitledError(IServer server, string error)
        {
            logger.For().Error("BrokerErrorNotEntitled: " + error);
            eventAggregator.GetEvent<ServerGeneralErrorEvent>().Publish(new ServerGeneralErrorEventArgs
            {
                Server = server,
                Kind = ErrorTypes.NotEntitledError,
                Message = error,
                ExitCode = ExitCode.NOT_ENTITLED_ERROR
            });
        }

        /// <summary>
        /// Queues the alert and disconnects, so the alert appears after logout; the
        /// null-conditional call lets a null server skip the disconnect.
        /// </summary>
        public void UnsupportedVersionError(IServer server, string error)
        {
            logger.For().Error("UnsupportedVersionError: " + error);
            pendingActions.Enqueue(new BrokerUnsupportedVersionErrorAlert(server, eventAggregator, error));
            server?.Disconnect();
        }

        /// <summary>
        /// Published as a warning event, not an error event, with the KillSessionError kind.
        /// </summary>
        public void KillSessionError(IServer server, string error)
        {
            logger.For().Error("BrokerErrorKillSession: " + error);
            eventAggregator.GetEvent<ServerGeneralWarningEvent>().Publish(new ServerGeneralWarningEventArgs
            {
                Server = server,
                Kind = ErrorTypes.KillSessionError,
                Message = error
            });
        }

        public void ConfigurationError(IServer server, string error)
        {
            logger.For().Error("BrokerErrorConfiguration: " + error);
            eventAggregator.GetEvent<ServerGeneralErrorEvent>().Publish(new ServerGeneralErrorEventArgs
            {
                Server = server,
                Kind = ErrorTypes.ConfigurationError,
                Message = error
            });
        }

        public void NotAuthenticatedError(IServer server, string error)
        {
            logger.For().Error("BrokerErrorNotAuthenticated: " + error);
            // This broker error is reported with the SessionTimedOutError kind.
            eventAggregator.GetEvent<ServerGeneralErrorEvent>().Publish(new ServerGeneralErrorEventArgs
            {
                Server = server,
                Kind = ErrorTypes.SessionTimedOutError,
                Message = error
            });
        }

        public void Warning(IServer server, string message)
        {
            logger.For().Error("{Warning}", message);
            eventAggregator.GetEvent<ServerGeneralWarningEvent>().Publish(new ServerGeneralWarningEventArgs
            {
                Server = server,
                Kind = ErrorTypes.GeneralError,
                Message = message
            });
        }

        public void IdleTimeoutWarning(IServer server, int promptTimeBeforeTimeout)
        {
            eventAggregator.GetEvent<IdleTimeoutWarningEvent>().Publish(new IdleTimeoutWarningEventArgs
            {
                Server = server,
                PromptTimeBeforeIdleTimeout = promptTimeBeforeTimeout
            });
        }

        public void IdleTimeout(IServer server)
        {
            eventAggregator.GetEvent<IdleTimeoutEvent>().Publish(server);
        }

        /// <summary>
        /// Sessions are disconnected from a copy of the list, so sessions that leave
        /// server.Sessions while disconnecting do not break the loop. A launch still in progress is
        /// reported as a launch failure; otherwise a general error with TUNNEL_NETWORK_ERROR is
        /// published.
        /// </summary>
        public void TunnelNetwworkInterrupted(IServer server, string error)
        {
            logger.For().Error("Encountered tunnel error: " + error);
            foreach (var session in server.Sessions.ToList())
            {
                session.Disconnect();
            }
            if (server.HasPendingLaunch)
            {
                LaunchFailed(server, error);
            }
            else
            {
                eventAggregator.GetEvent<ServerGeneralErrorEvent>().Publish(
                    new ServerGeneralErrorEventArgs
                    {
                        Server = server,
                        Kind = ErrorTypes.TunnelNetworkError,
                        Message = error,
                        ExitCode = ExitCode.TUNNEL_NETWORK_ERROR
                    }
                );
            }
        }

        public void TunnelSocketError(IServer server, string error)
        {
            logger.For().Error("Encountered tunnel error: " + error);
            // Always reports a general error, with TUNNEL_UKNOWN_ERROR, after disconnecting every
            // session from a copy of the list.
            server.Sessions.ToList().ForEach(session =>
            {
                session.Disconnect();
            });
            eventAggregator.GetEvent<ServerGeneralErrorEvent>().Publish(
                new ServerGeneralErrorEventArgs
                {
                    Server = server,
                    Kind = ErrorTypes.TunnelNetworkError,
                    Message = error,
                    ExitCode = ExitCode.TUNNEL_UKNOWN_ERROR
                }
            );
        }

        /// <summary>
        /// Unlike the other tunnel handlers, this one publishes the error without disconnecting any
        /// sessions.
        /// </summary>
        public void TunnelDisconnectAndLogOff(IServer server, string error)
        {
            logger.For().Error("Encountered tunnel error: " + error);
            eventAggregator.GetEvent<ServerGeneralErrorEvent>().Publish(
                new ServerGeneralErrorEventArgs
                {
                    Server = server,
                    Kind = ErrorTypes.TunnelNetworkError,
                    Message = error,
                    ExitCode = ExitCode.TUNNEL_NETWORK_ERROR
                }
            );
        }

        public void EntitlementLaunchCancelled(IServer server, bool canExitClient = true)
        {
            // By default Cancelled runs first, which in background mode may disconnect the server
            // or hide the client.
            if (canExitClient)
            {
                Cancelled();
            }
            eventAggregator.GetEvent<EntitlementLaunchCancelledEvent>().Publish(server);
        }

        public void EntitlementLaunchRetrying(IServer server, string id, uint retryTimeoutSeconds)
        {
            eventAggregator.GetEvent<EntitlementLaunchRetryEvent>().Publish(new EntitlementLaunchRetryEventArgs {
                Server = server,
                EntitlementId = id,
                RetryTimeoutSeconds = retryTimeoutSeconds
            }
            );
        }

        /// <summary>
        /// Returns false and leaves the normal connection path in charge when the server has no
        /// WorkspaceOneHostname, when a SAMLart is already supplied, or when the hostname does not
        /// build into an https URI.
        /// </summary>
        public bool Handoff(IServer server, IParametricPreference parametricPreference)
        {
            if (string.IsNullOrEmpty(server.WorkspaceOneHostname))
            {
                logger.For().Info("The server is not in Workspace One mode.");
                return false;
            }
            if (parametricPreference?.SAMLart is not null)
            {
                logger.For().Info("A SAML is provided for Workspace One: {WorkspaceOne}.",
                            server.WorkspaceOneHostname);
                return false;
            }
            var uri = server.WorkspaceOneHostname.BuildHttpsUri();
            if (uri == null)
            {
                logger.For().Error("Invalid Workspace One hostname: {WorkspaceOne}",
                            server.WorkspaceOneHostname);
                return false;
            }
            try
            {
                var uriBuilder = new UriBuilder(uri);
                // Without an entitlement the bare host URI is opened; with one, the launch path
                // and query are added. spURL carries the server's host and port, and spID falls
                // back to an empty string.
                if (!string.IsNullOrEmpty(parametricPreference?.Entitlement))
                {
                    uriBuilder.AppendPath("SAAS/API/1.0/GET/apps/launch/sp-init/" + parametricPreference.Entitlement);
                    var query = QueryHelpers.AddQueryString("", "spURL", server.Uri.Authority);
                    query = QueryHelpers.AddQueryString(query, "spID", server.ParametricPreference?.SPID ?? "");
                    if (parametricPreference is not null && (parametricPreference.FilePaths?.Any() ?? false))
                    {
                        // File paths are joined with commas after each path is escaped, so a comma
                        // inside a path becomes %2C and cannot be mistaken for the separator.
                        query = QueryHelpers.AddQueryString(query, "filePath",
                            string.Join(",", parametricPreference.FilePaths.Select(f => Uri.EscapeDataString(f))));
                    }
                    if (parametricPreference is not null && parametricPreference.AppCmdLine is not null)
                    {
                        query = QueryHelpers.AddQueryString(query, "args", Uri.EscapeDataString(parametricPreference.AppCmdLine));
                    }
                    if (server.ParametricPreference?.Unattended ?? false)
                    {
                        query = QueryHelpers.AddQueryString(query, "unattended", "true");
                    }
                    if (server.ParametricPreference?.LaunchMinimized ?? false)
                    {
                        query = QueryHelpers.AddQueryString(query, "launchMinimized", "true");
                    }
                    // This line is reached only when Entitlement is non-empty, which means
                    // parametricPreference is not null here.
                    if (parametricPreference.Url is not null)
                    {
                        query = QueryHelpers.AddQueryString(query, "url", Uri.EscapeDataString(parametricPreference.Url));
                    }
                    uriBuilder.Query = query;
                }
                logger.For().Info("Handing off to {WorkspaceOne}", uriBuilder.Uri);
                uriBuilder.Uri.Open(true);
                // The host is cleared in the server preference and saved only after the URL has
                // been opened; an exception before that point leaves the preference unchanged.
                server.ServerPreference.WorkspaceOneHost = "";
                preference.SaveServer(server.ServerPreference);
                // A logged-in client keeps running; otherwise a forced shutdown starts, which
                // clears queued requests and quits or disconnects.
                if (server.IsLoggedIn)
                {
                    logger.For().Info("Will not quit client as server is logged in.");
                }
                else
                {
                    Shutdown(true);
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.For().Exception(ex, "Failed to handoff for Workspace One mode.");
            }
            return false;
        }

        /// <summary>
        /// Without an IDPUrl the unlock is left to the server's own SAML unlock. With one, the
        /// unlock URL is nested as the dest parameter of a login URL that forces new
        /// authentication, and that URL is opened.
        /// </summary>
        public bool TrueSSOUnlock(IServer server, string name, string session, System.Security.SecureString ticket)
        {
            if (server is null)
            {
                logger.For().Error("Server is null for TrueSSO unlock.");
                return false;
            }
            var idpUrl = server.ParametricPreference?.IDPUrl;
            if (string.IsNullOrEmpty(idpUrl))
            {
                logger.For().Info("Initiating SAML TrueSSO unlock for session {Session}.", session);
                return server.InitiateSamlUnlock(session, ticket);
            }
            try
            {
                // Setting Path replaces any path already in IDPUrl. The ticket goes into the query
                // as plain text, so the complete URI exists only in this method and in the opened
                // URL.
                var dest = new UriBuilder(idpUrl)
                {
                    Path = "/SAAS/API/1.0/GET/apps/launch/sp-init/" + name,
                    Query = QueryHelpers.AddQueryString("", new Dictionary<string, string>
                    {
                        { "spID", server.ParametricPreference?.SPID ?? "" },
                        { "action", "unlock" },
                        { "sessionGUID", session },
                        { "ticket", ticket.ToPlainString() }
                    })
                };
                var uri = new UriBuilder(idpUrl)
                {
                    Path = "/SAAS/auth/login",
                    Query = QueryHelpers.AddQueryString("", new Dictionary<string, string>
                    {
                        { "forceNewAuthentication", "true" },
                        { "dest", dest.Uri.ToString() }
                    })
                }.Uri;
                // Only scheme, host and path are logged, which keeps the session GUID and ticket
                // in the query out of the log.
                logger.For().Info("Handing off to {WorkspaceOne} to unlock {Session}",
                            uri.GetLeftPart(UriPartial.Path), session);
                uri.Open(false);
                return true;
            }
            catch (Exception ex)
            {
                logger.For().Exception(ex, "Failed to handoff to IDP for unlocking.");
            }
            return false;
        }

        public void GrabLastLaunchedDesktop()
        {
            // Picks the last desktop session that is not a collaboration session, in the order of
            // server.Sessions; with no current server or no such session, nothing happens.
            var lastLaunchedDesktop = Current?.Sessions?.Where(s => s.IsDesktop && !s.IsCollaboration)?.LastOrDefault();
            if (lastLaunchedDesktop is not null)
            {
                lastLaunchedDesktop.SwitchTo();
                lastLaunchedDesktop.RequestGrab(300);
                return;
            }
        }

        public void ShowClient()
        {
            eventAggregator.GetEvent<ClientShowEvent>().Publish();
        }

        public void GetAuthStatusDone(IServer server)
        {
            eventAggregator.GetEvent<GetAuthStatusDoneEvent>().Publish(server);
        }

        public void NetworkValidationFailed(IServer server, string message)
        {
            // Same queue-then-disconnect order as the other confirm actions, so the message is
            // shown after logout.
            pendingActions.Enqueue(new NetworkValidationFailedConfirm(server, eventAggregator, message));
            server.Disconnect();
        }

        /// <summary>
        /// Returns true only when update info exists, an update is provided and UpdateURL is not
        /// empty.
        /// </summary>
        private static bool ShouldAddUpdateButton(IClientUpdateInfo updateInfo)
        {
            if (updateInfo is null)
            {
                return false;
            }
            if (!updateInfo.UpdateProvided)
            {
                return false;
            }
            if (string.IsNullOrEmpty(updateInfo.UpdateURL))
            {
                return false;
            }
            return true;
        }

        private bool isBackground = false;
        /// <summary>
        /// Set once by Startup and never reset; RequestConnect queues requests until it is true.
        /// </summary>
        private bool isReady = false;
        /// <summary>
        /// FIFO queue; ProcessPendingAction dequeues and runs one action per call.
        /// </summary>
        private readonly Queue<IServerAction> pendingActions = new Queue<IServerAction>();
        /// <summary>
        /// Cache filled by Resolve, keyed by the authority-only URI.
        /// </summary>
        private Dictionary<Uri, IServer> servers = new Dictionary<Uri, IServer>();
    }
}
