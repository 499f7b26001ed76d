/*
 * Shared helpers for the job tests, plus tests of opening and closing a desktop, its menu actions,
 * both settings pages and a refused reset. Start runs the Linux application headless with a single
 * fake monitor; SignIn, Launch and Remote then take a test to a connected session. Windows is a
 * static list kept current by class handlers registered once in the static constructor; Press and
 * Remote read it, and Start clears it. Views appear asynchronously, so the helpers poll with Until
 * instead of reading results straight after a command.
 */
using System.Net;
using Avalonia;
using Avalonia.Threading;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Horizon.Client.Assets;
using Horizon.Client.Views.Remote;
using Avalonia.Controls;
using Horizon.Client.Events;
using Prism.Events;
using Horizon.Client.Essentials;
using Avalonia.Headless.XUnit;
using Horizon.Client.Contracts;
using Horizon.Client.Views;
using Horizon.Client.Views.Settings;
using Prism.Ioc;
using Xunit;
using static Horizon.Client.Tests.AppRun;

namespace Horizon.Client.Tests.Jobs;

public partial class SessionJobTests
{
    /// <summary>Headless has no screen: the Linux application with one 1920×1080 monitor.</summary>
    class OneScreenApp : Platforms.Linux.App
    {
        /// <summary>
        /// The one-screen display is registered after the base registrations, making it the last
        /// IDeviceDisplay registration.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            base.RegisterTypes(containerRegistry);
            containerRegistry.RegisterInstance<IDeviceDisplay>(new OneScreen());
        }
    }

    /// <summary>
    /// Every lookup answers with the single 1920×1080 monitor, whose work area equals its bounds
    /// from origin 0,0, so points pass through unchanged.
    /// </summary>
    class OneScreen : IDeviceDisplay
    {
        public event EventHandler? DisplayChanged;
        public IMonitor[] AllMonitors => [new MonitorInfo(0, 96, new Rect(0, 0, 1920, 1080), new Rect(0, 0, 1920, 1080), true, 0)];
        public IMonitor MonitorFromWindow(nint window, DefaultTo defaultTo = DefaultTo.Nearest) => AllMonitors[0];
        public IMonitor MonitorFromPoint(Point point, DefaultTo defaultTo = DefaultTo.Nearest) => AllMonitors[0];
        public Point ScreenPointToWorkArea(Point point) => point;
        public Point WorkAreaPointToScreen(Point point) => point;
        public void RaiseDisplayChanged() => DisplayChanged?.Invoke(this, EventArgs.Empty);
        public bool HasRetinaScreen() => false;
    }

    /// <summary>Starts the application, with the command-line arguments if any; windows that an earlier run left open, with its sessions ended, are not counted.</summary>
    internal static Platforms.Linux.App Start(string preferences = "", params string[] args)
    {
        Windows.Clear();
        // With no arguments ApplicationLifetime stays null; otherwise a fake lifetime carries them
        // as its Args.
        return AppRun.Start(preferences, theme: true, () => new OneScreenApp
            { ApplicationLifetime = args.Length > 0 ? Fake<Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime>.Create(("Args", args)) : null });
    }

    /// <summary>
    /// Returns null when the main region has no active view; callers poll it because navigation may
    /// still be pending.
    /// </summary>
    internal static object? Shown(Platforms.Linux.App app) =>
        Region(app, "MainRegion").ActiveViews.FirstOrDefault();

    /// <summary>Signs the user (alice) in on the host (broker.example.test) through the server's own submit calls, after its disclaimer where it has one; returns the server.</summary>
    internal static IServer SignIn(Platforms.Linux.App app, string host = "broker.example.test", string user = "alice")
    {
        // The server is created and connected through the service directly, not through the server
        // list screen.
        var server = app.Container.Resolve<IServerService>().CreateServer(new Uri($"https://{host}/"));
        server.Connect();
        Until(() => Shown(app) is ServerAuthenticationView);
        // ContinueAuthentication returns true when there is a disclaimer to pass; the pause and
        // RunJobs let the following step's UI-thread work run before the password is submitted.
        if (server.ContinueAuthentication())
        {
            Thread.Sleep(300);
            Dispatcher.UIThread.RunJobs();
        }
        // Every sign-in uses the password secret and domain CORP; NetworkCredential turns the
        // string into the SecureString the call takes.
        server.SubmitWindowsPassword(user, new NetworkCredential("", "secret").SecurePassword, "CORP");
        Until(() => Shown(app) is ServerEntitlementsView);
        return server;
    }

    /// <summary>
    /// Static, so every test in this class and the classes that import it share one list.
    /// </summary>
    internal static readonly List<Window> Windows = [];

    static SessionJobTests()
    {
        // The Contains check keeps a window from being listed twice if its opened event is raised
        // again.
        Window.WindowOpenedEvent.AddClassHandler<Window>((w, _) => { if (!Windows.Contains(w)) Windows.Add(w); });
        Window.WindowClosedEvent.AddClassHandler<Window>((w, _) => Windows.Remove(w));
    }

    /// <summary>Clicks the button showing <paramref name="text"/> in the open dialog titled <paramref name="title"/>.</summary>
    internal static void Press(string title, string text)
    {
        Until(() => Windows.Any(w => w.Title == title));
        // Last picks the most recently opened dialog when several share a title; the button is
        // matched by its Content equal to the text.
        var button = Windows.Last(w => w.Title == title).GetVisualDescendants().OfType<Button>().First(b => Equals(b.Content, text));
        // RunJobs runs the UI work queued by the click before the caller continues.
        button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    static ViewModels.ServerEntitlementsAllViewModel AllView(Platforms.Linux.App app)
    {
        var all = (ViewModels.ServerEntitlementsAllViewModel)((Control)Region(app, "ServerMainRegion").ActiveViews.First()).DataContext!;
        // Waits until desktops are listed; applications are not awaited separately.
        Until(() => all.DesktopItems.Count > 0);
        return all;
    }

    /// <summary>
    /// Desktops are searched before applications; First throws if no tile has the name.
    /// </summary>
    internal static ViewModels.EntitlementViewModel Tile(Platforms.Linux.App app, string name) =>
        AllView(app).DesktopItems.Concat(AllView(app).AppItems).First(e => e.Name == name);

    /// <summary>Launches from the tile: the launching screen, then the session reports connected.</summary>
    internal static ISession Launch(Platforms.Linux.App app, string name)
    {
        var connected = new List<ISession>();
        // Subscribing before the launch ensures the connected event cannot be missed.
        using var token = app.Container.Resolve<IEventAggregator>().GetEvent<SessionConnectedEvent>().Subscribe(connected.Add);
        var launching = false;
        Tile(app, name).LaunchCommand.Execute();
        // The |= keeps a LaunchingView seen on any earlier poll: poll one shows LaunchingView with
        // no connection (false, flag set), poll two shows the entitlements with one connection
        // (true).
        Until(() => (launching |= Shown(app) is LaunchingView) && connected.Count == 1);
        Until(() => Shown(app) is ServerEntitlementsView);
        // Exactly one connection is expected, so connected[0] is this launch's session.
        Assert.Equal(name, connected[0].Name);
        return connected[0];
    }

    internal static RemoteWindow Remote()
    {
        Until(() => Windows.OfType<RemoteWindow>().Any(w => w.IsVisible));
        // Waits for a visible remote window, then requires exactly one tracked remote window,
        // visible or not.
        return Assert.Single(Windows.OfType<RemoteWindow>());
    }

    [AvaloniaFact]
    public void LaunchingADesktopOpensItsRemoteWindowAndClosingItDisconnects()
    {
        var app = Start();
        try
        {
            SignIn(app);
            Launch(app, "Windows 11");
            var remote = Remote();
            // Hiding the window and launching the same desktop again must reconnect and show the
            // same window object, not a second one.
            remote.IsVisible = false;
            Launch(app, "Windows 11");
            Assert.True(remote.IsVisible);

            remote.Close();
            // Closing a desktop window asks with the desktop title.
            Press(Resources.DisconnectFromDesktop_Title, Resources.OK_Text);
            Until(() => !Windows.OfType<RemoteWindow>().Any());
            Assert.IsType<ServerEntitlementsView>(Shown(app));
        }
        finally
        {
            Stop(app);
        }
    }

    /// <summary>Log off, reset and restart from the desktop's menu: each asks, then ends the session, whose window closes.</summary>
    [AvaloniaFact]
    public void TheDesktopMenuLogsOffResetsAndRestarts()
    {
        var app = Start();
        try
        {
            SignIn(app);
            // Reset and restart are found by their _Text resources, which serve as the dialog
            // titles Press matches.
            foreach (var (command, title) in new (Func<ViewModels.EntitlementViewModel, Prism.Commands.DelegateCommand>, string)[]
            {
                (t => t.LogOffCommand, Resources.LogoffDesktopConfirm_Title),
                (t => t.ResetCommand, Resources.ResetDesktopConfirm_Text),
                (t => t.RestartCommand, Resources.RestartDesktopConfirm_Text),
            })
            {
                // Each round launches again because the previous command closed the window.
                Launch(app, "Windows 11");
                Remote();
                command(Tile(app, "Windows 11")).Execute();
                Press(title, Resources.OK_Text);
                Until(() => !Windows.OfType<RemoteWindow>().Any());
            }
        }
        finally
        {
            Stop(app);
        }
    }

    /// <summary>Picks the settings pages shown in the main region one by one; returns the view each one brings up.</summary>
    static string[] Pages(Platforms.Linux.App app, string region, params SettingType[] pages)
    {
        var settings = (ViewModels.SettingsViewModelBase)((Control)Shown(app)!).DataContext!;
        return pages.Select(page =>
        {
            // Footer items are searched after the main items; a category is matched against the
            // enum name, and First throws if none matches.
            settings.SelectedItem = settings.SettingItems.Concat(settings.FooterItems).First(item => item.Category == page.ToString());
            Dispatcher.UIThread.RunJobs();
            // Single requires exactly one active view in the region after the selection.
            return Region(app, region).ActiveViews.Single().GetType().Name;
        }).ToArray();
    }

    /// <summary>
    /// SettingPages and SettingViews are parallel arrays: each page's expected view is at the same
    /// position.
    /// </summary>
    static readonly SettingType[] SettingPages = [SettingType.General, SettingType.Security, SettingType.Blast, SettingType.About];
    static readonly string[] SettingViews = [nameof(GeneralSettingView), nameof(SecuritySettingView), nameof(BlastSettingView), nameof(AboutView)];

    [AvaloniaFact]
    public void ClientSettingsOpenFromTheServerListAndTheirPagesNavigate()
    {
        var app = Start();
        try
        {
            ((ViewModels.ServersViewModel)((Control)Shown(app)!).DataContext!).SettingsCommand.Execute(null);
            Dispatcher.UIThread.RunJobs();

            Assert.IsType<ClientSettingsView>(Shown(app));
            Assert.Equal(SettingViews, Pages(app, "ClientSettings", SettingPages));
        }
        finally
        {
            Stop(app);
        }
    }

    [AvaloniaFact]
    public void ServerSettingsOpenFromTheEntitlementsAndTheirPagesNavigate()
    {
        var app = Start();
        try
        {
            SignIn(app);
            ((ViewModels.ServerEntitlementsViewModel)((Control)Shown(app)!).DataContext!).SettingsCommand.Execute(null);
            Dispatcher.UIThread.RunJobs();

            Assert.IsType<ServerSettingsView>(Shown(app));
            Assert.Equal(SettingViews, Pages(app, "ServerSettings", SettingPages));
            // The Desktops page is checked only here, since the client settings test does not
            // include it.
            Assert.Equal([nameof(DesktopsSettingView)], Pages(app, "ServerSettings", SettingType.Desktops));
        }
        finally
        {
            Stop(app);
        }
    }

    /// <summary>
    /// dave's Ubuntu desktop (on the self-signed server, after its certificate and SecurID steps) may be
    /// restarted but not reset: asking for a reset shows the server's refusal.
    /// </summary>
    [AvaloniaFact]
    public void ResettingADesktopThatMayNotBeResetShowsTheRefusal()
    {
        // With this verification mode the self-signed server shows the certificate error screen,
        // whose Continue lets sign-in go on.
        var app = Start("view.sslVerificationMode = '2'\n");
        try
        {
            var asked = 0;
            // Counts authentication requests so each step waits for the next one: 1 after
            // Continue, 2 after the passcode, 3 after the next tokencode, then the password.
            app.Container.Resolve<IEventAggregator>().GetEvent<ServerAuthenticateEvent>().Subscribe(_ => asked++);
            var server = app.Container.Resolve<IServerService>().CreateServer(new Uri("https://selfsigned.example.test/"));
            server.Connect();
            Until(() => Shown(app) is CertificateErrorView);
            ((ViewModels.CertificateErrorViewModel)((Control)Shown(app)!).DataContext!).ContinueCommand.Execute(null);
            Until(() => asked == 1);
            server.SubmitSecurIdPasscode("dave", new NetworkCredential("", "111111").SecurePassword);
            Until(() => asked == 2);
            server.SubmitSecurIdNextTokencode(new NetworkCredential("", "222222").SecurePassword);
            Until(() => asked == 3);
            server.SubmitWindowsPassword("dave", new NetworkCredential("", "secret").SecurePassword, "CORP");
            Until(() => Shown(app) is ServerEntitlementsView);

            // The server refuses the reset after confirmation, and its reason arrives as a broker
            // warning.
            Tile(app, "Ubuntu 24.04").ResetCommand.Execute();
            Press(Resources.ResetDesktopConfirm_Text, Resources.OK_Text);
            Until(() => Windows.Any(w => w.Title == Resources.BrokerWarning_Title));
            Assert.Contains(Windows.Last(w => w.Title == Resources.BrokerWarning_Title).GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "Reset of Ubuntu 24.04 is not allowed.");
            Press(Resources.BrokerWarning_Title, Resources.OK_Text);
        }
        finally
        {
            Stop(app);
        }
    }
}
