/*
 * Builds the list of application setting tabs and shows the chosen one inside its own nested
 * region. Selecting an item, by the user or in code, runs OnSelectedItemChanged, which asks the
 * region manager to navigate RegionName to that item's view. The navigation passes along the
 * server and parent region name that OnNavigatedTo captured from the incoming parameters.
 * OnNavigatedFrom clears that shared state and the selection, so the next visit falls back to the
 * first tab.
 */
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;

using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;

using Microsoft.Extensions.Logging;

using Prism.Regions;

namespace Horizon.Client.ViewModels.Settings
{
    public partial class ApplicationSettingViewModel : NavigationViewModelBase
    {
        [ObservableProperty]
        private string regionName = "ApplicationSettingsRegion";

        [ObservableProperty]
        private ObservableCollection<NavigationItem> settingItems;

        [ObservableProperty]
        private NavigationItem? selectedItem;

        [ObservableProperty]
        private IServer? server;

        public IRegionManager RegionManager => navigationService.RegionManager;

        public ApplicationSettingViewModel(IGroupPolicies groupPolicies, ILoggerFactory loggerFactory, INavigationService navigationService, IViewsService viewsService) : base()
        {
            this.groupPolicies = groupPolicies;
            this.logger = loggerFactory.GetLogger<ApplicationSettingViewModel>();
            this.navigationService = navigationService;
            this.viewsService = viewsService;
            // Assigned to the backing field, so no change notification is raised during
            // construction. The tabs keep the order General, USB (when allowed), Display, and all
            // of them share the Applications category.
            settingItems = [
                new NavigationItem(SettingType.Applications.ToString())
                {
                    Title = Resources.General_Text,
                    View = viewsService.ApplicationGeneralSettingView
                }
            ];
            // A null policy value counts as installed, so the USB tab is left out only when the
            // policy is explicitly false.
            if (groupPolicies.UsbRedirInstalled is null or true)
            {
                SettingItems.Add(
                    new NavigationItem(SettingType.Applications.ToString())
                    {
                        Title = Resources.UsbSetting_Tab,
                        View = viewsService.UsbRedirectionSettingView
                    }
                );
            }

            SettingItems.Add(
                new NavigationItem(SettingType.Applications.ToString())
                {
                    Title = Resources.Display_Text,
                    View = viewsService.ApplicationDisplaySettingView
                }
            );
        }

        private void NavigateTo(NavigationItem? item)
        {
            if (item?.View is not null)
            {
                // Child setting views receive the parent region name and the current server under
                // the keys RegionName and Server.
                RegionManager.RequestNavigate(RegionName, item.View, new NavigationParameters {
                    {"RegionName", parentRegionName},
                    {"Server", Server}
                });
            }
            else
            {
                logger.For().Trace("No region or view specified for {category}", item?.Category ?? string.Empty);
            }
        }

        partial void OnSelectedItemChanged(NavigationItem? oldValue, NavigationItem? newValue)
        {
            NavigateTo(newValue);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            parentRegionName = navigationContext.Parameters.GetValue<string>("RegionName");
            Server = navigationContext.Parameters.GetValue<IServer>("Server");

            // First cannot meet an empty list here, because the constructor always adds at least
            // two items. Assigning SelectedItem also fires OnSelectedItemChanged, which runs its
            // own navigation.
            NavigateTo(SelectedItem ?? (SelectedItem = SettingItems.First()));
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            Server = null;
            parentRegionName = string.Empty;
            // Clearing the selection goes through OnSelectedItemChanged into the else branch of
            // NavigateTo, which only logs a trace with an empty category.
            SelectedItem = null;
        }

        private readonly IGroupPolicies groupPolicies;
        private readonly ILogger logger;
        private readonly INavigationService navigationService;
        private readonly IViewsService viewsService;
        private string parentRegionName = string.Empty;
    }
}
