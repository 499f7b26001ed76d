/*
 * Drives the client's main window, its commands and its reactions to server, session and lifecycle
 * events. Most event overrides call their base handler first, then either move the "MainRegion"
 * region to a view with NavigationParameters, or show a modal content dialog owned by the main
 * window. Startup can show a first-run wizard while the main window is held back, then starts the
 * client and server services, auto-connects when no server is current, and starts the helper
 * services. OnOOBEComplete later releases the window through the close token it shares with
 * Startup. Availability flags are re-announced with RaisePropertyChanged whenever a server event
 * changes them.
 */
using Horizon.Client.Contracts;
using Horizon.Client.UI;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Assets;
using Horizon.Client.Models.Requests;
using Horizon.Client.ViewModels.OOBE;
using Prism.Regions;
using IDialogParameters = Prism.Services.Dialogs.IDialogParameters;
using DialogParameters = Prism.Services.Dialogs.DialogParameters;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using IDialogService = Horizon.Client.UI.IDialogService;

namespace Horizon.Client.Services;

/// <summary>
/// Application service for the main window. The commands decide between a page inside the main
/// window and a standalone dialog window, based on CanShowMainWindow.
/// </summary>
public class MainAppService : BaseApplicationService
{
    private readonly IEventAggregator eventAggregator;
    private readonly IRegionService regionService;
    private readonly IDialogService contentDialogService;
    private readonly IPluginInstallationService fileInstallationService;
    private readonly ILogger logger;
    private readonly IParametricLauncher parametricLauncher;
    private readonly IRecentListService jumpListService;
    private readonly IServerSettingsService serverSettingsViewService;
    private readonly IAboutViewService aboutViewService;
    private readonly ITimerService timerService;
    private readonly IApplication app;
    /// <summary>
    /// Not readonly: ShutdownServices sets this to null after shutting the updater down, so a
    /// repeated shutdown skips it.
    /// </summary>
    private IAutoUpdateService autoUpdateService;
    private readonly IClientService clientService;
    /// <summary>
    /// Not readonly: ShutdownServices clears it after unregistering the hot key from the main
    /// window.
    /// </summary>
    private IHotKeyService hotKeyService;
    /// <summary>
    /// Not readonly: it is stopped and cleared in ShutdownServices, and also cleared when Shutdown
    /// succeeds.
    /// </summary>
    private IProcessIdentity processIdentity;
    /// <summary>
    /// Backing fields for the lazily created commands. The `??=` in each getter builds a command
    /// once and returns that same instance afterwards.
    /// </summary>
    private Prism.Commands.DelegateCommand aboutCommand;
    private Prism.Commands.DelegateCommand exitCommand;
    private Prism.Commands.DelegateCommand settingsCommand;
    private Prism.Commands.DelegateCommand showClientCommand;
    private Prism.Commands.DelegateCommand processManagerCommand;
    /// <summary>
    /// Standalone About window, used when the main window may not be shown. It is kept so a later
    /// click can bring the existing window forward instead of opening a second one.
    /// </summary>
    private IDialog aboutDialog;
    /// <summary>
    /// Standalone settings window, kept for the same reuse as aboutDialog. It is closed when a
    /// server starts logging out.
    /// </summary>
    private IDialog settingsDialog;
    private bool isLaunchMinimized;
    /// <summary>
    /// Set to true by OnServerLoaded and reset to false on idle timeout, broker timeout, logging
    /// out and logout. CanShowProcessManager also needs a current server.
    /// </summary>
    private bool isProcessManagerAvailable;

    private readonly IServerService serverService;
    private readonly IStringLocalizer localizer;
    private INotificationService notificationService;
    private readonly IGroupPolicies groupPolicies;
    private readonly IPreference preference;
    private readonly IViewsService viewsService;
    private readonly IWindowManager windowManager;
    /// <summary>
    /// The same token is passed to the wizard dialog in Startup and closed in OnOOBEComplete, which
    /// is how the wizard is dismissed from code.
    /// </summary>
    private readonly DialogCloseToken oobeCloseToken = new();

    private IWindow MainWindow => windowManager.MainWindow;

    /// <summary>
    /// True only when the DesktopName policy is null or empty and the current server is not in
    /// IsWs1Mode. A null server or a null flag counts as not IsWs1Mode. Example: DesktopName set to
    /// any non-empty name gives false, whatever the server state.
    /// </summary>
    public override bool CanShowMainWindow => string.IsNullOrEmpty(groupPolicies.DesktopName) && serverService?.Current?.IsWs1Mode != true;

    /// <summary>
    /// A null HideSettingsInToolbar policy counts as not hidden. Settings also require the
    /// entitlements view to be the active view in "MainRegion".
    /// </summary>
    public bool CanShowSettings => !(groupPolicies.HideSettingsInToolbar ?? false) && regionService.IsActiveView("MainRegion", viewsService.ServerEntitlementsView);

    public bool CanShowProcessManager => isProcessManagerAvailable
                                         && serverService?.Current is not null;

    /// <summary>
    /// Read from the application's indexer under the key "NotifyIcon".
    /// </summary>
    public object NotifyIcon => app[nameof(NotifyIcon)];

    /// <summary>
    /// Each get returns a new command. Running it re-raises change notifications so bound menu
    /// items re-read CanShowSettings and CanShowProcessManager before the menu opens.
    /// </summary>
    public Prism.Commands.DelegateCommand ShowContextMenuCommand => new(() =>
        {
            RaisePropertyChanged(nameof(CanShowSettings));
            RaisePropertyChanged(nameof(CanShowProcessManager));
        });

    public Prism.Commands.DelegateCommand AboutCommand => aboutCommand ??= new Prism.Commands.DelegateCommand(() =>
        {
            // When the main window is allowed, About becomes a page in it, and any standalone
            // About window is closed so the two don't coexist.
            if (CanShowMainWindow)
            {
                if ((aboutDialog as IWindow)?.IsWindow ?? false)
                {
                    (aboutDialog as Window)?.Close();
                }

                // Clearing IsBackground before showing marks the client as in use in the
                // foreground. Shutdown and the idle-timeout logic read this flag.
                serverService.IsBackground = false;
                OnClientShow();

                // Navigating only when About isn't already active avoids reloading the page that
                // is on screen.
                if (!regionService.IsActiveView("MainRegion", "AboutView"))
                {
                    aboutViewService.NavigateToPage();
                }
            }
            else
            {
                // When the main window is not allowed, a live About window is reactivated.
                // Otherwise a new dialog is created and remembered for the next click.
                if ((aboutDialog as IWindow)?.IsWindow ?? false)
                {
                    (aboutDialog as IWindow)?.Activate();
                }
                else
                {
                    aboutDialog = aboutViewService.ShowDialog();
                }
            }
        });

    public Prism.Commands.DelegateCommand ShowClientCommand => showClientCommand ??= new Prism.Commands.DelegateCommand(() =>
        {
            logger.For().Info("The user clicked 'Show Renvivan Horizon Client'.");

            // Only when the main window may be shown does the click clear the background state and
            // the minimized-launch flag. Otherwise the request is only logged.
            if (CanShowMainWindow)
            {
                serverService.IsBackground = false;
                isLaunchMinimized = false;

                OnClientShow();
            }
            else
            {
                logger.For().Info("The main window can not be shown.");
            }
        });

    public Prism.Commands.DelegateCommand ExitCommand => exitCommand ??= new Prism.Commands.DelegateCommand(async () =>
        {
            logger.For().Info("The user clicked 'Exit', will exit the client.");

            // Shutdown(true) runs only when RequestClientExitAsync reports that exit is allowed,
            // either because nothing meaningful is running or because the user confirmed.
            if (await RequestClientExitAsync())
            {
                serverService.Shutdown(true);
            }
        });

    public Prism.Commands.DelegateCommand SettingsCommand => settingsCommand ??= new Prism.Commands.DelegateCommand(() =>
        {
            logger.For().Info("The user clicked 'Settings'.");

            // The checks run in order: settings hidden or the wrong view active means nothing is
            // shown. Otherwise the main-window rule picks between an in-window page and a
            // standalone dialog, mirroring AboutCommand.
            if (!CanShowSettings)
            {
                logger.For().Debug("We can't show settings.");
            }
            else if (CanShowMainWindow)
            {
                if ((settingsDialog as IWindow)?.IsWindow ?? false)
                {
                    (settingsDialog as Window)?.Close();
                }

                serverService.IsBackground = false;
                OnClientShow();

                // Opens the current server's settings on the Desktops tab.
                serverSettingsViewService.NavigateToPage(serverService.Current, SettingType.Desktops);
            }
            else
            {
                if ((settingsDialog as IWindow)?.IsWindow ?? false)
                {
                    (settingsDialog as IWindow)?.Activate();
                }
                else
                {
                    // The standalone dialog receives the same server and Desktops tab; the null is
                    // passed through unchanged.
                    settingsDialog = serverSettingsViewService.ShowDialog(serverService.Current, SettingType.Desktops, null);
                }
            }
        });

    public Prism.Commands.DelegateCommand ProcessManagerCommand => processManagerCommand ??= new Prism.Commands.DelegateCommand(() =>
        {
            logger.For().Info("The user clicked 'Process Manager'.");

            if (serverService.Current is not null)
            {
                logger.For().Debug("No process manager for {server}.", serverService.Current.Uri);
            }
        });

    public MainAppService(IApplication app, IAboutViewService aboutViewService,
                          IRegionService regionService, IEventAggregator eventAggregator,
                          IPluginInstallationService fileInstallationService,
                          IStringLocalizer localizer,
                          IClientService clientService, IServerService serverService,
                          IDialogService contentDialogService, INotificationService notificationService,
                          IServerSettingsService serverSettingsViewService,
                          IViewsService viewsService, IWindowManager windowManager, IPreference preference,
                          IProcessIdentity processIdentity, IParametricLauncher parametricLauncher,
                          IAutoUpdateService autoUpdateService,
                          IRecentListService jumpListService, IHotKeyService hotKeyService,
                          ITimerService timerService, ILoggerFactory loggerFactory, IGroupPolicies groupPolicies)
        : base(loggerFactory, groupPolicies, notificationService)
    {
        // The logger is typed to this class; the base constructor receives the factory, the
        // policies and the notification service separately.
        logger = loggerFactory.GetLogger<MainAppService>();
        this.eventAggregator = eventAggregator;
        this.fileInstallationService = fileInstallationService;
        this.aboutViewService = aboutViewService;
        this.regionService = regionService;
        this.contentDialogService = contentDialogService;
        this.processIdentity = processIdentity;
        this.autoUpdateService = autoUpdateService;
        this.parametricLauncher = parametricLauncher;
        this.jumpListService = jumpListService;
        this.serverSettingsViewService = serverSettingsViewService;
        (this.app, this.clientService, this.serverService, this.localizer, this.notificationService, this.groupPolicies, this.preference, this.viewsService, this.windowManager) = (app, clientService, serverService, localizer, notificationService, groupPolicies, preference, viewsService, windowManager);
        this.hotKeyService = hotKeyService;
        this.timerService = timerService;
    }

    /// <summary>
    /// Dialog with a primary and an optional close button. Primary is the default button and the
    /// dialog is owned by the main window.
    /// </summary>
    protected Task<DialogResult> ShowContentDialogAsync(string title, object content, string primaryButtonText, string closeButtonText = null) =>
        contentDialogService.ShowContentAsync(title, content, primaryButtonText, null, closeButtonText, DialogButton.Primary, windowManager.MainWindow);

    /// <summary>
    /// Shows a registered dialog view by name with its parameters. No title, no default button, and
    /// the main window as owner.
    /// </summary>
    protected Task<DialogResult> ShowContentDialogAsync(string viewName, IDialogParameters parameters) =>
        contentDialogService.ShowContentAsync(null, viewName, parameters, null, null, null, DialogButton.None, windowManager.MainWindow);

    private void RequestAutoConnectToServer()
    {
        // Candidates are tried in order: the enforced policy URL, then the user's auto-connect
        // preference, then the policy auto-connect URL. The first non-null value wins. Example: an
        // enforced URL that builds to an HTTPS URI skips the other two, even if the user set a
        // preference.
        var uri = groupPolicies.EnforcedServerURL.BuildHttpsUri();

        if (uri is not null)
        {
            logger.For().Debug("Forced to connect to server '{ServerURL}' by policy setting.", groupPolicies.EnforcedServerURL);
        }
        else if ((uri = preference.AutoConnectServer) is not null)
        {
            logger.For().Debug("Connect to user configured auto connect server '{AutoConnectServer}'.", preference.AutoConnectServer);
        }
        else if ((uri = groupPolicies.AutoConnectServerURL.BuildHttpsUri()) is not null)
        {
            logger.For().Debug("Connect to policy configured auto connect server '{ServerURL}'.", groupPolicies.AutoConnectServerURL);
        }

        // If none of the three sources yields a URI, no connection is requested.
        if (uri is not null)
        {
            var server = serverService.CreateServer(uri);
            serverService.RequestConnect(new ServerConnectRequest(server, serverService));
        }
    }

    private async Task<bool> RequestClientExitAsync()
    {
        // With no current server, the `?.` chain yields null, `?? false` turns it into false, and
        // the method returns true, so exit is allowed without asking.
        if (!(serverService.Current?.MeaningfulSessions.Any() ?? false))
        {
            return true;
        }

        // ConfigureAwait(true) keeps the continuation on the captured context. The Yes button is
        // primary, so only Yes returns true.
        var result = await ShowContentDialogAsync(Resources.ExitApplicationConfirm_Title, Resources.ExitApplicationConfirm_Text, Resources.YES_Text, Resources.NO_Text).ConfigureAwait(true);

        return result == DialogResult.Primary;
    }

    private void StartServices()
    {
        logger.For().Info("Starting services...");
        // Each service is null-checked, so a service already cleared by ShutdownServices is
        // skipped.
        processIdentity?.Start();
        // The desktop grab hot key is registered against the main window; ShutdownServices
        // unregisters it against the same window.
        hotKeyService?.RegisterGrabDesktopHotKey(MainWindow);
        jumpListService?.SetUp();
        autoUpdateService?.Startup();
    }

    private void ShutdownServices()
    {
        logger.For().Info("Shuting down all services...");
        processIdentity?.Stop();
        // Each stopped service is set to null, so when ShutdownServices runs a second time
        // (OnClientQuit and then OnExit), the `?.` calls find nothing left to stop.
        processIdentity = null;

        autoUpdateService?.Shutdown();
        autoUpdateService = null;

        // The notification service is only dropped here, not shut down.
        notificationService = null;

        hotKeyService?.UnregisterGrabDesktopHotKey(MainWindow);
        hotKeyService = null;
    }

    public override bool Startup()
    {
        // Resets the minimized-launch flag for this startup run.
        isLaunchMinimized = false;

        if (preference.OOBEAvailable)
        {
            try
            {
                logger.For().Debug("Showing the first-run wizard ...");
                // The main window is held back first, then the wizard is started without awaiting
                // it. Startup continues while the wizard is open, and OnOOBEComplete closes it
                // through oobeCloseToken and releases the window.
                app.DeferMainWindow(true); _ = contentDialogService.ShowContentAsync(null, viewsService.OOBEMainWindow, new DialogParameters(), null, null, null, DialogButton.None, null, closeToken: oobeCloseToken);
            }
            catch (InvalidOperationException ex)
            {
                // An InvalidOperationException while opening the wizard quits the client, and
                // Startup returns false before any service starts.
                logger.For().Exception(ex, "The main window has been closed.");
                OnClientQuit();
                return false;
            }
        }

        logger.For().Debug("Starting {service} ...", nameof(MainAppService));

        

        

        // If the client service fails to start, the helper services are shut down, a forced
        // shutdown is requested, and Startup reports failure.
        if (!clientService.Startup())
        {
            OnClientQuit();
            return false;
        }

        serverService.Startup();
        // Auto-connect runs only when the server service has no current server after its own
        // startup.
        if (serverService.Current is null)
        {
            RequestAutoConnectToServer();
        }

        // Helper services start last, after the server service, and only on the success path.
        StartServices();
        return true;
    }

    /// <summary>
    /// The wizard closes and the main window, held back while it ran, is shown.
    /// </summary>
    public override void OnOOBEComplete()
    {
        base.OnOOBEComplete();
        // Closes the wizard dialog opened in Startup, then lifts the hold on the main window
        // before showing it, so the Show call is not held back.
        oobeCloseToken.Close();
        app.DeferMainWindow(false);
        app.Show();
    }

    public override void Shutdown()
    {
        // The background flag is read before Shutdown(false), so the later notification check uses
        // the value from before that call.
        var background = serverService.IsBackground;

        // When the non-forced shutdown is accepted, processIdentity is dropped. Otherwise, if the
        // client was in the foreground and an application session is running, the user is notified
        // that the client keeps running in the background.
        if (serverService.Shutdown(false))
        {
            processIdentity = null;
        }
        else if (!background && (serverService.Current?.MeaningfulSessions.Any(s => s.IsApplication) ?? false))
        {
            notificationService.SendNotification(Resources.RunInBackground_Title, Resources.RunInBackground_Text, null);
        }
    }

    public override void RequestShutdown(bool forcibly)
    {
        // Passes the forcibly flag straight to the server service.
        serverService.Shutdown(forcibly);
    }

    public override void OnExit()
    {
        ShutdownServices();
        base.OnExit();
    }

    public override void OnClientShow()
    {
        base.OnClientShow();

        // Show and Hide act only while the main window still exists as a window. A closed main
        // window is logged and left alone.
        if (!(MainWindow?.IsWindow ?? false))
        {
            logger.For().Debug("The main window has been closed. Can't show it again.");
        }
        else
        {
            logger.For().Debug("The client is requested to show main window.");
            app.Show();
            // After Show, the main window is brought to the foreground.
            MainWindow?.EnsureForeground();
        }
    }

    public override void OnClientHide()
    {
        base.OnClientHide();

        if (!(MainWindow?.IsWindow ?? false))
        {
            logger.For().Debug("The main window has been closed. Can't hide it again.");
        }
        else
        {
            logger.For().Debug("The client is requested to hide main window.");
            app.Hide();
        }
    }

    public void OnClientQuit()
    {
        // Services are stopped and any standalone About window is closed before shutdown is
        // requested.
        ShutdownServices();

        if ((aboutDialog as IWindow)?.IsWindow ?? false)
        {
            (aboutDialog as Window)?.Close();
        }


        // Calls the base class RequestShutdown directly with forcibly true, not this class's
        // override, so serverService.Shutdown is not invoked from here.
        base.RequestShutdown(true);
    }

    public override void OnClientAbout()
    {
        base.OnClientAbout();
        regionService.NavigateTo("AboutView", "MainRegion");
    }

    public override void OnClientSettings(Prism.Regions.NavigationParameters parameters)
    {
        base.OnClientSettings(parameters);
        regionService.NavigateTo(viewsService.ClientSettingsView, "MainRegion", parameters);
    }

    public override void OnNewServerAdding()
    {
        base.OnNewServerAdding();
        regionService.NavigateTo("NewServerView", "MainRegion");
    }

    public override void OnNewServerCancelled()
    {
        base.OnNewServerCancelled();
        regionService.NavigateTo("ServersView", "MainRegion");
    }

    public override void OnServerAuthenticate(ServerAuthenticateEventArgs args)
    {
        base.OnServerAuthenticate(args);
        // Maps the authentication type to a screen name. WindowsPasswordExpired, Anonymous,
        // CertAuth and X509Certificate have named screens, with the last two sharing
        // X509CertificateAuth. Any other type uses its enum name as the screen name.
        var screen = (Name: args.Authentication.AuthType switch
        {
            SDK.HorizonAuthType.WindowsPasswordExpired => AuthenticationScreenNames.WindowPasswordChange,
            SDK.HorizonAuthType.Anonymous => AuthenticationScreenNames.AnonymousAuth,
            SDK.HorizonAuthType.CertAuth or SDK.HorizonAuthType.X509Certificate => AuthenticationScreenNames.X509CertificateAuth,
            var type => type.ToString()
        }, args.Server);
        // The screen name, the server and the full authentication object go to the authentication
        // view, and the client is then shown so the prompt is visible.
        regionService.NavigateTo(viewsService.ServerAuthenticationView, "MainRegion", new Prism.Regions.NavigationParameters { { "Screen", screen.Name }, { "Server", screen.Server }, { "Authentication", args.Authentication } });
        OnClientShow();
    }

    public override void OnServerAuthenticating(ServerAuthenticatingEventArgs args)
    {
        base.OnServerAuthenticating(args);
        regionService.NavigateTo("AuthenticatingView", "MainRegion", new Prism.Regions.NavigationParameters
        {
            { "Server", args.Server },
            { "Endpoint", args.AuthenticationEndpoint }
        });
    }

    public override void OnServerAuthenticationFailed(ServerAuthenticationFailedEventArgs args)
    {
        base.OnServerAuthenticationFailed(args);
        regionService.NavigateTo("AuthenticationFailedView", "MainRegion", new Prism.Regions.NavigationParameters
        {
            { "Server", args.Server },
            { "Error", args.Error }
        });
    }

    public override void OnServerCertificateError(ServerCertificateErrorEventArgs args)
    {
        base.OnServerCertificateError(args);
        regionService.NavigateTo("CertificateErrorView", "MainRegion", new Prism.Regions.NavigationParameters { { "Server", args.Server }, { "Error", args.Error }, { "ErrorCode", args.ErrorCode }, { "Certificates", args.Certificates }, { "SecondaryConnection", args.SecondaryConnection } });
    }

    public override void OnServerConnected(IServer server)
    {
        base.OnServerConnected(server);
        // Re-announced because CanShowMainWindow depends on the current server's IsWs1Mode, which
        // can change once a server is connected.
        RaisePropertyChanged(nameof(CanShowMainWindow));
    }

    public override void OnServerConnecting(IServer server)
    {
        base.OnServerConnecting(server);
        // Open dialogs are closed before switching to the connecting view. The main window is then
        // shown; CanShowMainWindow is not checked first.
        eventAggregator.GetEvent<CloseActiveDialogsEvent>().Publish();
        regionService.NavigateTo(viewsService.ServerConnectingView, "MainRegion", new Prism.Regions.NavigationParameters { { "server", server } });
        OnClientShow();
    }

    public override void OnServerConnectionFailed(ConnectionFailedEventArgs args)
    {
        base.OnServerConnectionFailed(args);
        regionService.NavigateTo("ConnectFailedView", "MainRegion", new Prism.Regions.NavigationParameters { { "Error", args.Error }, { "Server", args.Server } });
    }

    public override async void OnServerDisconnectRequest(ServerDisconnectRequestEventArgs args)
    {
        base.OnServerDisconnectRequest(args);

        // A server that is not logged in is disconnected without a prompt. A logged-in server gets
        // a confirmation whose view model depends on whether this is a sign-out or a log-off.
        if (args.Server.IsLoggedIn)
        {
            DialogResult result;
            System.Windows.Input.ICommand confirmed;

            if (args.SignOut)
            {
                var viewModel = new ViewModels.SignoutConfirmViewModel(args.Server);
                confirmed = viewModel.SignOutAccountConfirmed;
                // Cancel is passed as the secondary button, so it produces DialogResult.Secondary.
                result = await contentDialogService.ShowContentAsync(Resources.OAuthCode_SignoutConfirm_Title, viewModel, Resources.OK_Text, Resources.Cancel_Text, null, DialogButton.Primary, MainWindow).ConfigureAwait(true);
            }
            else
            {
                var viewModel = new ViewModels.ServerLogOffConfirmViewModel(args.Server);
                confirmed = viewModel.LogOffServerConfirmed;
                result = await contentDialogService.ShowContentAsync(Resources.ServerLogOffConfirm_Title, viewModel, Resources.OK_Text, Resources.Cancel_Text, null, DialogButton.Primary, MainWindow).ConfigureAwait(true);
            }

            // Secondary cancels pending server actions, and Primary runs the view model's confirm
            // command. Any other result, such as None, does nothing.
            if (result == DialogResult.Secondary)
            {
                serverService.CancelPendingActions();
            }
            else if (result == DialogResult.Primary)
            {
                confirmed.Execute(null);
            }
        }
        else
        {
            logger.For().Debug("Don't show confirm but just disconnect a not logged in server.");
            args.Server.Disconnect(false);
        }
    }

    public override async void OnServerEntitlementNotFound()
    {
        base.OnServerEntitlementNotFound();

        var view = Resources.LaunchItemNotFound_Text;
// Any result other than None counts as acknowledged. Only a current server in IsWs1Mode is then
// told that the action was cancelled.
if (await ShowContentDialogAsync(Resources.ItemNotFound_Title, view, Resources.OK_Text).ConfigureAwait(true) != DialogResult.None)
        {
            if (serverService.Current?.IsWs1Mode ?? false)
            {
                serverService.Cancelled();
            }
        }
    }

    public override void OnServerEntitlements(IServer server)
    {
        base.OnServerEntitlements(server);
        regionService.NavigateTo(viewsService.ServerEntitlementsView, "MainRegion", new Prism.Regions.NavigationParameters { { "Server", server } });
    }

    public override async void OnServerError(ServerGeneralErrorEventArgs args)
    {
        base.OnServerError(args);

        var view = args.Message;
        // The title comes from the error kind. The server is disconnected only after the dialog
        // closes, and only if the event carries one.
        await ShowContentDialogAsync(GetErrorTitle(args.Kind), view, Resources.OK_Text).ConfigureAwait(true);

        args.Server?.Disconnect(false);
    }

    public override async void OnUnsupportedVersionError(BrokerUnsupportedVersionErrorEventArgs args)
    {
        base.OnUnsupportedVersionError(args);

        var view = args.Message;
        await ShowContentDialogAsync(Resources.BrokerWarning_Title, view, Resources.OK_Text).ConfigureAwait(true);

        // The server is marked logged out only after the user closes the warning.
        serverService.LoggedOut(args.Server);
    }

    public override async void OnServerIdleTimeout(IServer server)
    {
        base.OnServerIdleTimeout(server);
        // The idle timeout makes the process manager unavailable and clears the server's
        // GetStuffBackConfirmed flag before choosing a dialog.
        isProcessManagerAvailable = false;
        RaisePropertyChanged(nameof(CanShowProcessManager));

        server.GetStuffBackConfirmed = false;
        // Cases are checked in order. The policy suppresses every dialog. A server without reauth,
        // or a SAML-authenticated one in the background while the current server has a desktop
        // session, gets the disconnected dialog. A background client whose current server has no
        // desktop session gets none, because a null server doesn't match `== false`. Every other
        // case gets the reconnect dialog.
        if (groupPolicies.DisableClientIdleTimeOutMessage ?? false)
        {
            logger.For().Debug("Don't pop up the idle timeout dialog as the GPO DisableClientIdleTimeOutMessage is enabled.");
        }
        else if (server?.IsReauthAvailable != true
            || (server.IsSamlAuthenticated && serverService.IsBackground && (serverService.Current?.HasDesktopSession ?? false)))
        {
            logger.For().Debug("Pop up session disconnected dialog as current login type doesn't support reauth.");
            await ShowContentDialogAsync(Resources.ApplicationSessionsDisconnected_Title, Resources.ApplicationSessionsDisconnected_Text, Resources.OK_Text).ConfigureAwait(true);
        }
        else if (serverService.IsBackground && serverService.Current?.HasDesktopSession == false)
        {
            logger.For().Debug("Don't pop up idle timeout dialog as client will quit immediately");
        }
        else
        {
            await ShowContentDialogAsync(Resources.ReconnectConfirm_Title, Resources.ReconnectConfirm_Text, Resources.OK_Text).ConfigureAwait(true);
        }
    }

    public override async void OnServerIdleTimeoutWarn(IdleTimeoutWarningEventArgs args)
    {
        base.OnServerIdleTimeoutWarn(args);

        // (30 - 1) * 1000 = 29000, so the warning dialog closes itself after 29 seconds.
        var milliseconds = (30 - 1) * 1000;

        var dialog = new DialogCloseToken();
        var task = Task.Run(async () =>
        {
            // The timer runs on the thread pool, so Close is marshalled through app.Invoke.
            // NotOnCanceled limits the continuation to a delay that was not cancelled.
            await Task.Delay(milliseconds).ContinueWith(_ => { app.Invoke(() => dialog.Close()); },
                                                        TaskContinuationOptions.NotOnCanceled);
        });
        await contentDialogService.ShowContentAsync(Resources.IdleTimeoutWarning_Title, Resources.IdleTimeoutWarning_Text, Resources.OK_Text, null, null, DialogButton.Primary, MainWindow, dialogCloseToken: dialog).ConfigureAwait(true);
    }

    public override void OnServerLoaded(IServer server)
    {
        base.OnServerLoaded(server);

        isProcessManagerAvailable = true;
        RaisePropertyChanged(nameof(CanShowProcessManager));

        // The server settings view is never replaced by the entitlements view when a server
        // finishes loading.
        if (regionService.IsActiveView("MainRegion", "ServerSettingsView"))
        {
            return;
        }

        regionService.NavigateTo(viewsService.ServerEntitlementsView, "MainRegion", new Prism.Regions.NavigationParameters { { "Server", server } });
    }

    public override void OnServerLoggedIn(IServer server)
    {
        base.OnServerLoggedIn(server);

        // Starts the installation service for this server; OnServerLoggingOut stops it.
        fileInstallationService.Start(server);
    }

    public override void OnServerLoggedOut(IServer server)
    {
        base.OnServerLoggedOut(server);

        isProcessManagerAvailable = false;
        // Both flags are re-announced because logout clears the process manager and can change the
        // current server used by CanShowMainWindow.
        RaisePropertyChanged(nameof(CanShowMainWindow));
        RaisePropertyChanged(nameof(CanShowProcessManager));
        regionService.NavigateTo("ServersView", "MainRegion");
    }

    public override async void OnServerLoggingOffDesktop(LogoffDesktopRequestEventArgs args)
    {
        base.OnServerLoggingOffDesktop(args);

        // The action runs only on OK (Primary); Cancel or closing the dialog leaves the desktop
        // alone. Reset and restart below follow the same pattern.
        var result = await ShowContentDialogAsync(Resources.LogoffDesktopConfirm_Title, Resources.LogoffDesktopConfirm_Text, Resources.OK_Text, Resources.Cancel_Text).ConfigureAwait(true);

        if (result == DialogResult.Primary)
        {
            args.Server.LogoffDesktop(args.EntitlementId);
        }
    }

    public override void OnServerLoggingOut(IServer server)
    {
        base.OnServerLoggingOut(server);

        // Order on logging out: stop installations, drop the process manager, close all active
        // dialogs and the standalone settings window, then show the logging-out view.
        fileInstallationService.Stop();
        isProcessManagerAvailable = false;
        RaisePropertyChanged(nameof(CanShowProcessManager));
        eventAggregator.GetEvent<CloseActiveDialogsEvent>().Publish();

        if ((settingsDialog as IWindow)?.IsWindow ?? false)
        {
            (settingsDialog as Window)?.Close();
        }

        regionService.NavigateTo(viewsService.ServerLoggingOutView, "MainRegion");
    }

    public override void OnServerNotInComplianceError(NotInComplianceErrorEventArgs args)
    {
        base.OnServerNotInComplianceError(args);
        regionService.NavigateTo("NotInComplianceErrorView", "MainRegion", new Prism.Regions.NavigationParameters { { "Error", args.ErrorMessage }, { "Server", args.Server } });
    }

    public override void OnServerReAuthCanceled(IServer server)
    {
        base.OnServerReAuthCanceled(server);

        // After a cancelled reauth, the server's entitlements are shown again.
        regionService.NavigateTo(viewsService.ServerEntitlementsView, "MainRegion", new Prism.Regions.NavigationParameters { { "Server", server } });
    }

    public override void OnServerRefreshed(IServer server)
    {
        base.OnServerRefreshed(server);
        // As in OnServerLoaded, an open server settings view is left in place instead of showing
        // the refreshing view.
        if (regionService.IsActiveView("MainRegion", "ServerSettingsView"))
        {
            return;
        }

        regionService.NavigateTo("RefreshingView", "MainRegion");
    }

    public override async void OnServerResetingDesktop(ResetDesktopRequestEventArgs args)
    {
        base.OnServerResetingDesktop(args);

        var result = await ShowContentDialogAsync(Resources.ResetDesktopConfirm_Text, Resources.ResetDesktopDescription_Text, Resources.OK_Text, Resources.Cancel_Text).ConfigureAwait(true);

        if (result == DialogResult.Primary)
        {
            args.Server.ResetDesktop(args.EntitlementId);
        }
    }

    public override async void OnServerRestartingDesktop(RestartDesktopRequestEventArgs args)
    {
        base.OnServerRestartingDesktop(args);

        var result = await ShowContentDialogAsync(Resources.RestartDesktopConfirm_Text, Resources.RestartDesktopDescription_Text, Resources.OK_Text, Resources.Cancel_Text).ConfigureAwait(true);

        if (result == DialogResult.Primary)
        {
            args.Server.RestartDesktop(args.EntitlementId);
        }
    }

    public override void OnServerRestrictClientVersionWarn(ClientVersionWarningEventArgs args)
    {
        base.OnServerRestrictClientVersionWarn(args);

        // A null or empty warning sends no notification. The `?.` covers the service having been
        // cleared by ShutdownServices.
        if (!string.IsNullOrEmpty(args.Warning))
        {
            notificationService?.SendNotification(args.Title, args.Warning, null);
        }
    }

    public override void OnServerSettings(Prism.Regions.NavigationParameters parameters)
    {
        base.OnServerSettings(parameters);
        regionService.NavigateTo("ServerSettingsView", "MainRegion", parameters);
    }

    public override void OnServerShortcutsConfirm(IServer server)
    {
        base.OnServerShortcutsConfirm(server);
        // While the client is in the background, no shortcut question is asked and the server gets
        // no answer.
        if (serverService.IsBackground)
        {
            logger.For().Debug("Ignore installing shortcuts due to the client is in background.");
            return;
        }

        // The dialog runs inside app.Invoke. A None result leaves the question unanswered; any
        // other result is reported, with true only for Yes (Primary).
        app.Invoke(async () =>
        {
            var result = await ShowContentDialogAsync(Resources.CreateShortcutMenu_Text, server.Uri?.Host, Resources.YES_Text, Resources.NO_Text).ConfigureAwait(true);
            if (result != DialogResult.None)
            {
                server.UserConfirmedShortcutsInstall(result == DialogResult.Primary);
            }
        });
    }

    public override async void OnServerSwitchProtocol(SwitchProtocolEventArgs args)
    {
        base.OnServerSwitchProtocol(args);

        // The whole event args object is handed to the switch-protocol view under the key "Data".
        await ShowContentDialogAsync(viewsService.SwitchProtocolView, new DialogParameters { { "Data", args } }).ConfigureAwait(true);
    }

    public override async void OnServerTimeout(BrokerTimeoutEventArgs args)
    {
        base.OnServerTimeout(args);
        // A broker timeout makes the process manager unavailable, whether or not the timeout
        // message is shown.
        isProcessManagerAvailable = false;
        RaisePropertyChanged(nameof(CanShowProcessManager));

        var server = args.Server;

        // The policy is read as false when null. In that case the timeout view is shown and
        // handling stops there.
        if (!(groupPolicies.DisableDisconnectMessages ?? false))
        {
            regionService.NavigateTo(viewsService.BrokerSessionTimeoutView, "MainRegion", new Prism.Regions.NavigationParameters { { "Server", server }, { "Message", args.Message } });
            // The timed-out screen stays until its Close, which signs out or keeps the forever session.
            return;
        }
        else
        {
            logger.LogDebug("No server session time out message to pop up because the GPO DisableServerSessionTimeOutMessage is enabled.");
        }

        // With messages suppressed, a server without a meaningful forever session is logged out
        // after returning to the servers list. Otherwise only the window is hidden and the session
        // stays.
        if (!server.HasMeaningfulForeverSession)
        {
            regionService.NavigateTo(viewsService.ServersView, "MainRegion");
            serverService.LoggedOut(server);
        }
        else
        {
            logger.For().Debug("Don't log off from server as client has meaningful forever session running.");
            app.Hide();
        }
    }

    public override async void OnCodeMonitorError(CodeMonitorErrorEventArgs args)
    {
        base.OnCodeMonitorError(args);
        // The servers list is navigated to first, and the code monitor error view is then
        // navigated to in the same region.
        regionService.NavigateTo("ServersView", "MainRegion");

        regionService.NavigateTo(viewsService.CodeMonitorErrorView, "MainRegion", new Prism.Regions.NavigationParameters { { "Server", args.Server }, { "Message", args.Message } });
    }

    public override void OnResumingFromWakeUpProgress(ResumingFromWakeUpProgressEventArgs args)
    {
        base.OnResumingFromWakeUpProgress(args);
        // The client is shown before navigating, so the resume progress view is visible.
        OnClientShow();
        regionService.NavigateTo(viewsService.ResumingFromWakeUpProgressView, "MainRegion", new Prism.Regions.NavigationParameters { { "Server", args.Server }, { "Message", args.Message } });
    }

    public override void OnResumingFromWakeUpWarning(ResumingFromWakeUpWarningEventArgs args)
    {
        base.OnResumingFromWakeUpWarning(args);
        OnClientShow();
        // The warning's Title travels under the key "Id" and its Information under "Message"; the
        // receiving view reads these keys.
        regionService.NavigateTo(viewsService.ResumingFromWakeUpWarningView, "MainRegion", new Prism.Regions.NavigationParameters { { "Server", args.Server }, { "Id", args.Title }, { "Message", args.Information }, { "QuitClient", args.QuitClient } });
    }

    public override async void OnServerTimeoutWarn(BrokerSessionTimeoutWarningEventArgs args)
    {
        // With the policy set, even the base handler is skipped. A warning time of zero or less
        // shows no dialog.
        if (!(groupPolicies.DisableDisconnectMessages ?? false))
        {
            base.OnServerTimeoutWarn(args);
            if (args.WarningTime > 0)
            {
                await ShowContentDialogAsync(viewsService.BrokerSessionTimeoutWarningView, new DialogParameters { { "WarningTime", args.WarningTime }, { "WarningMessage", args.WarningMessage } }).ConfigureAwait(true);
            }
        }
        else
        {
            logger.LogDebug("No server session time out warning to pop up because the GPO DisableServerSessionTimeOutMessage is enabled.");
        }
    }

    public override void OnServerUnlocking(IServer server)
    {
        base.OnServerUnlocking(server);
        // Open dialogs are closed before the authenticating view replaces the current page.
        eventAggregator.GetEvent<CloseActiveDialogsEvent>().Publish();
        regionService.NavigateTo("AuthenticatingView", "MainRegion", new Prism.Regions.NavigationParameters { { "Server", server } });
    }

    public override async void OnServerWarning(ServerGeneralWarningEventArgs args)
    {
        base.OnServerWarning(args);

        // A warning without a message shows nothing.
        if (args.Message is null)
        {
            return;
        }

        var view = args.Message;

        // The dialog is owned by another visible window if one is found, otherwise by the main
        // window.
        var owner = FindProcessManagerWindow() ?? MainWindow;
        await contentDialogService.ShowContentAsync(Resources.BrokerWarning_Title, view, Resources.OK_Text, null, null, DialogButton.Primary, owner).ConfigureAwait(true);
    }

    private IWindow FindProcessManagerWindow()
    {
        // The window list comes from Avalonia's classic desktop lifetime. Any other lifetime, or
        // no current application, returns null.
        var windows = (Avalonia.Application.Current?.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)?.Windows;
        if (windows is null)
        {
            return null;
        }

        foreach (Window window in windows)
        {
            // Returns the first visible window, other than the main window, that implements
            // IWindow. No further check is made on which window it is.
            if (window is IWindow processManager && window != MainWindow && window.IsVisible)
            {
                return processManager;
            }
        }

        return null;
    }

    public override void OnSessionConnected(ISession session)
    {
        base.OnSessionConnected(session);
        // Sessions in prelaunch mode are not reported to the server service as connected.
        if (!session.InPrelaunchMode)
        {
            serverService.SessionConnected(session.Server);
        }
    }

    public override void OnSessionDisconnected(SessionDisconnectedEventArgs args)
    {
        var session = args.Session;
        var disconnectedReason = session.HorizonSession?.DisconnectedReason;
        if (!session.InPrelaunchMode)
        {
            // Check whether the session got to disconnected state because the keylogger blocking was not satisfied.
            if (disconnectedReason is null && session.Server is null)
            {
                eventAggregator.GetEvent<KeyloggerBlockingNotSatisfiedEvent>().Publish();
                args.Error = null;
            }
        }

        base.OnSessionDisconnected(args);
    }

    public override void OnSessionLaunchCancelled(IServer server)
    {
        base.OnSessionLaunchCancelled(server);
        regionService.NavigateTo(viewsService.ServerEntitlementsView, "MainRegion", new Prism.Regions.NavigationParameters { { "Server", server } });
    }

    public override void OnSessionLaunchFailed(LaunchFailedEventArgs args)
    {
        base.OnSessionLaunchFailed(args);

        var parameters = new Prism.Regions.NavigationParameters
        {
            { "Error", args.ErrorMessage },
            { "Server", args.Server }
        };

        regionService.NavigateTo("LaunchFailedView", "MainRegion", parameters);
    }

    public override void OnSessionLaunching(SessionLaunchingEventArgs args)
    {
        base.OnSessionLaunching(args);
        // Open dialogs are closed before the launching view. This view reads lower-case keys
        // ("server", "launchItem"), unlike most views here.
        eventAggregator.GetEvent<CloseActiveDialogsEvent>().Publish();

        regionService.NavigateTo("LaunchingView", "MainRegion", new Prism.Regions.NavigationParameters
        {
            { "server", args.Server},
            { "launchItem", args.Entitlement}
        });
    }

    public override async void OnSmartCardRemoved(IServer server)
    {
        base.OnSmartCardRemoved(server);
        // The server is disconnected before the smart-card-removed view is shown.
        server.Disconnect(false);

        regionService.NavigateTo(viewsService.SmartCardRemovedView, "MainRegion", new Prism.Regions.NavigationParameters { { "Server", server } });
        await Task.CompletedTask.ConfigureAwait(true);
    }

    public override void OnKeyloggerBlockingNotSatisfied()
    {
        base.OnKeyloggerBlockingNotSatisfied();
        var args = (Server: serverService.Current, 0);
        // The helper view receives the application object, the region name and the current server,
        // which may be null.
        regionService.NavigateTo("KeyloggerBlockingHelperView", "MainRegion", new Prism.Regions.NavigationParameters { { "application", app }, { "region", "MainRegion" }, { "server", args.Server } });
    }

    public override void OnNetworkValidationFailed(NetworkValidationFailedEventArgs args)
    {
        base.OnNetworkValidationFailed(args);
        // This view also uses lower-case keys ("message", "server").
        regionService.NavigateTo("NetworkValidationFailedView", "MainRegion", new Prism.Regions.NavigationParameters { { "message", args.Message }, { "server", args.Server } });
    }

    public void PerformUpdateSmartly(string updateUrl)
    {
        // Equals is ordinal and case-sensitive, so only the exact text "LATEST" publishes the
        // auto-update event. "latest" or any other URL takes the abort-and-check path.
        if (updateUrl.Equals("LATEST"))
        {
            // An update URL of "LATEST" is an indication of performing auto update.
            eventAggregator.GetEvent<CheckForAutoUpdateEvent>().Publish();
        }
        else
        {
            // Abort AutoUpdateService in advance.
            autoUpdateService.Abort();

            // Check again for the update the server names.
            autoUpdateService.CheckForUpdates();
        }
    }
}
