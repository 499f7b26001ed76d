/*
 * Two view models for screens shown after resuming from sleep. Each is filled from navigation
 * parameters on arrival and is not kept alive in its region. The progress screen shows a message,
 * and its cancel command stops the given server's entitlement actions and its launch-item connect.
 * The warning screen shows a title and text. Its OK command navigates the main region back to the
 * server's entitlements view and, when the QuitClient parameter is true, posts a shutdown request
 * to the UI thread.
 */
using Avalonia.Threading;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels;
public class ResumingFromWakeUpProgressViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
{
    private readonly ILogger logger;

    public ResumingFromWakeUpProgressViewModel(ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.GetLogger<ResumingFromWakeUpProgressViewModel>();
    }

    private DelegateCommand cancelCommand;
    public bool KeepAlive => false;
    private IServer server;

    /// <summary>
    /// Created on first read and then reused. The null-conditional calls do nothing if navigation
    /// has not yet supplied a server.
    /// </summary>
    public DelegateCommand CancelCommand => cancelCommand ?? (cancelCommand = new(() =>
    {
        server?.CancelEntitlementActions();
        server?.CancelLaunchItemConnect(true);
    }));


    public string Message { get; private set; }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        server = navigationContext.Parameters.GetValue<IServer>("Server");
        Message = navigationContext.Parameters.GetValue<string>("Message");
        // Message has only a private auto setter that raises nothing, so the change is raised here
        // for bindings.
        RaisePropertyChanged(nameof(Message));
    }
}

public class ResumingFromWakeUpWarningViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
{
    private readonly IRegionService regionService;
    private readonly IViewsService viewsService;
    private readonly ILogger logger;
    private IApplicationService appService;

    public ResumingFromWakeUpWarningViewModel(ILoggerFactory loggerFactory, IRegionService regionService, IViewsService viewsService, IApplicationService appService)
    {
        logger = loggerFactory.GetLogger<ResumingFromWakeUpWarningViewModel>();
        this.regionService = regionService;
        this.viewsService = viewsService;
        this.appService = appService;
    }

    private DelegateCommand okCommand;
    public bool KeepAlive => false;
    private IServer server;

    public DelegateCommand OKCommand => okCommand ?? (okCommand = new(() =>
    {
        // Navigates first and then queues the shutdown. Post runs the request later on the UI
        // thread instead of inside the command.
        regionService.NavigateTo(viewsService.ServerEntitlementsView, "MainRegion", new NavigationParameters { { "Server", server } });

        if (QuitClient)
        {
            Dispatcher.UIThread.Post(() =>
            {
                appService.RequestShutdown(true);
            });
        }
    }));

    public string Title { get; private set; }

    public string Information { get; private set; }
    public bool QuitClient { get; private set; }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        server = navigationContext.Parameters.GetValue<IServer>("Server");
        // The title is taken from the Id parameter, not from a Title key.
        Title = navigationContext.Parameters.GetValue<string>("Id");
        Information = navigationContext.Parameters.GetValue<string>("Message");
        QuitClient = navigationContext.Parameters.GetValue<bool>("QuitClient");
        // These properties have plain setters, so each change is raised explicitly after all of
        // them are assigned.
        RaisePropertyChanged(nameof(Title));
        RaisePropertyChanged(nameof(Information));
        RaisePropertyChanged(nameof(QuitClient));
    }
}
