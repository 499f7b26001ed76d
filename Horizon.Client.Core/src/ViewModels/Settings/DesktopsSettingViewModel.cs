/*
 * Lists a server's desktop entitlements and shows the settings view of the chosen desktop in a
 * sub-region of its own. OnNavigatedTo reads the "Server" parameter, filters its entitlements into
 * DesktopList and preselects the desktop whose Id matches the "Data" parameter. Setting
 * SelectedDesktop then drives the sub-region: a desktop navigates it and null clears it.
 * OnNavigatedFrom and a null server both end in ResetViewState, which empties the selection, the
 * search text and the list.
 */
using System.Collections.Generic;
using System.CommandLine;
using System.Linq;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Regions;
using CommunityToolkit.Mvvm.ComponentModel;

using Resources = Horizon.Client.Assets.Resources;

namespace Horizon.Client.ViewModels.Settings;

public partial class DesktopsSettingViewModel : NavigationViewModelBase
{
    private readonly IViewsService viewsService;
    private readonly INavigationService navigationService;
    private readonly ILogger logger;

    private IServer server;
    private IHorizonEntitlement selectedDesktop;

    [ObservableProperty]
    private IList<IHorizonEntitlement> desktopList;

    public static string RegionName { get; } = "DesktopSettingView";

    public IRegionManager RegionManager => this.navigationService.RegionManager;

    public IHorizonEntitlement SelectedDesktop
    {
        get => this.selectedDesktop;
        set
        {
            // The sub-region is reset and navigated after every assignment, even when SetProperty
            // sees no change, so picking the same desktop again navigates again.
            SetProperty(ref this.selectedDesktop, value);

            if (this.selectedDesktop is not null)
            {
                // The region is reset before each navigation, and the target view gets the current
                // server and the desktop Id under the keys "Server" and "Id".
                this.navigationService.ResetRegion(RegionName);
                this.navigationService.RequestNavigate(
                    RegionName,
                    Resources.DesktopSession_Text,
                    this.viewsService.DesktopSettingView,
                    new NavigationParameters { { "Server", this.server }, { "Id", this.selectedDesktop.Id } });
            }
            else
            {
                this.navigationService.ClearRegion(RegionName);
            }
        }
    }

    [ObservableProperty]
    private string searchText = string.Empty;

    public DesktopsSettingViewModel(
        INavigationService navigationService,
        IViewsService viewsService,
        ILoggerFactory loggerFactory)
    {
        this.navigationService = navigationService;
        this.viewsService = viewsService;
        // The region is set up once, at construction, so every later navigation reuses it.
        this.logger = loggerFactory.GetLogger<DesktopsSettingViewModel>();

        // Construct setting sub regions
        this.navigationService.SetupRegion(RegionName);
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);

        this.server = navigationContext.Parameters.GetValue<IServer>("Server");
        if (this.server is not null)
        {
            var desktopList = new List<IHorizonEntitlement>();
            foreach (var desktop in this.server.GetEntitlements())
            {
                // Applications, application sessions and collaboration entitlements are left out,
                // so only desktops remain.
                if (desktop.IsApplication || desktop.IsApplicationSession || desktop.IsCollaboration)
                {
                    // skip non desktop type entitlements
                    continue;
                }

                // In WS1 mode a desktop with no session found by LookupSession is only logged, not
                // listed; outside WS1 mode every remaining desktop is listed.
                if (this.server.IsWs1Mode && this.server.LookupSession(desktop.Id) is null)
                {
                    // skip off line desktops on ws1 mode
                    this.logger?.For().Debug("{desktop} is not connected.", desktop.Id);
                }
                else
                {
                    desktopList.Add(desktop);
                }
            }

            this.DesktopList = desktopList;

            var desktopId = navigationContext.Parameters.GetValue<string>("Data");
            // If "Data" is absent or matches no listed Id, this sets null, which clears the
            // sub-region, and the search text falls back to empty.
            this.SelectedDesktop = this.DesktopList?.FirstOrDefault(desktop => desktop.Id == desktopId);
            this.SearchText = this.SelectedDesktop?.Name ?? string.Empty;
        }
        else
        {
            this.logger?.For().Error("The server is unexpectedly null.");
            ResetViewState();
        }
    }

    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
        base.OnNavigatedFrom(navigationContext);

        // The server is dropped before ResetViewState, whose null selection clears the sub-region
        // rather than navigating it.
        this.server = null;

        ResetViewState();
    }

    #region Interal

    private void ResetViewState()
    {
        // Going through the SelectedDesktop setter with null clears the sub-region before the list
        // is emptied.
        this.SelectedDesktop = null;
        this.SearchText = string.Empty;
        // The current list instance is emptied before the property itself is set to null.
        this.DesktopList?.Clear();
        this.DesktopList = null;
    }

    #endregion
}
