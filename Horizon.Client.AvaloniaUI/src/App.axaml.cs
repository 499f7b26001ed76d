using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.InterProcess;
using Horizon.Client.Models;
using Horizon.Client.Models.Contracts;
using Horizon.Client.Models.EntitlementActionSchedule;
using Horizon.Client.Models.Factories;
using Horizon.Client.Models.Services;
using Horizon.Client.Parametrics;
using Horizon.Client.Preferences;
using Horizon.Client.Remote.Services;
using Horizon.Client.SDK;
using Horizon.Client.Services;
using Horizon.Client.UI;
using Horizon.Client.Views;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.DryIoc;

namespace Horizon.Client;

/// <summary>
/// The application shared by the platforms: registers the services every platform uses, runs the
/// start-up arguments, then hands the client to the application service the arguments chose.
/// </summary>
public class App : PrismApplication, IApplication
{
    private MainWindow? mainWindow;
    private bool mainWindowDeferred;
    private IApplicationService? applicationService;

    public int ManagedThreadId { get; private set; }

    public string Locale => CultureInfo.CurrentUICulture.Name;

    public string UserModelId => "Renvivan.HorizonClient";

    public bool IsDesktopApplication => ApplicationLifetime is not ISingleViewApplicationLifetime;

    public bool IsMobileApplication => ApplicationLifetime is ISingleViewApplicationLifetime;

    public object this[object key] => Lookup<object>(key);

    /// <summary>
    /// The main window, or null until the application service lets it be built.
    /// </summary>
    internal MainWindow? MainWindow => mainWindow;

    public override void Initialize()
    {
        ManagedThreadId = Environment.CurrentManagedThreadId;
        AvaloniaXamlLoader.Load(this);
        base.Initialize();
    }

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterInstance<IApplication>(this);
        containerRegistry.RegisterSingleton<IClientApplicationStartupMode, ClientApplicationStartupMode>();
        containerRegistry.RegisterSingleton<IHorizonClient, HorizonClient>();
        containerRegistry.RegisterSingleton<IHorizonClientUpdater, HorizonClientUpdater>();
        containerRegistry.RegisterSingleton<IClientService, ClientService>();
        containerRegistry.RegisterSingleton<IServerService, ServerService>();
        containerRegistry.Register<IServer, Server>();
        containerRegistry.RegisterSingleton<IHorizonServerFactory, HorizonServerFactory>();
        containerRegistry.Register<IEntitlementActionScheduler, EntitlementActionScheduler>();
        containerRegistry.Register<IApplicationResumptionMonitor, ApplicationResumptionMonitor>();
        containerRegistry.Register<ISession, Session>();
        containerRegistry.Register<IAuthenticationEndpoint, AuthenticationEndpoint>();
        containerRegistry.RegisterSingleton<INotificationHandler, NotificationHandlerAutoUpdate>("autoUpdate");
        containerRegistry.RegisterSingleton<INotificationHandler, NotificationHandlerLaunchFolder>("launchFolder");

        containerRegistry.RegisterSingleton<INavigationService, NavigationService>();
        containerRegistry.RegisterSingleton<IRegionService, RegionService>();
        containerRegistry.RegisterSingleton<IViewsService, ViewsService>();
        containerRegistry.RegisterSingleton<IDialogService, DialogService>();
        containerRegistry.RegisterSingleton<IWindowManager, WindowManager>();
        containerRegistry.Register<IServiceContainer, ServiceContainer>();
        containerRegistry.RegisterSingleton<ISessionViewFactory, SessionViewFactory>();
        containerRegistry.RegisterSingleton<IAboutViewService, AboutViewService>();
        containerRegistry.RegisterSingleton<ITimerService, DispatcherTimerService>();
        containerRegistry.RegisterSingleton<IDateTimeService, SystemDateTimeService>();
        containerRegistry.RegisterSingleton<IStringLocalizerFactory, StringLocalizerFactory>();
        containerRegistry.RegisterSingleton<IStringLocalizer, StringLocalizer>();

        containerRegistry.RegisterSingleton<IEntitlementItemService, EntitlementItemService>();
        containerRegistry.RegisterSingleton<IEntitlementFolderItemService, EntitlementFolderItemService>();
        containerRegistry.RegisterSingleton<IServerSettingsService, ServerSettingsService>();
        containerRegistry.RegisterSingleton<IMonitorService, MonitorService>();
        containerRegistry.RegisterInstance<IDeviceDisplay>(DeviceDisplay.Current);
        containerRegistry.RegisterSingleton<IPluginInstallationService, PluginInstallationService>();
        containerRegistry.RegisterSingleton<IAutoUpdateService, AutoUpdateService>();
        containerRegistry.RegisterSingleton<IAuthenticationEndpointService, AuthenticationEndpointService>();
        containerRegistry.RegisterSingleton<IAuthenticationEndpointFactory, AuthenticationEndpointFactory>();
        containerRegistry.RegisterSingleton<IUriLauncherService, UriLauncherService>();
        containerRegistry.RegisterSingleton<IHelpService, HelpService>();
        containerRegistry.RegisterSingleton<ISupportInformation, SupportInformation>();
        containerRegistry.RegisterSingleton<IFeatureSupport, FeatureSupport>();
        containerRegistry.RegisterSingleton<IArmOsDisabledFeatures, ArmOsDisabledFeatures>();
        containerRegistry.RegisterSingleton<IAudioOutService, AudioOutService>();
        containerRegistry.RegisterSingleton<IRtavService, RtavService>();
        containerRegistry.RegisterSingleton<IPrinterService, PrinterService>();
        containerRegistry.RegisterSingleton<IKeyloggerBlockingService, KeyloggerBlockingService>();
        containerRegistry.RegisterSingleton<ISessionService, SessionService>();
        containerRegistry.RegisterSingleton<INotificationHandlerService, NotificationHandlerService>();
        containerRegistry.RegisterSingleton<IInfoBarService, InfoBarService>();
        containerRegistry.RegisterSingleton<IImageService, ImageService>();

        ParametricRegistry.RegisterTypes(containerRegistry);
        InterProcessRegistry.RegisterTypes(containerRegistry);
    }

    /// <summary>
    /// Views are registered, then the start-up arguments run: a handler may register the
    /// application service of its mode; otherwise the interactive one serves. The service then
    /// starts and hears the events it handles.
    /// </summary>
    public override void OnFrameworkInitializationCompleted()
    {
        ViewModelProvider.Initialize();
        Container.Resolve<IViewsService>().RegisterViews();
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.ShutdownMode = ShutdownMode.OnExplicitShutdown;
        }

        var args = (ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Args ?? [];
        var registry = (IContainerRegistry)Container;
        ExitCode? launchExitCode = null;
        try
        {
            // Handled here (help, version, a launch handed to the running instance): nothing more to start.
            if (Container.Resolve<IParametricLauncher>().Launch(args, isStartup: true))
            {
                launchExitCode = ExitCode.OK;
            }
        }
        catch (Exception e)
        {
            OnUnhandledException(nameof(IParametricLauncher.Launch), e);
            launchExitCode = (e.InnerException as ParametricException)?.ExitCode ?? ExitCode.InvalidArguments;
        }

        if (launchExitCode is not null)
        {
            Dispatcher.UIThread.Post(() => Shutdown(launchExitCode, clientAlreadyShutDown: true));
            return;
        }

        if (!Container.IsRegistered<IApplicationService>())
        {
            registry.RegisterSingleton<IApplicationService, MainAppService>();
        }

        applicationService = Container.Resolve<IApplicationService>();
        Subscribe(Container.Resolve<IEventAggregator>(), applicationService);
        base.OnFrameworkInitializationCompleted();
    }

    protected override void OnInitialized()
    {
        if (applicationService!.Startup())
        {
            if (applicationService.CanShowMainWindow && !mainWindowDeferred)
            {
                Show();
            }
        }
        else
        {
            Shutdown(ExitCode.NotSpecified);
        }
    }

    private void Subscribe(IEventAggregator events, IApplicationService service)
    {
        events.GetEvent<ClientShowEvent>().Subscribe(service.OnClientShow, ThreadOption.UIThread);
        events.GetEvent<ClientHideEvent>().Subscribe(service.OnClientHide, ThreadOption.UIThread);
        events.GetEvent<ClientQuitEvent>().Subscribe(OnClientQuit, ThreadOption.UIThread);
        events.GetEvent<ClientRestartEvent>().Subscribe(service.OnClientRestart, ThreadOption.UIThread);
        events.GetEvent<AboutViewNavigationEvent>().Subscribe(service.OnClientAbout, ThreadOption.UIThread);
        events.GetEvent<ClientSettingsNavigationEvent>().Subscribe(service.OnClientSettings, ThreadOption.UIThread);
        events.GetEvent<NewServerAddingEvent>().Subscribe(service.OnNewServerAdding, ThreadOption.UIThread);
        events.GetEvent<NewServerCancelledEvent>().Subscribe(service.OnNewServerCancelled, ThreadOption.UIThread);
        events.GetEvent<ServerConnectingEvent>().Subscribe(service.OnServerConnecting, ThreadOption.UIThread);
        events.GetEvent<ServerConnectedEvent>().Subscribe(service.OnServerConnected, ThreadOption.UIThread);
        events.GetEvent<ServerConnetionFailedEvent>().Subscribe(service.OnServerConnectionFailed, ThreadOption.UIThread);
        events.GetEvent<ServerAuthenticateEvent>().Subscribe(service.OnServerAuthenticate, ThreadOption.UIThread);
        events.GetEvent<ServerAuthenticatingEvent>().Subscribe(service.OnServerAuthenticating, ThreadOption.UIThread);
        events.GetEvent<ServerUnlockingEvent>().Subscribe(service.OnServerUnlocking, ThreadOption.UIThread);
        events.GetEvent<EntitlementRefreshEvent>().Subscribe(service.OnServerRefreshed, ThreadOption.UIThread);
        events.GetEvent<ShowEntitlementsEvent>().Subscribe(service.OnServerEntitlements, ThreadOption.UIThread);
        events.GetEvent<ServerSettingsNavigationEvent>().Subscribe(service.OnServerSettings, ThreadOption.UIThread);
        events.GetEvent<ServerReAuthCanceledEvent>().Subscribe(service.OnServerReAuthCanceled, ThreadOption.UIThread);
        events.GetEvent<ServerCertificateErrorEvent>().Subscribe(service.OnServerCertificateError, ThreadOption.UIThread);
        events.GetEvent<NotInComplianceErrorEvent>().Subscribe(service.OnServerNotInComplianceError, ThreadOption.UIThread);
        events.GetEvent<ServerAuthenticationFailedEvent>().Subscribe(service.OnServerAuthenticationFailed, ThreadOption.UIThread);
        events.GetEvent<ShortcutsInstallConfirmEvent>().Subscribe(service.OnServerShortcutsConfirm, ThreadOption.UIThread);
        events.GetEvent<LogoffDesktopRequestEvent>().Subscribe(service.OnServerLoggingOffDesktop, ThreadOption.UIThread);
        events.GetEvent<ResetDesktopRequestEvent>().Subscribe(service.OnServerResetingDesktop, ThreadOption.UIThread);
        events.GetEvent<RestartDesktopRequestEvent>().Subscribe(service.OnServerRestartingDesktop, ThreadOption.UIThread);
        events.GetEvent<DesktopActionNotAllowedEvent>().Subscribe(service.OnServerDesktopActionNotAllowed, ThreadOption.UIThread);
        events.GetEvent<ClientVersionWarningEvent>().Subscribe(service.OnServerRestrictClientVersionWarn, ThreadOption.UIThread);
        events.GetEvent<ServerGeneralErrorEvent>().Subscribe(service.OnServerError, ThreadOption.UIThread);
        events.GetEvent<BrokerUnsupportedVersionErrorEvent>().Subscribe(service.OnUnsupportedVersionError, ThreadOption.UIThread);
        events.GetEvent<ServerGeneralWarningEvent>().Subscribe(service.OnServerWarning, ThreadOption.UIThread);
        events.GetEvent<SwitchProtocolEvent>().Subscribe(service.OnServerSwitchProtocol, ThreadOption.UIThread);
        events.GetEvent<EntitlementNotFoundEvent>().Subscribe(service.OnServerEntitlementNotFound, ThreadOption.UIThread);
        events.GetEvent<ServerDisconnectRequestEvent>().Subscribe(service.OnServerDisconnectRequest, ThreadOption.UIThread);
        events.GetEvent<EntitlementLoadedEvent>().Subscribe(service.OnServerLoaded, ThreadOption.UIThread);
        events.GetEvent<IdleTimeoutWarningEvent>().Subscribe(service.OnServerIdleTimeoutWarn, ThreadOption.UIThread);
        events.GetEvent<IdleTimeoutEvent>().Subscribe(service.OnServerIdleTimeout, ThreadOption.UIThread);
        events.GetEvent<BrokerSessionTimeoutWarningEvent>().Subscribe(service.OnServerTimeoutWarn, ThreadOption.UIThread);
        events.GetEvent<BrokerTimeoutEvent>().Subscribe(service.OnServerTimeout, ThreadOption.UIThread);
        events.GetEvent<CodeMonitorErrorEvent>().Subscribe(service.OnCodeMonitorError, ThreadOption.UIThread);
        events.GetEvent<ResumingFromWakeUpProgressEvent>().Subscribe(service.OnResumingFromWakeUpProgress, ThreadOption.UIThread);
        events.GetEvent<ResumingFromWakeUpWarningEvent>().Subscribe(service.OnResumingFromWakeUpWarning, ThreadOption.UIThread);
        events.GetEvent<SmartCardRemovedEvent>().Subscribe(service.OnSmartCardRemoved, ThreadOption.UIThread);
        events.GetEvent<ServerLoggingOutEvent>().Subscribe(service.OnServerLoggingOut, ThreadOption.UIThread);
        events.GetEvent<ServerLoggedInEvent>().Subscribe(service.OnServerLoggedIn, ThreadOption.UIThread);
        events.GetEvent<ServerLoggedOutEvent>().Subscribe(service.OnServerLoggedOut, ThreadOption.UIThread);
        events.GetEvent<SessionLaunchingEvent>().Subscribe(service.OnSessionLaunching, ThreadOption.UIThread);
        events.GetEvent<LaunchFailedEvent>().Subscribe(service.OnSessionLaunchFailed, ThreadOption.UIThread);
        events.GetEvent<EntitlementLaunchCancelledEvent>().Subscribe(service.OnSessionLaunchCancelled, ThreadOption.UIThread);
        events.GetEvent<SessionConnectedEvent>().Subscribe(service.OnSessionConnected, ThreadOption.UIThread);
        events.GetEvent<SessionDisconnectedEvent>().Subscribe(service.OnSessionDisconnected, ThreadOption.UIThread);
        events.GetEvent<OOBECompleteEvent>().Subscribe(service.OnOOBEComplete, ThreadOption.UIThread);
        events.GetEvent<NetworkValidationFailedEvent>().Subscribe(service.OnNetworkValidationFailed, ThreadOption.UIThread);
        events.GetEvent<KeyloggerBlockingNotSatisfiedEvent>().Subscribe(service.OnKeyloggerBlockingNotSatisfied, ThreadOption.UIThread);
    }

    private void OnClientQuit() => Shutdown(applicationService?.QuitCode);

    public void Invoke(Action callback)
    {
        if (Dispatcher.UIThread.CheckAccess())
        {
            callback();
        }
        else
        {
            Dispatcher.UIThread.Invoke(callback);
        }
    }

    public TResult Invoke<TResult>(Func<TResult> callback) =>
        Dispatcher.UIThread.CheckAccess() ? callback() : Dispatcher.UIThread.Invoke(callback);

    public Task InvokeAsync(Action callback) => Dispatcher.UIThread.InvokeAsync(callback).GetTask();

    public Task<TResult> InvokeAsync<TResult>(Func<TResult> callback) => Dispatcher.UIThread.InvokeAsync(callback).GetTask();

    /// <summary>
    /// Builds the main window on first use; a deferred window is not shown.
    /// </summary>
    public void Show()
    {
        if (mainWindowDeferred)
        {
            return;
        }

        if (mainWindow is null)
        {
            mainWindow = new MainWindow();
            mainWindow.Closed += (_, _) =>
            {
                mainWindow = null;
                applicationService?.Shutdown();
                Shutdown(null);
            };
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                desktop.MainWindow = mainWindow;
            }
        }

        mainWindow.Show();
    }

    public void Hide() => mainWindow?.Hide();

    public void DeferMainWindow(bool deferred) => mainWindowDeferred = deferred;

    public void OnUnhandledException(string source, Exception e)
    {
        if (Container?.IsRegistered<ILoggerService>() == true)
        {
            Container.Resolve<ILoggerService>().LogException(e, source);
        }
        else
        {
            e.LogUnhandledException();
        }
    }

    public void Shutdown(ExitCode? code, bool clientAlreadyShutDown = false)
    {
        if (!clientAlreadyShutDown)
        {
            applicationService?.OnExit();
        }

        // Every exit drops this instance's PID file, so later starts do not try its pipe.
        Container.Resolve<IProcessIdentity>().Stop();

        var exitCode = (int)(code ?? ExitCode.OK);
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.Shutdown(exitCode);
        }
    }

    public T Lookup<T>(object key) =>
        this.TryFindResource(key, ActualThemeVariant, out var value) && value is T found ? found : default!;
}
