/*
 * Exercises menu entries the way a user reaches them. Pick opens a control's context menu or a
 * button's menu flyout, clicks the entry whose header equals a resource string, and closes the
 * menu again. Holder finds the control in a region that carries the menu for a given item, by
 * matching its DataContext. The tests cover the server list's auto-connect and forget-account
 * entries, a folder tile's favourite and delete entries, and the remote window's desktop commands.
 * Each test is started through AppRun, FolderJobTests or SessionJobTests and stopped in finally.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Remote.Services;
using Horizon.Client.SDK;
using Horizon.Client.ViewModels;
using Horizon.Client.ViewModels.Authentications;
using Horizon.Client.ViewModels.Remote;
using Horizon.Client.Views;
using Horizon.Client.Views.Authentications;
using Horizon.Client.Views.Remote;
using Prism.Ioc;
using Prism.Regions;
using Xunit;
using static Horizon.Client.Tests.AppRun;

namespace Horizon.Client.Tests.Jobs;

/// <summary>
/// The commands the server list, the folder tiles and the remote window offer in their menus,
/// picked as a user picks them, in the real Linux application against the engine stand-in.
/// </summary>
public class ViewMenuJobTests
{
    /// <summary>Opens the control's menu (its context menu, or a button's menu flyout) and clicks the entry.</summary>
    static void Pick(Control owner, string header)
    {
        // A button carrying a MenuFlyout has its flyout shown. Any other control must carry a
        // ContextMenu, and with neither, the ContextMenu access throws.
        var flyout = (owner as Button)?.Flyout as MenuFlyout;
        if (flyout is not null)
        {
            flyout.ShowAt(owner);
        }
        else
        {
            owner.ContextMenu!.Open(owner);
        }
        // Running the UI thread's jobs lets the menu finish opening before its entry is clicked.
        Dispatcher.UIThread.RunJobs();
        var items = flyout?.Items ?? owner.ContextMenu!.Items;
        // Single requires exactly one entry whose header equals the text, so a missing or
        // duplicated header fails the pick. The click is raised as a routed event rather than
        // through pointer input.
        items.OfType<MenuItem>().Single(item => Equals(item.Header, header)).RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
        // Both close calls run; the null-conditional skips whichever menu the control lacks. The
        // final job run lets the click's effects settle before the caller asserts.
        flyout?.Hide();
        owner.ContextMenu?.Close();
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>The control that carries the menu of the item shown in the view.</summary>
    static Control Holder(IRegion region, object item) =>
        Until(() => region.ActiveViews.OfType<Control>().SelectMany(view => view.GetVisualDescendants()).OfType<Control>()
            .FirstOrDefault(control => control.ContextMenu is not null && control.DataContext == item), region)!;

    /// <summary>Picks kiosk.example.test's first account, remembered for good if asked, then signs out.</summary>
    static ServersViewModel SignOutOfKiosk(IRegion main, bool alwaysUse = false)
    {
        var login = Inner<AnonymousLoginView, AnonymousLoginViewModel>(main);
        // The flag is set before login, so the caller chooses whether the anonymous account is
        // remembered. The rest waits for desktops, disconnects, confirms, and returns the list's
        // model.
        login.AlwaysUseThisAccount = alwaysUse;
        login.LoginCommand.Execute(null);
        Page<ServerEntitlementsAllView, ServerEntitlementsAllViewModel>(main, model => model.DesktopItems.Count > 0);
        Screen<ServerEntitlementsView, ServerEntitlementsViewModel>(main).DisconnectCommand.Execute(null);
        ConfirmDialog(main);
        return Screen<ServersView, ServersViewModel>(main);
    }

    [AvaloniaFact]
    public void TheStartupMarkIsTurnedOffAndOnInTheListAndADeletedServerStaysDeletedAtTheNextStart()
    {
        // This test starts and stops the app itself instead of using Run, because it needs a
        // second start on the same profile folder.
        var app = Start(theme: true);
        // Start pointed XDG_CONFIG_HOME at a new temporary folder, and it is captured here so the
        // second start can reopen that profile.
        var profile = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        try
        {
            var main = Region(app, "MainRegion");
            Screen<ServersView, ServersViewModel>(main).AddServerCommand.Execute(null);
            var newServer = Screen<NewServerView, NewServerViewModel>(main);
            newServer.Url = "kiosk.example.test";
            newServer.IsAutoConnect = true;
            newServer.ConnectCommand.Execute(null);
            var servers = SignOutOfKiosk(main);
            var kiosk = Assert.Single(servers.Servers);
            Assert.True(kiosk.IsAutoConnectServer);

            // Each pick toggles the mark. It was on from the add-server form, then goes off, on
            // and off again, so the server is already off when it is deleted.
            Pick(Holder(main, kiosk), Resources.AutoConnectToThisServer_Text);
            Assert.False(kiosk.IsAutoConnectServer);
            Pick(Holder(main, kiosk), Resources.AutoConnectToThisServer_Text);
            Assert.True(kiosk.IsAutoConnectServer);
            Pick(Holder(main, kiosk), Resources.AutoConnectToThisServer_Text);
            servers.DeleteCommand.Execute(kiosk.Uri);
            servers.AddServerCommand.Execute(null);
            newServer = Screen<NewServerView, NewServerViewModel>(main);
            // After deletion, a fresh add-server form starts with an empty Url and auto-connect
            // off, so neither value carries over from the deleted server.
            Assert.Equal(("", false), (newServer.Url, newServer.IsAutoConnect));
            newServer.CancelCommand.Execute(null);
        }
        finally
        {
            Stop(app);
        }

        // The create callback runs after Start has set the environment to yet another new folder.
        // It points both variables back at the first run's profile before the app is built, so the
        // app reads what the first run saved.
        app = Start(create: () =>
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", profile);
            Environment.SetEnvironmentVariable("XDG_STATE_HOME", profile);
            return new Platforms.Linux.App();
        });
        try
        {
            var main = Region(app, "MainRegion");
            Assert.Empty(Screen<ServersView, ServersViewModel>(main).Servers);
            // The half-second pause and job run leave time for any auto-connect to move the main
            // region off the list. The single ServersView and the empty saved list show that none
            // happened.
            Thread.Sleep(500);
            Dispatcher.UIThread.RunJobs();
            Assert.IsType<ServersView>(Assert.Single(main.ActiveViews));
            Assert.Empty(app.Container.Resolve<IPreference>().Servers);
        }
        finally
        {
            Stop(app);
        }
    }

    /// <summary>The kiosk account picked with "always use" (kiosk.example.test offers two) is remembered; forgetting it has the sign-in ask again.</summary>
    [AvaloniaFact]
    public void TheRememberedAnonymousAccountIsForgottenFromTheList()
    {
        Ui.AddTheme();
        AppRun.Run((app, main) =>
        {
            AddServer(main, "kiosk.example.test");
            var kiosk = Assert.Single(SignOutOfKiosk(main, alwaysUse: true).Servers);
            // The remembered account shows on the list item. After the wipe entry, both the item
            // and the saved preferences drop it: the prompt comes back on and the last anonymous
            // user is cleared.
            Assert.True(kiosk.HasUnauthenticatedAccount);

            Pick(Holder(main, kiosk), Resources.WipeUnauthenticatedAccount_Text);

            Assert.False(kiosk.HasUnauthenticatedAccount);
            var saved = Assert.Single(app.Container.Resolve<IPreference>().Servers);
            Assert.True(saved.AnonymousPrompt);
            Assert.Null(saved.LastAnonymousUser);
        });
    }

    [AvaloniaFact]
    public void AFolderIsMarkedFavouriteThenDeletedFromItsMenu()
    {
        Ui.AddTheme();
        FolderJobTests.Run((app, main) =>
        {
            var home = Screen<ServerEntitlementsView, ServerEntitlementsViewModel>(main);
            var views = app.Container.Resolve<IViewsService>();
            // The folders category is matched by the view name the views service reports, and
            // Until waits for it in case the categories are not listed yet.
            home.SelectedItem = Until(() => home.Categories.FirstOrDefault(item => item.View == views.EntitlementFoldersView), main);
            var folders = Page<EntitlementFoldersView, EntitlementFoldersViewModel>(main, _ => true);
            // Creating a folder opens two dialogs in turn: the name dialog, then the entitlement
            // picker, where the first desktop is selected.
            folders.CreateFolderCommand.Execute(null);
            var naming = Dialog<EditEntitlementFolderNameView, EditEntitlementFolderNameViewModel>(main);
            naming.Name = "Work";
            naming.DoneCommand.Execute(null);
            var picker = Dialog<EditFolderEntitlementsView, EditFolderEntitlementsViewModel>(main);
            picker.DesktopsSelection.Select(0);
            picker.UpdateFolderInfoCommand.Execute(null);
            // Folder tiles live in the server home's inner region, so their menu holders are
            // searched there. Until's failure messages still describe the main region.
            var inner = Region(app, "ServerMainRegion");

            Pick(Holder(inner, Until(() => folders.FolderItems.FirstOrDefault(), main)!), Resources.MarkAsFavorite_Text);
            home.SelectedItem = home.Categories.First(item => item.View == nameof(ServerEntitlementsFavoriteView));
            var favourites = Page<ServerEntitlementsFavoriteView, ServerEntitlementsFavoriteViewModel>(main, model => model.EntitlementFolderItems.Count > 0);
            Assert.Equal(["Work"], favourites.EntitlementFolderItems.Select(folder => folder.Name));

            home.SelectedItem = home.Categories.First(item => item.View == views.EntitlementFoldersView);
            folders = Page<EntitlementFoldersView, EntitlementFoldersViewModel>(main, model => model.FolderItems.Count > 0);
            // Deleting asks for confirmation. After it, both the page's list and the server's
            // stored folders must be empty.
            Pick(Holder(inner, folders.FolderItems.Single()), Resources.DeleteFolderMenuItem_Text);
            ConfirmDialog(main);
            Until(() => folders.FolderItems.Count == 0);
            Assert.Empty(folders.Server.GetEntitlementFolders());
        });
    }

    /// <summary>
    /// The remote window must hold exactly one button with a MenuFlyout, and that button is taken
    /// as its menu.
    /// </summary>
    static Button MenuButton(RemoteWindow remote) =>
        remote.GetVisualDescendants().OfType<Button>().Single(button => button.Flyout is MenuFlyout);

    /// <summary>Signs alice in, launches Windows 11 and runs the job on its remote window.</summary>
    static void InWindows11(Action<Platforms.Linux.App, RemoteWindow> job)
    {
        // Stop runs in finally, so the app is shut down even when sign-in, launch or the job
        // throws.
        var app = SessionJobTests.Start();
        try
        {
            SessionJobTests.SignIn(app);
            SessionJobTests.Launch(app, "Windows 11");
            job(app, SessionJobTests.Remote());
        }
        finally
        {
            Stop(app);
        }
    }

    /// <summary>Send Ctrl+Alt+Del reaches the engine; log off, reset and restart each ask, then end the session and close its window.</summary>
    [AvaloniaFact]
    public void TheRemoteWindowMenuSendsCtrlAltDelLogsOffResetsAndRestarts()
    {
        InWindows11((app, remote) =>
        {
            // This entry has no visible response, so the log file is polled until the session line
            // appears. FileShare.ReadWrite lets the file be read while it is still open for
            // writing.
            Pick(MenuButton(remote), Resources.SendCAD_AppBarButton);
            var log = app.Container.Resolve<ILoggerService>().LogFile;
            Until(() =>
            {
                using var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                return reader.ReadToEnd().Contains("broker.example.test: Ctrl+Alt+Del sent to session win11-");
            });

            // Each pair is a menu entry and the title of the confirmation it raises. Press answers
            // OK, and the window is then expected to close.
            foreach (var (entry, title) in new[]
            {
                (Resources.LogoffDesktop_AppBarButton, Resources.LogoffFromDesktop_Title),
                (Resources.ResetDesktop_AppBarButton, Resources.ResetDesktopConfirm_Text),
                (Resources.RestartDesktop_AppBarButton, Resources.RestartDesktopConfirm_Text),
            })
            {
                // A window closed by the previous entry is replaced by launching Windows 11 again.
                // On the first pass the original window is still open and is reused.
                if (!SessionJobTests.Windows.Contains(remote))
                {
                    SessionJobTests.Launch(app, "Windows 11");
                    remote = SessionJobTests.Remote();
                }
                Pick(MenuButton(remote), entry);
                SessionJobTests.Press(title, Resources.OK_Text);
                Until(() => !SessionJobTests.Windows.Contains(remote));
            }
        });
    }

    /// <summary>
    /// The screen-capture consent prompt stands on the dialog background, so its black text shows over the black remote area;
    /// asked for over a file copy's progress, it stays when the copy ends. A copy done at once leaves no dialog.
    /// </summary>
    [AvaloniaFact]
    public void ACopyDoneAtOnceLeavesNoDialogAndTheScreenCaptureConsentPromptCanBeReadAndStaysWhenTheCopyEnds()
    {
        InWindows11((_, remote) =>
        {
            // The view model is driven directly. A copy completed at 100 must leave DialogHost
            // empty. A copy at 30, then a screen-capture request, then completion must leave the
            // consent prompt in the host.
            var model = (RemoteWindowViewModel)remote.DataContext!;
            var host = remote.FindControl<ContentControl>("DialogHost")!;
            model.OnFileCopyProgress(FileCopyType.File, new() { State = HorizonOperationState.States.Completed, Progress = 100 });
            Assert.Null(host.Content);
            model.OnFileCopyProgress(FileCopyType.File, new() { State = HorizonOperationState.States.InProgress, Progress = 30 });
            model.HandleScreenCaptureRequest();
            model.OnFileCopyProgress(FileCopyType.File, new() { State = HorizonOperationState.States.Completed, Progress = 100 });
            // Running the jobs lets the model's changes reach the host before its content is read.
            Dispatcher.UIThread.RunJobs();

            var prompt = Assert.IsType<ScreenCaptureConfirmView>(host.Content);
            var background = Assert.IsAssignableFrom<ISolidColorBrush>(host.Background).Color;
            // Texts inside buttons are left out. Each remaining text's solid foreground colour
            // must differ from the host's solid background colour, and a non-solid brush fails the
            // type check.
            Assert.All(prompt.GetVisualDescendants().OfType<TextBlock>().Where(text => text.FindAncestorOfType<Button>() is null),
                text => Assert.NotEqual(background, Assert.IsAssignableFrom<ISolidColorBrush>(text.Foreground).Color));
            // Closing the window asks to disconnect. OK ends the session, and the wait makes sure
            // the window is gone before Stop.
            remote.Close();
            SessionJobTests.Press(Resources.DisconnectFromDesktop_Title, Resources.OK_Text);
            Until(() => !SessionJobTests.Windows.Contains(remote));
        });
    }
}
