using System.Diagnostics;
using System.Security;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Horizon.Client.SDK;
using Horizon.Client.ViewModels;
using Horizon.Client.ViewModels.Authentications;
using Horizon.Client.Views;
using Horizon.Client.Views.Authentications;
using Prism.Ioc;
using Prism.Regions;
using Xunit;

namespace Horizon.Client.Tests.Jobs;

/// <summary>
/// The sign-in jobs run through the real Linux application against the engine stand-in's broker,
/// checking the main region's screen after each step.
/// </summary>
public class SignInJobTests
{
    private static readonly List<Window> dialogs = [];

    [AvaloniaFact]
    public void AddServerSignInThroughDisclaimerAndPasswordShowTheEntitlementsThenSignOut()
    {
        Run(main =>
        {
            Screen<ServersView, ServersViewModel>(main).AddServerCommand.Execute(null);
            var newServer = Screen<NewServerView, NewServerViewModel>(main);
            newServer.Url = "broker.example.test";
            newServer.ConnectCommand.Execute(null);

            Inner<DisclaimerView, DisclaimerViewModel>(main).AcceptCommand.Execute();
            var password = Inner<WindowsPasswordAuthView, WindowsPasswordAuthViewModel>(main);
            password.Username = "alice";
            password.Password = Secure("wrong");
            password.LoginCommand.Execute(null);
            password = Inner<WindowsPasswordAuthView, WindowsPasswordAuthViewModel>(main, model => !string.IsNullOrEmpty(model.Error));
            password.Username = "alice";
            password.Password = Secure("secret");
            password.LoginCommand.Execute(null);

            var home = Screen<ServerEntitlementsView, ServerEntitlementsViewModel>(main);
            var all = Page<ServerEntitlementsAllView, ServerEntitlementsAllViewModel>(main, model => model.AppItems.Count > 0);
            Assert.Equal(["Windows 11"], all.DesktopItems.Select(item => item.Name));
            Assert.Equal(["Calculator", "Notepad"], all.AppItems.Select(item => item.Name).Order());
            home.SelectedItem = home.Categories.First();
            var favorites = Page<ServerEntitlementsFavoriteView, ServerEntitlementsFavoriteViewModel>(main, model => model.EntitlementItems.Count > 0);
            Assert.Equal(["Notepad"], favorites.EntitlementItems.Select(item => item.Name));

            home.DisconnectCommand.Execute(null);
            ConfirmDialog(main);
            Screen<ServersView, ServersViewModel>(main);
        });
    }

    [AvaloniaFact]
    public void CertificateErrorCancelsOrProceedsToSecurIdPasscodeNextTokencodeThenPassword()
    {
        Run(main =>
        {
            AddServer(main, "selfsigned.example.test");
            Screen<CertificateErrorView, CertificateErrorViewModel>(main).CancelCommand.Execute(null);
            Screen<ServersView, ServersViewModel>(main);

            AddServer(main, "selfsigned.example.test");
            Screen<CertificateErrorView, CertificateErrorViewModel>(main).ContinueCommand.Execute(null);
            var securId = Inner<SecurIdPasscodeAuthView, SecurIdPasscodeAuthViewModel>(main);
            securId.Username = "dave";
            securId.Passcode = Secure("111111");
            securId.LoginCommand.Execute(null);
            var nextTokencode = Inner<SecurIdNextTokencodeAuthView, SecurIdNextTokencodeAuthViewModel>(main);
            nextTokencode.NextToken = Secure("222222");
            nextTokencode.LoginCommand.Execute(null);
            var password = Inner<WindowsPasswordAuthView, WindowsPasswordAuthViewModel>(main);
            password.Username = "dave";
            password.Password = Secure("secret");
            password.LoginCommand.Execute(null);

            var all = Page<ServerEntitlementsAllView, ServerEntitlementsAllViewModel>(main, model => model.DesktopItems.Count > 0);
            Assert.Equal(["Ubuntu 24.04"], all.DesktopItems.Select(item => item.Name));
        }, "view.sslVerificationMode = '2'\n");
    }

    [AvaloniaFact]
    public void ExpiredPasswordIsChangedThenTheEntitlementsShow()
    {
        Run(main =>
        {
            AddServer(main, "broker.example.test");
            Inner<DisclaimerView, DisclaimerViewModel>(main).AcceptCommand.Execute();
            var password = Inner<WindowsPasswordAuthView, WindowsPasswordAuthViewModel>(main);
            password.Username = "bob";
            password.Domain = "LAB";
            password.Password = Secure("old");
            password.LoginCommand.Execute(null);

            var change = Inner<WindowsPasswordChangeAuthView, WindowsPasswordChangeAuthViewModel>(main);
            change.OldPassword = Secure("old");
            change.NewPassword = Secure("new-secret");
            change.ConfirmPassword = Secure("new-secret");
            change.LoginCommand.Execute(null);

            var all = Page<ServerEntitlementsAllView, ServerEntitlementsAllViewModel>(main, model => model.DesktopItems.Count > 0);
            Assert.Equal(["Ubuntu 24.04"], all.DesktopItems.Select(item => item.Name));
        });
    }

    [AvaloniaFact]
    public void AnonymousSignInThenTheSavedServerIsConnectedAgainAndDeleted()
    {
        Run(main =>
        {
            AddServer(main, "kiosk.example.test");
            Inner<AnonymousLoginView, AnonymousLoginViewModel>(main).LoginCommand.Execute(null);
            var all = Page<ServerEntitlementsAllView, ServerEntitlementsAllViewModel>(main, model => model.DesktopItems.Count > 0);
            Assert.Equal(["Kiosk Desktop"], all.DesktopItems.Select(item => item.Name));
            Screen<ServerEntitlementsView, ServerEntitlementsViewModel>(main).DisconnectCommand.Execute(null);
            ConfirmDialog(main);

            var servers = Screen<ServersView, ServersViewModel>(main);
            var saved = Assert.Single(servers.Servers).Uri;
            servers.ConnectCommand.Execute(saved);
            Inner<AnonymousLoginView, AnonymousLoginViewModel>(main).CancelCommand.Execute(null);
            servers = Screen<ServersView, ServersViewModel>(main);
            servers.DeleteCommand.Execute(saved);
            Assert.Empty(servers.Servers);
        });
    }

    /// <summary>
    /// Presses the default button of the dialog opened last.
    /// </summary>
    private static void ConfirmDialog(IRegion main)
    {
        var count = dialogs.Count;
        Until(() => dialogs.Skip(count - 1).LastOrDefault()?.GetLogicalDescendants().OfType<Button>().FirstOrDefault(button => button.IsDefault), main)!
            .RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
    }

    private static void AddServer(IRegion main, string url)
    {
        Screen<ServersView, ServersViewModel>(main).AddServerCommand.Execute(null);
        var newServer = Screen<NewServerView, NewServerViewModel>(main);
        newServer.Url = url;
        newServer.ConnectCommand.Execute(null);
    }

    private static SecureString Secure(string text)
    {
        var secure = new SecureString();
        foreach (var c in text)
        {
            secure.AppendChar(c);
        }
        return secure;
    }

    private static void Run(Action<IRegion> job, string preferences = "")
    {
        var config = Directory.CreateTempSubdirectory("horizon-signin-").FullName;
        Directory.CreateDirectory(Path.Combine(config, "horizon-client"));
        File.WriteAllText(Path.Combine(config, "horizon-client", "horizon-preferences"), "view.OOBEVersion = '1'\n" + preferences);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        var app = new Platforms.Linux.App();
        using var opened = Window.WindowOpenedEvent.AddClassHandler(typeof(Window), (sender, _) => dialogs.Add((Window)sender!));
        try
        {
            app.Initialize();
            app.OnFrameworkInitializationCompleted();
            Dispatcher.UIThread.RunJobs();
            job(app.Container.Resolve<IRegionManager>().Regions["MainRegion"]);
        }
        finally
        {
            app.Container.Resolve<IHorizonClient>().Shutdown();
        }
    }

    /// <summary>
    /// Waits, running the UI thread's jobs, until the region shows the view; returns its view model.
    /// </summary>
    private static TViewModel Screen<TView, TViewModel>(IRegion region) where TView : Control =>
        (TViewModel)Until(() => region.ActiveViews.OfType<TView>().FirstOrDefault(), region)!.DataContext!;

    /// <summary>
    /// Waits until the server's home page shows the page in its inner region; returns its view model.
    /// </summary>
    private static TViewModel Page<TView, TViewModel>(IRegion region, Func<TViewModel, bool> ready) where TView : Control =>
        (TViewModel)Until(() => region.ActiveViews.OfType<ServerEntitlementsView>().FirstOrDefault()?.GetLogicalDescendants().OfType<TView>()
            .FirstOrDefault(view => view.DataContext is TViewModel model && ready(model)), region)!.DataContext!;

    /// <summary>
    /// Waits until the sign-in page shows the screen in its inner region; returns its view model.
    /// </summary>
    private static TViewModel Inner<TView, TViewModel>(IRegion region, Func<TViewModel, bool>? ready = null) where TView : Control =>
        (TViewModel)Until(() => region.ActiveViews.OfType<ServerAuthenticationView>().FirstOrDefault()?.GetLogicalDescendants().OfType<TView>()
            .FirstOrDefault(view => view.DataContext is TViewModel model && (ready?.Invoke(model) ?? true)), region)!.DataContext!;

    private static T? Until<T>(Func<T?> find, IRegion region) where T : class
    {
        var watch = Stopwatch.StartNew();
        while (watch.Elapsed < TimeSpan.FromSeconds(10))
        {
            Dispatcher.UIThread.RunJobs();
            if (find() is { } found)
            {
                return found;
            }
            Thread.Sleep(20);
        }
        throw new Xunit.Sdk.XunitException($"{typeof(T).Name} was not shown; the main region shows {string.Join(", ", region.ActiveViews.Select(v => v.GetType().Name))}");
    }
}
