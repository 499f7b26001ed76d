using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Horizon.Client.Assets;
using Horizon.Client.Events;
using Horizon.Client.ViewModels;
using Horizon.Client.Views;
using Horizon.Client.Views.Remote;
using Prism.Events;
using Prism.Ioc;
using Xunit;
using static Horizon.Client.Tests.AppRun;
using static Horizon.Client.Tests.Jobs.SessionJobTests;

namespace Horizon.Client.Tests.Jobs;

/// <summary>
/// Signing out of a server, or of the account, with a session open asks first; a kiosk start that can't connect tries
/// again. (The kiosk start's progress screens are checked by the kiosk test among the broker behaviours.)
/// </summary>
public class ConfirmAndKioskJobTests
{
    /// <summary>erin reopens her Mail session, then signs out: the warning names the open sessions; Cancel keeps them, OK signs out.</summary>
    [AvaloniaFact]
    public void SigningOutWithASessionOpenWarnsAndSignsOutOnlyOnOk()
    {
        var app = SessionJobTests.Start();
        try
        {
            var server = SignIn(app, "broker.example.test", "erin");
            ServerEntitlementsViewModel Entitlements() => (ServerEntitlementsViewModel)((Control)Shown(app)!).DataContext!;
            Until(() => Entitlements().ShowResumptionPrompt);
            Entitlements().StartAppResumptionCommand.Execute(null);
            Until(() => server.MeaningfulSessions.Any() && Shown(app) is ServerEntitlementsView);

            Entitlements().DisconnectCommand.Execute(null);
            var warning = Until(() => SessionJobTests.Windows.LastOrDefault(w => w.Title == Resources.ServerLogOffConfirm_Title), Region(app, "MainRegion"))!;
            Assert.Contains(warning.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == Resources.ServerLogOffConfirmWithSessionConnected_Text);
            Press(Resources.ServerLogOffConfirm_Title, Resources.Cancel_Text);
            Assert.True(server.IsLoggedIn);
            Assert.NotEmpty(server.MeaningfulSessions);

            Entitlements().DisconnectCommand.Execute(null);
            Press(Resources.ServerLogOffConfirm_Title, Resources.OK_Text);
            Until(() => Shown(app) is ServersView);
            Assert.False(server.IsLoggedIn);
        }
        finally
        {
            Stop(app);
        }
    }

    /// <summary>alice signs out of the account with her desktop open: the sign-out warning asks; OK signs out and ends the desktop.</summary>
    [AvaloniaFact]
    public void SigningOutOfTheAccountWithASessionOpenAsksAndOkSignsOut()
    {
        var app = SessionJobTests.Start();
        try
        {
            var server = SignIn(app);
            Launch(app, "Windows 11");
            ((ServerEntitlementsViewModel)((Control)Shown(app)!).DataContext!).OAuthSignOutCommand.Execute(null);
            var warning = Until(() => SessionJobTests.Windows.LastOrDefault(w => w.Title == Resources.OAuthCode_SignoutConfirm_Title), Region(app, "MainRegion"))!;
            Assert.Contains(warning.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == Resources.OAuthCode_SignoutConfirm_Text);
            Press(Resources.OAuthCode_SignoutConfirm_Title, Resources.OK_Text);
            Until(() => Shown(app) is ServersView && !SessionJobTests.Windows.OfType<RemoteWindow>().Any());
            Assert.False(server.IsLoggedIn);
        }
        finally
        {
            Stop(app);
        }
    }

    /// <summary>A kiosk start against a server that can't be reached: Try again on the failure screen connects again.</summary>
    [AvaloniaFact]
    public void AKioskStartThatCannotConnectTriesAgainOnTryAgain()
    {
        var app = SessionJobTests.Start("", "-unattended", "-serverURL", "nohost.example.test");
        try
        {
            var failed = Screen<ConnectFailedView, ConnectFailedViewModel>(Region(app, "MainRegion"));
            var connecting = 0;
            using var token = app.Container.Resolve<IEventAggregator>().GetEvent<ServerConnectingEvent>().Subscribe(_ => connecting++);
            failed.TryAgainCommand.Execute(null);
            Until(() => connecting == 1);
        }
        finally
        {
            Stop(app);
        }
    }
}
