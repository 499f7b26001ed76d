/*
 * Four headless tests resolve the program's views service, open server, sign-in, dialog and update
 * screens by view name, drive their buttons and check what the screens asked of faked services.
 * Container registers a Fake for each of ten service types unless the test passes its own, usually
 * a recorder whose call list the test reads and clears between steps. Opened drains the dispatcher
 * and asserts the host holds the expected view and view model. Inner does the same for the screen
 * inside the sign-in page's own region. Click requires the command to be executable, runs it, then
 * drains the dispatcher so any navigation it started has finished.
 */
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.SDK;
using Horizon.Client.Services;
using Horizon.Client.UI;
using Horizon.Client.ViewModels;
using Horizon.Client.ViewModels.Authentications;
using Horizon.Client.ViewModels.Settings;
using Horizon.Client.Views;
using Horizon.Client.Views.Authentications;
using Horizon.Client.Views.Settings;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Xunit;
using static Horizon.Client.Tests.Ui;
using DialogParameters = Prism.Services.Dialogs.DialogParameters;

namespace Horizon.Client.Tests.Views;

/// <summary>
/// Opens the server, sign-in, dialog and update screens the way the program does: views registered
/// by the views service, built by the container with the view model their name maps to.
/// </summary>
public class ServerScreensTests
{
    /// <summary>
    /// Given as the Uri of every fake server here.
    /// </summary>
    private static readonly Uri BrokerUri = new("https://broker.example/");

    [AvaloniaFact]
    public void ServerScreensOpenInTheMainRegionWithTheirViewModels()
    {
        // Record hands back the fake's live call list, so clearing it later also clears what the
        // fake holds.
        var (serverService, serverServiceCalls) = Fake<IServerService>.Record();
        // Registered in place of the fresh fake Container would make, so the test sees this
        // recorder's calls.
        var container = Container((typeof(IServerService), serverService));
        var views = container.Resolve<IViewsService>();
        var regions = container.Resolve<IRegionService>();
        var host = Host(container, "MainRegion");
        var (server, serverCalls) = Fake<IServer>.Record(("Uri", BrokerUri));

        regions.NavigateTo(views.NewServerView, "MainRegion");
        var newServer = Opened<NewServerView, NewServerViewModel>(host);
        // The screen's single text box takes a host name; clicking the default button must call
        // CreateServer first, with a Uri whose host is what was typed.
        Of<TextBox>(newServer).Single().Text = "broker.example";
        Click(Of<Button>(newServer).Single(button => button.IsDefault));
        Assert.Equal("CreateServer", serverServiceCalls[0].Name);
        Assert.Equal("broker.example", ((Uri)serverServiceCalls[0].Args.FirstOrDefault()!).Host);

        regions.NavigateTo(views.AuthenticatingView, "MainRegion", new NavigationParameters { { "Server", server } });
        Assert.Same(server, ((AuthenticatingViewModel)Opened<AuthenticatingView, AuthenticatingViewModel>(host).DataContext!).Server);

        regions.NavigateTo(views.ConnectFailedView, "MainRegion", new NavigationParameters { { "Server", server }, { "Error", "No route to host" } });
        var connectFailed = Opened<ConnectFailedView, ConnectFailedViewModel>(host);
        Assert.Equal("No route to host", Of<Controls.InfoBar>(connectFailed).Single().Message);
        // Cleared so the single call checked after the retry button is the retry's own.
        serverServiceCalls.Clear();
        Click(Of<Button>(connectFailed).Single(button => button.IsDefault));
        Assert.Equal("RequestConnect", serverServiceCalls.Single().Name);

        var desktop = Fake<IHorizonEntitlement>.Create(("IsDesktop", true));
        // This screen's parameters use lower-case keys.
        regions.NavigateTo(views.LaunchingView, "MainRegion", new NavigationParameters { { "server", server }, { "launchItem", desktop } });
        var launching = Opened<LaunchingView, LaunchingViewModel>(host);
        // The launch item is a desktop, so the desktop variant of the launching text is expected.
        Assert.Contains(Of<TextBlock>(launching), block => block.Text == Resources.LaunchingDesktop_Text);
        serverCalls.Clear();
        Click(Of<Button>(launching).Single());
        // The only button cancels, asking the server to cancel entitlement actions and then the
        // launch connect, in that order.
        Assert.Equal(["CancelEntitlementActions", "CancelLaunchItemConnect"], serverCalls.Select(call => call.Name));

        regions.NavigateTo(views.NetworkValidationFailedView, "MainRegion", new NavigationParameters { { "server", server }, { "message", "Untrusted network" } });
        var networkFailed = Opened<NetworkValidationFailedView, NetworkValidationFailedViewModel>(host);
        Assert.Equal("Untrusted network", Of<Controls.InfoBar>(networkFailed).Single().Message);

        regions.NavigateTo(views.BrokerSessionTimeoutView, "MainRegion", new NavigationParameters { { "Server", server }, { "Message", null! } });
        var timedOut = Opened<BrokerSessionTimeoutView, BrokerSessionTimeoutViewModel>(host);
        Assert.Contains(Of<TextBlock>(timedOut), block => block.Text == Resources.BrokerSessionTimedout_Text);

        // A user-mode startup fake; with it the keylogger helper shows its unsupported title.
        var startup = Fake<IClientApplicationStartupMode>.Create(("ParametricType", ParametricType.User));
        regions.NavigateTo(views.KeyloggerBlockingHelperView, "MainRegion", new NavigationParameters { { "startupInfo", startup } });
        var keylogger = Opened<KeyloggerBlockingHelperView, KeyloggerBlockingHelperViewModel>(host);
        Assert.Contains(Of<TextBlock>(keylogger), block => block.Text == Resources.KeyloggerBlockingHelperTitleUnsupported_Text);
        Click(Of<Button>(keylogger).Single(button => button.IsCancel));
        // After cancel the region is back on the broker session timeout screen, the one navigated
        // to before the helper.
        Opened<BrokerSessionTimeoutView, BrokerSessionTimeoutViewModel>(host);
    }

    [AvaloniaFact]
    public void SignInScreensOpenInsideTheServerSignInPage()
    {
        var container = Container();
        // Each sign-in screen is registered under its class name, so the name passed as Screen
        // resolves to it in the page's inner region.
        foreach (var screen in new[] { typeof(DisclaimerView), typeof(AnonymousLoginView), typeof(SecurIdPinChangeAuthView) })
        {
            container.Register(typeof(object), screen, screen.Name);
        }

        var views = container.Resolve<IViewsService>();
        var regions = container.Resolve<IRegionService>();
        var host = Host(container, "MainRegion");
        var serverPreference = Fake<IServerPreference>.Create();
        var (server, serverCalls) = Fake<IServer>.Record(("Uri", BrokerUri), ("ServerPreference", serverPreference));
        // Gives each of the three screens what it shows: the disclaimer text, the anonymous
        // accounts with kiosk-2 as default, and the error the PIN change screen shows as its
        // title.
        var authentication = Fake<IHorizonAuthentication>.Create(
            ("Disclaimer", "Authorised use only"),
            ("AnonymousAccounts", new List<string> { "kiosk-1", "kiosk-2" }),
            ("AnonymousDefaultAccount", "kiosk-2"),
            ("Error", "The PIN must be changed"));

        // Only the inner screen's name changes between the three navigations.
        NavigationParameters SignIn(string screen) => new() { { "Screen", screen }, { "Server", server }, { "Authentication", authentication } };

        regions.NavigateTo(views.ServerAuthenticationView, "MainRegion", SignIn(nameof(DisclaimerView)));
        var disclaimer = Inner<DisclaimerView, DisclaimerViewModel>(host);
        Assert.Contains(Of<TextBlock>(disclaimer), block => block.Text == "Authorised use only");
        Click(Of<Button>(disclaimer).Single(button => button.IsDefault));
        Assert.Contains(serverCalls, call => call.Name == "ContinueAuthentication");

        regions.NavigateTo(views.ServerAuthenticationView, "MainRegion", SignIn(nameof(AnonymousLoginView)));
        var anonymous = Inner<AnonymousLoginView, AnonymousLoginViewModel>(host);
        // The default anonymous account is preselected, and submitting sends it as the first
        // argument.
        Assert.Equal("kiosk-2", ((UserNameViewModel)Of<ComboBox>(anonymous).Single().SelectedItem!).UserName);
        Click(Of<Button>(anonymous).Single(button => button.IsDefault));
        Assert.Contains(("SubmitAnonymousLogin", (object?)"kiosk-2"), serverCalls.Select(c => (c.Name, c.Args.FirstOrDefault())));

        regions.NavigateTo(views.ServerAuthenticationView, "MainRegion", SignIn(nameof(SecurIdPinChangeAuthView)));
        var pinChange = Inner<SecurIdPinChangeAuthView, SecurIdPinChangeAuthViewModel>(host);
        Assert.Equal("The PIN must be changed", Of<Controls.InfoBar>(pinChange).First().Title);
        var login = Of<Button>(pinChange).Single(button => button.IsDefault);
        // Login stays disabled while the PIN boxes are empty.
        Assert.False(login.Command!.CanExecute(null));
        // The same PIN goes into every text box the screen has, so its entries agree.
        foreach (var box in Of<TextBox>(pinChange))
        {
            box.Text = "24680";
        }
        // Drained so the command's CanExecute reflects the typed text before Click asserts it.
        Dispatcher.UIThread.RunJobs();
        Click(login);
        Assert.Contains(serverCalls, call => call.Name == "SubmitSecurIdPinChange");
    }

    [AvaloniaFact]
    public async Task DialogsShowTheirViewsWithTheirViewModels()
    {
        var container = Container();
        var views = container.Resolve<IViewsService>();
        var dialogs = container.Resolve<IDialogService>();
        var opened = new List<Window>();
        // Disposing the subscription when the test ends removes the class handler; the last window
        // in opened is taken as the dialog just shown.
        using var watch = Window.WindowOpenedEvent.AddClassHandler(typeof(Window), (sender, _) => opened.Add((Window)sender!));
        // No values, so every member answers its type's default while its calls are recorded.
        var (server, serverCalls) = Fake<IServer>.Record();

        // Kept, unlike the other dialog tasks, so the result of cancelling can be awaited.
        var switchProtocol = dialogs.ShowContentAsync(null, views.SwitchProtocolView,
            new DialogParameters { { "Data", new SwitchProtocolEventArgs { Server = server, EntitlementId = "desktop-1" } } },
            null, null, null, DialogButton.None, null);
        var switchView = Of<SwitchProtocolView>(opened.Last()).Single();
        Assert.IsType<SwitchProtocolViewModel>(switchView.DataContext);
        Click(Of<Button>(switchView).Single(button => button.IsCancel));
        // Cancel closes the dialog with DialogResult.None and also cancels on the server, as the
        // launching screen does.
        Assert.Equal(DialogResult.None, await switchProtocol);
        Assert.Equal(["CancelEntitlementActions", "CancelLaunchItemConnect"], serverCalls.Select(call => call.Name));

        // The task is dropped; the window is closed directly once checked.
        _ = dialogs.ShowContentAsync(null, views.BrokerSessionTimeoutWarningView,
            new DialogParameters { { "WarningTime", 30 }, { "WarningMessage", "Your session ends soon" } },
            Resources.OK_Text, null, null, DialogButton.Primary, null);
        var warning = Of<BrokerSessionTimeoutWarningView>(opened.Last()).Single();
        Assert.IsType<BrokerSessionTimeoutWarningViewModel>(warning.DataContext);
        Assert.Contains(Of<TextBlock>(warning), block => block.Text == "Your session ends soon");
        opened.Last().Close();

        _ = dialogs.ShowAlertAsyncWithOwner(Resources.PluginUpdateDialog_Title, views.InstallationErrorHelpView, new DialogParameters(),
            okActionTitle: Resources.Close_Text);
        Assert.Contains(Of<TextBlock>(opened.Last()), block => block.Text == Resources.PluginInstallErrorHelp_Text);
        opened.Last().Close();
    }

    [AvaloniaFact]
    public void SoftwareUpdatePageOpensInTheSettingsRegionAndChecksForUpdates()
    {
        // The update page's controls need the control templates and theme resources that AddTheme
        // gives.
        AddTheme();
        // With automatic checking on, the page shows its box checked and calls CheckForUpdates
        // when it opens.
        var (updates, updateCalls) = Fake<IAutoUpdateService>.Record(("AutoCheckForUpdate", true));
        var container = Container((typeof(IAutoUpdateService), updates));
        var navigation = container.Resolve<INavigationService>();
        var host = Host(container, "ClientSettings");
        // SetupRegion must come before RequestNavigate into the same region name.
        navigation.SetupRegion("ClientSettings");

        navigation.RequestNavigate("ClientSettings", Resources.AutoUpdate_Text, container.Resolve<IViewsService>().AutoUpdateView, null);

        var page = Opened<AutoUpdateView, AutoUpdateViewModel>(host);
        Assert.True(Of<CheckBox>(page).First().IsChecked);
        Assert.Contains(updateCalls, call => call.Name == "CheckForUpdates");
    }

    /// <summary>
    /// The program's container with the navigation services it registers, the views registered by
    /// the views service, and recorders for the services the screens call.
    /// </summary>
    private static IContainerExtension Container(params (Type Type, object Instance)[] services)
    {
        var container = NavigationContainer();
        // The ten service types the screens resolve; each gets the instance the test passed for
        // it, or else a fresh Fake.
        foreach (var type in new[] { typeof(IServerService), typeof(IGroupPolicies), typeof(IPreference), typeof(IAuthenticationEndpointService),
            typeof(IClientApplicationStartupMode), typeof(IKeyloggerBlockingService), typeof(IAntiKeyLoggerService), typeof(ITimerService),
            typeof(IAutoUpdateService), typeof(IPluginInstallationService) })
        {
            // With no match, FirstOrDefault yields the default tuple, whose Instance is null, so
            // the fallback applies.
            var given = services.FirstOrDefault(service => service.Type == type).Instance;
            // The type is only known at run time, so the Fake is built for that type through the
            // non-generic DispatchProxy.Create.
            container.RegisterInstance(type, given ?? DispatchProxy.Create(type, typeof(Fake<>).MakeGenericType(type)));
        }

        ViewModelProvider.Initialize();
        container.Resolve<IViewsService>().RegisterViews();
        return container;
    }

    private static TView Opened<TView, TViewModel>(ContentControl host) where TView : Control
    {
        // Queued navigation jobs run first, so host.Content is the screen just requested.
        Dispatcher.UIThread.RunJobs();
        var view = Assert.IsType<TView>(host.Content);
        Assert.IsType<TViewModel>(view.DataContext);
        return view;
    }

    private static TView Inner<TView, TViewModel>(ContentControl host) where TView : Control
    {
        var page = Opened<ServerAuthenticationView, ServerAuthenticationViewModel>(host);
        // The sign-in page's inner screen lives in the one content control that has a region name
        // set.
        return Opened<TView, TViewModel>(Of<ContentControl>(page).Single(control => RegionManager.GetRegionName(control) is not null));
    }

    private static void Click(Button button)
    {
        // A disabled command fails the test here instead of being run anyway.
        Assert.True(button.Command!.CanExecute(button.CommandParameter));
        button.Command.Execute(button.CommandParameter);
        Dispatcher.UIThread.RunJobs();
    }
}
