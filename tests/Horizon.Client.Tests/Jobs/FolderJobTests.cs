/*
 * Most tests here call this class's own Run, which shadows the statically imported AppRun.Run and
 * signs the test user in before the job, so each job begins after login. Folder tests open the
 * folders category and drive the naming and picker dialogs. They then compare the view model's
 * folder list with what the server object reports. The display settings test instead starts
 * through SessionJobTests and navigates straight to the application settings.
 */
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Horizon.Client.Contracts;
using Horizon.Client.ViewModels;
using Horizon.Client.ViewModels.Authentications;
using Horizon.Client.ViewModels.Settings;
using Horizon.Client.Views;
using Horizon.Client.Views.Authentications;
using Horizon.Client.Views.Settings;
using Prism.Ioc;
using Prism.Regions;
using Xunit;
using static Horizon.Client.Tests.AppRun;

namespace Horizon.Client.Tests.Jobs;

/// <summary>
/// Entitlement folders made, renamed and deleted through the real Linux application against the
/// engine stand-in's broker.
/// </summary>
public class FolderJobTests
{
    [AvaloniaFact]
    public void FolderIsCreatedWithADesktopRenamedThenDeleted()
    {
        Run((app, main) =>
        {
            var home = Screen<ServerEntitlementsView, ServerEntitlementsViewModel>(main);
            var views = app.Container.Resolve<IViewsService>();
            // The folders category may appear after the screen itself, so the test waits for it
            // and then selects it to show the folders page.
            home.SelectedItem = Until(() => home.Categories.FirstOrDefault(item => item.View == views.EntitlementFoldersView), main);
            var folders = Page<EntitlementFoldersView, EntitlementFoldersViewModel>(main, _ => true);
            // A fresh profile has no folders, so both tests start from an empty list.
            Assert.Empty(folders.FolderItems);

            folders.CreateFolderCommand.Execute(null);
            var naming = Dialog<EditEntitlementFolderNameView, EditEntitlementFolderNameViewModel>(main);
            naming.Name = " ";
            naming.DoneCommand.Execute(null);
            // A name of only a space is rejected with an Error, and Done can then be pressed again
            // on the same dialog.
            Assert.NotNull(naming.Error);
            naming.Name = "Work";
            naming.DoneCommand.Execute(null);
            var picker = Dialog<EditFolderEntitlementsView, EditFolderEntitlementsViewModel>(main);
            Assert.Equal("Work", picker.OriginalName);
            // The picker starts with the entered name. Selecting desktop 0 and updating creates
            // the folder holding that desktop.
            picker.DesktopsSelection.Select(0);
            picker.UpdateFolderInfoCommand.Execute(null);
            Until(() => folders.FolderItems.FirstOrDefault(item => item.Name == "Work"), main);
            var server = folders.Server;
            // Checks the server side as well as the list: only that desktop is in Work.
            Assert.Equal(["Windows 11"], server.GetEntitlements().Where(e => e.IsItemInEntitlementFolder("Work")).Select(e => e.Name));

            folders.FolderItems.Single().EditFolderNameCommand.Execute(null);
            naming = Dialog<EditEntitlementFolderNameView, EditEntitlementFolderNameViewModel>(main);
            // Renaming opens the naming dialog filled with the current name, and the desktop stays
            // in the folder under the new name.
            Assert.Equal("Work", naming.Name);
            naming.Name = "Projects";
            naming.DoneCommand.Execute(null);
            Until(() => folders.FolderItems.FirstOrDefault(item => item.Name == "Projects"), main);
            Assert.Equal(["Projects"], server.GetEntitlementFolders().Select(folder => folder.Name));
            Assert.Equal(["Windows 11"], server.GetEntitlements().Where(e => e.IsItemInEntitlementFolder("Projects")).Select(e => e.Name));

            folders.FolderItems.Single().DeleteCommand.Execute(null);
            // Delete asks for confirmation, and the list empties after it is confirmed.
            ConfirmDialog(main);
            // This Until overload waits for a non-null result, so the lambda turns the empty-list
            // condition into folders or null.
            Until(() => folders.FolderItems.Count == 0 ? folders : null, main);
            Assert.Empty(server.GetEntitlementFolders());
        });
    }

    [AvaloniaFact]
    public void DeletingTheSelectedFolderSelectsTheFirstFolderLeft()
    {
        Run((app, main) =>
        {
            var home = Screen<ServerEntitlementsView, ServerEntitlementsViewModel>(main);
            var views = app.Container.Resolve<IViewsService>();
            home.SelectedItem = Until(() => home.Categories.FirstOrDefault(item => item.View == views.EntitlementFoldersView), main);
            var folders = Page<EntitlementFoldersView, EntitlementFoldersViewModel>(main, _ => true);
            // Creates two folders, each holding the first desktop, through the same dialog steps
            // as above.
            foreach (var name in new[] { "Apps", "Work" })
            {
                folders.CreateFolderCommand.Execute(null);
                var naming = Dialog<EditEntitlementFolderNameView, EditEntitlementFolderNameViewModel>(main);
                naming.Name = name;
                naming.DoneCommand.Execute(null);
                var picker = Dialog<EditFolderEntitlementsView, EditFolderEntitlementsViewModel>(main);
                picker.DesktopsSelection.Select(0);
                picker.UpdateFolderInfoCommand.Execute(null);
                Until(() => folders.FolderItems.FirstOrDefault(item => item.Name == name), main);
            }

            // Work, the second folder, is selected before deletion, so the remaining Apps folder
            // must then become the selection.
            folders.SelectedItem = folders.FolderItems.Single(item => item.Name == "Work");
            folders.SelectedItem.DeleteCommand.Execute(null);
            ConfirmDialog(main);
            Until(() => folders.FolderItems.Count == 1);
            Assert.Same(folders.FolderItems.Single(), folders.SelectedItem);

            folders.SelectedItem.DeleteCommand.Execute(null);
            ConfirmDialog(main);
            Until(() => folders.FolderItems.Count == 0);
            // Deleting the only folder leaves nothing to select, so the selection clears.
            Assert.Null(folders.SelectedItem);
        });
    }

    [AvaloniaFact]
    public void ApplicationSettingsDisplayTabListsTheMonitors()
    {
        // Headless has no screen: the application with one monitor, on the program's themes.
        var app = SessionJobTests.Start();
        // The try/finally stops the application even when an assertion fails.
        try
        {
            var server = SessionJobTests.SignIn(app);
            var main = Region(app, "MainRegion");
            var views = app.Container.Resolve<IViewsService>();
            // Navigates straight to the application settings with the signed-in server and the
            // region name. The callback fails the test on any navigation error.
            app.Container.Resolve<IRegionManager>().RequestNavigate("MainRegion", views.ApplicationSettingView,
                result => Assert.Null(result.Error), new NavigationParameters { { "Server", server }, { "RegionName", "MainRegion" } });
            var applicationsViewModel = Screen<ApplicationSettingView, ApplicationSettingViewModel>(main);
            var applications = main.ActiveViews.OfType<ApplicationSettingView>().Single();
            applicationsViewModel.SelectedItem = applicationsViewModel.SettingItems.First(item => item.View == views.ApplicationDisplaySettingView);
            // The display tab is created after selection, so the test waits for its view in the
            // settings view's logical tree and takes its DataContext.
            var display = (ApplicationDisplaySettingViewModel)Until(() => applications.GetLogicalDescendants().OfType<ApplicationDisplaySettingView>().FirstOrDefault(), main)!.DataContext!;

            var monitors = app.Container.Resolve<IMonitorService>().AllMonitors;
            Assert.NotEmpty(display.MonitorViewModels!);
            // The tab lists one entry per monitor the service reports, in the same index order.
            Assert.Equal(monitors.Select(monitor => monitor.Index), display.MonitorViewModels!.Select(monitor => monitor.Index));
        }
        finally
        {
            Stop(app);
        }
    }

    /// <summary>
    /// Starts the application on a fresh profile and signs alice in to broker.example.test.
    /// </summary>
    internal static void Run(Action<Platforms.Linux.App, IRegion> job) => AppRun.Run((app, main) =>
    {
        AddServer(main, "broker.example.test");
        Inner<DisclaimerView, DisclaimerViewModel>(main).AcceptCommand.Execute();
        var password = Inner<WindowsPasswordAuthView, WindowsPasswordAuthViewModel>(main);
        password.Username = "alice";
        password.Password = Secure("secret");
        password.LoginCommand.Execute(null);
        // The job starts once login has been submitted, so it must itself wait for whatever screen
        // it needs.
        job(app, main);
    });
}
