/*
 * Two headless tests open screens by view name through the program's navigation, region and dialog
 * services. Each test checks that the view lands with its view model and shows data from faked
 * services. Start builds the container, registers fakes for every service the screens resolve,
 * registers the views and shows a host for one region, then records each window opened afterwards
 * so dialogs can be found and closed. Server returns a fake server whose entitlement members give
 * back the shared Desktop and App fakes, so view models can be checked against those exact
 * objects.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;
using Horizon.Client.SDK;
using Horizon.Client.Services;
using Horizon.Client.UI;
using Horizon.Client.ViewModels;
using Horizon.Client.ViewModels.Settings;
using Horizon.Client.Views;
using Horizon.Client.Views.Settings;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Xunit;
using static Horizon.Client.Tests.Ui;

namespace Horizon.Client.Tests.Views;

/// <summary>
/// Opens the entitlement folder screens and the desktop, drive sharing, application and key mapping
/// settings the way the program does: by name, through its navigation and dialog services, with the
/// views registered by ViewsService and their view models built by the container.
/// </summary>
public class FolderAndSettingsScreensTests
{
    /// <summary>
    /// Start names its host's region with this, and SetupRegion must be called with the same name
    /// before anything navigates into it.
    /// </summary>
    private const string ServerMainRegion = "ServerMainRegion";
    private const string ServerSettingsRegion = "ServerSettings";

    /// <summary>
    /// Marked as in a folder, so the folder screen lists it; its Id is the one the desktop settings
    /// page is opened with, and it is shared so a view model can be checked to hold this very
    /// object.
    /// </summary>
    private static readonly IHorizonEntitlement Desktop = Fake<IHorizonEntitlement>.Create(("Id", "desk-1"), ("Name", "Desk"),
        ("IsDesktop", true), ("SupportedProtocols", new[] { HorizonProtocol.Blast, HorizonProtocol.RDP }), ("IsItemInEntitlementFolder", true));

    /// <summary>
    /// Not in a folder, so the folder screen must leave it out, while the edit dialog still lists
    /// it among the applications.
    /// </summary>
    private static readonly IHorizonEntitlement App = Fake<IHorizonEntitlement>.Create(("Id", "app-1"), ("Name", "Editor"),
        ("IsApplication", true), ("SupportedProtocols", new[] { HorizonProtocol.Blast }), ("IsItemInEntitlementFolder", false));

    [AvaloniaFact]
    public void FolderScreensOpenWithTheirViewModelsAndShowTheFoldersContents()
    {
        var (container, views, host, opened) = Start(ServerMainRegion);
        var server = Server();
        var navigation = container.Resolve<INavigationService>();
        navigation.SetupRegion(ServerMainRegion);

        navigation.RequestNavigate(ServerMainRegion, "Folders", views.EntitlementFoldersView, new NavigationParameters { { "Server", server } });
        // Navigation finishes through queued dispatcher jobs, so host.Content is only the new view
        // after they run.
        Dispatcher.UIThread.RunJobs();
        var folders = Assert.IsType<EntitlementFoldersView>(host.Content);
        var foldersViewModel = Assert.IsType<EntitlementFoldersViewModel>(folders.DataContext);
        // Work is the name of the one folder the fake server returns.
        Assert.Contains(Of<TextBlock>(folders), text => text.Text == "Work");

        // Opening the selected folder replaces the region's content with that folder's own screen.
        foldersViewModel.SelectedItem.OpenCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();
        var folder = Assert.IsType<FolderEntitlementsView>(host.Content);
        var folderViewModel = Assert.IsType<FolderEntitlementsViewModel>(folder.DataContext);
        Assert.Equal("Work", folderViewModel.DisplayName);
        Assert.Contains(Of<TextBlock>(folder), text => text.Text == "Desk");
        // Editor's fake says it is not in a folder, so it must not appear here.
        Assert.DoesNotContain(Of<TextBlock>(folder), text => text.Text == "Editor");

        // The command opens a dialog window and awaits it; the test does not await, so the window
        // stays open and is found among the windows recorded since Start.
        folderViewModel.AddRemoveEntitlementsCommand.Execute(null);
        var edit = Assert.Single(opened.SelectMany(Of<EditFolderEntitlementsView>));
        var editViewModel = Assert.IsType<EditFolderEntitlementsViewModel>(edit.DataContext);
        // Both entitlements are offered, split into a desktop list and an application list.
        Assert.Equal(["Desk"], editViewModel.DesktopItems.Select(item => item.Name));
        Assert.Equal(["Editor"], editViewModel.AppItems.Select(item => item.Name));
        CloseDialogs(opened);
    }

    [AvaloniaFact]
    public void SettingsPagesOpenWithTheirViewModels()
    {
        var (container, views, host, opened) = Start(ServerSettingsRegion);
        var server = Server();
        var regions = container.Resolve<IRegionService>();
        container.Resolve<INavigationService>().SetupRegion(ServerSettingsRegion);

        // Data carries desk-1, the Id of Desktop, so the page's desktop must be that same fake
        // object.
        regions.NavigateTo(views.DesktopsSettingView, ServerSettingsRegion, new NavigationParameters { { "Server", server }, { "Data", "desk-1" } });
        Dispatcher.UIThread.RunJobs();
        var desktops = Assert.IsType<DesktopsSettingView>(host.Content);
        Assert.IsType<DesktopsSettingViewModel>(desktops.DataContext);
        var desktop = Assert.Single(Of<DesktopSettingView>(desktops));
        var desktopViewModel = Assert.IsType<DesktopSettingViewModel>(desktop.DataContext);
        Assert.Same(Desktop, desktopViewModel.CurrentDesktop);

        desktopViewModel.AdvancedCommand.Execute(null);
        var advanced = Assert.Single(opened.SelectMany(Of<DesktopAdvancedSettingView>));
        Assert.IsType<DesktopAdvancedSettingViewModel>(advanced.DataContext);

        // The folder list comes from the SharingDirectories that Start set on the fake preference.
        regions.NavigateTo(views.DriveSharingSettingView, ServerSettingsRegion, new NavigationParameters { { "Server", server } });
        Dispatcher.UIThread.RunJobs();
        var sharing = Assert.IsType<DriveSharingSettingView>(host.Content);
        Assert.Equal(["/srv/share"], Assert.IsType<DriveSharingSettingViewModel>(sharing.DataContext).FolderItems.Select(item => item.FolderPath));

        regions.NavigateTo(views.ApplicationGeneralSettingView, ServerSettingsRegion,
            new NavigationParameters { { "Server", server }, { "RegionName", ServerSettingsRegion } });
        Dispatcher.UIThread.RunJobs();
        var general = Assert.IsType<ApplicationGeneralSettingView>(host.Content);
        var generalViewModel = Assert.IsType<ApplicationGeneralSettingViewModel>(general.DataContext);
        Assert.Equal([HorizonProtocol.Blast], generalViewModel.Protocols.Select(protocol => protocol.Protocol));

        // The key mapping dialog is opened straight by view name; its task is dropped, and the
        // window is closed at the end.
        _ = container.Resolve<IDialogService>().ShowContentAsync(null, views.EditKeyMappingView, null, null, null, null,
            DialogButton.Primary, null);
        var keyMapping = Assert.Single(opened.SelectMany(Of<EditKeyMappingView>));
        Assert.IsType<EditKeyMappingViewModel>(keyMapping.DataContext);
        CloseDialogs(opened);
    }

    /// <summary>
    /// Fake members answer by name whatever the arguments, so GetEntitlementFolders and
    /// GetEntitlements return these lists on every call.
    /// </summary>
    private static IServer Server()
    {
        var folder = Fake<IHorizonEntitlementFolder>.Create(("Name", "Work"), ("ColorType", 0u));
        var desktopPreference = Fake<ISessionPreference>.Create();
        // ServerPreference's GetDesktop hands back an empty fake, whose members all answer their
        // type's default.
        return Fake<IServer>.Create(
            ("GetEntitlementFolders", new List<IHorizonEntitlementFolder> { folder }),
            ("GetEntitlements", new List<IHorizonEntitlement> { Desktop, App }),
            ("Sessions", new List<ISession>()),
            ("ServerPreference", Fake<IServerPreference>.Create(("GetDesktop", desktopPreference))));
    }

    /// <summary>
    /// The program's container with its navigation, dialog and view services, the views registered
    /// as the program registers them, and a shown window whose content control is the region.
    /// </summary>
    private static (DryIocContainerExtension Container, IViewsService Views, ContentControl Host, List<Window> Opened) Start(string regionName)
    {
        // AddTheme adds the theme only once per test application, keyed on a resource the theme
        // provides.
        AddTheme();
        var container = NavigationContainer();
        // NavigationContainer registers only the untyped ILogger, so the typed logger for the key
        // mapping view model is added here.
        container.RegisterInstance<ILogger<EditKeyMappingViewModel>>(NullLogger<EditKeyMappingViewModel>.Instance);
        container.RegisterSingleton<IStringLocalizerFactory, StringLocalizerFactory>();
        container.RegisterSingleton<IStringLocalizer, StringLocalizer>();
        container.RegisterSingleton<IEntitlementItemService, EntitlementItemService>();
        container.RegisterSingleton<IEntitlementFolderItemService, EntitlementFolderItemService>();
        var preference = Fake<IPreference>.Create();
        // Setting a property on a fake stores the value under its name, so later reads of
        // SharingDirectories return this list.
        preference.SharingDirectories = ["/srv/share"];
        container.RegisterInstance(preference);
        container.RegisterInstance(Fake<IGroupPolicies>.Create());
        container.RegisterInstance(Fake<IMonitorService>.Create(("AllMonitors", Array.Empty<IMonitor>())));
        container.RegisterInstance(Fake<IWindowManager>.Create());
        container.RegisterInstance(Fake<IApplication>.Create());
        container.RegisterInstance(Fake<IServerService>.Create());
        container.RegisterInstance(Fake<IServerSettingsService>.Create());
        container.RegisterInstance(Fake<ISessionViewFactory>.Create());
        container.RegisterInstance(Fake<IDeviceDisplay>.Create());
        container.RegisterInstance(Fake<IKeyMappingContext>.Create());
        container.RegisterInstance(Fake<IHorizonKeyMapping>.Create());
        ViewModelProvider.Initialize();
        var views = container.Resolve<IViewsService>();
        views.RegisterViews();

        // The host is shown before the window handler is attached, so its own window is not in
        // opened and only windows shown later are.
        var host = Host(container, regionName);
        var opened = new List<Window>();
        // The class handler sees every window opened from now on, including dialog windows that
        // commands show.
        Window.WindowOpenedEvent.AddClassHandler<Window>((window, _) => opened.Add(window));
        return (container, views, host, opened);
    }

    /// <summary>
    /// The commands await their dialogs, and the test ends when those awaits do.
    /// </summary>
    private static void CloseDialogs(List<Window> opened) => opened.ForEach(window => window.Close());
}
