/*
 * Drives whole sign-in journeys through the application's main region, each inside AppRun.Run,
 * which starts the app on a new preferences folder and stops it afterwards. Each step waits
 * through Screen, Inner or Page until a view shows in the main region, the sign-in page's inner
 * region or the server home's inner region. It then sets properties and executes commands on that
 * view's model as a user would. Because these helpers poll until the view appears, or fail after
 * ten seconds, the steps must follow the order of screens the server leads through.
 */
using Avalonia.Headless.XUnit;
using Horizon.Client.ViewModels;
using Horizon.Client.ViewModels.Authentications;
using Horizon.Client.Views;
using Horizon.Client.Views.Authentications;
using Xunit;
using static Horizon.Client.Tests.AppRun;

namespace Horizon.Client.Tests.Jobs;

/// <summary>
/// The sign-in jobs run through the real Linux application against the engine stand-in's broker,
/// checking the main region's screen after each step.
/// </summary>
public class SignInJobTests
{
    [AvaloniaFact]
    public void AddServerSignInThroughDisclaimerAndPasswordShowTheEntitlementsThenSignOut()
    {
        Run((_, main) =>
        {
            // From the server list, the add-server command swaps the main region to the new-server
            // form, whose model is read only once it shows.
            Screen<ServersView, ServersViewModel>(main).AddServerCommand.Execute(null);
            var newServer = Screen<NewServerView, NewServerViewModel>(main);
            newServer.Url = "broker.example.test";
            newServer.ConnectCommand.Execute(null);

            Inner<DisclaimerView, DisclaimerViewModel>(main).AcceptCommand.Execute();
            var password = Inner<WindowsPasswordAuthView, WindowsPasswordAuthViewModel>(main);
            password.Username = "alice";
            password.Password = Secure("wrong");
            password.LoginCommand.Execute(null);
            // The predicate makes the wait return only once the rejected attempt has set a
            // non-empty Error, not the screen as it stood before. Both fields are filled again, so
            // the second attempt does not depend on what the screen keeps after the rejection.
            password = Inner<WindowsPasswordAuthView, WindowsPasswordAuthViewModel>(main, model => !string.IsNullOrEmpty(model.Error));
            password.Username = "alice";
            password.Password = Secure("secret");
            password.LoginCommand.Execute(null);

            var home = Screen<ServerEntitlementsView, ServerEntitlementsViewModel>(main);
            // The All page is awaited until its apps have loaded, because the page itself can be
            // found before its lists fill.
            var all = Page<ServerEntitlementsAllView, ServerEntitlementsAllViewModel>(main, model => model.AppItems.Count > 0);
            Assert.Equal(["Windows 11"], all.DesktopItems.Select(item => item.Name));
            // Apps are sorted before comparing, so the assertion does not depend on the order they
            // are listed in.
            Assert.Equal(["Calculator", "Notepad"], all.AppItems.Select(item => item.Name).Order());
            // The first category is expected to open the favourites page; if another page shows
            // instead, the Page wait fails.
            home.SelectedItem = home.Categories.First();
            var favorites = Page<ServerEntitlementsFavoriteView, ServerEntitlementsFavoriteViewModel>(main, model => model.EntitlementItems.Count > 0);
            Assert.Equal(["Notepad"], favorites.EntitlementItems.Select(item => item.Name));

            // Disconnecting raises a confirmation dialog, and the main region returns to the
            // server list only after ConfirmDialog presses its default button.
            home.DisconnectCommand.Execute(null);
            ConfirmDialog(main);
            Screen<ServersView, ServersViewModel>(main);
        });
    }

    [AvaloniaFact]
    public void CertificateErrorCancelsOrProceedsToSecurIdPasscodeNextTokencodeThenPassword()
    {
        Run((_, main) =>
        {
            // This test appends an extra preferences line, passed to Run. The first attempt
            // cancels the certificate-error screen back to the list, and the second continues past
            // it.
            AddServer(main, "selfsigned.example.test");
            Screen<CertificateErrorView, CertificateErrorViewModel>(main).CancelCommand.Execute(null);
            Screen<ServersView, ServersViewModel>(main);

            AddServer(main, "selfsigned.example.test");
            Screen<CertificateErrorView, CertificateErrorViewModel>(main).ContinueCommand.Execute(null);
            // This server asks for a passcode, then a next tokencode, then a Windows password,
            // each replacing the sign-in page's inner screen, so every Inner call waits for the
            // next model.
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
        Run((_, main) =>
        {
            AddServer(main, "broker.example.test");
            Inner<DisclaimerView, DisclaimerViewModel>(main).AcceptCommand.Execute();
            var password = Inner<WindowsPasswordAuthView, WindowsPasswordAuthViewModel>(main);
            password.Username = "bob";
            password.Domain = "LAB";
            password.Password = Secure("old");
            password.LoginCommand.Execute(null);

            // A login with an expired password leads to the change screen, which gets the old
            // password again and a matching new and confirmation pair.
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
        Run((_, main) =>
        {
            AddServer(main, "kiosk.example.test");
            Inner<AnonymousLoginView, AnonymousLoginViewModel>(main).LoginCommand.Execute(null);
            var all = Page<ServerEntitlementsAllView, ServerEntitlementsAllViewModel>(main, model => model.DesktopItems.Count > 0);
            Assert.Equal(["Kiosk Desktop"], all.DesktopItems.Select(item => item.Name));
            Screen<ServerEntitlementsView, ServerEntitlementsViewModel>(main).DisconnectCommand.Execute(null);
            ConfirmDialog(main);

            var servers = Screen<ServersView, ServersViewModel>(main);
            // Assert.Single both checks that exactly one server was saved and returns it. Its Uri
            // is the key that ConnectCommand and DeleteCommand take.
            var saved = Assert.Single(servers.Servers).Uri;
            servers.ConnectCommand.Execute(saved);
            // Cancelling the anonymous login returns to the list, where deleting by the same Uri
            // must leave the list empty.
            Inner<AnonymousLoginView, AnonymousLoginViewModel>(main).CancelCommand.Execute(null);
            servers = Screen<ServersView, ServersViewModel>(main);
            servers.DeleteCommand.Execute(saved);
            Assert.Empty(servers.Servers);
        });
    }
}
