/*
 * Starts the real Linux application, with its container registrations, and checks how it begins a
 * connection from a link, a command line, or a second instance writing to a named pipe. It also
 * walks the first-run wizard. Each test calls Start, drives the client through services resolved
 * from the container, and calls Stop in a finally block so that a failing assertion does not leave
 * the application running. Connection tests poll the server service through WaitForServer until a
 * server is current, then check the address and the launch preferences taken from the request.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Horizon.Client.Contracts;
using Horizon.Client.InterProcess;
using Horizon.Client.ViewModels.OOBE;
using Horizon.Client.Views.OOBE;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using Xunit;
using static Horizon.Client.Tests.AppRun;

namespace Horizon.Client.Tests.Jobs;

/// <summary>
/// Starting the client from a command line, a link or a second instance, and the first-run wizard,
/// each through the real Linux application and its registrations.
/// </summary>
public class StartupJobTests
{
    [AvaloniaFact]
    public void ALinkConnectsToItsServerWithTheUserDomainAndDesktopItNames()
    {
        var app = Start();
        try
        {
            // For a startup launch the test expects Launch to return false, while the link's host,
            // path segment and query values still arrive on the current server's launch
            // preference.
            var handled = app.Container.Resolve<IParametricLauncher>()
                .Launch(["horizon-client://broker.example.test/win11?userName=alice&domainName=CORP"], isStartup: true);

            var server = WaitForServer(app);
            Assert.False(handled);
            Assert.Equal("broker.example.test", server.Uri.Host);
            Assert.Equal(ParametricType.URI, server.ParametricPreference.ParametricType);
            Assert.Equal("alice", server.ParametricPreference.UserName);
            Assert.Equal("CORP", server.ParametricPreference.DomainName);
            Assert.Equal("win11", server.ParametricPreference.Entitlement);
        }
        finally
        {
            Stop(app);
        }
    }

    [AvaloniaFact]
    public void ACommandLineRequestsTheConnectionToTheGivenServer()
    {
        var app = Start();
        try
        {
            // Unlike the link, the command line carries only a bare host, and the assertions
            // expect it to become an https URI with a trailing slash.
            var handled = app.Container.Resolve<IParametricLauncher>().Launch(
                ["--serverURL", "broker.example.test", "--userName", "alice", "--password", "secret", "--desktopName", "win11"],
                isStartup: true);

            var server = WaitForServer(app);
            Assert.False(handled);
            Assert.Equal(new Uri("https://broker.example.test/"), server.Uri);
            Assert.Equal(ParametricType.CLI, server.ParametricPreference.ParametricType);
            Assert.Equal("alice", server.ParametricPreference.UserName);
            Assert.Equal("win11", server.ParametricPreference.Entitlement);
        }
        finally
        {
            Stop(app);
        }
    }

    [AvaloniaFact]
    public void ASecondInstanceHandsItsLinkToTheRunningOneThroughThePipe()
    {
        var app = Start();
        // A fresh GUID in N format gives each run its own pipe name, so tests running together
        // never connect to each other's server.
        var pipeName = $".horizon-client.test.{Guid.NewGuid():N}";
        var ipcServer = app.Container.Resolve<IIpcServer>();
        try
        {
            // The listening task is discarded on purpose, because the server must keep accepting
            // connections while the test sends to it.
            _ = ipcServer.StartAsync(pipeName);

            // The assertion covers only delivery over the pipe; whether the link was acted on is
            // checked through the server service afterwards.
            Assert.True(app.Container.Resolve<IIpcClient>()
                .SendMessage(pipeName, ["horizon-client://broker.example.test/win11?userName=alice"]));

            var server = WaitForServer(app);
            Assert.Equal("broker.example.test", server.Uri.Host);
            Assert.Equal("alice", server.ParametricPreference.UserName);
            Assert.Equal("win11", server.ParametricPreference.Entitlement);
        }
        finally
        {
            ((NamedPipeServer)ipcServer).Stop();
            // The pipe server is stopped before the application, so no incoming message is handed
            // to a launcher that has already been torn down.
            Stop(app);
        }
    }

    [AvaloniaFact]
    public void ASecondInstanceStillHandsOverAfterARequestThatFailed()
    {
        var app = Start();
        var pipeName = $".horizon-client.test.{Guid.NewGuid():N}";
        // This test builds its own pipe server from the container's launcher and logger factory,
        // and the using declaration disposes it even if Stop is never reached.
        using var ipcServer = new NamedPipeServer(app.Container.Resolve<IParametricLauncher>(), app.Container.Resolve<ILoggerFactory>());
        var ipcClient = app.Container.Resolve<IIpcClient>();
        var serverService = app.Container.Resolve<IServerService>();
        try
        {
            _ = ipcServer.StartAsync(pipeName);

            // An unknown option is still delivered, so SendMessage returns true even though the
            // running instance cannot act on the request.
            Assert.True(ipcClient.SendMessage(pipeName, ["--noSuchOption"]));
            // A link that connects while the failed request is still being handled goes with that
            // request's pipe, so it is sent again until the running instance takes it.
            Until(() =>
            {
                ipcClient.SendMessage(pipeName, ["horizon-client://broker.example.test/win11?userName=alice"]);
                Thread.Sleep(200);
                // Running the pending dispatcher jobs lets work queued for the UI thread finish
                // before the predicate reads Current.
                Dispatcher.UIThread.RunJobs();
                return serverService.Current is not null;
            });

            var server = WaitForServer(app);
            Assert.Equal("broker.example.test", server.Uri.Host);
            Assert.Equal("alice", server.ParametricPreference.UserName);
        }
        finally
        {
            ipcServer.Stop();
            Stop(app);
        }
    }

    [AvaloniaFact]
    public void TheFirstRunWizardGoesThroughItsPagesAndKeepsTheChoices()
    {
        // The switches' templates come from a theme.
        var app = Start(preferences: null, theme: true);
        try
        {
            var preference = app.Container.Resolve<IPreference>();
            // The OOBE page region is expected to hold exactly one active view, and the wizard's
            // view model is the DataContext of its enclosing OOBEMainView.
            var page = Region(app, "OOBEPage").ActiveViews.OfType<Control>().Single();
            var wizard = (OOBEMainViewModel)page.FindLogicalAncestorOfType<OOBEMainView>()!.DataContext!;
            // The list starts with the page shown before any Next, which is why the expected
            // sequence begins with the welcome page.
            var pages = new List<string?> { wizard.CurrentPage };

            // The EULA is accepted before the first Next so the wizard can advance past the
            // welcome page.
            wizard.SetEULAAccepted(true);
            // The loop ends only when the preference reports that the wizard is no longer
            // available. In the expected trace, five Next calls lead from Welcome through
            // DriveSharing, Geolocation and MsTeams to Done, and a sixth, made on Done, ends the
            // wizard. Because the page stays on Done, it is recorded twice.
            while (preference.OOBEAvailable)
            {
                wizard.NextPageCommand.Execute(null);
                Dispatcher.UIThread.RunJobs();
                pages.Add(wizard.CurrentPage);
                // Each `when` guard checks that the view model belongs to the page just reached,
                // so a choice is set only on its own page.
                switch (Region(app, wizard.PageRegionName).ActiveViews.OfType<Control>().Single().DataContext)
                {
                    case OOBEDriveSharingPageViewModel driveSharing when wizard.CurrentPage == "OOBEDriveSharingPageView":
                        // This choice is what the later check for the home path in
                        // SharingDirectories depends on.
                        driveSharing.IsShareHomeFolder = true;
                        break;
                    case OOBEMsTeamsPageViewModel teams when wizard.CurrentPage == "OOBEMsTeamsPageView":
                        // This choice is what the later check on WebrtcSharingAllowed depends on.
                        teams.MsTeamsSupportAllowed = true;
                        break;
                }
            }

            Assert.Equal(
                ["OOBEWelcomePageView", "OOBEDriveSharingPageView", "OOBEGeolocationPageView", "OOBEMsTeamsPageView", "OOBEDonePageView", "OOBEDonePageView"],
                pages);
            Assert.Contains(Essentials.Platform.Current.HomePath, preference.SharingDirectories);
            Assert.True(preference.WebrtcSharingAllowed);
        }
        finally
        {
            Stop(app);
        }
    }

    /// <summary>
    /// Shared by the connection tests: it blocks on Until and then asserts that the current value
    /// is an IServer, so the tests fail here rather than on a null.
    /// </summary>
    private static IServer WaitForServer(Platforms.Linux.App app)
    {
        var serverService = app.Container.Resolve<IServerService>();
        Until(() => serverService.Current is not null);
        return Assert.IsAssignableFrom<IServer>(serverService.Current);
    }
}
