/*
 * Hosts a small sub-navigation of storage sharing pages inside its own region. The constructor
 * chooses which entries exist from group policy and preference. On navigation to the page it takes
 * the parent region name and server from the parameters, selects an entry (the first one at first,
 * the last chosen one later) and navigates the region to that entry's view, passing both values
 * on. On navigation away it deactivates the region's active views and clears both values. The
 * toolkit generates the SettingItems, SelectedItem and RegionName properties from the annotated
 * fields, and its OnSelectedItemChanged hook navigates whenever the selection changes.
 */
using System.Collections.ObjectModel;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Regions;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Horizon.Client.ViewModels.Settings;

public partial class StorageSharingSettingViewModel : ServerSettingViewModelBase
{
    private readonly IGroupPolicies groupPolicies;
    private readonly IPreference preference;
    private readonly ILogger logger;
    private readonly INavigationService navigationService;
    private readonly IViewsService viewsService;
    /// <summary>
    /// Holds a value only between OnNavigatedTo and OnNavigatedFrom; it is passed on to child pages
    /// under the "RegionName" key.
    /// </summary>
    private string parentRegionName;

    public IRegionManager RegionManager
    {
        get { return navigationService.RegionManager; }
    }

    [ObservableProperty]
    private ObservableCollection<NavigationItem> settingItems;
    [ObservableProperty]
    private NavigationItem selectedItem;

    private void NavigateTo(NavigationItem item)
    {
        // Entries without a view are only traced with their category; nothing is navigated for
        // them.
        if (item.View != null)
        {
            // The child page receives the same parent region name and server that this page was
            // given, so it can act on the same server.
            RegionManager.RequestNavigate(RegionName, item.View, new NavigationParameters { { "RegionName", parentRegionName }, { "Server", Server  } });
        }
        else
        {
            logger.For().Trace("No region or view specified for {category}", item?.Category ?? string.Empty);
        }
    }

    [ObservableProperty]
    private string regionName = "StorageSharingSettings";

    public StorageSharingSettingViewModel(IGroupPolicies groupPolicies,
        IPreference preference,
        ILoggerFactory loggerFactory,
        INavigationService navigationService,
        IViewsService viewsService)
    {
        this.groupPolicies = groupPolicies;
        this.preference = preference;
        logger = loggerFactory.GetLogger<StorageSharingSettingViewModel>();
        this.navigationService = navigationService;
        this.viewsService = viewsService;

        SettingItems = [];

        // A policy value, when set, replaces the preference. The global sharing entry appears only
        // when the resulting value is not true.
        if (!(groupPolicies.DisableClientDriveRedirection ?? preference.DisableClientDriveRedirection))
        {
            SettingItems.Add(new NavigationItem(SettingType.DriveSharing.ToString(), null)
                {
                    Title = Resources.StorageDriveSetting_GlobalSharing,
                    View = viewsService.DriveSharingSettingView
                });
        }

        // The exclusive sharing entry has no preference fallback: it is hidden only when the
        // policy is explicitly true. Both entries use the same category string, so the category
        // does not tell them apart.
        if (groupPolicies.DisableSDR == null || groupPolicies.DisableSDR == false)
        {
            SettingItems.Add(new NavigationItem(SettingType.DriveSharing.ToString(), null)
                {
                    Title = Resources.StorageDriveSetting_ExclusiveSharing,
                    View = viewsService.StorageDriveRedirectionSettingView
                });
        }
    }

    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
        base.OnNavigatedFrom(navigationContext);
        var region = RegionManager.Regions[RegionName];
        // The active views are copied first so that deactivating them does not change the
        // collection being iterated.
        var views = region.ActiveViews.ToList();
        foreach (var view in views)
        {
            region.Deactivate(view);
        }
        parentRegionName = null;
        // Both values are cleared so a later entry must supply them again through its navigation
        // parameters.
        Server = null;
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);
        parentRegionName = navigationContext.Parameters.GetValue<string>("RegionName");
        Server = navigationContext.Parameters.GetValue<IServer>("Server");
        // The first item is selected on first entry, then the previous selection is kept; nothing
        // is navigated if both entries were removed by policy.
        if ((SelectedItem ??= SettingItems.FirstOrDefault()) != null)
        {
            // On first entry the assignment above already navigated through OnSelectedItemChanged,
            // so this issues the request a second time. On later entries, with the selection
            // unchanged, this is the only navigation.
            NavigateTo(SelectedItem);
        }
    }

    partial void OnSelectedItemChanged(NavigationItem oldValue, NavigationItem newValue)
    {
        NavigateTo(newValue);
    }
}
