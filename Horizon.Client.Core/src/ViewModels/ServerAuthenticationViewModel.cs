/*
 * Hosts a nested region, ServerAuthRegion by default, and forwards navigation into it. On arrival,
 * it navigates that region to the view named by the Screen parameter and passes on all parameters.
 * On departure, it hands the leave event to the active inner view's data context when that context
 * is navigation-aware.
 */
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels;

/// <summary>
/// The view model responsible for server authentication, which navigates to the appropriate authentication screen.
/// </summary>
/// <remarks>
/// This class acts as a bridge between the view and the authentication methods.
/// </remarks>
public partial class ServerAuthenticationViewModel(ILoggerFactory loggerFactory, IRegionManager regionManager) : ViewModelBase, INavigationAware
{
    private readonly ILogger logger = loggerFactory.GetLogger<ServerAuthenticationViewModel>();
    [ObservableProperty]
    public partial IRegionManager RegionManager { get; set; } = regionManager;

    [ObservableProperty]
    public partial string RegionName { get; set; } = "ServerAuthRegion";

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // Only the first active view is checked, and only when it is a Control whose DataContext
        // implements INavigationAware. Otherwise nothing is forwarded.
        var currentView = RegionManager.Regions[RegionName].ActiveViews.FirstOrDefault() as Control;
        if (currentView is not null && currentView.DataContext is INavigationAware innerNavAware)
        {
            logger.For().Debug("Navigating away from {innerNavAware}", innerNavAware);
            innerNavAware.OnNavigatedFrom(navigationContext);
        }
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        var targetScreen = navigationContext.Parameters.GetValue<string>("Screen");
        logger.For().Debug("Navigating to {Screen}", targetScreen);
        // The inner view model receives the same parameters. RegionName is observable, so changing
        // it redirects later navigations and departures to another region.
        RegionManager.RequestNavigate(RegionName, targetScreen, navigationContext.Parameters);
    }
}
