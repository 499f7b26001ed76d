/*
 * Drives a server's settings screen, which can be opened either by region navigation or as a
 * dialog. CreateSettingItems and CreateFooterItems build the side and footer entries, filtered by
 * group policy, preferences and the server's entitlements. The entry picked from the "Category"
 * and "Id" parameters becomes SelectedItem, and CreateNavigationParameters passes the server and
 * that entry's data on to the child view. While the screen is active, new-version and plugin-info
 * events keep the Software Update badge current. Leaving saves the server's preference,
 * deactivates child views and disposes the subscriptions, which OnNavigatedTo re-creates.
 */
using System.Collections.ObjectModel;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels;

public partial class ServerSettingsViewModel : SettingsViewModelBase, INavigationAware, IDialogAware
{
    /// <summary>
    /// Used both to set up the region in the constructor and to look up its active views on leave
    /// and close.
    /// </summary>
    const string regionName = "ServerSettings";
    readonly IPreference preference;
    readonly IGroupPolicies groupPolicies;
    readonly ILogger logger;
    readonly IViewsService viewsService;
    readonly IPluginInstallationService pluginInstallationService;
    readonly IEventAggregator eventAggregator;
    readonly IAutoUpdateService autoUpdateService;
    /// <summary>
    /// Assigned only in CreateFooterItems, so it stays null until the footer items exist; both
    /// event handlers check for that and only log a warning.
    /// </summary>
    NavigationItem softwareUpdateItem;
    /// <summary>
    /// A null token means the handler is unsubscribed; OnNavigatedTo tests for null to decide
    /// whether to subscribe again.
    /// </summary>
    SubscriptionToken newVersionSubscription;
    SubscriptionToken pluginInfoSubscription;
    /// <summary>
    /// Captured in OnNavigatedTo and used by GoBack; OnDialogOpened does not assign it.
    /// </summary>
    IRegionNavigationJournal journal;

    public override string RegionName => regionName;
    public string Title => Resources.ApplicationName;
    public IEnumerable<NavigationJournal> Histories { get; private set; }

    public event Action<DialogResult> RequestClose;

    [ObservableProperty]
    IServer server;

    [RelayCommand]
    public void GoBack() => journal.GoBack();

    public ServerSettingsViewModel(
        IPreference preference,
        IGroupPolicies groupPolicies,
        INavigationService navigationService,
        ILoggerFactory loggerFactory,
        IViewsService viewsService,
        IPluginInstallationService pluginInstallationService,
        IEventAggregator eventAggregator,
        IAutoUpdateService autoUpdateService)
        : base(navigationService, loggerFactory.GetLogger<ServerSettingsViewModel>())
    {
        this.preference = preference;
        this.groupPolicies = groupPolicies;
        logger = loggerFactory.GetLogger<ServerSettingsViewModel>();
        this.viewsService = viewsService;
        this.pluginInstallationService = pluginInstallationService;
        this.eventAggregator = eventAggregator;
        this.autoUpdateService = autoUpdateService;
        
        // Subscribe to new version and plugin info events
        logger.For().Debug("ServerSettingsViewModel: Subscribing to NewVersionAvailableEvent");
        // Handlers run on the UI thread because they change ShowBadge on a navigation item shown
        // in the UI.
        newVersionSubscription = eventAggregator.GetEvent<NewVersionAvailableEvent>()
            .Subscribe(OnNewVersionAvailable, ThreadOption.UIThread);
        
        logger.For().Debug("ServerSettingsViewModel: Subscribing to FileInstallInfoAllReadyEvent");
        pluginInfoSubscription = eventAggregator.GetEvent<FileInstallInfoAllReadyEvent>()
            .Subscribe(OnPluginInfoAllReady, ThreadOption.UIThread);
        
        // The returned histories are exposed through Histories.
        Histories = navigationService.SetupRegion(regionName, null);
    }

    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // Saving runs first, while Server still refers to the server being left.
        SavePreferences();

        // Only the first active view is checked, and the leave notice is forwarded only if its
        // DataContext is INavigationAware, so the inner page can run its own leave logic.
        if (RegionManager.Regions[regionName].ActiveViews.FirstOrDefault() is Control activeView &&
            activeView.DataContext is INavigationAware innerNavAware)
        {
            logger.For().Debug("Navigating away from {innerNavAware}", innerNavAware);
            innerNavAware.OnNavigatedFrom(navigationContext);
        }

        var region = RegionManager.Regions[RegionName];
        foreach (var view in region.ActiveViews)
        {
            region.Deactivate(view);
        }
        
        // Unsubscribe from events
        newVersionSubscription?.Dispose();
        newVersionSubscription = null;
        pluginInfoSubscription?.Dispose();
        pluginInfoSubscription = null;
    }

    void OnNewVersionAvailable(HorizonClientVersion newVersion)
    {
        logger.For().Info("OnNewVersionAvailable: New version detected: {Version}, HasNewVersion = {HasNewVersion}", 
            newVersion?.GetFormattedVersion(), autoUpdateService?.HasNewVersion);
        
        // This handler can only turn the badge on and never clears it; clearing happens only in
        // OnPluginInfoAllReady.
        if (autoUpdateService?.HasNewVersion == true)
        {
            if (softwareUpdateItem != null)
            {
                softwareUpdateItem.ShowBadge = true;
                logger.For().Info("OnNewVersionAvailable: Set ShowBadge = true on Software Update item");
            }
            else
            {
                logger.For().Warn("OnNewVersionAvailable: softwareUpdateItem is null (FooterItems not yet initialized)");
            }
        }
        else
        {
            logger.For().Warn("OnNewVersionAvailable: HasNewVersion is not true: {HasNewVersion}", autoUpdateService?.HasNewVersion);
        }
    }

    void OnPluginInfoAllReady(FileInstallInfoAllReadyEventArgs args)
    {
        logger.For().Info("OnPluginInfoAllReady: Plugin info ready. PluginsAvailable = {PluginsAvailable}, ArePluginsUpToDate = {ArePluginsUpToDate}", 
            pluginInstallationService.PluginsAvailable, pluginInstallationService.ArePluginsUpToDate);
            
        if (softwareUpdateItem != null)
        {
            // The badge rule matches the one in CreateFooterItems; for example, with no app
            // update, plugins available and not up to date gives true, while plugins not available
            // gives false whatever ArePluginsUpToDate says.
            var shouldShowBadge = autoUpdateService?.HasNewVersion == true ||
                (pluginInstallationService.PluginsAvailable && !pluginInstallationService.ArePluginsUpToDate);
            softwareUpdateItem.ShowBadge = shouldShowBadge;
            logger.For().Info("OnPluginInfoAllReady: Updated Software Update item badge. ShowBadge = {ShowBadge} (PluginsAvailable = {PluginsAvailable}, ArePluginsUpToDate = {ArePluginsUpToDate})", 
                shouldShowBadge, pluginInstallationService.PluginsAvailable, pluginInstallationService.ArePluginsUpToDate);
        }
        else
        {
            logger.For().Warn("OnPluginInfoAllReady: softwareUpdateItem is null (FooterItems not yet initialized)");
        }
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        journal = navigationContext.NavigationService.Journal;
        // Marks page mode; OnDialogOpened sets it back to true.
        DialogMode = false;

        var parameters = navigationContext.Parameters;

        // Server is assigned before LoadPreferences resets the items, and before SavePreferences
        // can use it on leave.
        Server = parameters.GetValue<IServer>("Server");
        
        // Re-subscribe to events if needed (after being unsubscribed)
        if (newVersionSubscription == null)
        {
            logger.For().Debug("OnNavigatedTo: Re-subscribing to NewVersionAvailableEvent");
            newVersionSubscription = eventAggregator.GetEvent<NewVersionAvailableEvent>()
                .Subscribe(OnNewVersionAvailable, ThreadOption.UIThread);
        }
        
        if (pluginInfoSubscription == null)
        {
            logger.For().Debug("OnNavigatedTo: Re-subscribing to FileInstallInfoAllReadyEvent");
            pluginInfoSubscription = eventAggregator.GetEvent<FileInstallInfoAllReadyEvent>()
                .Subscribe(OnPluginInfoAllReady, ThreadOption.UIThread);
        }
        // Runs after the subscriptions are back in place, then the selection is resolved against
        // the freshly reset items.
        LoadPreferences();

        var selectedItem = FindSettingItem(
            parameters.GetValue<string>("Category"),
            parameters.GetValue<string>("Id"));
            
        if (selectedItem != null)
        {
            // In page mode the Id is stored on the chosen item, and CreateNavigationParameters
            // later sends it as "Data"; OnDialogOpened skips this step.
            selectedItem.AssociatedData = parameters.GetValue<string>("Id");
        }
        
        SelectedItem = selectedItem;

        logger.For().Debug("Selected item is {Category}/{Id}", SelectedItem?.Category, SelectedItem?.Id);
    }


    public bool CanCloseDialog()
    {
        return true;
    }

    /// <summary>
    /// Unlike OnNavigatedFrom, this saves and deactivates views but neither disposes the event
    /// subscriptions nor notifies the inner view.
    /// </summary>
    public void OnDialogClosed(DialogResult result)
    {
        SavePreferences();

        var region = RegionManager.Regions[RegionName];
        foreach (var view in region.ActiveViews)
        {
            region.Deactivate(view);
        }
    }

    /// <summary>
    /// Goes through SetProperty so change notification is raised; it is true after OnDialogOpened
    /// and false after OnNavigatedTo.
    /// </summary>
    public bool DialogMode
    {
        get => dialogMode;
        set => SetProperty(ref dialogMode, value);
    }
    bool dialogMode;

    public void OnDialogOpened(IDialogParameters parameters)
    {
        DialogMode = true;

        Server = parameters.GetValue<IServer>("Server");

        LoadPreferences();

        SelectedItem = FindSettingItem(
            parameters.GetValue<string>("Category"),
            parameters.GetValue<string>("Id"));
    }

    void LoadPreferences()
    {
        preference.Load();
        // Cleared right after loading, so the flag reflects only changes made after this load.
        preference.IsSharingDirectoriesDirty = false;
        ResetAllItems();
    }

    void SavePreferences()
    {
        // With no server there is no server preference to write, so nothing is saved.
        if (Server != null)
        {
            preference.SaveServer(Server.ServerPreference);
        }
    }

    

    /// <summary>
    /// The lookup order is SettingItems, then FooterItems, then the current SelectedItem, then the
    /// first setting item. For example, an unknown category keeps the current selection, or picks
    /// General when nothing is selected yet; the result is null only when every source is empty.
    /// </summary>
    NavigationItem FindSettingItem(string category, string id)
    {
        // Search in both SettingItems and FooterItems
        var item = SettingItems.FirstOrDefault(i => i.IsKindOf(category, id)) ??
                   FooterItems.FirstOrDefault(i => i.IsKindOf(category, id));
        
        // Only fall back to default if we truly couldn't find the category/id
        return item ?? SelectedItem ?? SettingItems.FirstOrDefault();
    }

    protected override ObservableCollection<NavigationItem> CreateSettingItems()
    {
        // Without a server there are no server-specific settings, so an empty list is returned.
        if (Server == null)
        {
            return [];
        }

        var items = new ObservableCollection<NavigationItem>
        {
            new(SettingType.General.ToString())
            {
                Title = Resources.General_Text,
                Image = "Navigation/Home",
                ImageSolid = "Navigation/HomeSolid",
                View = viewsService.GeneralSettingView
            },
            new(SettingType.Blast.ToString())
            {
                Title = Resources.Blast_Text,
                Image = "BlastIcon/2px",
                ImageSolid = "BlastIcon/2pxSolid",
                View = viewsService.BlastSettingView
            },
            new(SettingType.AudioAndVideo.ToString())
            {
                Title = Resources.Rtav_Text,
                Image = "VideoCameraIcon/2px",
                ImageSolid = "VideoCameraIcon/2pxSolid",
                View = viewsService.RtavSettingView
            },
            new(SettingType.Privacy.ToString())
            {
                Title = Resources.Privacy_Text,
                Image = "Security/Shield",
                ImageSolid = "Security/ShieldSolid",
                View = viewsService.PrivacySettingView
            },
        };

        // A non-null group policy overrides the user preference. Drive Sharing is hidden only when
        // drive redirection is disabled and DisableSDR is exactly true; for example, a null policy
        // with the preference true and DisableSDR null still shows the entry, because null !=
        // true.
        if (!(groupPolicies.DisableClientDriveRedirection ?? preference.DisableClientDriveRedirection) ||
            groupPolicies.DisableSDR != true)
        {
            items.Add(new(SettingType.DriveSharing.ToString())
            {
                Title = Resources.DriveSharing_Text,
                Image = "DriveSharingOutline",
                ImageSolid = "DriveSharingSolid",
                View = viewsService.StorageSharingSettingView
            });
        }

        items.Add(new(SettingType.Security.ToString())
        {
            Title = Resources.Security_Text,
            Image = "LockIcon/2px",
            ImageSolid = "LockIcon/2pxSolid",
            View = viewsService.SecuritySettingView
        });

        // The Desktops entry appears only when at least one of the server's entitlements is a
        // desktop.
        if (Server?.GetEntitlements().Any(item => item.IsDesktop) == true)
        {
            items.Add(new(SettingType.Desktops.ToString())
            {
                Title = Resources.RemoteDesktops_Text,
                Image = "DesktopIcon/2px",
                ImageSolid = "DesktopIcon/2pxSolid",
                View = viewsService.DesktopsSettingView
            });
        }

        items.Add(new(SettingType.Applications.ToString())
        {
            Title = Resources.ApplicationSetting_Text,
            Image = "AppsIcon/2px",
            ImageSolid = "AppsIcon/2pxSolid",
            View = viewsService.ApplicationSettingView
        });
        
        // The printer entry follows the same rule: a non-null policy value wins over the
        // preference, and a true result hides the entry.
        if (!(groupPolicies.DisableClientPrinterRedir ?? preference.DisableClientPrinterRedir))
        {
            items.Add(new(SettingType.VIP.ToString())
            {
                Title = Resources.Printer_Title,
                Image = "PrintersIcon/2px",
                ImageSolid = "PrintersIcon/2pxSolid",
                View = viewsService.VIPSettingView
            });
        }

        return items;
    }

    protected override ObservableCollection<NavigationItem> CreateFooterItems()
    {
        var items = new ObservableCollection<NavigationItem>();
        
        // The initial badge uses the same rule as OnPluginInfoAllReady, so events arriving before
        // the footer exists still show up here.
        var hasAppUpdate = autoUpdateService?.HasNewVersion == true;
        var hasPluginUpdate = pluginInstallationService.PluginsAvailable && !pluginInstallationService.ArePluginsUpToDate;
        logger.For().Debug("CreateFooterItems: Initializing Software Update badge. HasNewVersion = {HasNewVersion}, hasNewPluginUpdateAvailable = {hasNewPluginUpdateAvailable}", 
            hasAppUpdate, hasPluginUpdate);
        
        // The reference is kept in a field so the event handlers can change this item's badge
        // after it has been created.
        softwareUpdateItem = new NavigationItem(SettingType.SoftwareUpdate.ToString())
        {
            Title = Resources.AutoUpdate_Text,
            Image = "AutoUpdateIcon",
            ImageSolid = "AutoUpdateIcon",
            View = viewsService.AutoUpdateView,
            ShowBadge = hasAppUpdate || hasPluginUpdate
        };
        items.Add(softwareUpdateItem);
        logger.For().Debug("CreateFooterItems: Added Software Update item to FooterItems. ShowBadge = {ShowBadge}", softwareUpdateItem.ShowBadge);
        
        items.Add(new NavigationItem(SettingType.About.ToString())
        {
            Title = Resources.About_Text,
            Image = "AboutIcon/2px",
            ImageSolid = "AboutIcon/2px",
            View = viewsService.AboutView,
            ShowBadge = false
        });

        return items;
    }

    protected override NavigationParameters CreateNavigationParameters(NavigationItem item)
    {
        var parameters = base.CreateNavigationParameters(item);
        // Uses the backing field of the observable Server property, which holds the same value.
        parameters.Add("Server", server);
        parameters.Add("Data", item.AssociatedData);

        return parameters;
    }
}
