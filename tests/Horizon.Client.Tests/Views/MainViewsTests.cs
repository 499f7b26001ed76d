using System.Reflection;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Horizon.Client.Contracts;
using Horizon.Client.Controls;
using Horizon.Client.ViewModels;
using Horizon.Client.Views;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Regions;
using Xunit;

namespace Horizon.Client.Tests.Views;

public class MainViewsTests
{
    private static readonly Uri BrokerUri = new("https://broker.example/");

    [AvaloniaFact]
    public void NotInComplianceErrorShowsTheErrorAndFooterAndCancelLogsTheServerOut()
    {
        var (server, _) = Recorder<IServer>.Create();
        var (serverService, serverServiceCalls) = Recorder<IServerService>.Create();
        var viewModel = new NotInComplianceErrorViewModel(serverService, NullLogger.Instance, Policies("Call the help desk"));
        viewModel.OnNavigatedTo(Navigation(("Server", server), ("Error", "Device is not compliant")));

        var view = Show(new NotInComplianceErrorView { DataContext = viewModel });

        Assert.Contains(Of<TextBlock>(view), block => block.Text == "Device is not compliant");
        var footer = Assert.Single(Of<ErrorFooterControl>(view));
        Assert.True(footer.IsVisible);
        Assert.Equal("Call the help desk", footer.Text);
        Click(Assert.Single(Of<Button>(view)));
        Assert.Equal(("LoggedOut", (object?)server), serverServiceCalls.Single());
    }

    [AvaloniaFact]
    public void AuthenticationFailedShowsTheServerAndErrorAndCancelDisconnects()
    {
        var (server, serverCalls) = Recorder<IServer>.Create(("get_Uri", BrokerUri));
        var viewModel = new AuthenticationFailedViewModel(NullLogger.Instance, Policies(null));
        viewModel.OnNavigatedTo(Navigation(("Server", server), ("Error", "Wrong password")));

        var view = Show(new AuthenticationFailedView { DataContext = viewModel });

        Assert.Equal(BrokerUri, Assert.Single(Of<HoffaControl>(view)).ServerUri);
        var infoBar = Assert.Single(Of<InfoBar>(view));
        Assert.Equal("Wrong password", infoBar.Message);
        Assert.True(infoBar.IsOpen);
        Assert.False(Assert.Single(Of<ErrorFooterControl>(view)).IsVisible);
        serverCalls.Clear();
        Click(Assert.Single(Of<Button>(view)));
        Assert.Equal(("Disconnect", (object?)false), serverCalls.Single());
    }

    [AvaloniaFact]
    public void ResumingProgressShowsTheMessageAndCancelStopsTheLaunch()
    {
        var (server, serverCalls) = Recorder<IServer>.Create();
        var viewModel = new ResumingFromWakeUpProgressViewModel(NullLoggerFactory.Instance);
        viewModel.OnNavigatedTo(Navigation(("Server", server), ("Message", "Reconnecting to your desktop")));

        var view = Show(new ResumingFromWakeUpProgressView { DataContext = viewModel });

        Assert.Contains(Of<TextBlock>(view), block => block.Text == "Reconnecting to your desktop");
        Click(Assert.Single(Of<Button>(view)));
        Assert.Equal(["CancelEntitlementActions", "CancelLaunchItemConnect"], serverCalls.Select(call => call.Name));
        Assert.Equal(true, serverCalls[1].Argument);
    }

    private static T Show<T>(T view) where T : Control
    {
        new Window { Content = view }.Show();
        return view;
    }

    private static IEnumerable<T> Of<T>(Control view) => view.GetLogicalDescendants().OfType<T>();

    private static void Click(Button button)
    {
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
        return new NavigationContext(null!, new Uri("View", UriKind.Relative), navigationParameters);
    }

    private static IGroupPolicies Policies(string? errorFooterText) =>
        Recorder<IGroupPolicies>.Create(("get_ErrorFooterText", errorFooterText)).Instance;

    /// <summary>
    /// Records the calls made through an interface and answers them from the given values or with defaults.
    /// </summary>
    public class Recorder<T> : DispatchProxy where T : class
    {
        private readonly List<(string Name, object? Argument)> calls = [];
        private Dictionary<string, object?> answers = [];

        public static (T Instance, List<(string Name, object? Argument)> Calls) Create(params (string Member, object? Value)[] answers)
        {
            var instance = DispatchProxy.Create<T, Recorder<T>>();
            var recorder = (Recorder<T>)(object)instance;
            recorder.answers = answers.ToDictionary(answer => answer.Member, answer => answer.Value);
            return (instance, recorder.calls);
        }

        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            calls.Add((targetMethod!.Name, args?.FirstOrDefault()));
            if (answers.TryGetValue(targetMethod.Name, out var value))
            {
                return value;
            }
            var type = targetMethod.ReturnType;
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}
