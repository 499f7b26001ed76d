/*
 * Shows the screen for a broker session that has timed out. Navigation supplies the server and an
 * optional message, and an empty message falls back to the default localized text. Close chooses
 * between two paths. If the server has no meaningful forever session, it navigates to the
 * logging-out view and reports the logout to the server service. Otherwise it leaves the session
 * running, puts the client in the background, hides it and announces forever app mode. Leaving the
 * view clears the server and message.
 */
using Horizon.Client.Assets;
using Horizon.Client.Constants;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;

using Microsoft.Extensions.Logging;

using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

using CommunityToolkit.Mvvm.Input;

namespace Horizon.Client.ViewModels;

public partial class BrokerSessionTimeoutViewModel : BindableBase, INavigationAware
{
    #region [Constructor]

    public BrokerSessionTimeoutViewModel(
        IRegionService regionService,
        ILoggerFactory loggerFactory,
        IViewsService viewsService,
        IServerService serverService,
        IEventAggregator eventAggregator)
    {
        this.logger = loggerFactory.GetLogger<BrokerSessionTimeoutViewModel>();
        this.regionService = regionService;
        this.viewsService = viewsService;
        this.serverService = serverService;
        this.eventAggregator = eventAggregator;
    }

    #endregion


    #region [Implement Interface]

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // The fields are set directly, not through setters, so the explicit notifications below
        // are what refresh the bindings.
        this.server = navigationContext.Parameters.GetValue<IServer>("Server");
        this.message = navigationContext.Parameters.GetValue<string>("Message");

        RaisePropertyChanged(nameof(Message));
        RaisePropertyChanged(nameof(ForeverSessionExisting));
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    /// <summary>
    /// No notifications are raised here, so bindings keep their old values until the next
    /// OnNavigatedTo.
    /// </summary>
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        this.server = null;
        this.message = null;
    }

    #endregion


    #region [Fields]

    private readonly IRegionService regionService;

    private readonly IViewsService viewsService;

    private readonly IServerService serverService;

    private readonly IEventAggregator eventAggregator;

    private readonly ILogger logger;

    private IServer server;

    private string message;
    #endregion


    #region [Properties]
    /// <summary>
    /// Comparing with true turns a null server into false, so without a server Close takes the
    /// logout path.
    /// </summary>
    public bool ForeverSessionExisting => server?.HasMeaningfulForeverSession == true;

    #endregion


    #region [Commands]

    [RelayCommand]
    private void Close()
    {
        if (!ForeverSessionExisting)
        {
            // The local copy keeps the timed-out server even if the navigation below runs
            // OnNavigatedFrom, which sets the field to null.
            var loggingOutServer = server;
            regionService.NavigateTo(viewsService.ServerLoggingOutView, RegionNames.MainRegion);

            serverService.LoggedOut(loggingOutServer);
        }
        else
        {
            logger.For().Debug(
                "Don't log off from server as client has meaningful forever session running.");

            // The background flag is set before the hide and mode events are published, so
            // handlers of those events see the client already marked as background.
            serverService.IsBackground = true;
            eventAggregator.GetEvent<ClientHideEvent>().Publish();
            eventAggregator.GetEvent<ForeverAppModeChangedEvent>().Publish(true);
        }
    }

    #endregion

    /// <summary>
    /// Both a null and an empty message fall back to the localized timeout text.
    /// </summary>
    public string Message => string.IsNullOrEmpty(message)
        ? Resources.BrokerSessionTimedout_Text
        : message;
}
