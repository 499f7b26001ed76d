/*
 * Runs the client in non-interactive mode. It starts with the main window deferred and hidden,
 * runs the client and server services in the background, and answers server and session events
 * without prompting the user. Most failure events set the inherited exitCode and then call
 * serverService.Shutdown, passing catapultIssued true for most server-side failures and false for
 * idle timeout, compliance errors and session-level endings. Authentication continues without UI
 * only through the trust-prompt shortcut, a blocked-PIN continuation or a smart card PIN from the
 * parametric preference; every other case ends with AuthFailure. The main window appears only when
 * OnClientShow is raised.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.UI;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Horizon.Client.Assets;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Security;
using Horizon.Client.SDK;

namespace Horizon.Client.Services;

internal class NonInteractiveAppService : BaseApplicationService
{
    #region Private Data

    private readonly IApplication application;
    private readonly IClientApplicationStartupMode startupMode;
    private readonly IRegionService regionService;
    private readonly IViewsService viewsService;
    private readonly IEventAggregator eventAggregator;
    private readonly IDialogService dialogService;
    private readonly ILogger logger;
    private readonly IGroupPolicies groupPolicies;
    private readonly IParametricLauncher parametricLauncher;
    private readonly IRecentListService recentListService;
    private readonly IServerSettingsService serverSettingsService;
    private readonly IClientService clientService;
    private readonly IServerService serverService;
    /// <summary>
    /// These are nullable because ShutdownServices nulls the hot key service and process identity
    /// after releasing them, so a repeated call from both OnExit and Shutdown skips those steps.
    /// </summary>
    private IHotKeyService? hotKeyService;
    private IProcessIdentity? processIdentity;
    private IWindowManager? windowManager;
    /// <summary>
    /// Stays false until OnServerLoaded and is set back to false on logout.
    /// </summary>
    private bool canShowSettings;
    private DelegateCommand? exitCommand;
    private DelegateCommand? settingsCommand;
    private IDialog? settingsDialog;

    #endregion

    #region Commands

    public bool CanShowSettings
    {
        get => canShowSettings;
        private set => SetProperty(ref canShowSettings, value);
    }

    public DelegateCommand ExitCommand
    {
        get
        {
            // Created once, on first read. If the current server has any meaningful session, the
            // exit goes through OnClientExitConfirmAsync; with no current server or no such
            // session, the server service shuts down directly.
            return exitCommand ?? (exitCommand = new DelegateCommand(
                () =>
                {
                    if (serverService.Current?.MeaningfulSessions.Any() == true)
                    {
                        OnClientExitConfirmAsync();
                    }
                    else
                    {
                        serverService.Shutdown(catapultIssued: true);
                    }
                }));
        }
    }

    public DelegateCommand SettingsCommand
    {
        get
        {
            return settingsCommand ?? (settingsCommand = new DelegateCommand(() =>
            {
            }));
        }
    }

    #endregion

    #region IApplicationService

    public NonInteractiveAppService(
        IApplication application,
        IClientApplicationStartupMode startupMode,
        IRegionService regionService,
        IViewsService viewsService,
        IEventAggregator eventAggregator,
        IStringLocalizer localizer,
        IClientService clientService,
        IServerService serverService,
        IDialogService dialogService,
        INotificationService notificationService,
        IServerSettingsService serverSettingsService,
        IProcessIdentity processIdentity,
        IParametricLauncher parametricLauncher,
        IRecentListService recentListService,
        IHotKeyService hotKeyService,
        ILoggerFactory loggerFactory,
        IGroupPolicies groupPolicies,
        IWindowManager windowManager) : base(loggerFactory, groupPolicies, notificationService)
    {
        this.application = application;
        logger = loggerFactory.GetLogger<NonInteractiveAppService>();
        this.startupMode = startupMode;
        this.regionService = regionService;
        this.viewsService = viewsService;
        this.eventAggregator = eventAggregator;
        this.clientService = clientService;
        this.serverService = serverService;
        this.dialogService = dialogService;
        this.groupPolicies = groupPolicies;
        this.processIdentity = processIdentity;
        this.parametricLauncher = parametricLauncher;
        this.hotKeyService = hotKeyService;
        this.recentListService = recentListService;
        this.serverSettingsService = serverSettingsService;
        this.windowManager = windowManager;
    }

    private string? GetAutoLaunchItem()
    {
        // A group policy desktop name takes precedence. Otherwise the entitlement from the current
        // server's parametric preference is used, which requires serverService.Current to be set.
        // The result is null when neither is present.
        var interactiveItem = !string.IsNullOrEmpty(groupPolicies.DesktopName)
            ? groupPolicies.DesktopName
            : serverService.Current!.ParametricPreference?.Entitlement;

        logger.For().Debug($"Launch item for nonInteractive mode is '{interactiveItem}'");
        return interactiveItem;
    }

    private async void OnClientExitConfirmAsync()
    {
    }

    /// <summary>
    /// Start local services such as identity monitoring
    /// </summary>
    private void StartServices()
    {
        logger.For().Info("Starting services...");
        // The null-forgiving operator means this must run before ShutdownServices clears
        // processIdentity. The hot key is bound to the main window while that window is still
        // deferred.
        processIdentity!.Start();
        hotKeyService?.RegisterGrabDesktopHotKey(windowManager!.MainWindow);
    }

    /// <summary>
    /// Shutdown local services
    /// </summary>
    private void ShutdownServices()
    {
        logger.For().Info("Shutting down all services...");

        processIdentity?.Stop();
        processIdentity = null;

        hotKeyService?.UnregisterGrabDesktopHotKey(windowManager!.MainWindow);
        hotKeyService = null;

        // Runs on every ShutdownServices call, including a repeated one.
        clientService.Shutdown();
    }

    public override bool Startup()
    {
        logger.For().Debug("Starting {service} ...", nameof(NonInteractiveAppService));

        // The window is deferred and hidden before any service starts, so no UI appears during
        // startup. IsBackground is set before serverService.Startup runs.
        application.DeferMainWindow(true);
        application.Hide();
        serverService.IsBackground = true;

        // If the client service fails to start, neither the server service nor the local services
        // start, and false is returned.
        if (!clientService.Startup())
        {
            return false;
        }

        serverService.Startup();

        StartServices();

        return true;
    }

    public override void RequestShutdown(bool forcibly)
    {
        // Passes the flag through as the first positional argument of serverService.Shutdown.
        serverService.Shutdown(forcibly);
    }

    public override void OnExit()
    {
        // Local services stop before the base exit logic runs.
        ShutdownServices();
        base.OnExit();
    }

    #endregion

    #region IClientInstanceService

    public override void OnClientHide()
    {
        base.OnClientHide();
    }

    /// <summary>
    /// Shows the main client window and, when it is not active, activates it and brings it to the foreground.
    /// </summary>
    private void ShowMainWindowOnDemand()
    {
        logger.For().Debug("Surfacing the main client window on demand in nonInteractive mode.");

        // Lifts the deferral set in Startup before the window is shown.
        application.DeferMainWindow(false);
        application.Show();

        var mainWindow = windowManager!.MainWindow;
        // Activation is skipped when the window is missing, is not a live window, or is already
        // active.
        if (mainWindow is not null && mainWindow.IsWindow && !mainWindow.IsActive)
        {
            mainWindow.Activate();
            mainWindow.EnsureForeground();
        }
    }

    public override void OnClientShow()
    {
        base.OnClientShow();

        ShowMainWindowOnDemand();
    }

    #endregion

    #region IServerEventHandler

    public override void OnServerEntitlements(IServer server)
    {
        base.OnServerEntitlements(server);
        // Shows the entitlements view in MainRegion, passing the server under the "Server" key.
        regionService.NavigateTo(viewsService.ServerEntitlementsView, "MainRegion", new NavigationParameters
        {
            { "Server", server }
        });
    }

    public override void OnServerSettings(NavigationParameters parameters)
    {
        base.OnServerSettings(parameters);
        regionService.NavigateTo(viewsService.ServerSettingsView, "MainRegion", parameters);
    }

    public override void Shutdown()
    {
        // Unlike the other overrides, this does not call the base implementation.
        ShutdownServices();
    }

    public override void OnServerAuthenticate(ServerAuthenticateEventArgs args)
    {
        base.OnServerAuthenticate(args);

        var authentication = args.Authentication;
        var server = args.Server;

        // IT-325205: If the trust prompting dialog or certificate warning dialog is being displayed,
        // simply proceed to continue authentication process as user consent has been obtained.
        if (TryAutoAcceptTrustPrompt(args)) return;

        // SmartCard login case
        if (authentication.AuthType == HorizonAuthType.CertAuth)
        {
            // A smart card error reported by the server falls through to the failure path below.
            if (!string.IsNullOrEmpty(authentication.Error))
            {
                logger.For().Error("SmartCard authentication failed: '{Error}'.", authentication.Error);
            }
            else
            {
                // IT-209571: check if SmartCard pin is blocked due to 3 consequent login attempts with wrong pin.
                // it is blocked we won't try login with it again until the smart card PIN is unblocked.
                if (authentication.IsPinBlocked)
                {
                    logger.For().Warn("SmartCard PIN is blocked. Continuing authentication.");
                    // On this path no exit code is set and no shutdown happens.
                    server?.ContinueAuthentication();

                    // Stop here as we cannot proceed further as the server goes into a Challenge / response round.
                    return;
                }

                // PIN can be provided in Parametric launch.
                SecureString? pin = server?.ParametricPreference?.SmartCardPIN?.Copy();
                // Copy gives this call its own SecureString, separate from the preference's. A
                // missing preference or PIN yields null, which compares as false, so only a
                // non-empty PIN triggers auto-login; a zero-length PIN reaches the error below.
                if (pin?.Length > 0)
                {
                    string? userCompleted = server?.ParametricPreference?.UsernameHint;
                    logger.For().Info("Perform SmartCard auto-login in nonInteractive mode.");

                    server?.SubmitSmartCardAuth(null, pin, userCompleted);
                    return;
                }

                logger.For().Error("SmartCard authentication failed: SmartCardPIN is not provided.");
            }
        }
        else
        {
            logger.For().Error("Authentication required in nonInteractive mode. AuthType={authType}, Error={error}. No UI available to continue.", authentication.AuthType, authentication.Error);
        }

        // Reached by a smart card error, a missing PIN or any non-certificate authentication type.
        // The exit code is set and the parametric sensitive data is cleared before the server
        // shuts down.
        exitCode = ExitCode.AuthFailure;
        server?.ParametricPreference?.ClearSensitiveInfo();
        serverService.Shutdown(catapultIssued: true);
    }

    public override void OnServerAuthenticationFailed(ServerAuthenticationFailedEventArgs args)
    {
        base.OnServerAuthenticationFailed(args);

        // Any authentication failure ends the run with AuthFailure.
        exitCode = ExitCode.AuthFailure;
        serverService.Shutdown(catapultIssued: true);
    }

    public override void OnServerCertificateError(ServerCertificateErrorEventArgs args)
    {
        base.OnServerCertificateError(args);

        // IT-325205: Continue with certificate error if the Client is configured to proceed
        // despite certificate error (AutoProceedCertificateWarning is true).
        if (TryAutoProceedCertificateWarning(args)) return;

        // Reached only when TryAutoProceedCertificateWarning returned false.
        logger.For().Error("Failed to connect to '{ServerURL}' for error '{Error}'", args.Url, args.Error);

        exitCode = ExitCode.CertificateError;
        serverService.Shutdown(catapultIssued: true);
    }

    public override void OnServerConnectionFailed(ConnectionFailedEventArgs args)
    {
        base.OnServerConnectionFailed(args);

        exitCode = ExitCode.ServerConnetionFailed;
        serverService.Shutdown(catapultIssued: true);
    }

    public override void OnServerEntitlementNotFound()
    {
        base.OnServerEntitlementNotFound();

        // A missing launch item maps to LaunchItemNotFound.
        exitCode = ExitCode.LaunchItemNotFound;
        serverService.Shutdown(catapultIssued: true);
    }

    public override void OnServerError(ServerGeneralErrorEventArgs args)
    {
        base.OnServerError(args);

        // The exit code comes from the event arguments rather than a fixed value.
        exitCode = args.ExitCode;
        serverService.Shutdown(catapultIssued: true);
    }

    public override void OnServerIdleTimeout(IServer server)
    {
        base.OnServerIdleTimeout(server);

        exitCode = ExitCode.Timeout;
        // Idle timeout shuts down with catapultIssued false, unlike the broker timeout in
        // OnServerTimeout.
        serverService.Shutdown(catapultIssued: false);
    }

    public override void OnServerLoaded(IServer server)
    {
        base.OnServerLoaded(server);

        // Allow to show settings dialog now
        CanShowSettings = true;
    }

    public override void OnServerLoggedIn(IServer server)
    {
        base.OnServerLoggedIn(server);

        // Launches through the partner API skip the launch-item check entirely.
        if (startupMode.ParametricType == ParametricType.API)
        {
            // PCoIP doesn't require any other action at parametric mode if connection is successful.
            // Handling login here to allow workflow for legacy failure.
            logger.For().Info("The client is launched by Partner API.");
        }
        else
        {
            // IT-269358: Update logic to address that a single desktop session must be able to connect and set to autoconnect in nonInteractive mode without having to specify the desktop/application name.
            // Has a desktop/application name been specified? Exit with an error if they haven't and we aren't going to be auto-connecting to a single session.
            if (!(groupPolicies.SingleAutoConnect ?? server!.ParametricPreference?.SingleAutoConnect ?? false) && string.IsNullOrEmpty(GetAutoLaunchItem()))
            {
                // The group policy SingleAutoConnect, when set, overrides the parametric value,
                // and both missing count as false. If the policy is unset and the parametric value
                // is true, the check passes even without a name. If the policy is false and there
                // is no desktop name and no entitlement, the run ends here with InvalidArguments.
                logger.For().Error("Could not start client in nonInteractive mode without desktop/application specified.");

                exitCode = ExitCode.InvalidArguments;
                serverService.Shutdown(catapultIssued: true);
            }
        }
    }

    public override void OnServerLoggingOut(IServer server)
    {
        base.OnServerLoggingOut(server);
    }

    public override void OnServerLoggedOut(IServer server)
    {
        base.OnServerLoggedOut(server);

        // Settings are disabled again before the shutdown.
        CanShowSettings = false;
        serverService.Shutdown(catapultIssued: true);
    }

    public override void OnServerNotInComplianceError(NotInComplianceErrorEventArgs args)
    {
        base.OnServerNotInComplianceError(args);

        // Compliance errors map to Others and shut down with catapultIssued false.
        exitCode = ExitCode.Others;
        serverService.Shutdown(catapultIssued: false);
    }

    public override void OnServerShortcutsConfirm(IServer? server)
    {
        base.OnServerShortcutsConfirm(server);

        // Always creating shortcuts for k8s scenario, since scanning for icons file
        // may take a long time.
        server?.UserConfirmedShortcutsInstall(true);
    }

    public override void OnServerTimeout(BrokerTimeoutEventArgs args)
    {
        base.OnServerTimeout(args);

        // A meaningful forever session keeps the client running through a broker timeout;
        // otherwise it exits with Timeout.
        if (!args.Server.HasMeaningfulForeverSession)
        {
            logger.For().Info("Client quits due to broker session timed out.");

            // Client quits when broker wants to
            exitCode = ExitCode.Timeout;
            serverService.Shutdown(catapultIssued: true);
        }
        else
        {
            logger.For().Debug("Don't quit client as there is meaningful forever session running.");
        }
    }

    #endregion

    #region ISessionEventHandler

    public override void OnSessionConnected(ISession session)
    {
        base.OnSessionConnected(session);

        // Prelaunch sessions are skipped, so they never reach serverService.SessionConnected.
        if (!session.InPrelaunchMode)
        {
            // Update idle timer session state
            serverService.SessionConnected(session.Server);
        }
    }

    public override void OnSessionLaunchCancelled(IServer server)
    {
        base.OnSessionLaunchCancelled(server);

        serverService.Shutdown(catapultIssued: false);
    }

    /// <summary>
    /// Don't show notification in parametric mode as Client always quits when the sole session is terminated.
    /// </summary>
    protected override bool SuppressDisconnectNotification => true;

    public override void OnSessionDisconnected(SessionDisconnectedEventArgs args)
    {
        base.OnSessionDisconnected(args);

        // Only a disconnect that carries an error sets Timeout; a clean disconnect leaves exitCode
        // as it was. Either way the client shuts down.
        if (!string.IsNullOrEmpty(args.Error))
        {
            exitCode = ExitCode.Timeout;
        }

        serverService.Shutdown(catapultIssued: false);
    }

    public override void OnSessionLaunchFailed(LaunchFailedEventArgs args)
    {
        base.OnSessionLaunchFailed(args);

        // A launch failure maps to LaunchFailure and shuts down with catapultIssued false.
        exitCode = ExitCode.LaunchFailure;
        serverService.Shutdown(catapultIssued: false);
    }

    #endregion
}
