/*
 * Drives a per-server entitlements screen. A side list of up to three categories (favorites, all
 * entitlements, folders) picks what loads into a content region, and banners at the top offer app
 * resumption and plugin updates. OnNavigatedTo receives the server, rebuilds the categories from
 * server flags and group policies, loads preferences, and chooses a default category after a
 * logout or when the region has no history. OnNavigatedFrom saves preferences and drops the event
 * subscriptions, which the next OnNavigatedTo re-creates. Aggregator events update the plugin
 * banner, mark a logout and hide the top controls while a folder is open.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Horizon.Client.ViewModels
{
    public partial class ServerEntitlementsViewModel : ViewModelBase, INavigationAware, ITechPreviewBannerInteraction
    {
        /// <summary>
        /// Region that every category navigates into; SetupRegion, ResetRegion and RequestNavigate
        /// all use this name, and views read it through RegionName.
        /// </summary>
        private const string regionName = "ServerMainRegion";
        private readonly IPreference preference;
        private readonly ILogger logger;
        private NavigationItem? selectedItem;
        /// <summary>
        /// The three category items are built once in the constructor and are never null
        /// afterwards; OnNavigatedTo only adds them to or removes them from Categories.
        /// </summary>
        private NavigationItem? favoriteItem;
        private NavigationItem? folderItem;
        private NavigationItem? allEntitlementsItem;
        /// <summary>
        /// Set by ServerLoggedOutEvent so the next OnNavigatedTo picks a default category even when
        /// history exists, then cleared there.
        /// </summary>
        private bool loggedOut = false;
        private readonly IServerService serverService;
        private readonly IViewsService viewsService;
        private readonly IServerSettingsService serverSettingsService;
        private readonly IGroupPolicies groupPolicies;
        private readonly IEventAggregator eventAggregator;
        private readonly INavigationService navigationService;
        private readonly IPluginInstallationService pluginInstallationService;
        /// <summary>
        /// False until OnNavigatedTo and while a folder view is entered; both banner getters
        /// combine their own flag with this one.
        /// </summary>
        private bool showTopControls = false;
        private bool showResumptionPrompt = false;
        private bool showPluginUpdateBanner = false;

        public ServerEntitlementsViewModel(
            ILoggerFactory loggerFactory,
            IRegionManager regionManager,
            IPreference preference,
            ISavePasswordService savePasswordService,
            IServerService serverService,
            IViewsService viewsService,
            IGroupPolicies groupPolicies,
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            IServerSettingsService serverSettingsService,
            IPluginInstallationService pluginInstallationService)
        {
            logger = loggerFactory.GetLogger<ServerEntitlementsViewModel>();
            this.regionManager = regionManager;
            this.preference = preference;
            this.serverService = serverService;
            this.viewsService = viewsService;
            this.groupPolicies = groupPolicies;
            this.serverSettingsService = serverSettingsService;
            this.eventAggregator = eventAggregator;
            this.navigationService = navigationService;
            this.pluginInstallationService = pluginInstallationService;

            // Journals of the region; Loaded and OnNavigatedTo count them to decide whether a
            // first category must be chosen.
            Histories = navigationService.SetupRegion(regionName, null);
            loggedOut = false;
            Categories = new ObservableCollection<NavigationItem>();

            favoriteItem = new NavigationItem("ServerFavorite", null)
            {
                Title = Resources.Favorites_Text,
                Image = "FavoriteIcon/2px",
                ImageSolid = "FavoriteMaskedIcon/2px",
                View = viewsService.ServerEntitlementsFavoriteView
            };

            allEntitlementsItem = new NavigationItem("AllEntitlements", null)
            {
                Title = Resources.AllEntitlements_Text,
                Image = "Navigation/AllEntitlements",
                ImageSolid = "Navigation/AllEntitlementsSolid",
                View = viewsService.ServerEntitlementsAllView
            };

            folderItem = new NavigationItem("Folder", null)
            {
                Title = Resources.Folders_Text,
                Image = "EntitlementFoldersIcon/2px",
                ImageSolid = "EntitlementFoldersIcon/2pxSolid",
                View = viewsService.EntitlementFoldersView
            };

            // Subscribing here means events are handled before the first navigation; OnNavigatedTo
            // subscribes again only after OnNavigatedFrom has cleared the tokens.
            SubscribeToEvents();
        }

        [ObservableProperty]
        private ObservableCollection<NavigationItem> categories;

        [ObservableProperty]
        private IRegionManager regionManager;

        /// <summary>
        /// The generated Server property also raises change notifications for the three properties
        /// derived from it below.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(SignedInUPN))]
        [NotifyPropertyChangedFor(nameof(SignedUPNUserName))]
        [NotifyPropertyChangedFor(nameof(IsOAuthLogin))]
        private IServer? server;

        public string RegionName => regionName;

        public IEnumerable<NavigationJournal>? Histories { get; private set; }

        public string? SignedUPNUserName => Server?.SignedInUserName;
        public string? SignedInUPN => Server?.SignedInUPN;

        /// <summary>
        /// A null server or an empty UPN both give false.
        /// </summary>
        public bool IsOAuthLogin => !string.IsNullOrEmpty(Server?.SignedInUPN);

        public bool ShowResumptionPrompt
        {
            // The stored value survives while top controls are hidden, so the prompt reappears
            // when a folder view is left.
            get { return showResumptionPrompt && showTopControls; }
            set { SetProperty(ref showResumptionPrompt, value); }
        }

        [RelayCommand]
        public void CancelAppResumption()
        {
            ShowResumptionPrompt = false;
            eventAggregator.GetEvent<CancelAppResumptionEvent>().Publish(server);
        }

        [RelayCommand]
        public void StartAppResumption()
        {
            ShowResumptionPrompt = false;
            eventAggregator.GetEvent<OpenApplicationsEvent>().Publish(server);
        }

        public bool ShowPluginUpdateBanner
        {
            get { return showPluginUpdateBanner && showTopControls; }
            set { SetProperty(ref showPluginUpdateBanner, value); }
        }

        [RelayCommand]
        public void NavigateToPluginUpdate()
        {
            ShowPluginUpdateBanner = false;
            serverSettingsService.NavigateToPage(server, SettingType.SoftwareUpdate);
        }

        [RelayCommand]
        public void DismissPluginUpdateBanner()
        {
            ShowPluginUpdateBanner = false;
        }

        private bool isPreviewToolTipVisible = false;
        public bool IsPreviewToolTipVisible
        {
            get { return isPreviewToolTipVisible; }
            set
            {
                SetProperty(ref isPreviewToolTipVisible, value);
            }
        }

        [RelayCommand]
        public void ClosePreviewToolTip()
        {
            IsPreviewToolTipVisible = false;
        }

        public NavigationItem? SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // Null and unchanged values are ignored, so picking the current category again
                // does not reload the region.
                if (selectedItem != value && value != null)
                {
                    SetProperty(ref selectedItem, value);

                    OnSelectedItemChanged(value);
                    // Update SelectedIconSource to match
                    UpdateSelectedIconSources();
                }
            }
        }

        private void OnSelectedItemChanged(NavigationItem item)
        {
            if (item.View is not null)
            {
                // The region is reset before each category switch; the view then receives the
                // server and the item's associated data under the keys Server and Data.
                navigationService.ResetRegion(regionName);
                navigationService.RequestNavigate(regionName, item.Title, item.View, new NavigationParameters
                {
                    {"Server", Server },
                    {"Data", item.AssociatedData }
                });
            }
            else
            {
                // A category without a view is only logged at trace level and causes no
                // navigation.
                logger.For().Trace("No region or view specified for {category}", item?.Category ?? "null");
                return;
            }
        }

        private void UpdateSelectedIconSources()
        {
            foreach (var item in new[] { favoriteItem, allEntitlementsItem, folderItem })
            {
                // All three items are updated whether or not they are in Categories: the selected
                // one gets its solid image, the rest their outline image.
                item.SelectedIconSource = item == SelectedItem ? item.ImageSolid : item.Image;
            }
        }

        [RelayCommand]
        public void Settings()
        {
            serverSettingsService.NavigateToPage(Server, SettingType.General);
        }

        [RelayCommand]
        public void Loaded()
        {
            // A null Histories makes the comparison false, so nothing is selected. With zero or
            // one journal, the first category is selected if none is, and navigation runs
            // explicitly because the setter skips unchanged values.
            if (Histories?.ToList()?.Count <= 1)
            {
                OnSelectedItemChanged(SelectedItem ??= Categories.First());
            }

            // IsFolderFeatureEnabled is computed and is announced only here.
            RaisePropertyChanged(nameof(IsFolderFeatureEnabled));
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for every navigation to the view.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Assigns the backing field, so no change notifications go out for Server or its
            // derived properties.
            server = navigationContext.Parameters.GetValue<IServer>("Server");

            preference.Save();

            // The emptied token list is what tells OnNavigatedTo to subscribe again.
            UnsubscribeFromEvents();
        }

        public bool ShowTopControls
        {
            get { return showTopControls; }
        }

        public bool IsDoNotShowPromptChecked
        {
            // Checked means Never, and unchecking always stores Ask. The setter raises no
            // notification; OnNavigatedTo raises it after loading preferences.
            get { return preference.AppReconnectBehavior == ApplicationReconnectBehavior.Never; }
            set
            {
                if (value)
                {
                    preference.AppReconnectBehavior = ApplicationReconnectBehavior.Never;
                }
                else
                {
                    preference.AppReconnectBehavior = ApplicationReconnectBehavior.Ask;
                }
            }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            Server = navigationContext.Parameters.GetValue<IServer>("Server");

            // The list is empty only after OnNavigatedFrom, because the constructor already
            // subscribed, so the first visit gets no duplicate handlers.
            if (eventSubscriptions.Count == 0)
            {
                SubscribeToEvents();
            }

            // Items are appended, so their order follows when each one became available; favorites
            // enabled on a later visit land after all entitlements.
            if (!Categories.Contains(favoriteItem) && FavoriteViewAvailable)
            {
                Categories.Add(favoriteItem);
            }
            else if (Categories.Contains(favoriteItem) && !FavoriteViewAvailable)
            {
                Categories.Remove(favoriteItem);
            }

            // All entitlements is always added, which keeps Categories non-empty for the First
            // call in Loaded.
            if (!Categories.Contains(allEntitlementsItem))
            {
                Categories.Add(allEntitlementsItem);
            }

            if (!Categories.Contains(folderItem) && IsFolderFeatureEnabled)
            {
                Categories.Add(folderItem);
            }
            else if (Categories.Contains(folderItem) && !IsFolderFeatureEnabled)
            {
                Categories.Remove(folderItem);
            }

            // Loaded before IsDoNotShowPromptChecked is announced below, so the checkbox shows the
            // stored behavior.
            preference.Load();

            showTopControls = true;
            RaisePropertyChanged(nameof(ShowTopControls));

            // For a null server or Ws1 mode the prompt keeps its previous value.
            if (server != null && !server.IsWs1Mode)
            {
                ShowResumptionPrompt = server.ShouldShowResumptionPrompt();
            }

            // Raised explicitly because the getter also depends on showTopControls, which changed
            // above without a setter.
            RaisePropertyChanged(nameof(ShowResumptionPrompt));
            RaisePropertyChanged(nameof(IsDoNotShowPromptChecked));

            var histories = Histories?.ToList();

            // An empty journal or a logout picks a default: favorites when it is listed and the
            // server's last used view type is a favorite view, otherwise all entitlements.
            if (loggedOut || histories?.Count == 0)
            {
                if (Categories.Contains(favoriteItem))
                {
                    if (Server?.LastUsedViewType?.IsFavoriteView() == true)
                    {
                        SelectedItem = favoriteItem;
                    }
                    else
                    {
                        SelectedItem = allEntitlementsItem;
                    }
                }
                else
                {
                    SelectedItem = allEntitlementsItem;
                }


                if (loggedOut)
                {
                    loggedOut = false;
                }
            }
        }

        /// <summary>
        /// A null server gives false, because null == false is false; a null HideFavoriteInToolbar
        /// policy counts as not hidden.
        /// </summary>
        private bool FavoriteViewAvailable =>
            Server?.IsAnonymousAuthenticated == false &&
            groupPolicies.HideFavoriteInToolbar != true &&
            Server?.IsWs1Mode == false;

        /// <summary>
        /// Folder support must be explicitly true, so a null server gives false; an unset anonymous
        /// flag or policy does not block it.
        /// </summary>
        public bool IsFolderFeatureEnabled =>
            server?.IsAnonymousAuthenticated != true &&
            server?.IsEntitlementFoldersEnabled == true &&
            groupPolicies.DisableEntitlementFolderFeature != true;

        /// <summary>
        /// Tokens of the live subscriptions; an empty list means unsubscribed.
        /// </summary>
        private readonly List<SubscriptionToken> eventSubscriptions = [];

        [RelayCommand]
        public void RefreshEntitlements()
        {
            Server?.RequestRefreshLaunchItemList(false);
        }

        [RelayCommand]
        public void Disconnect()
        {
            // Disconnect and OAuthSignOut differ only in the flag passed to RequestDisconnect.
            serverService.RequestDisconnect(Server, false);
        }

        [RelayCommand]
        public void OAuthSignOut()
        {
            serverService.RequestDisconnect(Server, true);
        }


        private void SubscribeToEvents()
        {
            // Passing true keeps a strong reference to the handler, so it stays active until
            // UnsubscribeFromEvents disposes its token.
            eventSubscriptions.Add(eventAggregator.GetEvent<FileInstallInfoAllReadyEvent>().Subscribe(_ =>
            {
                pluginInstallationService.UpdatePlugins();
                // The banner shows only when plugins exist and are not all up to date; with no
                // plugins available it stays hidden.
                ShowPluginUpdateBanner = pluginInstallationService.PluginsAvailable && !pluginInstallationService.ArePluginsUpToDate;
            }, ThreadOption.UIThread, true));

            eventSubscriptions.Add(eventAggregator.GetEvent<FileInstallAllDoneEvent>().Subscribe(_ =>
            {
                ShowPluginUpdateBanner = false;
            }, ThreadOption.UIThread, true));

            eventSubscriptions.Add(eventAggregator.GetEvent<ServerLoggedOutEvent>().Subscribe(s =>
            {
                SelectedItem = null;
                loggedOut = true;
            }, ThreadOption.UIThread));

            // Entering a folder hides the top controls and leaving shows them again; both banner
            // getters read this flag, so all three properties are announced.
            var folderEntitlementViewEventToken = eventAggregator.GetEvent<EnterFolderEntitlementsViewEvent>()?.Subscribe(args =>
            {
                showTopControls = !args.Enter;
                RaisePropertyChanged(nameof(ShowTopControls));
                RaisePropertyChanged(nameof(ShowResumptionPrompt));
                RaisePropertyChanged(nameof(ShowPluginUpdateBanner));
            }, ThreadOption.UIThread);

            // GetEvent is null-conditioned, so a missing token is skipped instead of added.
            if (folderEntitlementViewEventToken != null)
            {
                eventSubscriptions.Add(folderEntitlementViewEventToken);
            }
        }

        private void UnsubscribeFromEvents()
        {
            foreach (var subscription in eventSubscriptions)
            {
                subscription.Dispose();
            }
            eventSubscriptions.Clear();
        }
    }
}
