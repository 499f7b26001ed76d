/*
 * Backs the entitlement list for one connected server, with an all/favorite view switch, selection
 * and focus handling, disconnect commands, plugin-update indicators and an app-resumption prompt.
 * On navigation in, it reads the server from the navigation parameters and builds EntitlementItems
 * from that server's entitlements. It then derives DisplayEntitlementItems as either that same
 * collection or a filtered favorites copy, and restores or picks a selection. On navigation out it
 * disposes the icon subscription and empties the lists. Subscriptions made in the constructor
 * handle browse requests, plugin install progress and server logout on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Microsoft.Extensions.Localization;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

namespace Horizon.Client.ViewModels;

internal class EntitlementsViewModel : BindableBase, INavigationAware
{
    private readonly IServerService serverService;
    private readonly IClientService clientService;
    private readonly IEventAggregator eventAggregator;
    private readonly IPluginInstallationService pluginInstallationService;
    private readonly IServerSettingsService serverSettingsService;
    private readonly IEntitlementItemService entitlementItemService;
    private readonly IGroupPolicies groupPolicies;
    private readonly IPreference preference;
    private IServer? server;
    private EntitlementViewModel? selectedItem;
    private DelegateCommand? refreshEntitlementsCommand;
    private DelegateCommand? defaultCommand;
    private DelegateCommand? cancelAppResumptionCommand;
    private DelegateCommand? logOffCommand;
    private DelegateCommand? signOutCommand;

    /// <summary>
    /// Mirrors PluginUpdateNewVersionVisible, which is why RequeryPluginUpdate raises change
    /// notifications for both together.
    /// </summary>
    public bool IsCustomizedOverflowIcon => PluginUpdateNewVersionVisible;

    private DelegateCommand? settingsCommand;
    private DelegateCommand? startAppResumptionCommand;
    private DelegateCommand<EntitlementViewModel>? toggleLaunchItemFavoriteCommand;
    /// <summary>
    /// Holds either the very same instance as EntitlementItems (all view) or a separate filtered
    /// copy (favorite view); OnNavigatedFrom relies on ReferenceEquals to tell the two apart.
    /// </summary>
    private ObservableCollection<EntitlementViewModel> displayEntitlementItems;
    private bool showResumptionPrompt;
    private bool selectedItemAutoFocused;
    /// <summary>
    /// Token for the icons-ready subscription made in OnNavigatedTo, so each navigation's
    /// subscription can be ended in OnNavigatedFrom.
    /// </summary>
    private SubscriptionToken? iconsReadyToken;

    public EntitlementsViewModel(IApplicationService applicationService, IServerService serverService,
        IClientService clientService, IEventAggregator eventAggregator, IPreference preference,
        IGroupPolicies groupPolicies, IPluginInstallationService pluginInstallationService, IServerSettingsService
            serverSettingsService, IEntitlementItemService entitlementItemService)
    {
        this.serverService = serverService;
        this.clientService = clientService;
        this.eventAggregator = eventAggregator;
        this.preference = preference;
        this.groupPolicies = groupPolicies;
        this.pluginInstallationService = pluginInstallationService;
        this.serverSettingsService = serverSettingsService;
        this.entitlementItemService = entitlementItemService;
        EntitlementItems = new ObservableCollection<EntitlementViewModel>();
        DisplayEntitlementItems = EntitlementItems;
        // A browse request shows the client, resolves the entitlement through the event's server,
        // then selects and refocuses the matching displayed item; if the entitlement is filtered
        // out of the current view, the selection is left unchanged.
        this.eventAggregator.GetEvent<EntitlementBrowseEvent>().Subscribe(args =>
        {
            // When the main window cannot be shown, the request is dropped before the client is
            // shown.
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

            var item = DisplayEntitlementItems.FirstOrDefault(item => item.Entitlement.Id == entitlement.Id);
            if (item != null)
            {
                SelectedItem = item;
                ForceSelectedItemGetFocus();
            }
        }, ThreadOption.UIThread);
        // The plugin install subscriptions pass keepSubscriberReferenceAlive true, while the
        // browse and logout subscriptions use the default.
        this.eventAggregator.GetEvent<FileInstallInfoAllReadyEvent>().Subscribe(_ => { RequeryPluginUpdate(); },
            ThreadOption.UIThread, keepSubscriberReferenceAlive: true);
        this.eventAggregator.GetEvent<FileInstallAllDoneEvent>().Subscribe(_ => { InvalidatePluginUpdate(); },
            ThreadOption.UIThread, keepSubscriberReferenceAlive: true);
        // Clearing the selection on logout means the next OnNavigatedTo starts without a
        // remembered item and falls back to the last used desktop or the first item.
        this.eventAggregator.GetEvent<ServerLoggedOutEvent>().Subscribe(_ => { SelectedItem = null; },
            ThreadOption.UIThread);
    }

    public ObservableCollection<EntitlementViewModel> EntitlementItems { get; private set; }

    public bool SelectedItemAutoFocused
    {
        get => selectedItemAutoFocused;
        set => SetProperty(ref selectedItemAutoFocused, value);
    }

    public ObservableCollection<EntitlementViewModel> DisplayEntitlementItems
    {
        get => displayEntitlementItems;
        private set => SetProperty(ref displayEntitlementItems, value);
    }

    public EntitlementViewModel? SelectedItem
    {
        get => selectedItem;
        set => SetProperty(ref selectedItem, value);
    }

    public Uri? ServerUri => server?.Uri;

    public HorizonCertificateState ServerTrustState => server?.ServerTrustState ?? HorizonCertificateState.Unknown;

    public string? SignedInUserName => server?.SignedInUserName;

    public string? SignedInUPN => server?.SignedInUPN;

    public DelegateCommand DefaultCommand => defaultCommand ??= new DelegateCommand(() => SelectedItem?.LaunchCommand.Execute());

    public DelegateCommand LogOffCommand => logOffCommand ??= new DelegateCommand(() =>
    {
        // The second argument is the only difference from SignOutCommand: false here, true there.
        serverService.RequestDisconnect(server, false);
    });

    public DelegateCommand SignOutCommand => signOutCommand ??= new DelegateCommand(() =>
    {
        serverService.RequestDisconnect(server, true);
    });

    public DelegateCommand<EntitlementViewModel> ToggleLaunchItemFavoriteCommand =>
        toggleLaunchItemFavoriteCommand ??= new DelegateCommand<EntitlementViewModel>(ToggleLaunchItemFavorite);

    /// <summary>
    /// Removes an item from the favorites-only list once it is no longer marked favorite, then
    /// reselects. In all view, or for a null or still-favorite item, nothing happens, and because
    /// favorite view uses a copy, EntitlementItems keeps the item.
    /// </summary>
    public void ToggleLaunchItemFavorite(EntitlementViewModel? item)
    {
        if (IsFavoriteView && item?.Entitlement.IsFavorite == false)
        {
            DisplayEntitlementItems.Remove(item);
            UpdateSelectedItem();
        }
    }

    public bool IsFavoriteModeDisabled =>
        server?.IsAnonymousAuthenticated == true || groupPolicies.HideFavoriteInToolbar == true;

    public bool IsHideServerInfo => server?.IsHideServerInfo == true;

    public bool IsFavoriteView
    {
        // Returns false with no server, or when anonymous authentication or policy disables
        // favorites, even if the stored view type says favorite.
        get => server?.LastUsedViewType.IsFavoriteView() == true && !IsFavoriteModeDisabled;

        set
        {
            // Requires a server; the view type is stored on the server by name. The display list
            // is then rebuilt before reselecting, because UpdateSelectedItem searches the new
            // DisplayEntitlementItems.
            server!.LastUsedViewType = value
                ? "FavoriteView"
                : "AllView";
            RaisePropertyChanged();
            UpdateDisplayEntitlementItems();
            UpdateSelectedItem();
            ForceSelectedItemGetFocus();
        }
    }

    /// <summary>
    /// Example: plugins available and up to date gives PluginUpdateVisible true and the new-version
    /// flag false; plugins out of date gives the new-version flag true whatever the availability.
    /// </summary>
    public bool PluginUpdateVisible => pluginInstallationService.PluginsAvailable && pluginInstallationService.ArePluginsUpToDate;

    public bool PluginUpdateNewVersionVisible => !pluginInstallationService.ArePluginsUpToDate;

    public DelegateCommand RefreshEntitlementsCommand =>
        refreshEntitlementsCommand ??=
            new DelegateCommand(() => server?.RequestRefreshLaunchItemList(false));

    public DelegateCommand SettingsCommand => settingsCommand ??= new DelegateCommand(ShowSettings);

    private void ShowSettings()
    {
        // Prefers the selected item's own settings, then the first item's, and only with an empty
        // list opens the server-level applications page, which assumes navigation set a server.
        var item = SelectedItem ?? EntitlementItems?.FirstOrDefault();
        if (item != null)
        {
            item.SettingsCommand.Execute();
            return;
        }

        serverSettingsService.NavigateToPage(server!, SettingType.Applications);
    }

    public bool IsDoNotShowPromptChecked
    {
        // Only Never reads as checked; unchecking writes Ask, not whatever behavior was set
        // before.
        get => preference.AppReconnectBehavior == ApplicationReconnectBehavior.Never;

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

    public bool ShowResumptionPrompt
    {
        get => showResumptionPrompt;
        set => SetProperty(ref showResumptionPrompt, value);
    }

    public bool SettingVisibility =>
        groupPolicies.HideSettingsInToolbar != true;

    public DelegateCommand CancelAppResumptionCommand =>
        cancelAppResumptionCommand ??= new DelegateCommand(CancelAppResumption);

    private void CancelAppResumption()
    {
        // Both resumption commands hide the prompt before publishing their event with the current
        // server.
        ShowResumptionPrompt = false;
        eventAggregator.GetEvent<CancelAppResumptionEvent>().Publish(server);
    }

    public DelegateCommand StartAppResumptionCommand =>
        startAppResumptionCommand ??= new DelegateCommand(StartAppResumption);

    private void StartAppResumption()
    {
        ShowResumptionPrompt = false;
        eventAggregator.GetEvent<OpenApplicationsEvent>().Publish(server);
    }

    /// <summary>
    /// Works in two stages. The current selection is first re-found by Id in the display list and
    /// becomes null if absent. Then it falls back to the item with Id lastUsedDesktop, then to the
    /// first item. Example: selection B, display [A, C], lastUsedDesktop C gives C.
    /// </summary>
    public void UpdateSelectedItem(string? lastUsedDesktop = null)
    {
        if (SelectedItem != null)
        {
            SelectedItem = DisplayEntitlementItems.FirstOrDefault(item =>
                item.Entitlement.Id == selectedItem?.Entitlement.Id);
        }

        if (SelectedItem == null)
        {
            var item = DisplayEntitlementItems.FirstOrDefault(item =>
                           item.Entitlement.Id == lastUsedDesktop) ??
                       DisplayEntitlementItems.FirstOrDefault();
            SelectedItem = item;
        }
    }

    private void RequeryPluginUpdate()
    {
        RaisePropertyChanged(nameof(PluginUpdateNewVersionVisible));
        RaisePropertyChanged(nameof(PluginUpdateVisible));
        RaisePropertyChanged(nameof(IsCustomizedOverflowIcon));
    }
    private void InvalidatePluginUpdate()
    {
        // The plugin state is refreshed before the visibility properties are re-raised, so
        // bindings read the updated values.
        pluginInstallationService.UpdatePlugins();
        RequeryPluginUpdate();
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // Requires OnNavigatedTo to have run first, since the token is dereferenced with the
        // null-forgiving operator.
        iconsReadyToken!.Dispose();

        EntitlementItems.Clear();
        // In all view the display list is the same instance and is already empty; in favorite view
        // its copy must be cleared separately.
        if (!ReferenceEquals(DisplayEntitlementItems, EntitlementItems))
        {
            DisplayEntitlementItems?.Clear();
        }

        SelectedItem = null;
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Captured before the lists are rebuilt so UpdateSelectedItem can re-find it by Id among
        // the newly created item view models.
        var oldSelectedItem = SelectedItem;

        RequeryPluginUpdate();

        EntitlementItems.Clear();

        // With no server parameter the lists stay empty and only the header properties are raised,
        // reading as null or Unknown.
        server = navigationContext.Parameters.GetValue<IServer>("server");

        preference.Load();

        // WS1-mode servers get no entitlement list, selection or resumption prompt here.
        if (server != null && !server.IsWs1Mode)
        {
            foreach (var entitlement in server.GetEntitlements())
            {
                // App session items are not shown in this list.
                if (entitlement.IsApplicationSession)
                    continue;

                EntitlementItems.Add(entitlementItemService.CreateEntitlementView(entitlement, server));
            }

            RaisePropertyChanged(nameof(IsFavoriteView));
            RaisePropertyChanged(nameof(IsFavoriteModeDisabled));
            UpdateDisplayEntitlementItems();

            // Set through the field, bypassing SetProperty, so no notification is raised for the
            // stale instance before UpdateSelectedItem swaps in the matching new one.
            selectedItem = oldSelectedItem;
            UpdateSelectedItem(server.LastUsedDesktop);

            ForceSelectedItemGetFocus();
            ShowResumptionPrompt = server.ShouldShowResumptionPrompt();
        }

        RaisePropertyChanged(nameof(ServerUri));
        RaisePropertyChanged(nameof(IsHideServerInfo));
        RaisePropertyChanged(nameof(ServerTrustState));
        RaisePropertyChanged(nameof(SignedInUPN));
        RaisePropertyChanged(nameof(SignedInUserName));
        RaisePropertyChanged(nameof(IsDoNotShowPromptChecked));

        // A new subscription is made on each navigation; icons refresh only when the event's Uri
        // equals the current server's Uri.
        iconsReadyToken = eventAggregator.GetEvent<EntitlementIconsReadyEvent>().Subscribe((s) =>
        {
            if (s.Uri == server!.Uri)
            {
                foreach (var item in EntitlementItems)
                {
                    item.UpdateIcon();
                }
            }
        }, ThreadOption.UIThread);
    }

    /// <summary>
    /// In favorite view, builds a new collection of favorite items ordered by their position in the
    /// server's favorite list. Example: favorite list [C, A] with favorite items A and C displays
    /// C, A. In all view it reuses EntitlementItems itself.
    /// </summary>
    private void UpdateDisplayEntitlementItems()
    {
        var favoriteList = server?.GetFavoriteList();
        DisplayEntitlementItems = IsFavoriteView
            ? new ObservableCollection<EntitlementViewModel>(EntitlementItems
                .Where((item) => item.Entitlement.IsFavorite)
                .OrderBy(item => favoriteList!.IndexOf(item.Entitlement.Id)))
            : EntitlementItems;
    }

    private void ForceSelectedItemGetFocus()
    {
        // Setting false first makes SetProperty raise a change for true even when the value was
        // already true, so the view refocuses every time.
        SelectedItemAutoFocused = false;
        SelectedItemAutoFocused = true;
    }
}
