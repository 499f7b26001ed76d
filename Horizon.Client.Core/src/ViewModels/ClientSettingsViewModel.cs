/*
 * Drives a settings screen whose five category entries and two footer entries (software update and
 * about) are navigation items shown in the "ClientSettings" region. On arrival it loads
 * preferences and selects the item named by the "Category" parameter. On departure it saves
 * preferences, passes the departure on to the active inner view's data context, and clears its
 * navigation state. A new-version event subscription, taken in the constructor, turns on the badge
 * of the software update item that CreateFooterItems built.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Regions;

namespace Horizon.Client.ViewModels;

public partial class ClientSettingsViewModel : SettingsViewModelBase, INavigationAware
{
    /// <summary>
    /// Used both by SetupRegion in the constructor and by the RegionName override, so
    /// OnNavigatedFrom looks up the same region that was set up here.
    /// </summary>
    private const string regionName = "ClientSettings";

    private readonly IPreference preference;
    private readonly INavigationService navigationService;
    private readonly IViewsService viewsService;
    private readonly IEventAggregator eventAggregator;
    private readonly IAutoUpdateService autoUpdateService;
    private readonly ILogger logger;
    private IRegionNavigationJournal journal;
    /// <summary>
    /// Kept so OnNewVersionAvailable can change the badge on the same instance that sits in
    /// FooterItems; it stays null until CreateFooterItems runs.
    /// </summary>
    private NavigationItem softwareUpdateItem;
    private SubscriptionToken? newVersionSubscription;

    public override string RegionName => regionName;

    protected override ObservableCollection<NavigationItem> CreateSettingItems()
    {
        // Each item is keyed by its SettingType name, and FindSettingItem matches the navigation
        // "Category" parameter against these keys.
        return
        [
            new NavigationItem(SettingType.General.ToString())
            {
                Title = Resources.General_Text,
                Image = "Navigation/Home",
                ImageSolid = "Navigation/HomeSolid",
                View = viewsService.GeneralSettingView
            },
            new NavigationItem(SettingType.Blast.ToString())
            {
                Title = Resources.Blast_Text,
                Image = "BlastIcon/2px",
                ImageSolid = "BlastIcon/2pxSolid",
                View = viewsService.BlastSettingView
            },
            new NavigationItem(SettingType.AudioAndVideo.ToString())
            {
                Title = Resources.Rtav_Text,
                Image = "VideoCameraIcon/2px",
                ImageSolid = "VideoCameraIcon/2pxSolid",
                View = viewsService.RtavSettingView
            },
            new NavigationItem(SettingType.Privacy.ToString())
            {
                Title = Resources.Privacy_Text,
                Image = "Security/Shield",
                ImageSolid = "Security/ShieldSolid",
                View = viewsService.PrivacySettingView
            },
            new NavigationItem(SettingType.Security.ToString())
            {
                Title = Resources.Security_Text,
                Image = "LockIcon/2px",
                ImageSolid = "LockIcon/2pxSolid",
                View = viewsService.SecuritySettingView
            },
        ];
    }

    protected override ObservableCollection<NavigationItem> CreateFooterItems()
    {
        var footerItems = new ObservableCollection<NavigationItem>();

        // Comparing with true makes both a null service and a false flag count as no new version.
        var hasNewVersion = autoUpdateService?.HasNewVersion == true;
        logger.For().Debug("CreateFooterItems: Initializing Software Update badge. HasNewVersion = {HasNewVersion}", hasNewVersion);

        // The badge starts from the update state at the time the item is built; later changes
        // arrive through OnNewVersionAvailable.
        softwareUpdateItem = new NavigationItem(SettingType.SoftwareUpdate.ToString())
        {
            Title = Resources.AutoUpdate_Text,
            Image = "AutoUpdateIcon",
            ImageSolid = "AutoUpdateIcon",
            View = viewsService.AutoUpdateView,
            ShowBadge = hasNewVersion
        };
        footerItems.Add(softwareUpdateItem);

        logger.For().Debug("CreateFooterItems: Added Software Update item to FooterItems. ShowBadge = {ShowBadge}", softwareUpdateItem.ShowBadge);

        footerItems.Add(new NavigationItem(SettingType.About.ToString())
        {
            Title = Resources.About_Text,
            Image = "AboutIcon/2px",
            ImageSolid = "AboutIcon/2px",
            View = viewsService.AboutView,
            ShowBadge = false
        });
        logger.For().Debug("CreateFooterItems: Total footer items = {Count}", footerItems.Count);
        return footerItems;
    }

    [RelayCommand]
    public void GoBack()
    {
        // The journal is null before the first OnNavigatedTo and after OnNavigatedFrom, so the
        // command does nothing then.
        journal?.GoBack();
    }

    public ClientSettingsViewModel(ILoggerFactory loggerFactory, IPreference preference, INavigationService navigationService, IViewsService viewsService, IEventAggregator eventAggregator, IAutoUpdateService autoUpdateService)
        : base(navigationService, loggerFactory.GetLogger<ClientSettingsViewModel>())
    {
        this.preference = preference;
        this.viewsService = viewsService;
        this.eventAggregator = eventAggregator;
        this.autoUpdateService = autoUpdateService;
        this.logger = loggerFactory.GetLogger<ClientSettingsViewModel>();

        // Histories holds whatever SetupRegion returns for this view model's region.
        Histories = navigationService.SetupRegion(regionName);

        logger.For().Debug("ClientSettingsViewModel: Subscribing to NewVersionAvailableEvent");
        // UIThread delivery lets the handler change ShowBadge on a bound item from the thread that
        // owns the UI.
        this.newVersionSubscription = this.eventAggregator.GetEvent<NewVersionAvailableEvent>()
            .Subscribe(OnNewVersionAvailable, ThreadOption.UIThread);
    }

    public IEnumerable<NavigationJournal> Histories { get; private set; }

    /// <summary>
    /// Falls back step by step: "Blast" matches a setting item, "SoftwareUpdate" matches a footer
    /// item, an unknown key gives General, and an empty list gives null.
    /// </summary>
    private NavigationItem FindSettingItem(string category)
    {
        return SettingItems.FirstOrDefault(i => i.IsKindOf(category))
               ?? FooterItems.FirstOrDefault(i => i.IsKindOf(category))
               ?? SettingItems.FirstOrDefault(i => i.IsKindOf(SettingType.General.ToString()))
               ?? SettingItems.FirstOrDefault();
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        journal = navigationContext.NavigationService.Journal;
        // Preferences are reloaded on every arrival and saved in OnNavigatedFrom, so each visit
        // starts from the stored values.
        preference.Load();

        var category = navigationContext.Parameters.GetValue<string>("Category");
        // A missing or empty parameter opens the General page.
        if (string.IsNullOrEmpty(category))
        {
            category = SettingType.General.ToString();
        }
        var defaultItem = FindSettingItem(category);
        SelectedItem = defaultItem;
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Returning true makes every navigation request reuse this instance rather than create a
        // new one.
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // Saved before the inner view is notified and before the selection is cleared.
        preference.Save();

        // notify control view
        if (RegionManager?.Regions[RegionName]?.ActiveViews?.FirstOrDefault() is Avalonia.Controls.Control { DataContext: INavigationAware innerNavAware })
        {
            logger.For().Debug("Navigating away from {innerNavAware}", innerNavAware);
            innerNavAware.OnNavigatedFrom(navigationContext);
        }

        // With the journal cleared, GoBack does nothing until the next arrival supplies a journal.
        journal = null;
        SelectedItem = null;

        // The subscription is made only in the constructor, so once disposed here, this instance
        // receives no more new-version events.
        newVersionSubscription?.Dispose();
        newVersionSubscription = null;
    }

    private void OnNewVersionAvailable(HorizonClientVersion newVersion)
    {
        logger.For().Info("OnNewVersionAvailable: New version detected: {Version}, HasNewVersion = {HasNewVersion}",
            newVersion?.GetFormattedVersion(), autoUpdateService?.HasNewVersion);

        // The event payload is only logged. The decision rests on the service flag, and the badge
        // is only ever turned on here, never off.
        if (autoUpdateService?.HasNewVersion == true)
        {
            if (softwareUpdateItem != null)
            {
                softwareUpdateItem.ShowBadge = true;
                logger.For().Info("OnNewVersionAvailable: Set ShowBadge = true on Software Update item");
            }
            else
            {
                // In this case the badge stays off until CreateFooterItems runs and reads
                // HasNewVersion itself.
                logger.For().Warn("OnNewVersionAvailable: softwareUpdateItem is null (FooterItems not yet initialized)");
            }
        }
        else
        {
            logger.For().Warn("OnNewVersionAvailable: HasNewVersion is not true: {HasNewVersion}", autoUpdateService?.HasNewVersion);
        }
    }
}
