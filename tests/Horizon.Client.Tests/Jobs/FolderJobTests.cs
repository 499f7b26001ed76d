using System.Diagnostics;
using System.Security;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.ViewModels;
using Horizon.Client.ViewModels.Authentications;
using Horizon.Client.ViewModels.Settings;
using Horizon.Client.Views;
using Horizon.Client.Views.Authentications;
using Horizon.Client.Views.Settings;
using Prism.Ioc;
using Prism.Regions;
using Xunit;

namespace Horizon.Client.Tests.Jobs;

/// <summary>
/// Entitlement folders made, renamed and deleted through the real Linux application against the
/// engine stand-in's broker.
/// </summary>
public class FolderJobTests
{
    private static readonly List<Window> dialogs = [];

    [AvaloniaFact]
    public void FolderIsCreatedWithADesktopRenamedThenDeleted()
    {
        Run((app, main) =>
        {
            var home = Screen<ServerEntitlementsView, ServerEntitlementsViewModel>(main);
            var views = app.Container.Resolve<IViewsService>();
            home.SelectedItem = Until(() => home.Categories.FirstOrDefault(item => item.View == views.EntitlementFoldersView), main);
            var folders = Page<EntitlementFoldersView, EntitlementFoldersViewModel>(main, _ => true);
            Assert.Empty(folders.FolderItems);

            folders.CreateFolderCommand.Execute(null);
            var naming = Dialog<EditEntitlementFolderNameView, EditEntitlementFolderNameViewModel>(main);
            naming.Name = " ";
            naming.DoneCommand.Execute(null);
            Assert.NotNull(naming.Error);
            naming.Name = "Work";
            naming.DoneCommand.Execute(null);
            var picker = Dialog<EditFolderEntitlementsView, EditFolderEntitlementsViewModel>(main);
            Assert.Equal("Work", picker.OriginalName);
            picker.DesktopsSelection.Select(0);
            picker.UpdateFolderInfoCommand.Execute(null);
            Until(() => folders.FolderItems.FirstOrDefault(item => item.Name == "Work"), main);
            var server = folders.Server;
            Assert.Equal(["Windows 11"], server.GetEntitlements().Where(e => e.IsItemInEntitlementFolder("Work")).Select(e => e.Name));

            folders.FolderItems.Single().EditFolderNameCommand.Execute(null);
            naming = Dialog<EditEntitlementFolderNameView, EditEntitlementFolderNameViewModel>(main);
            Assert.Equal("Work", naming.Name);
            naming.Name = "Projects";
            naming.DoneCommand.Execute(null);
            Until(() => folders.FolderItems.FirstOrDefault(item => item.Name == "Projects"), main);
            Assert.Equal(["Projects"], server.GetEntitlementFolders().Select(folder => folder.Name));
            Assert.Equal(["Windows 11"], server.GetEntitlements().Where(e => e.IsItemInEntitlementFolder("Projects")).Select(e => e.Name));

            folders.FolderItems.Single().DeleteCommand.Execute(null);
            ConfirmDialog(main);
            Until(() => folders.FolderItems.Count == 0 ? folders : null, main);
            Assert.Empty(server.GetEntitlementFolders());
        });
    }

    [AvaloniaFact]
    public void ApplicationSettingsDisplayTabListsTheMonitors()
    {
        Run((app, main) =>
        {
            // The headless test application stands in for the program's, so the program's themes are added to it.
            var current = Avalonia.Application.Current!;
            if (!current.Resources.ContainsKey("SettingContentMargin"))
            {
                current.Styles.Add(new FluentTheme());
                current.Resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://Horizon.Client.AvaloniaUI/"))
                    { Source = new Uri("avares://Horizon.Client.AvaloniaUI/src/Themes/Theme.axaml") });
            }
            var views = app.Container.Resolve<IViewsService>();
            var server = Screen<ServerEntitlementsView, ServerEntitlementsViewModel>(main).Server;
            app.Container.Resolve<IRegionManager>().RequestNavigate("MainRegion", views.ApplicationSettingView,
                result => Assert.Null(result.Error), new NavigationParameters { { "Server", server }, { "RegionName", "MainRegion" } });
            var applicationsViewModel = Screen<ApplicationSettingView, ApplicationSettingViewModel>(main);
            var applications = main.ActiveViews.OfType<ApplicationSettingView>().Single();
            applicationsViewModel.SelectedItem = applicationsViewModel.SettingItems.First(item => item.View == views.ApplicationDisplaySettingView);
            var display = (ApplicationDisplaySettingViewModel)Until(() => applications.GetLogicalDescendants().OfType<ApplicationDisplaySettingView>().FirstOrDefault(), main)!.DataContext!;

            var monitors = app.Container.Resolve<IMonitorService>().AllMonitors;
            Assert.Equal(monitors.Select(monitor => monitor.Index), display.MonitorViewModels!.Select(monitor => monitor.Index));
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

    /// <summary>
    /// Waits until an open dialog shows the view; returns its view model.
    /// </summary>
    private static TViewModel Dialog<TView, TViewModel>(IRegion region) where TView : Control =>
        (TViewModel)Until(() => dialogs.Where(window => window.IsVisible).SelectMany(window => window.GetLogicalDescendants().OfType<TView>())
            .FirstOrDefault(view => view.DataContext is TViewModel), region)!.DataContext!;

    private static SecureString Secure(string text)
    {
        var secure = new SecureString();
        foreach (var c in text)
        {
            secure.AppendChar(c);
        }
        return secure;
    }

    /// <summary>
    /// Starts the application on a fresh profile and signs alice in to broker.example.test.
    /// </summary>
    private static void Run(Action<Platforms.Linux.App, IRegion> job)
    {
        var config = Directory.CreateTempSubdirectory("horizon-folders-").FullName;
        Directory.CreateDirectory(Path.Combine(config, "horizon-client"));
        File.WriteAllText(Path.Combine(config, "horizon-client", "horizon-preferences"), "view.OOBEVersion = '1'\n");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        var app = new Platforms.Linux.App();
        using var opened = Window.WindowOpenedEvent.AddClassHandler(typeof(Window), (sender, _) => dialogs.Add((Window)sender!));
        try
        {
            app.Initialize();
            app.OnFrameworkInitializationCompleted();
            Dispatcher.UIThread.RunJobs();
            var main = app.Container.Resolve<IRegionManager>().Regions["MainRegion"];
            Screen<ServersView, ServersViewModel>(main).AddServerCommand.Execute(null);
            var newServer = Screen<NewServerView, NewServerViewModel>(main);
            newServer.Url = "broker.example.test";
            newServer.ConnectCommand.Execute(null);
            Inner<DisclaimerView, DisclaimerViewModel>(main).AcceptCommand.Execute();
            var password = Inner<WindowsPasswordAuthView, WindowsPasswordAuthViewModel>(main);
            password.Username = "alice";
            password.Password = Secure("secret");
            password.LoginCommand.Execute(null);
            job(app, main);
        }
        finally
        {
            app.Container.Resolve<IHorizonClient>().Shutdown();
        }
    }

    private static TViewModel Screen<TView, TViewModel>(IRegion region) where TView : Control =>
        (TViewModel)Until(() => region.ActiveViews.OfType<TView>().FirstOrDefault(), region)!.DataContext!;

    private static TViewModel Page<TView, TViewModel>(IRegion region, Func<TViewModel, bool> ready) where TView : Control =>
        (TViewModel)Until(() => region.ActiveViews.OfType<ServerEntitlementsView>().FirstOrDefault()?.GetLogicalDescendants().OfType<TView>()
            .FirstOrDefault(view => view.DataContext is TViewModel model && ready(model)), region)!.DataContext!;

    private static TViewModel Inner<TView, TViewModel>(IRegion region) where TView : Control =>
        (TViewModel)Until(() => region.ActiveViews.OfType<ServerAuthenticationView>().FirstOrDefault()?.GetLogicalDescendants().OfType<TView>()
            .FirstOrDefault(view => view.DataContext is TViewModel), region)!.DataContext!;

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
