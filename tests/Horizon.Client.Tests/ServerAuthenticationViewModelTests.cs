using Horizon.Client.ViewModels;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Regions;
using Xunit;

namespace Horizon.Client.Tests;

public class ServerAuthenticationViewModelTests
{
    [Fact]
    public void SignInScreenIsOpenedInTheInnerRegionWithTheCallersParameters()
    {
        var regionManager = new RecordingRegionManager();
        var viewModel = new ServerAuthenticationViewModel(NullLoggerFactory.Instance, regionManager);
        var parameters = new NavigationParameters { { "Screen", "WindowsPasswordAuthView" }, { "Server", "broker.example" } };

        viewModel.OnNavigatedTo(new NavigationContext(null!, new Uri("ServerAuthenticationView", UriKind.Relative), parameters));

        Assert.Equal(("ServerAuthRegion", "WindowsPasswordAuthView"), (regionManager.Region, regionManager.Target));
        Assert.Same(parameters, regionManager.Parameters);
    }

    private sealed class RecordingRegionManager : IRegionManager
    {
        public string? Region { get; private set; }
        public string? Target { get; private set; }
        public NavigationParameters? Parameters { get; private set; }

        public IRegionCollection Regions => throw new NotSupportedException();

        public void RequestNavigate(string regionName, string target, NavigationParameters? navigationParameters) =>
            (Region, Target, Parameters) = (regionName, target, navigationParameters);

        public void RequestNavigate(string regionName, string target, Action<NavigationResult> navigationCallback, NavigationParameters? navigationParameters) =>
            RequestNavigate(regionName, target, navigationParameters);

        public void RequestNavigate(string regionName, Uri target, Action<NavigationResult> navigationCallback) =>
            RequestNavigate(regionName, target.OriginalString, null);
    }
}
