/*
 * Lists a server's desktops and applications in two collections, keeps one selected entry, and
 * exposes server details and toolbar flags for binding. OnNavigatedTo rebuilds both lists from the
 * server's entitlements, restores the selection by entitlement Id, forces focus on it, and
 * subscribes to icon updates for that server; OnNavigatedFrom clears all of this. Subscriptions
 * made in the constructor select an entitlement when asked to browse to it, refresh the plugin
 * update flags as installs progress, and clear the selection on logout. The loggedOut flag decides
 * whether a null selection is accepted.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.SDK;

using Prism.Events;
using Prism.Regions;

namespace Horizon.Client.ViewModels
{
    public partial class ServerEntitlementsAllViewModel : ViewModelBase, INavigationAware
    {
        private readonly IServerService serverService;
        private readonly IClientService clientService;
        private readonly IEventAggregator eventAggregator;
        private readonly IPluginInstallationService pluginInstallationService;
        private readonly IServerSettingsService serverSettingsService;
        private readonly IEntitlementItemService entitlementItemService;
        private readonly IGroupPolicies groupPolicies;
        private readonly IPreference preference;
        private readonly Func<IHorizonEntitlement, IServer, EntitlementViewModel> entitlementResolver;
        /// <summary>
        /// The toolkit generates the public Server property from this field, and it raises a change
        /// notification when the field changes.
        /// </summary>
        [ObservableProperty]
        private IServer server;

        private EntitlementViewModel selectedItem;
        private bool loggedOut;
        private bool selectedItemAutoFocused;

        private SubscriptionToken iconsReadyToken;

        public EntitlementViewModel? SelectedItem
        {
            get => selectedItem;
            set
            {
                // Setting the same instance again is ignored, and null is accepted only after a
                // logout. Because of this, the null written in OnNavigatedFrom keeps the old item
                // unless a logout came first, which lets OnNavigatedTo rematch it.
                if (!ReferenceEquals(selectedItem, value) && (value is not null || loggedOut))
                {
                    SetProperty(ref selectedItem, value!);
                }
            }
        }

        public bool SelectedItemAutoFocused
        {
            get => selectedItemAutoFocused;
            set => SetProperty(ref selectedItemAutoFocused, value);
        }

        public Uri? ServerUri => Server?.Uri;

        public bool IsInEntitlementFolderView => false;

        public HorizonCertificateState ServerTrustState => Server?.ServerTrustState ?? HorizonCertificateState.Unknown;

        public string? SignedInUserName => Server?.SignedInUserName;

        public string? SignedInUPN => Server?.SignedInUPN;

        [RelayCommand]
        public void Launch(IHorizonEntitlement entitlement) => Server.Launch(entitlement);

        [RelayCommand]
        public void LogOff() => serverService.RequestDisconnect(Server, false);

        [RelayCommand]
        private void ToggleFavorite(IEntitlementItem vm) => vm.IsFavorite = !vm.IsFavorite;

        [RelayCommand]
        private void UpdateFavorite() { }

        public bool IsFavoriteModeDisabled => (Server?.IsAnonymousAuthenticated ?? false) || (groupPolicies.HideFavoriteInToolbar ?? false);

        public bool IsHideServerInfo => Server?.IsHideServerInfo ?? false;

        /// <summary>
        /// Both flags read the plugin service live, so bindings see new values only after
        /// RequeryPluginUpdate raises change notifications.
        /// </summary>
        public bool PluginUpdateVisible => (pluginInstallationService.PluginsAvailable && pluginInstallationService.ArePluginsUpToDate);

        public bool PluginUpdateNewVersionVisible => !pluginInstallationService.ArePluginsUpToDate;

        public bool HasDesktops => DesktopItems.Count > 0;
        public bool HasApps => AppItems.Count > 0;
        public bool HasBothDesktopsAndApps => DesktopItems.Count > 0 && AppItems.Count > 0;

        [RelayCommand]
        public void Settings() { }

        public bool SettingVisibility => !(groupPolicies.HideSettingsInToolbar ?? false);

        public ObservableCollection<EntitlementViewModel> DesktopItems { get; } = [];

        public ObservableCollection<EntitlementViewModel> AppItems { get; } = [];

        public void UpdateSelectedItem(string? lastUsedDesktop = null)
        {
            // Takes a copy of both lists with desktops first, so a fallback to the first item
            // picks a desktop whenever one exists.
            var items = new ObservableCollection<EntitlementViewModel>(DesktopItems.Concat(AppItems));

            // Rematch to our selected ID
            if (SelectedItem is not null)
            {
                // Writes the field directly, so null is stored when the old Id no longer exists,
                // even though the setter would reject it. For example, if Id "A" is gone, the
                // selection becomes null and the next step picks another item.
                SetProperty(ref selectedItem, items.FirstOrDefault(item => item.Entitlement.Id == selectedItem.Entitlement.Id)!);
            }

            // Try last-used item
            if (SelectedItem is null)
            {
                // If Id "A" is gone and lastUsedDesktop "B" exists, B is chosen. If neither
                // exists, the first item is chosen, and with both lists empty the result is null.
                var lastItem = items.FirstOrDefault(item => item.Entitlement.Id == lastUsedDesktop) ?? items.FirstOrDefault();
                SelectedItem = lastItem;
            }
        }

        private void RequeryPluginUpdate()
        {
            RaisePropertyChanged(nameof(PluginUpdateNewVersionVisible));
            RaisePropertyChanged(nameof(PluginUpdateVisible));
        }

        /// <summary>
        /// Asks the service to update plugins, then re-raises both visibility flags so the toolbar
        /// reflects the result.
        /// </summary>
        private void InvalidatePluginUpdate()
        {
            pluginInstallationService.UpdatePlugins();
            RequeryPluginUpdate();
        }

        public ServerEntitlementsAllViewModel(IApplicationService applicationService, IServerService serverService, IEventAggregator eventAggregator, IPreference preference, IPluginInstallationService pluginInstallationService, IEntitlementItemService entitlementItemService, IGroupPolicies groupPolicies)
        {
            this.serverService = serverService;
            this.groupPolicies = groupPolicies;
            this.eventAggregator = eventAggregator;
            this.preference = preference;
            this.pluginInstallationService = pluginInstallationService;
            this.entitlementItemService = entitlementItemService;
            this.loggedOut = false;
            // When asked to browse to an entitlement, this shows the client if the main window may
            // be shown. It then looks up the entitlement on the sending server and selects the
            // list item with the same Id. A null argument or an unknown entitlement ends it after
            // the window is shown.
            this.eventAggregator.GetEvent<EntitlementBrowseEvent>().Subscribe(args =>
            {
                // Trigger the UI update
                if (!applicationService.CanShowMainWindow)
                {
                    return;
                }

                applicationService.OnClientShow();

                var entitlement = args?.Server.LookupEntitlement(args.Entitlement);
                if (entitlement == null)
                {
                    return;
                }

                var item = new ObservableCollection<EntitlementViewModel>(DesktopItems.Concat(AppItems)).FirstOrDefault(item => item.Entitlement.Id == entitlement.Id);
                if (item is not null)
                {
                    SelectedItem = item;
                    ForceSelectedItemGetFocus();
                }
            }, ThreadOption.UIThread);
            // With the third argument true, Prism keeps a strong reference to this handler, so it
            // is not dropped while the view model lives.
            this.eventAggregator.GetEvent<FileInstallInfoAllReadyEvent>().Subscribe(_ =>
            {
                RequeryPluginUpdate();
            }, ThreadOption.UIThread, true);
            this.eventAggregator.GetEvent<FileInstallAllDoneEvent>().Subscribe(_ =>
            {
                InvalidatePluginUpdate();
            }, ThreadOption.UIThread, true);
            this.eventAggregator.GetEvent<ServerLoggedOutEvent>().Subscribe(s =>
            {
                // The flag is set before the assignment because the SelectedItem setter only
                // accepts null once loggedOut is true.
                loggedOut = true;
                SelectedItem = null;
            }, ThreadOption.UIThread);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Removes the icon subscription made in OnNavigatedTo, so each visit holds exactly
            // one.
            iconsReadyToken.Dispose();
            DesktopItems.Clear();
            AppItems.Clear();
            Server = null!;
            SelectedItem = null;
            this.selectedItemAutoFocused = false;
            this.loggedOut = false;
        }
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            loggedOut = false;
            // Captured before the lists are rebuilt, because rebuilding replaces every view model
            // instance.
            var currentSelectedItem = this.SelectedItem;
            RequeryPluginUpdate();
            // The parameter key here is "Server", with a capital S.
            Server = navigationContext.Parameters.GetValue<IServer>("Server");
            Server.LastUsedViewType = "AllView";
            DesktopItems.Clear();
            AppItems.Clear();

            // A null server makes this comparison false, so the lists stay empty and no selection
            // is made. Ws1 mode also skips the listing.
            if (Server?.IsWs1Mode == false)
            {
                foreach (var item in Server.GetEntitlements().ToList())
                {
                    // Application sessions are left out of both lists, and every other entitlement
                    // goes to AppItems or DesktopItems by IsApplication.
                    if (item.IsApplicationSession)
                    {
                        continue;
                    }

                    if (item.IsApplication)
                    {
                        AppItems.Add(entitlementItemService.CreateEntitlementView(item, Server));
                    }
                    else
                    {
                        DesktopItems.Add(entitlementItemService.CreateEntitlementView(item, Server));
                    }
                }

                // Restores the earlier selection by writing the field directly, so
                // UpdateSelectedItem can match its Id against the newly created view models.
                this.selectedItem = currentSelectedItem;
                UpdateSelectedItem(Server.LastUsedDesktop);
                ForceSelectedItemGetFocus();
            }

            RaisePropertyChanged(nameof(ServerUri));
            RaisePropertyChanged(nameof(IsHideServerInfo));
            RaisePropertyChanged(nameof(ServerTrustState));
            RaisePropertyChanged(nameof(SignedInUPN));
            RaisePropertyChanged(nameof(SignedInUserName));
            RaisePropertyChanged(nameof(DesktopItems));
            RaisePropertyChanged(nameof(AppItems));
            RaisePropertyChanged(nameof(HasDesktops));
            RaisePropertyChanged(nameof(HasApps));
            RaisePropertyChanged(nameof(HasBothDesktopsAndApps));

            // Icon events are filtered by the current server's Uri, and every listed item
            // refreshes its icon.
            iconsReadyToken = eventAggregator.GetEvent<EntitlementIconsReadyEvent>().Subscribe(s =>
            {
                if (s.Uri == Server?.Uri)
                {
                    // Iterates over a copy, so changes to the bound collections during UpdateIcon
                    // do not break the loop.
                    foreach (var item in new ObservableCollection<EntitlementViewModel>(DesktopItems.Concat(AppItems)))
                    {
                        item.UpdateIcon();
                    }
                }
            }, ThreadOption.UIThread);
        }

        private void ForceSelectedItemGetFocus()
        {
            // Setting false first makes the following true a real change, so a bound view
            // refocuses even if the flag was already true.
            SelectedItemAutoFocused = false;
            SelectedItemAutoFocused = true;
        }
    }
}
