/*
 * A view model for a page that lists one server's desktops and applications ("entitlements"),
 * built on Prism navigation and events. Each time the page is navigated to, OnNavigatedTo reads
 * the "server" parameter and rebuilds EntitlementItems from it. It then derives
 * DisplayEntitlementItems, which is either that same list or a favorites-only, reordered copy, and
 * restores the selection and keyboard focus. Selection and favorite toggling work against
 * DisplayEntitlementItems, so it must be refreshed before UpdateSelectedItem runs. Subscriptions
 * made in the constructor re-raise bound properties. A per-navigation icon subscription lives
 * until OnNavigatedFrom. FavoriteDropHandler writes the favorite order back to the server after a
 * drag-and-drop reorder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModernWpf.Controls;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.UI.Contracts;

namespace EvteTo.Horizon.Client.UI.ViewModels
{
    /// <summary>
    /// Implements INavigationAware so the region calls OnNavigatedTo and OnNavigatedFrom as the
    /// page is shown and left.
    /// </summary>
    internal class EntitlementsViewModel : BindableBase, INavigationAware
    {
        private readonly IServerService serverService;

        private readonly IClientService clientService;

        private readonly IEventAggregator eventAggregator;

        private readonly IFileInstallationService fileInstallationService;

        private readonly IServerSettingsViewService serverSettingsViewService;

        private readonly IProcessManagerViewService processManagerViewService;

        private readonly IEntitlementItemService entitlementItemService;

        private readonly IAutoUpdateService autoUpdateService;

        private readonly IGroupPolicies groupPolicies;

        private readonly IPreference preference;

        /// <summary>
        /// Assigned from the navigation parameters in OnNavigatedTo; most getters use
        /// null-conditional access, so before navigation they return defaults.
        /// </summary>
        private IServer server;

        private IEntitlementView selectedItem;

        private DelegateCommand refreshEntitlementsCommand;

        private DelegateCommand processManagerCommand;

        private DelegateCommand defaultCommand;

        private DelegateCommand cancelAppResumptionCommand;

        private DelegateCommand fileInstallationCommand;

        private DelegateCommand logOffCommand;

        private DelegateCommand<AppBarButton> signOutCommand;

        private DelegateCommand settingsCommand;

        private DelegateCommand startAppResumptionCommand;

        private DelegateCommand<IEntitlementView> toggleLaunchItemFavoriteCommand;

        private FavoriteDropHandler favoriteDropHandler;

        private Controls.Extensions.AttachableBehavior<System.Windows.Controls.ListView> entitlementsListView;

        /// <summary>
        /// Created lazily; the browse-event handler reads the attached ListView from it through
        /// GetAssociatedObject in order to call ScrollIntoView.
        /// </summary>
        public Controls.Extensions.IAttachableBehavior EntitlementsListView => entitlementsListView ??= new Controls.Extensions.AttachableBehavior<System.Windows.Controls.ListView>();

        /// <summary>
        /// The product build is normalized before comparison, so a build string such as 1.2(34)
        /// becomes 1.2-34. When NewVersion is null, the first test yields null != 0, which is true,
        /// but the second yields null &gt; 0, which is false, so the result is false. A version
        /// equal to the skipped one is also excluded.
        /// </summary>
        public bool ClientHasNewVersion => autoUpdateService.NewVersion?.CompareTo(preference.SkippedVersion) != 0 && autoUpdateService.NewVersion?.CompareTo(clientService.ProductBuild.Replace("(", "-").Replace(")", "")) > 0;

        public bool IsCustomizedOverflowIcon => ClientHasNewVersion || PluginUpdateNewVersionVisible;

        /// <summary>
        /// A null AutoUpdateAllowed counts as allowed here; only an explicit false hides it.
        /// </summary>
        public bool AutoUpdateVisiable => groupPolicies.AutoUpdateAllowed != false && ClientHasNewVersion != true;

        public IApplicationCommands AppCommands { get; private set; }

        public System.Collections.ObjectModel.ObservableCollection<IEntitlementView> EntitlementItems { get; private set; }

        private bool selectedItemAutoFocused = false;

        public bool SelectedItemAutoFocused
        {
            get => selectedItemAutoFocused; set => SetProperty(ref selectedItemAutoFocused, value);
        }

        /// <summary>
        /// After each drop, the callback stores the entitlement Ids in the current
        /// DisplayEntitlementItems order as the server's favorite list;
        /// UpdateDisplayEntitlementItems later sorts by this list.
        /// </summary>
        public FavoriteDropHandler FavoriteDropHandler => favoriteDropHandler ??= new FavoriteDropHandler(() =>
        {
            server.SetFavoriteList(DisplayEntitlementItems.Select(item => item.Entitlement.Id).ToList());
        });

        private System.Collections.ObjectModel.ObservableCollection<IEntitlementView> displayEntitlementItems;

        public System.Collections.ObjectModel.ObservableCollection<IEntitlementView> DisplayEntitlementItems
        {
            get => displayEntitlementItems; private set => SetProperty(ref displayEntitlementItems, value);
        }

        public IEntitlementView SelectedItem
        {
            get => selectedItem; set => SetProperty(ref selectedItem, value);
        }

        public Uri ServerUri => server?.Uri;

        /// <summary>
        /// Reports Trusted without consulting the server when there is no server, no preference, or
        /// verification is set to NoVerify.
        /// </summary>
        public CertificateState ServerTrustState => server?.Preference != null && server.Preference.CertificateVerification != CertificateVerifyMode.NoVerify
                    ? server.ServerTrustState
                    : CertificateState.Trusted;

        public string SignedInUserName => server?.SignedInUserName;

        public string SignedInUPN => server?.SignedInUPN;

        /// <summary>
        /// Launches only when an item is selected and its launch command can run; a null selection
        /// makes the condition false.
        /// </summary>
        public DelegateCommand DefaultCommand => defaultCommand ??= new DelegateCommand(() =>
        {
            if (SelectedItem?.LaunchCommand.CanExecute() ?? false)
            {
                SelectedItem.LaunchCommand.Execute();
            }
        });

        /// <summary>
        /// LogOff and SignOut differ only in the flag passed to RequestDisconnect.
        /// </summary>
        public DelegateCommand LogOffCommand => logOffCommand ??= new DelegateCommand(() =>
        {
            serverService.RequestDisconnect(server, false);
        });

        public DelegateCommand<AppBarButton> SignOutCommand => signOutCommand ??= new DelegateCommand<AppBarButton>((AppBarButton appBarButton) =>
        {
            // The flyout is closed before the disconnect request; a null button skips this step.
            appBarButton?.Flyout.Hide();
            serverService.RequestDisconnect(server, true);
        });

        public DelegateCommand<IEntitlementView> ToggleLaunchItemFavoriteCommand => toggleLaunchItemFavoriteCommand ??= new DelegateCommand<IEntitlementView>(ToggleLaunchItemFavorite);

        /// <summary>
        /// Only the favorites view needs pruning. In the all view every item stays listed whatever
        /// its favorite state, so nothing changes there.
        /// </summary>
        public void ToggleLaunchItemFavorite(IEntitlementView item)
        {
            if (IsFavoriteView && item != null && item.Entitlement.IsFavorite == false)
            {
                DisplayEntitlementItems.Remove(item);
                // The removed item may have been the selection, so a new one is resolved from the
                // remaining display list.
                UpdateSelectedItem();
            }
        }

        public bool IsFavoriteModeDisabled => server?.IsAnonymousAuthenticated == true || groupPolicies.HideFavoriteInToolbar == true;

        public bool IsHideServerInfo => server?.IsHideServerInfo ?? false;

        public bool IsFavoriteView
        {
            // True only when the server's last used view type is a favorite view and favorite mode
            // is not disabled; with no server it is false.
            get => server?.LastUsedViewType.IsFavoriteView() == true && !IsFavoriteModeDisabled; set
            {
                // The setter persists the choice on the server, rebuilds the display list, then
                // re-resolves the selection in that list and refocuses it, in that order.
                server.LastUsedViewType = value ? "FavoriteView" : "AllView";
                RaisePropertyChanged();
                UpdateDisplayEntitlementItems();
                UpdateSelectedItem();
                ForceSelectedItemGetFocus();
            }
        }

        public bool PluginUpdateVisible => fileInstallationService.PluginsAvailable && fileInstallationService.AreFilesUpToDate;

        public bool PluginUpdateNewVersionVisible => !fileInstallationService.AreFilesUpToDate;

        public DelegateCommand RefreshEntitlementsCommand => refreshEntitlementsCommand ??= new DelegateCommand(() =>
        {
            server?.RequestRefreshLaunchItemList(false);
        });

        public bool IsProcessManagerEnabled => groupPolicies.DisableProcessManager != true;

        /// <summary>
        /// Checked in order: group policy, then server support, then any of the unattended or
        /// special deployment modes; the first failing check returns false.
        /// </summary>
        public bool IsProcessManagerAvailable
        {
            get
            {
                if (!IsProcessManagerEnabled)
                {
                    return false;
                }

                if (server?.IsProcessManagerSupported != true)
                {
                    return false;
                }

                if (server?.ParametricPreference?.Unattended == true ||
                    server?.IsTitanMode == true ||
                    server?.IsOnRampMode == true ||
                    server?.IsExternalDeploymentMode == true)
                {
                    return false;
                }

                return true;
            }
        }

        public DelegateCommand ProcessManagerCommand => processManagerCommand ??= new DelegateCommand(() =>
        {
            // Re-checked at execution time, because the command has no CanExecute condition.
            if (server != null && IsProcessManagerAvailable)
            {
                processManagerViewService.ShowDialog(server);
            }
        });

        public DelegateCommand SettingsCommand => settingsCommand ??= new DelegateCommand(ShowSettings);

        private void ShowSettings()
        {
            // Opens the settings of the selected item, or of the first loaded item if nothing is
            // selected. Only an empty list falls back to the server's general preference page.
            var item = SelectedItem ?? EntitlementItems?.FirstOrDefault();
            if (item != null)
            {
                item.SettingsCommand.Execute();
            }
            else
            {
                serverSettingsViewService.NavigateToPage(server, SettingType.General_PreferenceSettings, null);
            }
        }

        public bool IsDoNotShowPromptChecked
        {
            // Maps the checkbox to the reconnect behavior: checked means ManualSelect, unchecked
            // means AutoConnect.
            get => preference.AppReconnectBehavior == ApplicationReconnectBehavior.ManualSelect;

            set
            {
                preference.AppReconnectBehavior = value
                    ? ApplicationReconnectBehavior.ManualSelect
                    : ApplicationReconnectBehavior.AutoConnect;
            }
        }

        private bool isShowResumptionPrompt;

        public bool IsShowResumptionPrompt
        {
            get => isShowResumptionPrompt; set => SetProperty(ref isShowResumptionPrompt, value);
        }

        public bool SettingVisibility => groupPolicies.HideSettingsInToolbar != true;

        public DelegateCommand FileInstallationCommand => fileInstallationCommand ??= new DelegateCommand(() =>
        {
            fileInstallationService.ShowDialog();
        });

        public DelegateCommand CancelAppResumptionCommand => cancelAppResumptionCommand ??= new DelegateCommand(CancelAppResumption);

        private void CancelAppResumption()
        {
            // Both resumption commands hide the prompt before publishing, each with the current
            // server as payload.
            IsShowResumptionPrompt = false;
            eventAggregator.GetEvent<Events.CancelAppResumptionEvent>().Publish(server);
        }

        public DelegateCommand StartAppResumptionCommand => startAppResumptionCommand ??= new DelegateCommand(StartAppResumption);

        private void StartAppResumption()
        {
            IsShowResumptionPrompt = false;
            eventAggregator.GetEvent<Events.OpenApplicationsEvent>().Publish(server);
        }

        /// <summary>
        /// First re-resolves the current selection by Id in the current display list, because the
        /// item objects may have been rebuilt. The selection becomes null if the Id is no longer
        /// shown. It then falls back to the lastUsedDesktop Id, then to the first item. Example:
        /// selected Id A, display list [B, C], lastUsedDesktop null gives B; an empty list gives
        /// null.
        /// </summary>
        public void UpdateSelectedItem(string lastUsedDesktop = null)
        {
            if (SelectedItem != null)
            {
                SelectedItem = DisplayEntitlementItems.FirstOrDefault((item) => item.Entitlement.Id == selectedItem.Entitlement.Id);
            }

            if (SelectedItem == null)
            {
                IEntitlementView item = DisplayEntitlementItems.FirstOrDefault((item) => item.Entitlement.Id == lastUsedDesktop) ?? DisplayEntitlementItems.FirstOrDefault();
                SelectedItem = item;
            }
        }

        private void RequeryPluginUpdate()
        {
            RaisePropertyChanged(nameof(PluginUpdateNewVersionVisible));
            RaisePropertyChanged(nameof(PluginUpdateVisible));
            RaisePropertyChanged(nameof(IsCustomizedOverflowIcon));
        }

        /// <summary>
        /// Asks the service to update its file state before re-raising the visibility properties
        /// that depend on it.
        /// </summary>
        private void InvalidatePluginUpdate()
        {
            fileInstallationService.UpdateFiles();
            RequeryPluginUpdate();
        }

        /// <summary>
        /// Every subscription is delivered on the UI thread. The two file-install subscriptions
        /// pass keepSubscriberReferenceAlive as true, so Prism holds them strongly rather than
        /// weakly.
        /// </summary>
        public EntitlementsViewModel(IApplicationService applicationService, IServerService serverService, IClientService clientService, IEventAggregator eventAggregator, IApplicationCommands applicationCommands, IPreference preference, IGroupPolicies groupPolicies, IAutoUpdateService autoUpdateService, IFileInstallationService fileInstallationService, IServerSettingsViewService serverSettingsViewService, IProcessManagerViewService processManagerViewService, IEntitlementItemService entitlementItemService)
        {
            this.serverService = serverService;
            this.clientService = clientService;
            this.eventAggregator = eventAggregator;
            this.preference = preference;
            this.groupPolicies = groupPolicies;
            this.autoUpdateService = autoUpdateService;
            this.fileInstallationService = fileInstallationService;
            this.serverSettingsViewService = serverSettingsViewService;
            this.processManagerViewService = processManagerViewService;
            this.entitlementItemService = entitlementItemService;

            AppCommands = applicationCommands;
            EntitlementItems = new System.Collections.ObjectModel.ObservableCollection<IEntitlementView>();
            // Starts out as the same collection instance, so the all view reflects changes to
            // EntitlementItems directly.
            DisplayEntitlementItems = EntitlementItems;

            this.eventAggregator.GetEvent<Events.EntitlementBrowseEvent>().Subscribe((Events.EntitlementBrowseEventArgs args) =>
            {
                // Does nothing at all, not even showing the client, when the main window cannot be
                // shown.
                if (!applicationService.CanShowMainWindow)
                {
                    return;
                }

                applicationService.OnClientShow();
                // A null args or an entitlement the server cannot look up ends the handler after
                // the client has been shown.
                IEntitlement entitlement = args?.Server.LookupEntitlement(args.Entitlement);
                if (entitlement == null)
                {
                    return;
                }

                // Searches only the displayed list, so an entitlement hidden by the favorites view
                // is not selected.
                IEntitlementView entitlementView = DisplayEntitlementItems.FirstOrDefault((item) => item.Entitlement.Id == entitlement.Id);
                if (entitlementView != null)
                {
                    SelectedItem = entitlementView;
                    ForceSelectedItemGetFocus();
                    EntitlementsListView.GetAssociatedObject<System.Windows.Controls.ListView>().ScrollIntoView(SelectedItem);
                }
            }, ThreadOption.UIThread);

            this.eventAggregator.GetEvent<Events.NewVersionAvailableEvent>().Subscribe((INewVersionInfo version) =>
            {
                // The new-version and skip events both re-raise the same three properties derived
                // from the update state.
                RaisePropertyChanged(nameof(ClientHasNewVersion));
                RaisePropertyChanged(nameof(AutoUpdateVisiable));
                RaisePropertyChanged(nameof(IsCustomizedOverflowIcon));
            }, ThreadOption.UIThread);

            this.eventAggregator.GetEvent<Events.NewVersionSkipEvent>().Subscribe(() =>
            {
                RaisePropertyChanged(nameof(ClientHasNewVersion));
                RaisePropertyChanged(nameof(AutoUpdateVisiable));
                RaisePropertyChanged(nameof(IsCustomizedOverflowIcon));
            }, ThreadOption.UIThread);

            this.eventAggregator.GetEvent<Events.FileInstallInfoAllReadyEvent>().Subscribe((Events.FileInstallInfoAllReadyEventArgs eventArg) =>
            {
                // Initializes the file state first, so the re-raised properties read the
                // initialized values.
                this.fileInstallationService.InitFiles();
                this.RequeryPluginUpdate();
            }, ThreadOption.UIThread, true);

            this.eventAggregator.GetEvent<Events.FileInstallAllDoneEvent>().Subscribe((Events.FileInstallAllDoneEventArgs eventArg) =>
            {
                this.InvalidatePluginUpdate();
            }, ThreadOption.UIThread, true);


            this.eventAggregator.GetEvent<Events.ServerLoggedOutEvent>().Subscribe((IServer s) =>
            {
                // Clearing the selection keeps the next navigation from restoring an item of the
                // logged-out session.
                SelectedItem = null;
            }, ThreadOption.UIThread);
        }

        /// <summary>
        /// Set on each OnNavigatedTo and disposed in OnNavigatedFrom, so the icon subscription
        /// lasts only while the page is shown.
        /// </summary>
        private SubscriptionToken iconsReadyToken;

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            iconsReadyToken.Dispose();
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Captured before the list is cleared and rebuilt, so that its Id can be looked up
            // among the new views.
            IEntitlementView selected = SelectedItem;
            RequeryPluginUpdate();

            EntitlementItems.Clear();
            server = navigationContext.Parameters.GetValue<IServer>("server");
            preference.Load();
            // In Ws1 mode, or without a server, no entitlements are loaded. The else branch still
            // refreshes the view state, which leaves an empty display list and a null selection.
            if (server != null && !server.IsWs1Mode)
            {
                foreach (IEntitlement entitlement in server.GetEntitlements())
                {
                    // Show desktop and normal applications only, don't show the session.
                    if (!entitlement.IsApplicationSession)
                    {
                        EntitlementItems.Add(entitlementItemService.CreateEntitlementView(entitlement, server));
                    }
                }
                // IsFavoriteView is re-raised before the display list is rebuilt, because the
                // rebuild depends on the new server's view type.
                RaisePropertyChanged(nameof(IsFavoriteView));
                RaisePropertyChanged(nameof(IsFavoriteModeDisabled));
                UpdateDisplayEntitlementItems();

                // Written to the backing field, so no change notification fires before
                // UpdateSelectedItem resolves it against the new list.
                selectedItem = selected;
                UpdateSelectedItem(server.LastUsedDesktop);
                ForceSelectedItemGetFocus();
                // Computed by the server for the newly shown page; the resumption commands clear
                // it again.
                IsShowResumptionPrompt = server.ShouldShowResumptionPrompt();
            }
            else
            {
                RaisePropertyChanged(nameof(IsFavoriteView));
                RaisePropertyChanged(nameof(IsFavoriteModeDisabled));
                UpdateDisplayEntitlementItems();
                UpdateSelectedItem();
            }

            RaisePropertyChanged(nameof(ServerUri));
            RaisePropertyChanged(nameof(IsHideServerInfo));
            RaisePropertyChanged(nameof(ServerTrustState));
            RaisePropertyChanged(nameof(SignedInUPN));
            RaisePropertyChanged(nameof(SignedInUserName));
            RaisePropertyChanged(nameof(IsDoNotShowPromptChecked));
            RaisePropertyChanged(nameof(IsProcessManagerEnabled));
            RaisePropertyChanged(nameof(IsProcessManagerAvailable));

            iconsReadyToken = eventAggregator.GetEvent<Events.EntitlementIconsReadyEvent>().Subscribe((IServer s) =>
            {
                // Icon updates for other servers are ignored. All loaded items are refreshed,
                // which also covers the favorites view, since it holds the same view objects.
                if (s.Uri == server.Uri)
                {
                    foreach (IEntitlementView item in EntitlementItems)
                    {
                        item.UpdateIcon();
                    }
                }
            }, ThreadOption.UIThread);
        }

        private void UpdateDisplayEntitlementItems()
        {
            // Null when there is no server, but then IsFavoriteView is false and the list is not
            // used.
            IList<string> favoriteList = server?.GetFavoriteList();

            // The favorites view is a new collection, ordered by each Id's position in the
            // server's favorite list. Ids missing from that list get -1 and sort first, keeping
            // their relative order because OrderBy is stable. Example: favorite list [C, A] with
            // favorites A, B, C gives B, C, A. Removing items from this copy leaves
            // EntitlementItems untouched.
            DisplayEntitlementItems = IsFavoriteView
                ? new(EntitlementItems.Where(item => item.Entitlement.IsFavorite).OrderBy(item => favoriteList.IndexOf(item.Entitlement.Id)))
                : EntitlementItems;
        }

        private void ForceSelectedItemGetFocus()
        {
            // SetProperty raises a change only when the value differs, so going through false
            // guarantees a true notification every time, even when the property was already true.
            SelectedItemAutoFocused = false;
            SelectedItemAutoFocused = true;
        }
    }

    /// <summary>
    /// Extends the GongSolutions drag-and-drop default handler so that a callback runs after each
    /// drop.
    /// </summary>
    internal class FavoriteDropHandler : GongSolutions.Wpf.DragDrop.DefaultDropHandler
    {
        private Action onEndDrop;

        public FavoriteDropHandler(Action onEndDrop)
        {
            this.onEndDrop = onEndDrop;
        }

        public override void Drop(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
        {
            // The base drop runs first, so the callback sees the collection in its new order.
            base.Drop(dropInfo);
            onEndDrop?.Invoke();
        }
    }
}
