/*
 * Each test goes through Run, which hands over the application and its main region, then drives
 * view models by executing their commands and waits for the next view with Screen, Inner, Page,
 * Dialog and Until. The server host added decides the path: unknown.example.test fails to connect,
 * broker.example.test signs in with a password, smartcard.example.test asks for a PIN, and badcert
 * and selfsigned hosts raise certificate warnings. A second argument to Run supplies configuration
 * text, here setting view.sslVerificationMode.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Horizon.Client.Contracts;
using Horizon.Client.Controls;
using Horizon.Client.Events;
using Horizon.Client.SDK;
using Horizon.Client.ViewModels;
using Horizon.Client.ViewModels.Authentications;
using Horizon.Client.Views;
using Horizon.Client.Views.Authentications;
using Prism.Events;
using Prism.Ioc;
using Xunit;
using static Horizon.Client.Tests.AppRun;

namespace Horizon.Client.Tests.Jobs;

/// <summary>
/// The screens the application service opens on a failed connection, a failed launch, a smart card
/// sign-in and a certificate warning, run through the real Linux application against the
/// engine stand-in's broker.
/// </summary>
public class FailureAndCertificateScreenJobTests
{
    [AvaloniaFact]
    public void UnknownServerShowsConnectionFailedWhoseTryAgainRetriesAndCancelReturnsToTheServers()
    {
        Run((app, main) =>
        {
            // Counts ServerConnectingEvent publications; disposing the token at the end of the
            // lambda unsubscribes.
            var connecting = 0;
            using var token = app.Container.Resolve<IEventAggregator>().GetEvent<ServerConnectingEvent>().Subscribe(_ => connecting++);
            AddServer(main, "unknown.example.test");
            var failed = Screen<ConnectFailedView, ConnectFailedViewModel>(main);
            Assert.Equal("unknown.example.test", failed.ServerUrl.Host);
            Assert.Equal("Couldn't connect to the server unknown.example.test: the host is unknown.", failed.Error);

            // Try again must start a second connection: AddServer gave the first count, the retry
            // makes 2.
            failed.TryAgainCommand.Execute(null);
            Until(() => connecting == 2);
            // The retry opens a fresh ConnectFailedView, so it is fetched again and its Error
            // awaited before Cancel, which must lead back to ServersView.
            failed = Screen<ConnectFailedView, ConnectFailedViewModel>(main);
            Until(() => !string.IsNullOrEmpty(failed.Error));
            failed.CancelCommand.Execute(null);
            Screen<ServersView, ServersViewModel>(main);
        });
    }

    [AvaloniaFact]
    public void CalculatorLaunchShowsItsErrorWhoseTryAgainRetriesAndCancelReturnsToTheEntitlements()
    {
        Run((app, main) =>
        {
            var launching = 0;
            // Same counting as the connection test, here for SessionLaunchingEvent.
            using var token = app.Container.Resolve<IEventAggregator>().GetEvent<SessionLaunchingEvent>().Subscribe(_ => launching++);
            AddServer(main, "broker.example.test");
            // This server shows a disclaimer first, then the Windows password form.
            Inner<DisclaimerView, DisclaimerViewModel>(main).AcceptCommand.Execute();
            var password = Inner<WindowsPasswordAuthView, WindowsPasswordAuthViewModel>(main);
            password.Username = "alice";
            password.Password = Secure("secret");
            password.LoginCommand.Execute(null);
            // Waits until the All page has listed at least one application before launching.
            var all = Page<ServerEntitlementsAllView, ServerEntitlementsAllViewModel>(main, model => model.AppItems.Count > 0);

            all.AppItems.First(item => item.Name == "Calculator").LaunchCommand.Execute();
            var failed = Screen<LaunchFailedView, LaunchFailedViewModel>(main);
            // The launch error is prefixed with the item's name.
            Assert.Equal("Calculator: No application sources are available.", failed.Error);

            failed.TryAgainCommand.Execute(null);
            // Try again launches a second time; Cancel on the new failure screen returns to the
            // entitlements, not to the servers list.
            Until(() => launching == 2);
            failed = Screen<LaunchFailedView, LaunchFailedViewModel>(main);
            Until(() => !string.IsNullOrEmpty(failed.Error));
            failed.CancelCommand.Execute(null);
            Screen<ServerEntitlementsView, ServerEntitlementsViewModel>(main);
        });
    }

    [AvaloniaFact]
    public void SmartCardSignInIsCancelledOrAsksForThePinThenShowsTheEntitlements()
    {
        Run((_, main) =>
        {
            AddServer(main, "smartcard.example.test");
            // Cancelling the smart card prompt drops back to the servers list, where the server
            // just added is the only entry and is connected again by its Uri.
            Inner<SmartCardAuthView, SmartCardAuthViewModel>(main).CancelCommand.Execute(null);
            var servers = Screen<ServersView, ServersViewModel>(main);
            servers.ConnectCommand.Execute(Assert.Single(servers.Servers).Uri);
            var smartCard = Inner<SmartCardAuthView, SmartCardAuthViewModel>(main);
            Assert.Equal("Carol Smart", smartCard.SelectedCertificate?.Name);
            smartCard.Pin = Secure("1234");
            // With a PIN set, login leads to the entitlements, which list one desktop.
            smartCard.LoginCommand.Execute(null);

            var all = Page<ServerEntitlementsAllView, ServerEntitlementsAllViewModel>(main, model => model.DesktopItems.Count > 0);
            Assert.Equal(["Windows 11"], all.DesktopItems.Select(item => item.Name));
        });
    }

    [AvaloniaFact]
    public void CertificateErrorShowsTheTrustStateOfEachServersCertificate()
    {
        Run((_, main) =>
        {
            // With mode '2', badcert.example.test shows as Untrusted and selfsigned.example.test
            // as Trusted in the same kind of screen; cancelling the first warning must return to
            // the servers list before the second host is added.
            AddServer(main, "badcert.example.test");
            var error = Screen<CertificateErrorView, CertificateErrorViewModel>(main);
            Assert.Equal(HorizonCertificateState.Untrusted, Trust(main));
            error.CancelCommand.Execute(null);
            Screen<ServersView, ServersViewModel>(main);

            AddServer(main, "selfsigned.example.test");
            error = Screen<CertificateErrorView, CertificateErrorViewModel>(main);
            Assert.Equal("selfsigned.example.test", error.ServerUrl.Host);
            Assert.Equal(HorizonCertificateState.Trusted, Trust(main));
        }, "view.sslVerificationMode = '2'\n");
    }

    /// <summary>A profile that never chose a verification mode is warned of a self-signed certificate.</summary>
    [AvaloniaFact]
    public void ANewProfileIsWarnedOfASelfSignedCertificate()
    {
        Run((_, main) =>
        {
            AddServer(main, "selfsigned.example.test");
            Assert.Equal("selfsigned.example.test", Screen<CertificateErrorView, CertificateErrorViewModel>(main).ServerUrl.Host);
        });
    }

    /// <summary>
    /// Reads the trust state from the single ServerAddressControl inside the single active
    /// CertificateErrorView; Single throws if either count is not one.
    /// </summary>
    private static HorizonCertificateState Trust(Prism.Regions.IRegion main) =>
        main.ActiveViews.OfType<CertificateErrorView>().Single().GetLogicalDescendants().OfType<ServerAddressControl>().Single().CertificateState;

    [AvaloniaFact]
    public void ShowCertificateOpensTheCertificateDialogWithTheServersCertificateAndClosesIt()
    {
        Run((_, main) =>
        {
            AddServer(main, "badcert.example.test");
            // Show certificates opens CertificatesDetailsView as a dialog listing one certificate
            // named for the host.
            Screen<CertificateErrorView, CertificateErrorViewModel>(main).ShowCertsCommand.Execute(null);
            var details = Dialog<CertificatesDetailsView, CertificatesDetailsViewModel>(main);
            Assert.Equal("badcert.example.test", Assert.Single(details.Certificates).Name);

            // The dialog window is captured before confirming so the test can wait for that window
            // to hide.
            var dialog = Dialogs.Last(window => window.GetLogicalDescendants().OfType<CertificatesDetailsView>().Any());
            ConfirmDialog(main);
            Until(() => !dialog.IsVisible);
        }, "view.sslVerificationMode = '2'\n");
    }
}
