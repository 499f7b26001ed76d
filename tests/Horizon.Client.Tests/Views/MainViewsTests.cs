/*
 * Builds two connection-state views headlessly from fake servers and policies, passes them
 * navigation parameters, and checks both what each view shows and which server calls its button
 * makes. The fakes record every member call as a name and an argument list. A click goes through
 * the button's bound command, so the tests exercise the view's bindings rather than calling
 * view-model methods directly.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Horizon.Client.Contracts;
using Horizon.Client.Controls;
using Horizon.Client.ViewModels;
using Horizon.Client.Views;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Regions;
using Xunit;
using static Horizon.Client.Tests.Ui;

namespace Horizon.Client.Tests.Views;

public class MainViewsTests
{
    private static readonly Uri BrokerUri = new("https://broker.example/");

    [AvaloniaFact]
    public void AuthenticationFailedShowsTheServerAndErrorAndCancelDisconnects()
    {
        // Record returns the fake, with Uri preset to BrokerUri, together with the list its calls
        // are logged into.
        var (server, serverCalls) = Fake<IServer>.Record(("Uri", BrokerUri));
        var viewModel = new AuthenticationFailedViewModel(NullLogger.Instance, Policies(null));
        // The keys Server and Error are the ones this view model reads from the navigation
        // parameters.
        viewModel.OnNavigatedTo(Navigation(("Server", server), ("Error", "Wrong password")));

        var view = Show(new AuthenticationFailedView { DataContext = viewModel });

        Assert.Equal(BrokerUri, Assert.Single(Of<ServerAddressControl>(view)).ServerUri);
        var infoBar = Assert.Single(Of<InfoBar>(view));
        Assert.Equal("Wrong password", infoBar.Message);
        Assert.True(infoBar.IsOpen);
        // Policies(null) supplies no footer text, and the test expects the error footer to stay
        // hidden in that case.
        Assert.False(Assert.Single(Of<ErrorFooterControl>(view)).IsVisible);
        // The log is cleared here so that only calls made by the click remain; reads during
        // navigation and display are dropped.
        serverCalls.Clear();
        Click(Assert.Single(Of<Button>(view)));
        // Exactly one call must follow the click, Disconnect, with false as its first argument.
        Assert.Equal(("Disconnect", (object?)false), serverCalls.Select(c => (c.Name, c.Args.FirstOrDefault())).Single());
    }

    [AvaloniaFact]
    public void ResumingProgressShowsTheMessageAndCancelStopsTheLaunch()
    {
        var (server, serverCalls) = Fake<IServer>.Record();
        var viewModel = new ResumingFromWakeUpProgressViewModel(NullLoggerFactory.Instance);
        viewModel.OnNavigatedTo(Navigation(("Server", server), ("Message", "Reconnecting to your desktop")));

        var view = Show(new ResumingFromWakeUpProgressView { DataContext = viewModel });

        Assert.Contains(Of<TextBlock>(view), block => block.Text == "Reconnecting to your desktop");
        Click(Assert.Single(Of<Button>(view)));
        // The order is part of the check: entitlement actions are cancelled before the launch-item
        // connect.
        Assert.Equal(["CancelEntitlementActions", "CancelLaunchItemConnect"], serverCalls.Select(call => call.Name));
        // The second call, CancelLaunchItemConnect, must receive true as its first argument.
        Assert.Equal(true, serverCalls[1].Args.FirstOrDefault());
    }

    private static void Click(Button button)
    {
        // Checking CanExecute first makes a disabled button fail the test instead of letting its
        // command run anyway.
        Assert.True(button.Command!.CanExecute(button.CommandParameter));
        button.Command.Execute(button.CommandParameter);
    }

    private static NavigationContext Navigation(params (string Key, object Value)[] parameters)
    {
        var navigationParameters = new NavigationParameters();
        foreach (var (key, value) in parameters)
        {
            navigationParameters.Add(key, value);
        }
        // The navigation service is null and the URI is a placeholder relative one, so these tests
        // rely only on the parameters being present.
        return new NavigationContext(null!, new Uri("View", UriKind.Relative), navigationParameters);
    }

    private static IGroupPolicies Policies(string? errorFooterText) =>
        Fake<IGroupPolicies>.Create(("ErrorFooterText", errorFooterText));
}
