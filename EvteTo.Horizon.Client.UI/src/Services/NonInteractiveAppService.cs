/*
 * Runs the client in non-interactive mode: it answers the server and session callbacks inherited
 * from BaseApplicationService, mostly by setting an exit code and asking the server service to
 * shut down. Startup first ensures a main window handle and initializes the client service, then
 * starts the server service and the helper services (process identity listener, grab-desktop hot
 * key, jump list, notification icon). ShutdownServices stops those helpers and nulls their
 * references, so a second call skips them. Tray commands are built lazily and reuse an open About
 * or Settings window instead of opening another, while CanShowSettings and CanShowProcessManager
 * follow the server's load, logout and timeout callbacks.
 */
namespace EvteTo.Horizon.Client.UI.Services
{
    using global::EvteTo.Horizon.Client.Contracts;
    using global::EvteTo.Horizon.Client.Controls.Extensions;
    using global::EvteTo.Horizon.Client.Events;
    using global::EvteTo.Horizon.Client.Extensions;
    using global::EvteTo.Horizon.Client.Infra;
    using global::EvteTo.Horizon.Client.InterProcess;
    using global::EvteTo.Horizon.Client.Models.Contracts;
    using global::EvteTo.Horizon.Client.SdkExtensions;
    using global::EvteTo.Horizon.Client.UI.Contracts;
    using global::EvteTo.Horizon.Client.UI.Properties;
    using global::EvteTo.Horizon.Client.UI.Views;

    using Microsoft.Extensions.Localization;
    using Microsoft.Extensions.Logging;

    using ModernWpf.Controls;

    using Prism.Commands;
    using Prism.Events;

    using System;
    using System.Linq;
    using System.Windows.Media;

    /// <summary>
    /// Non interactive application service.
    /// </summary>
    internal class NonInteractiveAppService : BaseApplicationService
    {
        #region Fields

        private readonly ILogger logger;
        private readonly IEventAggregator eventAggregator;
        private readonly IContentDialogService contentDialogService;
        private readonly IParametricLauncher parametricLauncher;
        private readonly IJumpListService jumpListService;
        private readonly IAboutViewService aboutViewService;
        private readonly IServerSettingsViewService serverSettingsViewService;
        private readonly IProcessManagerViewService processManagerViewService;
        /// <summary>
        /// Not readonly because ShutdownServices (and Shutdown, for processIdentity) set these to
        /// null once stopped; the ?. calls elsewhere then become no-ops.
        /// </summary>
        private IHotKeyService hotKeyService;
        private IProcessIdentity processIdentity;
        /// <summary>
        /// Backing fields for the two flags; they are written only through the private setters so
        /// SetProperty sees every change.
        /// </summary>
        private bool canShowSettings;
        private bool canShowProcessManager;

        // commands
        private DelegateCommand aboutCommand;
        private DelegateCommand exitCommand;
        private DelegateCommand settingsCommand;
        private DelegateCommand processManagerCommand;

        // dialogs
        private IDialogWindowEx aboutDialog = null;
        /// <summary>
        /// Both dialogs are kept so a second click on the same tray item activates the existing
        /// window; IsWindow tells whether the stored window still exists, and a closed or
        /// never-opened dialog counts as absent.
        /// </summary>
        private IDialogWindowEx settingsDialog = null;
        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="NonInteractiveAppService" /> class.
        /// </summary>
        public NonInteractiveAppService(
            IApplication app,
            IRegionService regionService,
            IEventAggregator eventAggregator,
            IStringLocalizer localizer,
            IClientService clientService,
            IServerService serverService,
            IContentDialogService contentDialogService,
            INotificationService notificationService,
            IAboutViewService aboutViewService,
            IServerSettingsViewService serverSettingsViewService,
            IProcessManagerViewService processManagerViewService,
            IProcessIdentity processIdentity,
            IParametricLauncher parametricLauncher,
            IJumpListService jumpListService,
            IHotKeyService hotKeyService)
            : base(app, clientService, serverService, localizer, notificationService)
        {
            this.logger = app.GetLogger<NonInteractiveAppService>();
            this.eventAggregator = eventAggregator;
            this.contentDialogService = contentDialogService;
            this.processIdentity = processIdentity;
            this.parametricLauncher = parametricLauncher;
            this.hotKeyService = hotKeyService;
            this.jumpListService = jumpListService;
            this.aboutViewService = aboutViewService;
            this.serverSettingsViewService = serverSettingsViewService;
            this.processManagerViewService = processManagerViewService;
        }

        #endregion

        /// <inheritdoc />
        protected override ILogger Logger => this.logger;

        #region Public Accessors (Properties)

        /// <inheritdoc />
        public ImageSource NotifyIcon => this.app.Icon;

        /// <inheritdoc />
        public bool CanShowSettings
        {
            get => this.canShowSettings;
            private set => this.SetProperty(ref this.canShowSettings, value);
        }

        /// <inheritdoc />
        public bool CanShowProcessManager
        {
            get => this.canShowProcessManager;
            private set => this.SetProperty(ref this.canShowProcessManager, value);
        }

        /// <summary>
        /// Command invoked when user chooses to exit client via notification icon.
        /// </summary>
        public DelegateCommand ExitCommand => this.exitCommand ?? (this.exitCommand = new DelegateCommand(() =>
        {
            // Confirmation is asked only when the current server reports meaningful sessions; the
            // == true comparison makes a null server or null session list count as none, which
            // shuts down directly.
            if (this.serverService.Current?.MeaningfulSessions.Any() == true)
            {
                // The confirm method is async void, so the command returns before the user
                // answers; the actual shutdown happens later through ShutdownEvent.
                this.OnClientExitConfirmAsync();
            }
            else
            {
                this.serverService.Shutdown(true);
            }
        }));

        /// <summary>
        /// Command invoked when user chooses to show about dialog via notification icon.
        /// </summary>
        public DelegateCommand AboutCommand => this.aboutCommand ?? (this.aboutCommand = new DelegateCommand(() =>
        {
            // A previously opened About window that still exists is brought forward and no new
            // dialog is created.
            if (this.aboutDialog?.IsWindow == true)
            {
                this.aboutDialog.Activate();
                return;
            }

            this.aboutDialog = this.aboutViewService.ShowDialog();
        }));

        /// <summary>
        /// Command invoked when user chooses to show settings dialog via notification icon.
        /// </summary>
        public DelegateCommand SettingsCommand => this.settingsCommand ?? (this.settingsCommand = new DelegateCommand(() =>
        {
            if (this.settingsDialog?.IsWindow == true)
            {
                this.settingsDialog.Activate();
                return;
            }

            var server = this.serverService.Current;
            // The settings scope follows the auto-launch entitlement: a desktop entitlement gets
            // user-session settings, while an application or no matching entitlement (null) gets
            // application-session settings.
            var entitlement = server.LookupEntitlement(this.GetAutoLaunchItem());
            var type = entitlement?.IsDesktop == true ? SettingType.UserSessionSpecific : SettingType.ApplicationSessionSpecific;
            this.settingsDialog = this.serverSettingsViewService.ShowDialog(server, type, entitlement?.Name);
        }));

        /// <summary>
        /// Command invoked when user chooses to show processManager dialog via notification icon.
        /// </summary>
        public DelegateCommand ProcessManagerCommand => this.processManagerCommand ?? (this.processManagerCommand = new DelegateCommand(() =>
        {
            var server = this.serverService.Current;
            // The process manager opens only when there is a current server; unlike About and
            // Settings, no dialog instance is kept here.
            if (server != null)
            {
                this.processManagerViewService.ShowDialog(server);
            }
        }));


        #endregion

        #region Private Methods

        private string GetAutoLaunchItem()
        {
            // A non-empty group policy desktop name wins; otherwise the entitlement from the
            // current server's parametric preference is used, which can be null. For example,
            // DesktopName "" with a preference entitlement "Calc" yields "Calc".
            var item = !string.IsNullOrEmpty(this.groupPolicies.DesktopName) ? this.groupPolicies.DesktopName : this.serverService.Current.ParametricPreference?.Entitlement;
            this.logger.For().Debug($"Launch item for nonInteractive mode is '{item}'");
            return item;
        }

        /// <summary>
        /// Show the exit confirmation when something can be lost forever.
        /// </summary>
        private async void OnClientExitConfirmAsync()
        {
            var dialog = this.contentDialogService.CreateReadableContentDialog(
                Resources.ExitApplicationConfirm_Title,
                Resources.ExitApplicationConfirm_Text);
            dialog.PrimaryButtonText = Resources.YES_Text;
            dialog.CloseButtonText = Resources.NO_Text;
            dialog.DefaultButton = ContentDialogButton.Primary;

            // ConfigureAwait(true) resumes on the captured UI context, so ShutdownEvent is
            // published from it; only the primary (Yes) button publishes, and No or a dismissed
            // dialog leaves the client running.
            var result = await this.contentDialogService.ShowAsync(dialog, this.MainWindow, this.MainWindow).ConfigureAwait(true);
            if (result == ContentDialogResult.Primary)
            {
                this.eventAggregator.GetEvent<ShutdownEvent>().Publish();
            }
        }

        private void StartServices()
        {
            this.logger.For().Info("Starting services...");

            // Each set of arguments the process identity listener receives is handed to the
            // parametric launcher; StartAsync is not awaited, so Startup continues immediately.
            this.processIdentity?.StartAsync(args => this.parametricLauncher.Invoke(args, false));

            // Registration uses the main window handle, which Startup has already ensured;
            // ShutdownServices unregisters with the same handle.
            this.hotKeyService?.RegisterGrabDesktopHotKey(this.MainWindow.Handle());

            this.jumpListService?.SetUpAsync();

            // The notification service is given this service itself when showing the icon.
            this.notificationService?.ShowIcon(this);
        }

        private void ShutdownServices()
        {
            this.logger.For().Info("Shuting down all services...");

            this.processIdentity?.Stop();
            // Nulling after Stop keeps a later Shutdown or ShutdownServices from stopping the same
            // listener twice.
            this.processIdentity = null;

            this.notificationService?.HideIcon();
            this.notificationService = null;

            // The null-conditional call also skips evaluating MainWindow.Handle() once
            // hotKeyService has been cleared.
            this.hotKeyService?.UnregisterGrabDesktopHotKey(this.MainWindow.Handle());
            this.hotKeyService = null;
        }

        #endregion

        #region Public Methods

        /// <inheritdoc />
        public override void Startup()
        {
            this.logger.For().Debug("Starting {service} ...", nameof(NonInteractiveAppService));

            // Marked as background before Startup is called on the server service, so the flag is
            // in place from the start.
            this.serverService.IsBackground = true;

            // EnsureHandle creates the native handle without showing the window; a null MainWindow
            // yields IntPtr.Zero.
            var mainWindowHandle = this.MainWindow?.EnsureHandle() ?? IntPtr.Zero;
            this.clientService.MainWindowHandle = mainWindowHandle;
            // A zero handle short-circuits before Initialize runs; either failure quits through
            // OnClientQuit and skips server startup and the helper services.
            if (mainWindowHandle == IntPtr.Zero || !this.clientService.Initialize())
            {
                this.OnClientQuit();
                return;
            }

            this.serverService.Startup();
            this.StartServices();
        }

        /// <inheritdoc />
        public override void Shutdown()
        {
            // The process identity listener is stopped only when Shutdown(false) returns true;
            // otherwise it keeps running.
            if (this.serverService.Shutdown(false))
            {
                this.processIdentity?.Stop();
                this.processIdentity = null;
            }
        }

        /// <inheritdoc />
        public override void OnExit()
        {
            // Helper services are torn down before the base exit handling runs.
            this.ShutdownServices();
            base.OnExit();
        }

        /// <inheritdoc />
        public override void OnClientHide()
        {
            base.OnClientHide();

            // The != true comparison treats both a null MainWindow and a destroyed window as
            // closed.
            if (this.MainWindow?.IsWindow() != true)
            {
                this.logger.For().Debug("The main window has been closed. Can't hide it again.");
                return;
            }

            this.logger.For().Debug("The client is requested to hide main window.");

            if (this.MainWindow?.IsVisible == true)
            {
                this.MainWindow?.Hide();
            }
        }

        /// <inheritdoc />
        public override void OnClientQuit()
        {
            // Quitting stops the helpers first, then closes an open About window and the process
            // manager before the base quit; the Settings window is not closed here.
            this.ShutdownServices();
            if (this.aboutDialog?.IsWindow == true)
            {
                this.aboutDialog.Close();
            }

            this.processManagerViewService.Close();

            base.OnClientQuit();
        }

        /// <inheritdoc />
        public override void OnServerAuthenticate(IAuthenticationScreen screen)
        {
            base.OnServerAuthenticate(screen);
            // Logs in with the group policy values; on failure the returned message is logged, the
            // exit code becomes InvalidParameter and the server service shuts down with true.
            if (!screen.AutoLogin(this.groupPolicies, out var message))
            {
                this.logger.For().Error(message);
                this.exitCode = ExitCode.InvalidParameter;
                this.serverService.Shutdown(true);
            }
        }

        /// <inheritdoc />
        public override void OnServerAuthenticationFailed(ServerAuthenticationFailedEventArgs args)
        {
            base.OnServerAuthenticationFailed(args);
            this.exitCode = ExitCode.InvalidParameter;
            this.serverService.Shutdown(true);
        }

        /// <inheritdoc />
        public override void OnServerCertificateError(ServerCertificateErrorEventArgs args)
        {
            base.OnServerCertificateError(args);

            /*
             * It is still valid while the self-signed certificate is detected.
             * It is by design to still compatible with RDP client UX
             * An untrusted or mismatched CA ends the run.
             */
            if (args.PeerCertificateErrorCode == PeerCertificateErrorCode.SSL_PEER_CERTIFICATE)
            {
                this.logger.For().Warn("Self-signed certificate detected in {ServerURL}.", args.Url);
                // Only SSL_PEER_CERTIFICATE continues, passing the event's secondary connection
                // along; every other error code falls through to the failure path below.
                args.Server?.ProceedToConnection(args.SecondaryConnection);
                return;
            };

            this.logger.For().Error("Failed to connect to {ServerURL} for error {Error}", args.Url, args.Error);
            // The exit code is set before Shutdown so it is already recorded when shutdown
            // proceeds; the other failure handlers keep the same order.
            this.exitCode = ExitCode.CertificateAuthenticationFailed;
            this.serverService.Shutdown(true);
        }

        /// <inheritdoc />
        public override void OnServerConnectionFailed(ConnectionFailedEventArgs args)
        {
            base.OnServerConnectionFailed(args);
            this.exitCode = ExitCode.ServerConnectFailed;
            this.serverService.Shutdown(true);
        }

        /// <inheritdoc />
        public override void OnServerEntitlementNotFound()
        {
            base.OnServerEntitlementNotFound();
            this.exitCode = ExitCode.DesktopOrAppNotAvailable;
            this.serverService.Shutdown(true);
        }

        /// <inheritdoc />
        public override void OnServerError(ServerGeneralErrorEventArgs args)
        {
            base.OnServerError(args);
            // The exit code comes straight from the event arguments rather than a fixed value.
            this.exitCode = args.ExitCode;
            this.serverService.Shutdown(true);
        }

        /// <inheritdoc />
        public override void OnServerIdleTimeout(IServer server)
        {
            base.OnServerIdleTimeout(server);
            // Idle timeout closes the process manager, hides its menu entry and shuts down with
            // false, unlike the connection failures above that pass true.
            this.processManagerViewService.Close();
            this.CanShowProcessManager = false;
            this.exitCode = ExitCode.ConnectionTimeout;
            this.serverService.Shutdown(false);
        }

        /// <inheritdoc />
        public override void OnServerLoaded(IServer server)
        {
            base.OnServerLoaded(server);
            // Settings become available as soon as a server loads, while the process manager needs
            // all of: not unattended, not Titan, OnRamp or external deployment mode, server
            // support, and no policy disabling it; a null server leaves it false because
            // IsProcessManagerSupported must equal true.
            this.CanShowSettings = true;
            this.CanShowProcessManager = this.app?.Unattended != true && server?.IsTitanMode != true && server?.IsOnRampMode != true && server?.IsExternalDeploymentMode != true && server?.IsProcessManagerSupported == true && this.app?.Policies?.DisableProcessManager != true;
        }

        /// <inheritdoc />
        public override void OnServerLoggedIn(IServer server)
        {
            base.OnServerLoggedIn(server);

            // Partner API launches skip the check below that requires a desktop or application to
            // launch.
            if (this.app.ParametricType == ParametricType.PartnerAPI)
            {
                this.logger.For().Info("The client is launched by Partner API.");
                return;
            }

            // Single auto-connect uses the group policy value when set, else the server
            // preference, else false. For example, policy null and preference true passes even
            // with no launch item; policy false and an empty launch item ends with NoDesktop.
            if (!(this.groupPolicies.SingleAutoConnect ?? server.ParametricPreference?.SingleAutoConnect ?? false) && string.IsNullOrEmpty(this.GetAutoLaunchItem()))
            {
                this.logger.For().Error("Could not start client in nonInteractive mode without desktop/application specified.");
                this.exitCode = ExitCode.NoDesktop;
                this.serverService.Shutdown(true);
            }
        }

        /// <inheritdoc />
        public override void OnServerLoggingOut(IServer server)
        {
            base.OnServerLoggingOut(server);
            // Logging out closes the process manager, hides any content dialog over the main
            // window and closes an open Settings window; CanShowSettings stays true until
            // OnServerLoggedOut.
            this.processManagerViewService.Close();
            this.CanShowProcessManager = false;
            this.contentDialogService.Hide(this.MainWindow);
            if (this.settingsDialog?.IsWindow == true)
            {
                this.settingsDialog.Close();
            }
        }

        /// <inheritdoc />
        public override void OnServerLoggedOut(IServer server)
        {
            base.OnServerLoggedOut(server);
            this.processManagerViewService.Close();
            // After logout both menu flags are cleared and the server service shuts down with
            // true.
            this.CanShowSettings = false;
            this.CanShowProcessManager = false;
            this.serverService.Shutdown(true);
        }

        /// <inheritdoc />
        public override void OnServerNotInComplianceError(NotInComplianceErrorEventArgs args)
        {
            base.OnServerNotInComplianceError(args);
            this.exitCode = ExitCode.NotInCompliance;
            this.serverService.Shutdown(false);
        }

        /// <inheritdoc />
        public override void OnServerShortcutsConfirm(IServer server)
        {
            base.OnServerShortcutsConfirm(server);
            // Shortcut installation is confirmed automatically because there is no user prompt in
            // this mode.
            server?.UserConfirmedShortcutsInstall(true);
        }

        /// <inheritdoc />
        public override void OnServerTimeout(BrokerTimeoutEventArgs args)
        {
            base.OnServerTimeout(args);
            this.processManagerViewService.Close();
            this.CanShowProcessManager = false;
            // The client quits on a broker timeout only when no meaningful forever session exists;
            // otherwise it only logs and keeps running, with the process manager already closed.
            if (!args.Server.HasMeaningfulForeverSession)
            {
                this.logger.For().Info("Client quits due to broker session timed out.");
                this.exitCode = ExitCode.ConnectionTimeout;
                this.serverService.Shutdown(true);
            }
            else
            {
                this.logger.For().Debug("Don't quit client as there is meaningful forever session running.");
            }
        }

        /// <inheritdoc />
        public override void OnSessionConnected(ISession session)
        {
            base.OnSessionConnected(session);
            // Sessions in prelaunch mode are not reported to the server service as connected.
            if (!session.InPrelaunchMode)
            {
                this.serverService.SessionConnected(session.Server);
            }
        }

        /// <inheritdoc />
        public override void OnSessionLaunchCancelled(IServer server)
        {
            base.OnSessionLaunchCancelled(server);
            this.serverService.Shutdown(false);
        }

        /// <inheritdoc />
        public override void OnSessionDisconnected(SessionDisconnectedEventArgs args)
        {
            base.OnSessionDisconnected(args);
            // Any non-empty error marks the exit as ConnectionTimeout; a disconnect without an
            // error keeps whatever exit code was already set.
            if (!string.IsNullOrEmpty(args.Error))
            {
                this.exitCode = ExitCode.ConnectionTimeout;
            }

            this.serverService.Shutdown(false);
        }

        /// <inheritdoc />
        public override void OnSessionLaunchFailed(LaunchFailedEventArgs args)
        {
            base.OnSessionLaunchFailed(args);
            // Launch failure records LaunchFailed and shuts down with false, as the other
            // session-level endings do.
            this.exitCode = ExitCode.LaunchFailed;
            this.serverService.Shutdown(false);
        }


        #endregion
    }
}
