using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Threading;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using ModernWpf;
using Prism.Ioc;
using Prism.Unity;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Controls;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.InterProcess;
using EvteTo.Horizon.Client.Models.Contracts;
using EvteTo.Horizon.Client.Parametric;
using EvteTo.Horizon.Client.Preferences;
using EvteTo.Horizon.Client.Remote;
using EvteTo.Horizon.Client.UI.Contracts;
using Windows.Win32;

namespace EvteTo.Horizon.Client.UI;

public class App : PrismApplication
{
    private MainApplication app;

    /// <summary>
    /// Typically, <see cref="ProfileOptimization.SetProfileRoot(string)"/> is available by default.
    /// </summary>
    /// <remarks>
    /// See doc <see href="https://learn.microsoft.com/en-us/dotnet/standard/app-models/optimize-startup-with-profile-optimization"/>
    /// </remarks>
    static App()
    {
        ProfileOptimization.SetProfileRoot(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
        ProfileOptimization.StartProfile("horizon-client.profile");
    }

    public unsafe App()
    {
        AppDomain.CurrentDomain.UnhandledException += (s, e) => OnUnhandledException("UnhandledException: ", e.ExceptionObject as Exception);
        DispatcherUnhandledException += (s, e) => OnUnhandledException("DispatcherUnhandledException: ", e.Exception);

        // Initializes the COM library for use by the current thread.
        if (PInvoke.OleInitialize(null).Value == 0)
        {
            PInvoke.CoInitializeSecurity(
                null,
                -1,
                null,
                null,
                Windows.Win32.System.Com.RPC_C_AUTHN_LEVEL.RPC_C_AUTHN_LEVEL_DEFAULT,
                Windows.Win32.System.Com.RPC_C_IMP_LEVEL.RPC_C_IMP_LEVEL_DELEGATE,
                null,
                Windows.Win32.System.Com.EOLE_AUTHENTICATION_CAPABILITIES.EOAC_NONE,
                null);
        }

        app = new MainApplication();
    }

    protected override void InitializeModules()
    {
    }

    protected override void OnInitialized()
    {
        if (!app.Startup(Environment.GetCommandLineArgs()[1..]))
        {
            app.Shutdown();
        }
    }

    protected override void OnExit(System.Windows.ExitEventArgs e)
    {
        app.OnExit();

        var exitCode = app.AppExitCode.GetValueOrDefault();
        app.GetLogger<App>().For().Info("The application exited with code: {ExitCode}", exitCode);

        Environment.ExitCode = (int)exitCode;
        base.OnExit(e);
    }

    private void OnUnhandledException(object sender, Exception e)
    {
        app?.OnUnhandledException($"{sender}", e);
    }

    protected override System.Windows.Window CreateShell()
    {
        return MainWindow!;
    }

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
    }

    [STAThread]
    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "10.0.14.0")]
    public static void Main()
    {
        new App().Run();
    }
}

internal class ApplicationCommands : IApplicationCommands
{
    private IClientService clientService;
    private IServerService serverService;
    private Prism.Events.IEventAggregator eventAggregator;
    private IAboutViewService aboutViewService;
    private IGroupPolicies groupPolicies;
    private Microsoft.Extensions.Logging.ILogger logger;
    private Prism.Commands.DelegateCommand aboutCommand;
    private Prism.Commands.DelegateCommand helpCommand;
    private Prism.Commands.DelegateCommand checkForUpdatesCommand;
    private Prism.Commands.DelegateCommand darkModeCommand;
    private Prism.Commands.DelegateCommand lightModeCommand;
    private Prism.Commands.DelegateCommand settingsCommand;
    private Prism.Commands.DelegateCommand<string> copyCommand;

    public System.Windows.Input.ICommand AboutCommand => this.aboutCommand ?? (this.aboutCommand = new Prism.Commands.DelegateCommand(() => this.aboutViewService?.NavigateToPage()));

    public System.Windows.Input.ICommand HelpCommand
        => this.helpCommand ?? (this.helpCommand = new Prism.Commands.DelegateCommand(() =>
        {
            var helpLink = this.groupPolicies.HelpURL ?? this.clientService.HelpURL;
            try
            {
                helpLink.OpenUri(true);
            }
            catch (Exception e)
            {
                this.logger.For().Error("Failed to open help link '{HelpLink}' because of error '{ExceptionMessage}'.", helpLink, e.Message);
            }
        }));

    public System.Windows.Input.ICommand CheckForUpdatesCommand
        => this.checkForUpdatesCommand ?? (this.checkForUpdatesCommand = new Prism.Commands.DelegateCommand(() => this.eventAggregator.GetEvent<Events.CheckForAutoUpdateEvent>().Publish()));

    public System.Windows.Input.ICommand SettingsCommand
        => this.settingsCommand ?? (this.settingsCommand = new Prism.Commands.DelegateCommand(() => this.eventAggregator.GetEvent<Events.ClientSettingsNavigationEvent>().Publish()));

    public System.Windows.Input.ICommand DarkModeCommand
        => this.darkModeCommand ?? (this.darkModeCommand = new Prism.Commands.DelegateCommand(() => ThemeManager.Current.ApplicationTheme = ApplicationTheme.Dark));

    public System.Windows.Input.ICommand LightModeCommand
        => this.lightModeCommand ?? (this.lightModeCommand = new Prism.Commands.DelegateCommand(() => ThemeManager.Current.ApplicationTheme = ApplicationTheme.Light));

    public System.Windows.Input.ICommand CopyCommand => this.copyCommand ?? (this.copyCommand = new Prism.Commands.DelegateCommand<string>(content =>
    {
        if (!string.IsNullOrEmpty(content))
        {
            System.Windows.Clipboard.SetText(content);
        }
    }));

    public ApplicationCommands(Prism.Events.IEventAggregator eventAggregator, IClientService clientService, IServerService serverService, IAboutViewService aboutViewService, IGroupPolicies groupPolicies, Microsoft.Extensions.Logging.ILogger logger)
    {
        this.eventAggregator = eventAggregator;
        this.clientService = clientService;
        this.serverService = serverService;
        this.aboutViewService = aboutViewService;
        this.groupPolicies = groupPolicies;
        this.logger = logger;
    }
}

internal class ApplicationInstance : IDisposable
{
    private readonly Mutex mutex;
    private readonly bool isFirst;
    private bool disposed;

    public bool IsFirst => this.isFirst;

    public ApplicationInstance()
    {
        this.mutex = new Mutex(true, "Local\\horizon-client-CADD7F91-B621-41EC-B5A1-E1D7CDF5163B", out this.isFirst);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!this.disposed)
        {
            if (disposing)
            {
                this.mutex?.Dispose();
            }

            this.disposed = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        this.Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}

internal class ApplicationResources : IApplicationResources
{
    private readonly IApplication app;
    private readonly ILogger logger;
    private bool initialized;

    public ApplicationResources(IApplication app)
    {
        this.app = app;

        this.logger = app.GetLogger<ApplicationResources>();

        this.InitializeResources();
    }

    /// <summary>
    /// Initializes the controls and resources from the provided policy settings.
    /// </summary>
    private void InitializeResources()
    {
        if (this.initialized)
        {
            return;
        }

        this.logger.For().Debug("Initializing application resources ...");

        this.initialized = true;

        System.Windows.Application.Current.Resources.MergedDictionaries.Add(new System.Windows.ResourceDictionary { Source = new Uri("/Styles/Common.xaml", UriKind.Relative) });

        if (this.app.Policies.EnableRichVisualExperience != true)
        {
            this.logger.For().Info("The rich client visual experience is disabled.");

            // Gets the state of whether drop-shadow is available on the local computer.
            System.Windows.Application.Current.Resources[System.Windows.SystemParameters.DropShadowKey] = false;

            // Determines the type of animation that is used for menu items when the command bar has an overflow menu.
            System.Windows.Application.Current.Resources[System.Windows.SystemParameters.MenuPopupAnimationKey] = System.Windows.Controls.Primitives.PopupAnimation.None;
        }
    }

    /// <inheritdoc />
    public object this[object key]
    {
        get => System.Windows.Application.Current.Resources[key];
    }

    /// <inheritdoc />
    public T? Lookup<T>(object key)
    {
        var o = this[key];
        var t = typeof(T);

        if (o is null)
        {
            return default;
        }

        if (o.GetType() == t || t.IsAssignableFrom(o.GetType()))
        {
            return (T)o;
        }

        if (t.GetInterface("System.IConvertible") is not null)
        {
            return (T)Convert.ChangeType(o, t);
        }

        return default;
    }
}
