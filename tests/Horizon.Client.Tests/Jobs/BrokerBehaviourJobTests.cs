/*
 * Headless Avalonia tests that start the Linux app through SessionJobTests.Start, sign in to a
 * named broker host where needed, act through view models, and stop the app in finally, so a
 * failing assertion still shuts it down. Published lets one callback both subscribe to an
 * event-aggregator event and start the job, then returns the payload that the subscription
 * received. Favourites reaches the Favourites view model by switching the home view's category and
 * reading the active view of ServerMainRegion. Where a test needs a view model directly, it casts
 * the DataContext of the shown view or of a region's active view.
 */
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.SDK;
using Horizon.Client.ViewModels;
using Horizon.Client.ViewModels.Settings;
using Horizon.Client.Views;
using Horizon.Client.Views.Settings;
using Prism.Events;
using Prism.Ioc;
using Xunit;
using static Horizon.Client.Tests.AppRun;
using static Horizon.Client.Tests.Jobs.SessionJobTests;

namespace Horizon.Client.Tests.Jobs;

/// <summary>
/// The jobs that wait for the broker: favourites, protocol switching, idle lock, broker session time-out,
/// reopening application sessions, kiosk auto-connect and updates.
/// </summary>
public class BrokerBehaviourJobTests
{
    /// <summary>Subscribes through <paramref name="act"/>, which may then start the job; waits up to the seconds for what is published.</summary>
    static T Published<T>(Platforms.Linux.App app, Action<Action<T>> act, int seconds = 10) where T : class
    {
        // The class constraint lets null mean that nothing has been published yet; the callback
        // handed to act stores the payload here.
        T? seen = null;
        act(value => seen = value);
        // Only the part of seconds above ten is slept before Until is asked for the payload: the
        // default 10 sleeps nothing, 12 sleeps 2000 ms and 16 sleeps 6000 ms.
        Thread.Sleep(Math.Max(0, seconds - 10) * 1000);
        return Until(() => seen, Region(app, "MainRegion"))!;
    }

    /// <summary>Shows the Favourites view afresh, coming to it from the All view; returns it.</summary>
    static ServerEntitlementsFavoriteViewModel Favourites(Platforms.Linux.App app)
    {
        var home = (ServerEntitlementsViewModel)((Avalonia.Controls.Control)Shown(app)!).DataContext!;
        // Selecting All first makes the Favourites selection a change even when Favourites was
        // already chosen, so the Favourites view is navigated to again and shows the current list.
        home.SelectedItem = home.Categories.First(c => c.View == nameof(ServerEntitlementsAllView));
        home.SelectedItem = home.Categories.First(c => c.View == nameof(ServerEntitlementsFavoriteView));
        // Running the queued dispatcher jobs lets the navigation started by the selection finish
        // before ServerMainRegion is read.
        Dispatcher.UIThread.RunJobs();
        // The first active view is the one just shown, because activating a view in a region
        // deactivates the others.
        return (ServerEntitlementsFavoriteViewModel)((Avalonia.Controls.Control)Region(app, "ServerMainRegion").ActiveViews.First()).DataContext!;
    }

    [AvaloniaFact]
    public void AMarkedFavouriteShowsInTheFavouritesViewStaysThereAfterSignOutAndSignInAndGoesWhenUnmarked()
    {
        var app = SessionJobTests.Start();
        IServer? server = null;
        try
        {
            server = SignIn(app, "broker.example.test", "alice");
            Tile(app, "Windows 11").ToggleFavoriteCommand.Execute();
            // Notepad is already a favourite, and the finally block puts the list back to just
            // notepad; Order makes the comparison independent of the view's ordering.
            Assert.Equal(["Notepad", "Windows 11"], Favourites(app).EntitlementItems.Select(e => e.Name).Order());
            // After Disconnect the test waits for the server list before signing in again, so the
            // favourite must come back from the server.
            server.Disconnect(true);
            Until(() => Shown(app) is ServersView);

            server = SignIn(app, "broker.example.test", "alice");
            var favourites = Favourites(app);
            Assert.Equal(["Notepad", "Windows 11"], favourites.EntitlementItems.Select(e => e.Name).Order());
            // Unmarking goes through the item's IsFavorite setter; Favourites then rebuilds the
            // view, so the check reads a fresh list and not the changed item.
            favourites.EntitlementItems.First(e => e.Name == "Windows 11").IsFavorite = false;
            Assert.Equal(["Notepad"], Favourites(app).EntitlementItems.Select(e => e.Name));
        }
        finally
        {
            server?.SetFavoriteList(["notepad"]);
            Stop(app);
        }
    }

    [AvaloniaFact]
    public void RelaunchingAnOpenDesktopInAnotherProtocolAsksToSwitch()
    {
        var app = SessionJobTests.Start();
        try
        {
            var server = SignIn(app, "broker.example.test", "alice");
            Launch(app, "Windows 11");
            // Storing RDP as the desktop's protocol while its session is open makes the next
            // launch ask to switch protocols.
            server.ServerPreference.GetDesktop("win11").Protocol = HorizonProtocol.RDP;

            Tile(app, "Windows 11").LaunchCommand.Execute();
            // The first prompt is answered with ReConnect, and the test waits for its session to
            // connect before going on.
            Published<ISession>(app, got =>
            {
                app.Container.Resolve<IEventAggregator>().GetEvent<SessionConnectedEvent>().Subscribe(got);
                Dialog<SwitchProtocolView, SwitchProtocolViewModel>(Region(app, "MainRegion")).ReConnectCommand.Execute(null);
            });
            // The second launch must find the entitlements view shown and no visible dialog still
            // holding the earlier SwitchProtocolView, so Dialog picks up the new prompt.
            Until(() => Shown(app) is ServerEntitlementsView && !Dialogs.Any(window => window.IsVisible && window.GetLogicalDescendants().OfType<SwitchProtocolView>().Any()));
            Tile(app, "Windows 11").LaunchCommand.Execute();
            var prompt = Dialog<SwitchProtocolView, SwitchProtocolViewModel>(Region(app, "MainRegion"));
            var connected = Published<ISession>(app, got =>
            {
                app.Container.Resolve<IEventAggregator>().GetEvent<SessionConnectedEvent>().Subscribe(got);
                // This time LogoutAndReconnect is chosen, and the session that connects must be
                // the Windows 11 desktop.
                prompt.LogoutAndReconnectCommand.Execute(null);
            });
            Assert.Equal("Windows 11", connected.Name);
        }
        finally
        {
            Stop(app);
        }
    }

    [AvaloniaFact]
    public void TheIdleServerLocksTheClientAndSigningInAgainUnlocksIt()
    {
        var app = SessionJobTests.Start();
        try
        {
            var server = SignIn(app, "idle.example.test", "erin");
            var events = app.Container.Resolve<IEventAggregator>();
            // With seconds set to 12, Published sleeps 2000 ms before waiting for
            // ShowEntitlementsEvent after sign-in.
            Published<IServer>(app, got => events.GetEvent<ShowEntitlementsEvent>().Subscribe(got), seconds: 12);

            // After GetStuffBack the client must show the authentication view again.
            server.GetStuffBack();
            Until(() => Shown(app) is ServerAuthenticationView);
            var unlocked = Published<IServer>(app, got =>
            {
                events.GetEvent<ServerUnlockedEvent>().Subscribe(got);
                // The password is submitted while the subscription to ServerUnlockedEvent is in
                // place, and that event must carry the same server object.
                server.SubmitWindowsPassword("erin", Secure("secret"), "CORP");
            });
            Assert.Same(server, unlocked);
        }
        finally
        {
            Stop(app);
        }
    }

    [AvaloniaFact]
    public void TheBrokerSessionWarnsWithItsRemainingTimeThenTimesOutAndSignsOut()
    {
        var app = SessionJobTests.Start();
        try
        {
            var server = SignIn(app, "timeout.example.test", "erin");
            // The warning dialog is expected straight after signing in to this host, and its
            // message must name the host.
            var warning = Dialog<BrokerSessionTimeoutWarningView, BrokerSessionTimeoutWarningViewModel>(Region(app, "MainRegion"));
            Assert.Contains("timeout.example.test", warning.WarningMessage);
            // Formatting TimeRemaining_Format with an empty string gives the text with no time in
            // it; the shown value must differ, so a remaining time was filled in.
            Assert.NotEqual(string.Format(Assets.Resources.TimeRemaining_Format, ""), warning.TimeoutRemainingTime);

            // With seconds set to 16, Published sleeps 6000 ms first, which gives the session time
            // to run out before BrokerTimeoutEvent is awaited.
            var timedOut = Published<BrokerTimeoutEventArgs>(app, got => app.Container.Resolve<IEventAggregator>().GetEvent<BrokerTimeoutEvent>().Subscribe(got), seconds: 16);
            Assert.Same(server, timedOut.Server);
            // Closing the time-out screen must return to the server list with the server signed
            // out.
            Screen<BrokerSessionTimeoutView, BrokerSessionTimeoutViewModel>(Region(app, "MainRegion")).CloseCommand.Execute(null);
            Until(() => Shown(app) is ServersView);
            Assert.False(server.IsLoggedIn);
        }
        finally
        {
            Stop(app);
        }
    }

    [AvaloniaFact]
    public void ReopeningPreviousApplicationsLaunchesTheUsersApplicationSessions()
    {
        var app = SessionJobTests.Start();
        try
        {
            SignIn(app, "broker.example.test", "erin");
            var entitlements = (ServerEntitlementsViewModel)((Avalonia.Controls.Control)Shown(app)!).DataContext!;
            // The test waits for the resumption prompt flag after sign-in before it starts
            // resumption.
            Until(() => entitlements.ShowResumptionPrompt);

            var connected = Published<ISession>(app, got =>
            {
                app.Container.Resolve<IEventAggregator>().GetEvent<SessionConnectedEvent>().Subscribe(got);
                entitlements.StartAppResumptionCommand.Execute(null);
            });
            Assert.Equal("Mail", connected.Name);
        }
        finally
        {
            Stop(app);
        }
    }

    /// <summary>A kiosk start shows its connecting screen, then its launching screen until the kiosk desktop's session connects.</summary>
    [AvaloniaFact]
    public void AnUnattendedStartWithTheKioskAccountShowsItsProgressAndLaunchesTheKioskDesktop()
    {
        // These options start the app unattended against the kiosk host with unauthenticated
        // access as the guest account, so the test signs in to nothing itself.
        var app = SessionJobTests.Start("", "-unattended", "-serverURL", "kiosk.example.test", "-unauthenticatedAccessEnabled", "-unauthenticatedAccessAccount", "guest");
        try
        {
            Until(() => Shown(app) is KioskConnectingView);
            object? launching = null;
            var connected = Published<ISession>(app, got => app.Container.Resolve<IEventAggregator>().GetEvent<SessionConnectedEvent>().Subscribe(session =>
            {
                // The shown view is captured inside the handler, at the moment the session
                // connects, so the assertion checks the screen at that moment and not whatever
                // comes after it.
                launching = Shown(app);
                got(session);
            }));
            Assert.Equal("Kiosk Desktop", connected.Name);
            Assert.IsType<KioskLaunchingView>(launching);
        }
        finally
        {
            Stop(app);
        }
    }

    /// <summary>The update check offers the newer version; Download on Settings › Updates moves the bar, then offers to install it.</summary>
    [AvaloniaFact]
    public void CheckingForUpdatesOffersTheNewerVersionWhoseDownloadLeadsToTheInstallChoice()
    {
        var app = SessionJobTests.Start();
        try
        {
            var updates = app.Container.Resolve<IAutoUpdateService>();
            var found = Published<HorizonClientVersion>(app, got =>
            {
                app.Container.Resolve<IEventAggregator>().GetEvent<NewVersionAvailableEvent>().Subscribe(got);
                // The check runs only after the subscription, so a NewVersionAvailableEvent
                // published during it is still received.
                updates.CheckForUpdates();
            });
            Assert.Equal("8.17.0-25012345", found.GetFormattedVersion());

            ((ServersViewModel)((Avalonia.Controls.Control)Shown(app)!).DataContext!).SettingsCommand.Execute(null);
            var settings = Screen<ClientSettingsView, ClientSettingsViewModel>(Region(app, "MainRegion"));
            // The Software Update page is picked from the footer items by its category name, which
            // shows AutoUpdateView in the ClientSettings region.
            settings.SelectedItem = settings.FooterItems.First(item => item.Category == nameof(SettingType.SoftwareUpdate));
            var page = Screen<AutoUpdateView, AutoUpdateViewModel>(Region(app, "ClientSettings"));
            page.DownloadCommand.Execute(null);
            // Progress above zero while upgrading is required before the install wait is checked,
            // so both stages are seen in order.
            Until(() => page.AutoUpdateProgress > 0 && page.IsUpgrading);
            Until(() => page.IsWaitForInstall);
        }
        finally
        {
            Stop(app);
        }
    }
}
