/*
 * Shows an error message for one server and, when closed, sends the main region to the logging-out
 * view and reports that server as logged out. The server and message come from the "Server" and
 * "Message" navigation parameters and are cleared when the view is left.
 */
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Mvvm;
using Prism.Regions;

namespace Horizon.Client.ViewModels;

public partial class CodeMonitorErrorViewModel : BindableBase, INavigationAware
{
    private readonly IRegionService regionService;
    private readonly IViewsService viewsService;
    private readonly IServerService serverService;
    private readonly ILogger logger;
    private IServer server;

    public string Message { get; private set; }

    [RelayCommand]
    private void Close()
    {
        // Captured before navigating: if the navigation leaves this view, OnNavigatedFrom nulls
        // the field before LoggedOut runs.
        var loggingOutServer = server;
        regionService.NavigateTo(viewsService.ServerLoggingOutView, "MainRegion");
        serverService.LoggedOut(loggingOutServer);
    }

    public CodeMonitorErrorViewModel(IRegionService regionService, ILoggerFactory loggerFactory, IViewsService viewsService, IServerService serverService)
    {
        logger = loggerFactory.GetLogger<CodeMonitorErrorViewModel>();
        this.regionService = regionService;
        this.viewsService = viewsService;
        this.serverService = serverService;
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        server = navigationContext.Parameters.GetValue<IServer>("Server");
        Message = navigationContext.Parameters.GetValue<string>("Message");
        // Message has a plain private setter, so a change notice is raised by hand; the clear in
        // OnNavigatedFrom raises none.
        RaisePropertyChanged(nameof(Message));
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        server = null;
        Message = null;
    }
}
