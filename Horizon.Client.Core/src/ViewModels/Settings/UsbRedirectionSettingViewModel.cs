/*
 * Lists a server's sessions that qualify for USB settings and opens a per-session USB setting view
 * when the user picks one. OnNavigatedTo reads the region name and server from the navigation
 * parameters and filters the server's sessions. OnNavigatedFrom clears that same state, so the
 * command works only between the two navigations. Session rows are built per session through the
 * injected factory.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Microsoft.Extensions.Logging;
using Prism.Regions;
using System.Linq;

namespace Horizon.Client.ViewModels.Settings;

public partial class UsbRedirectionSettingViewModel : SessionsViewModel
{
    private readonly INavigationService navigationService;
    private readonly IViewsService viewsService;
    private readonly ILogger logger;

    /// <summary>
    /// Region hosting the settings pages, taken from the "RegionName" navigation parameter; the
    /// session USB view is navigated into it.
    /// </summary>
    private string settingsRegionName;

    /// <summary>
    /// Called when building each session row; delegates to the session view factory with the
    /// session and its number.
    /// </summary>
    protected override ISessionView CreateSessionView(ISession session, int sessionNumber)
    {
        return sessionViewFactory.CreateSessionView(session, sessionNumber);
    }

    /// <summary>
    /// RelayCommand generates a ShowSessionUsbSettingViewCommand that the view binds to, passing
    /// the chosen session row.
    /// </summary>
    [RelayCommand]
    public void ShowSessionUsbSettingView(ISessionView sessionView)
    {
        logger.For(nameof(ShowSessionUsbSettingView)).Debug("User clicked 'Configure (Session Usb setting view)'.");

        var parameters = new NavigationParameters();
        // The target view reads the server and session row back by these exact keys.
        parameters.Add("Server", Server);
        parameters.Add("SessionView", sessionView);

        navigationService.RequestNavigate(settingsRegionName, Resources.USBDevices_Text, viewsService.SessionUsbSettingView, parameters);
    }

    public UsbRedirectionSettingViewModel(ISessionViewFactory sessionViewFactory, ILoggerFactory loggerFactory, IViewsService viewsService, INavigationService navigationService)
        : base(sessionViewFactory)
    {
        this.logger = loggerFactory.GetLogger<UsbRedirectionSettingViewModel>();
        this.navigationService = navigationService;
        this.viewsService = viewsService;
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);

        // Server is used right after without a null check, so navigation must supply both
        // parameters.
        settingsRegionName = navigationContext.Parameters.GetValue<string>("RegionName");
        Server = navigationContext.Parameters.GetValue<IServer>("Server");

        // Keeps only non-collaboration, non-prelaunch application sessions whose remote context
        // has remotable content and at least one running application.
        MeaningfulSessions = Server.Sessions
            .Where(s =>
                    s.IsCollaboration == false &&
                    s.InPrelaunchMode == false &&
                    s.IsApplication &&
                    s.RemoteContext.HasRemotableContent &&
                    s.RemoteContext.RunningApplications.Any());
    }

    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
        base.OnNavigatedFrom(navigationContext);
        // Resetting here means a later command uses an empty region name and a null server until
        // the next OnNavigatedTo.
        settingsRegionName = string.Empty;
        Server = null;
        MeaningfulSessions = null;
    }
}
