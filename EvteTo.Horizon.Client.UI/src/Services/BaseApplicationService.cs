using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Mvvm;
using Prism.Regions;
using System.Windows;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.UI.Contracts;
using WinFormApp = System.Windows.Forms.Application;

namespace EvteTo.Horizon.Client.UI.Services
{
    /// <summary>
    /// Base for the application services: each lifecycle, server, session, smart card and network
    /// hook only logs by default, and subclasses override the ones that need UI or other behavior.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "<Pending>")]
    internal abstract class BaseApplicationService : BindableBase, IApplicationService
    {
        protected readonly IApplication app;
        protected readonly IPreference preference;
        protected readonly IStringLocalizer localizer;
        protected readonly IGroupPolicies groupPolicies;
        protected readonly IClientService clientService;
        protected readonly IServerService serverService;
        protected INotificationService notificationService;

        /// <summary>
        /// Stays null unless a subclass sets it; whatever it holds when the client quits is handed
        /// to app.Shutdown as the exit code.
        /// </summary>
        protected ExitCode? exitCode = null;

        protected abstract ILogger Logger { get; }

        public BaseApplicationService(IApplication app,
            IClientService clientService,
            IServerService serverService,
            IStringLocalizer localizer,
            INotificationService notificationService)
        {
            this.app = app;
            // The policy and preference objects are read from the app once here, so later changes
            // to app.Policies or app.Preference are not seen by this service.
            this.groupPolicies = app.Policies;
            this.preference = app.Preference;
            this.localizer = localizer;
            this.notificationService = notificationService;
            this.clientService = clientService;
            this.serverService = serverService;
        }

        public abstract void Startup();

        public abstract void Shutdown();

        /// <summary>
        /// Null when app is null; subclasses can override this to supply a different window.
        /// </summary>
        protected virtual Window MainWindow => app?.MainWindow;

        /// <summary>
        /// Error types with no entry here fall back to the general error title, just like
        /// ErrorTypes.General.
        /// </summary>
        protected string GetErrorTitle(ErrorTypes errorType)
        {
            return errorType switch
            {
                ErrorTypes.General => Properties.Resources.GeneralError_Title,
                ErrorTypes.NotAuthenticated => Properties.Resources.NotAuthenticatedError_Title,
                ErrorTypes.NotEntitled => Properties.Resources.NotEntitledError_Title,
                ErrorTypes.KillSession => Properties.Resources.KillSessionError_Title,
                ErrorTypes.BrokerConfiguration => Properties.Resources.BrokerConfigurationError_Title,
                ErrorTypes.Tunnel => Properties.Resources.TunnelError_Title,
                _ => Properties.Resources.GeneralError_Title,
            };
        }

        /// <summary>
        /// Allow let the window show up when there is any state change, such as InitLaunch, Notification, etc.
        /// </summary>
        public virtual bool CanShowMainWindow => false;

        #region Client Lifecycle Handler

        /// <summary>
        /// The client exit is triggered through Quit window, system tray menu or system quit message (e.g.device shutdown, OS reboot).
        /// It's different from OnQuit handler, because OnExit is not a direct result of Quit action.
        /// </summary>
        public virtual void OnExit()
        {
            Logger.For().Info("The client is about to exit.");
            // Skipped when no client service was injected; the exit is still logged.
            this.clientService?.Uninitialize();
        }

        /// <summary>
        /// When we need to show the client window, the client will first invoke OnClientShow() and make sure its visibility is changed to visible.
        /// This is a good chance we can perform some preparation works before the window is going to show up.
        /// </summary>
        public virtual void OnClientShow()
        {
            Logger.For().Info("The main window is about to be shown.");
        }

        /// <summary>
        /// Hide the UI (while client window is still active).
        /// </summary>
        public virtual void OnClientHide()
        {
            Logger.For().Info("The main window is about to be hidden.");
        }

        /// <summary>
        /// Triggered by the Quit action.
        /// </summary>
        public virtual void OnClientQuit()
        {
            Logger.For().Info("The client is about to quit.");
            // Passes exitCode exactly as it stands, which is null unless a subclass has set it.
            this.app.Shutdown(this.exitCode);
        }

        /// <summary>
        /// Triggered by restart action.
        /// </summary>
        public virtual void OnClientRestart()
        {
            Logger.For().Info("The client is about to restart.");
            // Order matters: the new instance is requested through Windows Forms before this
            // process shuts down; OnClientQuit then ends the WPF app with the current exitCode.
            WinFormApp.Restart();
            // Because this is virtual, an override of OnClientQuit also runs as part of a restart.
            OnClientQuit();
        }

        /// <summary>
        /// OnClientAbout() gets executed when Horizon client is about to handle show About action.
        /// </summary>
        public virtual void OnClientAbout()
        {
            Logger.For().Info("Show client About.");
        }

        /// <summary>
        /// OnClientSettings() gets executed when Horizon client is about to handle show preferences action.
        /// </summary>
        public virtual void OnClientSettings()
        {
            Logger.For().Info("Show client Settings.");
        }

        #endregion Client Lifecycle Handler

        #region Server Lifecycle Handler

        /// <summary>
        /// Add a new server
        /// </summary>
        public virtual void OnNewServerAdding()
        {
            Logger.For().Info("Add new server.");
        }

        /// <summary>
        /// Cancel to add white adding new server.
        /// </summary>
        public virtual void OnNewServerCancelled()
        {
            Logger.For().Info("Adding new server is cancelled.");
        }

        /// <summary>
        /// OnServerAuthenticate is triggerd when we need to render the auth method UI.
        /// </summary>
        public virtual void OnServerAuthenticate(IAuthenticationScreen screen)
        {
            // screen must not be null, because its Name is read without a null check.
            Logger.For().Info("{server}", screen.Name);
        }

        /// <summary>
        /// OnServerAuthenticating() gets executed when Horizon client is trying to connect
        /// to a Horizon server. At this point, we know that a connection and
        /// its proxy were created successfully.
        /// </summary>
        /// <param name="args">Event args.</param>
        public virtual void OnServerAuthenticating(ServerAuthenticatingEventArgs args)
        {
            Logger.For().Debug("{server}", args.Server?.Uri);
        }

        /// <summary>
        /// OnServerAuthenticatingFailed() gets executed when Horizon client failed to connect on authentication stage.
        /// It usually occurs due to network issue or invalid input.
        /// </summary>
        /// <param name="args">Event args.</param>
        public virtual void OnServerAuthenticationFailed(ServerAuthenticationFailedEventArgs args)
        {
            Logger.For().Warn("{server}", args.Server?.Uri);
        }

        /// <summary>
        /// OnServerCertificateError() gets executed when something goes wrong with its certificate.
        /// In this function, you can show a dialog that enables user to cancel connection, continue
        /// conneting, or view the certificate.
        /// </summary>
        /// <param name="args">Event args.</param>
        public virtual void OnServerCertificateError(ServerCertificateErrorEventArgs args)
        {
            Logger.For().Error("{server}", args.Server?.Uri);
        }

        /// <summary>
        /// OnServerConnected() gets executed when Horizon client has
        /// connected to its server.
        /// </summary>
        /// <param name="server">Server address</param>
        public virtual void OnServerConnected(IServer server)
        {
            Logger.For().Info("{server}", server?.Uri);
        }

        /// <summary>
        /// OnServerConnecting() gets executed when Horizon client is fetching info from its server.
        /// </summary>
        /// <param name="server">Server address</param>
        public virtual void OnServerConnecting(IServer server)
        {
            Logger.For().Debug("{server}", server?.Uri);
        }

        /// <summary>
        /// OnServerConnectionFailed() gets executed when connecting to server fails due to
        /// invalid input or network issue, even authentication succeeds.
        /// </summary>
        /// <param name="args">Event args.</param>
        public virtual void OnServerConnectionFailed(ConnectionFailedEventArgs args)
        {
            Logger.For().Error("{server}", args.Server?.Uri);
        }

        /// <summary>
        /// Handle the disconnect notification from server, e.g. idle timeout.
        /// </summary>
        public virtual void OnServerDisconnectRequest(ServerDisconnectRequestEventArgs args)
        {
            Logger.For().Info("{server}", args.Server?.Uri);
        }

        /// <summary>
        /// OnServerEntitlementNotFound() gets executed when Horizon client doesn't obtain
        /// any applications and desktops on Horizon server.
        /// </summary>
        public virtual void OnServerEntitlementNotFound()
        {
            Logger.For().Error("An entitlement not found.");
        }

        /// <summary>
        /// OnServerHome() is fired when the client is ready to show the home screen for Horizon servers.
        /// </summary>
        public virtual void OnServerHome(IServer server)
        {
            Logger.For().Debug("{server}", server?.Uri);
        }

        /// <summary>
        /// OnServerSwitchProtocol will be raised when Horizon client is trying to launch   
        /// a resource, but finds there is an existing session connection.
        /// In the callback function, user can choose whether to disconnect the existing
        /// resource or cancel the ongoing launching.
        /// </summary>
        /// <param name="args">Event args.</param>
        public virtual void OnServerSwitchProtocol(SwitchProtocolEventArgs args)
        {
            // Records the protocol already in use for the entitlement, so the log shows what the
            // switch started from.
            Logger.For().Info("The current protocol for {entitlement}: {protocol}", args.EntitlementId, args.ExistingProtocol);
        }

        /// <summary>
        /// The unified callback for server errors.
        /// The strings that are sent over by the broker/cortado (e.g.from ERROR:)
        /// should be passed to the client by this event.
        /// </summary>
        /// <param name="args">Event args.</param>
        public virtual void OnServerError(ServerGeneralErrorEventArgs args)
        {
            Logger.For().Error("{Message}", args.Message);
        }

        /// <summary>
        /// The unified callback for server warnings.
        /// The strings that are sent over by the broker/cortado (e.g.from WARNING:)
        /// should be passed to the client by this event.
        /// </summary>
        /// <param name="args">Event args.</param>
        public virtual void OnServerWarning(ServerGeneralWarningEventArgs args)
        {
            Logger.For().Warn("{Message}", args.Message);
        }

        /// <summary>
        /// The event for unsupported broker version.
        /// </summary>
        /// <param name="args">Event args.</param>
        public virtual void OnUnsupportedVersionError(BrokerUnsupportedVersionErrorEventArgs args)
        {
            Logger.For().Error("{Message}", args.Message);
        }

        /// <summary>
        /// OnServerIdleTimeout() gets executed when Horizon client can ask user to unlock server
        /// due to idle timeout.
        /// </summary>
        /// <param name="server">Server address</param>
        public virtual void OnServerIdleTimeout(IServer server)
        {
            Logger.For().Info("The server is locked due to idle timeout.");
        }

        /// <summary>
        /// OnServerIdleTimeoutWarn() gets executed when Horizon client can show idle timeout warning.
        /// </summary>
        /// <param name="args">Event args.</param>
        public virtual void OnServerIdleTimeoutWarn(IdleTimeoutWarningEventArgs args)
        {
            Logger.For().Info("The server is about to lock due to idle timeout.");
        }

        /// <summary>
        /// Moved to the desktop and applications loaded.
        /// </summary>
        public virtual void OnServerLoaded(IServer server)
        {
            Logger.For().Debug("{server}", server?.Uri);
        }

        /// <summary>
        /// OnServerLoggedIn() gets executed when server is authenticated.
        /// </summary>
        /// <param name="server">Server address</param>
        public virtual void OnServerLoggedIn(IServer server)
        {
            Logger.For().Debug("{server}", server?.Uri);
        }

        /// <summary>
        /// OnServerLoggedOut() gets executed when server is logged out.
        /// </summary>
        /// <param name="server">Server address</param>
        public virtual void OnServerLoggedOut(IServer server)
        {
            Logger.For().Info("{server}", server?.Uri);
        }

        /// <summary>
        /// Handle the request for log off desktop.
        /// </summary>
        public virtual void OnServerLoggingOffDesktop(LogoffDesktopRequestEventArgs args)
        {
            Logger.For().Info("{entitlement}", args.EntitlementId);
        }

        /// <summary>
        /// OnServerLoggingOut() gets executed when application is trying to log out from server.
        /// </summary>
        /// <param name="server">Server address</param>
        public virtual void OnServerLoggingOut(IServer server)
        {
            Logger.For().Debug("{server}", server?.Uri);
        }

        /// <summary>
        /// OnServerNotInComplianceError() occurs when the user
        /// tries to connect to a endpoint with rule violation.
        /// </summary>
        /// <param name="args">The event args to pass the error message.</param>
        public virtual void OnServerNotInComplianceError(NotInComplianceErrorEventArgs args)
        {
            Logger.For().Error("{error}", args.ErrorMessage);
        }

        public virtual void OnCodeMonitorError(CodeMonitorErrorEventArgs args)
        {
            Logger.For().Error("{error}", args.Message);
        }

        /// <summary>
        /// OnServerReAuthCanceled() gets executed when user of Horizon client is force to
        /// re-authentication, but cancels the authentication.
        /// </summary>
        /// <param name="server">Server address</param>
        public virtual void OnServerReAuthCanceled(IServer server)
        {
            Logger.For().Info("{server}", server?.Uri);
        }

        /// <summary>
        /// OnServerRefreshed() gets executed when list of applications and desktops
        /// is updated from Horizon server.
        /// We should refresh the item list (including applications and desktops) UI
        /// in this function after it gets executed.
        /// </summary>
        /// <param name="server">Server address</param>
        public virtual void OnServerRefreshed(IServer server)
        {
            Logger.For().Debug("{server}", server?.Uri);
        }

        /// <summary>
        /// Handle the request for reset desktop.
        /// </summary>
        public virtual void OnServerResetingDesktop(ResetDesktopRequestEventArgs args)
        {
            Logger.For().Info("{entitlement}", args.EntitlementId);
        }

        /// <summary>
        /// Handle the request for restart desktop.
        /// </summary>
        public virtual void OnServerRestartingDesktop(RestartDesktopRequestEventArgs args)
        {
            Logger.For().Info("{entitlement}", args.EntitlementId);
        }

        /// <summary>
        /// The callback function for restricting client version warning.
        /// For example, if the broker/cortado team allows v2.4+ client only,
        /// which means old client can still sign in but no applications and
        /// desktops can be launched, a warning message or banner should be displayed to notify
        /// curret client version is outdated.
        /// </summary>
        /// <param name="args">Event args.</param>
        public virtual void OnServerRestrictClientVersionWarn(ClientVersionWarningEventArgs args)
        {
            Logger.For().Info("{warning}", args.WarningMessage);
        }

        /// <summary>
        /// OnServerSettings() is used to alert the user of settings changes.
        /// Useful flags include GroupPolicyPrecedenceOverride, LockCrossRDPSessionDisconnectionAllowed, NavigationTimeout, ServerURL
        /// </summary>
        public virtual void OnServerSettings(NavigationParameters parameters)
        {
            Logger.For().Debug("{parameters}", parameters);
        }

        /// <summary>
        /// Handle the confirmation of the server shortcuts.
        /// </summary>
        public virtual void OnServerShortcutsConfirm(IServer server)
        {
            // server must not be null here, because Uri is read without a null check, unlike most
            // of the other server handlers.
            Logger.For().Info("{server}", server.Uri);
        }

        /// <summary>
        /// The callback function of broker session timeout warning.
        /// </summary>
        /// <param name="args">Event args.</param>
        public virtual void OnServerTimeoutWarn(BrokerSessionTimeoutWarningEventArgs args)
        {
            Logger.For().Info("{message}", args.WarningMessage);
        }

        /// <summary>
        /// The callback function for broker session timeout error.
        /// </summary>
        /// <param name="args">Event args.</param>
        public virtual void OnServerTimeout(BrokerTimeoutEventArgs args)
        {
            // args.Server must not be null here.
            Logger.For().Info("{server}", args.Server.Uri);
        }

        /// <summary>
        /// OnServerUnlocking() gets executed when Horizon client is trying to unlock server.
        /// Usually it happens due to idle timeout.
        /// </summary>
        /// <param name="server">Server address</param>
        public virtual void OnServerUnlocking(IServer server)
        {
            // server must not be null here.
            Logger.For().Info("{server}", server.Uri);
        }

        #endregion Server Lifecycle Handler

        #region Session Lifecycle Handler

        /// <summary>
        /// OnSessionConnected() gets executed when application or desktop is connected.
        /// </summary>
        public virtual void OnSessionConnected(ISession session)
        {
            Logger.For().Info("{id}", session?.Id);
        }

        /// <summary>
        /// OnSessionDisconnected() gets executed when application closes in the client.
        /// </summary>
        /// <param name="args">Session object that represents current launch session.</param>
        public virtual void OnSessionDisconnected(SessionDisconnectedEventArgs args)
        {
            // When args.Session is null, the log line below writes an empty id.
            ISession session = args.Session;

            // A null error is logged as "(empty)" so the line is still easy to read; an empty
            // string is logged as it is.
            Logger.For().Info("The session {id} has been disconnected: {error}", session?.Id, args.Error ?? ("(empty)"));
            // Only sessions that are not in prelaunch mode and that report a non-empty error raise
            // a user notification; a plain close with no error stays silent.
            if (session != null && !session.InPrelaunchMode && !string.IsNullOrEmpty(args.Error))
            {
                // Suppress disconnect messages via group policy.
                bool? disableDisconnect = groupPolicies.DisableDisconnectMessages;
                // A missing policy (null) or false lets the message through; only an explicit true
                // suppresses it, and that is logged so the silence can be traced.
                if (disableDisconnect.HasValue && disableDisconnect.Value)
                {
                    Logger.For().Info("The disconnection message '{ErrorMsg}' is disabled by group policy.", args.Error);
                    return;
                }

                // The desktop title includes the session name, while the application title is the
                // same for every app.
                LocalizedString title = session.IsDesktop
                    ? localizer["RemoteDesktopDisconnected.Text", session.Name]
                    : localizer["RemoteApplicationDisconnected.Text"];
                // The error text from the disconnect event is used as the notification body,
                // unchanged.
                notificationService.SendNotification(title, args.Error);
            }
        }

        /// <summary>
        /// OnSessionLaunchCancelled() gets executed when use cancels launch progress after selecting app or desktop.
        /// </summary>
        /// <param name="server">Server address</param>
        public virtual void OnSessionLaunchCancelled(IServer server)
        {
            // server must not be null here.
            Logger.For().Info("{server}", server.Uri);
        }

        /// <summary>
        /// OnSessionLaunchFailed() gets executed when application fails to launch.
        /// </summary>
        /// <param name="args">Event args.</param>
        public virtual void OnSessionLaunchFailed(LaunchFailedEventArgs args)
        {
            Logger.For().Error("{error}", args.ErrorMessage);
        }

        /// <summary>
        /// OnSessionLaunching() gets executed when user selects app or desktop.
        /// </summary>
        /// <param name="args">Event args.</param>
        public virtual void OnSessionLaunching(SessionLaunchingEventArgs args)
        {
            // args.Entitlement must not be null here.
            Logger.For().Debug("{entitlement}", args.Entitlement.Name);
        }

        #endregion Session Lifecycle Handler

        #region Smartcard lifecycle handler

        /// <summary>
        /// smartcard removed notification.
        /// </summary>
        /// <param name="server">Server address</param>
        public virtual void OnSmartCardRemoved(IServer server)
        {
            // server must not be null here.
            Logger.For().Info("{server}", server.Uri);
        }

        #endregion Smartcard lifecycle handler

        #region Keylogger lifecycle handler

        /// <summary>
        /// Keylogger blocking not satisfied.
        /// </summary>
        /// <param name="args">Event args.</param>
        public virtual void OnKeyloggerBlockingNotSatisfied(KeyloggerBlockingNotSatisfiedEventArgs args)
        {
            // Logs the Server object itself, not its Uri, so the output depends on how that type
            // formats itself.
            Logger.For().Info("{server}", args.Server);
        }

        #endregion Keylogger lifecycle handler

        #region Network lifecycle handler

        /// <summary>
        /// Network validation failed.
        /// </summary>
        public virtual void OnNetworkValidationFailed(NetworkValidationFailedEventArgs args)
        {
            Logger.For().Info("{Message}", args.Message);
        }

        #endregion Network lifecycle handler
    }
}
