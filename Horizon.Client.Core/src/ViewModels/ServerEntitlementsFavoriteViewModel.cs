/*
 * Backs a favorites view for one server. On navigation it takes the server from the navigation
 * parameters, lists that server's favorite entitlements in the order of its saved favorite list,
 * and lists its favorite folders sorted by name. Folder updates published through the event
 * aggregator rebuild the folder list, but only while the view is active. Navigating away clears
 * both lists and releases the server. The computed Has... properties are raised again after each
 * rebuild because they depend on the collection counts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.UI;
using Horizon.Client.SDK;
using Prism.Common;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using IDialogService = Horizon.Client.UI.IDialogService;

namespace Horizon.Client.ViewModels;

public partial class ServerEntitlementsFavoriteViewModel : ViewModelBase, INavigationAware
{
    private readonly IEntitlementItemService entitlementItemService;
    private readonly IEventAggregator eventAggregator;
    private readonly IDialogService dialogService;
    private readonly INavigationService navigationService;
    private readonly IWindowManager windowManager;
    private readonly IViewsService viewsService;
    private readonly IGroupPolicies groupPolicies;
    /// <summary>
    /// True from the end of OnNavigatedTo until OnNavigatedFrom; folder events are ignored outside
    /// that window.
    /// </summary>
    private bool activated;

    [ObservableProperty]
    private IServer server;

    /// <summary>
    /// Only one naming dialog token is kept; opening a new dialog disposes the previous token
    /// first.
    /// </summary>
    private DialogCloseToken? contentDialogCloseToken;
    private readonly IEntitlementFolderItemService entitlementFolderItemService;

    [ObservableProperty]
    private EntitlementViewModel selectedItem;

    [ObservableProperty]
    private EntitlementFolderViewModel selectedEntitlementFolderItem;

    public bool IsFolderFeatureEnabled
    {
        get
        {
            // A null server gives false, because null compared with true is false; the group
            // policy can turn the feature off even when the server enables it.
            return server?.IsAnonymousAuthenticated != true && server?.IsEntitlementFoldersEnabled == true && groupPolicies.DisableEntitlementFolderFeature.GetValueOrDefault() != true;
        }
    }

    public bool IsFavoriteMenuItemVisible
    {
        // A null server counts as not anonymous, so this returns true.
        get { return Server?.IsAnonymousAuthenticated != true; }
    }

    public ObservableCollection<EntitlementFolderViewModel> EntitlementFolderItems { get; } = new();

    public ObservableCollection<EntitlementViewModel> EntitlementItems { get; } = new();

    public bool HasEntitlementFolderFavoriteItems
    {
        get { return IsFolderFeatureEnabled && EntitlementFolderItems.Count > 0; }
    }

    public bool HasNoFavoriteItem
    {
        // With folders turned off, any folder items are ignored and only the entitlement count
        // decides.
        get { return IsFolderFeatureEnabled ? EntitlementItems.Count == 0 && EntitlementFolderItems.Count == 0 : EntitlementItems.Count == 0; }
    }

    public bool HasBothTypesFavoriteItems
    {
        get { return IsFolderFeatureEnabled && EntitlementItems.Count > 0 && EntitlementFolderItems.Count > 0; }
    }

    public Action FavoriteReorderAction
    {
        // Gives the view a delegate that saves the current EntitlementItems order as the server's
        // favorite list.
        get { return OnFavoriteReordered; }
    }

    public bool IsInEntitlementFolderView =>  false;

    public ServerEntitlementsFavoriteViewModel(
        IGroupPolicies groupPolicies,
        IWindowManager windowManager,
        IViewsService viewsService,
        IEventAggregator eventAggregator,
        IDialogService dialogService,
        IEntitlementFolderItemService entitlementFolderItemService,
        IEntitlementItemService entitlementItemService)
    {
        this.groupPolicies = groupPolicies;
        this.windowManager = windowManager;
        this.viewsService = viewsService;
        this.eventAggregator = eventAggregator;
        this.dialogService = dialogService;
        this.entitlementFolderItemService = entitlementFolderItemService;
        this.entitlementItemService = entitlementItemService;
        // Handlers run on the UI thread because they change bound collections; done actions other
        // than these four are ignored.
        this.eventAggregator.GetEvent<EntitlementFolderUpdateEvent>()
            ?.Subscribe(args =>
                {
                    switch (args.DoneActionType)
                    {
                        case EntitlementFolderDoneActions.AddFolderDone:
                        case EntitlementFolderDoneActions.DeleteFolderDone:
                        case EntitlementFolderDoneActions.SetFavoriteDone:
                        case EntitlementFolderDoneActions.EditFolderEntitlementsDone:
                            OnEntitlementFolderEventHandler();
                            break;
                    }
                }, ThreadOption.UIThread);
    }

    private void OnEntitlementFolderEventHandler()
    {
        // While inactive, Server is null and the lists are cleared, so a rebuild is skipped.
        if (activated)
        {
            UpdateEntitlementFolders();
            RaisePropertyChanged(nameof(HasNoFavoriteItem));
            RaisePropertyChanged(nameof(IsFolderFeatureEnabled));
            RaisePropertyChanged(nameof(HasBothTypesFavoriteItems));
            RaisePropertyChanged(nameof(HasEntitlementFolderFavoriteItems));
        }
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Returning true lets navigation reuse this instance for every request.
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        activated = false;
        EntitlementItems.Clear();
        EntitlementFolderItems.Clear();
        Server = null;
        SelectedItem = null;
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Update and the last line both dereference Server, so navigation must pass a "Server"
        // parameter.
        Server = navigationContext.Parameters.GetValue<IServer>("Server");
        Update();
        // Set after the entitlement list is built, so folder events are handled from here on.
        activated = true;
        UpdateEntitlementFolders();
        RaisePropertyChanged(nameof(HasNoFavoriteItem));
        RaisePropertyChanged(nameof(IsFolderFeatureEnabled));
        RaisePropertyChanged(nameof(HasBothTypesFavoriteItems));
        RaisePropertyChanged(nameof(HasEntitlementFolderFavoriteItems));
        Server.LastUsedViewType = "FavoriteView";
    }

    private void OnFavoriteReordered()
    {
        // Saves Ids in the order they are shown; items displayed as A, C, B are stored as [A, C,
        // B].
        Server.SetFavoriteList(EntitlementItems.Select(item => item.Entitlement.Id).ToList());
    }

    private void Update()
    {
        // The previous selection is restored after the rebuild, so UpdateSelectedItem can keep it
        // if its Id still exists.
        var oldSelection = SelectedItem;

        EntitlementItems.Clear();

        IList<string> favorites = server.GetFavoriteList();
        // Ordering uses the position in the saved favorite list. Ids missing from that list get -1
        // and sort first, keeping their source order. With saved list [b, a] and favorites a, b,
        // c, the result is c, b, a.
        foreach (IHorizonEntitlement? entitlement in server.GetEntitlements().ToList().Where(e => e.IsFavorite).OrderBy(e => favorites.IndexOf(e.Id)))
        {
            // Application sessions never appear in this list.
            if (!entitlement.IsApplicationSession)
            {
                EntitlementItems.Add(entitlementItemService.CreateEntitlementView(entitlement, server));
            }
        }

        SelectedItem = oldSelection;
        UpdateSelectedItem(server.LastUsedDesktop);
    }

    [RelayCommand]
    private void ToggleFavorite(IEntitlementItem vm)
    {
        // Flips the flag and rebuilds, so an unfavorited item drops out of the list. Unlike
        // UpdateFavorite, this does not raise the Has... properties.
        vm.IsFavorite = !vm.IsFavorite;
        Update();
    }

    [RelayCommand]
    private void UpdateFavorite()
    {
        Update();
        RaisePropertyChanged(nameof(HasNoFavoriteItem));
        RaisePropertyChanged(nameof(IsFolderFeatureEnabled));
        RaisePropertyChanged(nameof(HasBothTypesFavoriteItems));
        RaisePropertyChanged(nameof(HasEntitlementFolderFavoriteItems));
    }

    private async void ShowNamingEntitlementFolderDialog()
    {
        contentDialogCloseToken?.Dispose();
        contentDialogCloseToken = new DialogCloseToken();
        // The call is awaited inside an async void method, so CreateFolder returns before the
        // dialog closes. The parameters mark the dialog as creating a folder from favorites.
        await dialogService.ShowContentAsync(Resources.NewFolderTitle_Text, viewsService.EditEntitlementFolderNameView,
            new DialogParameters
            {
                { "Server", Server },
                { "ActionType", EntitlementFolderActions.CreateFolderFromFavorites },
                { "Data", "CreateFolder" },
                { "Favorite", true }
            }, null, null, null, DialogButton.Primary, windowManager.MainWindow, null, null, contentDialogCloseToken);
    }

    [RelayCommand]
    private void CreateFolder()
    {
        ShowNamingEntitlementFolderDialog();
    }

    private void UpdateSelectedItem(string? lastUsedDesktop = null)
    {
        // Selection priority: the item with the current selection's Id, then the last used
        // desktop, then the first item. An empty list gives null.
        SelectedItem = EntitlementItems.FirstOrDefault(item => item.Entitlement.Id == SelectedItem?.Entitlement.Id)
            ?? EntitlementItems.FirstOrDefault(item => item.Entitlement.Id == lastUsedDesktop)
            ?? EntitlementItems.FirstOrDefault();
    }

    private void UpdateEntitlementFolders()
    {
        var oldSelection = SelectedEntitlementFolderItem;
        EntitlementFolderItems.Clear();

        // In WS1 mode, or with no server, the list stays empty after the Clear above.
        if (Server?.IsWs1Mode == false)
        {
            foreach (IHorizonEntitlementFolder? entitlementFolder in Server.GetEntitlementFolders())
            {
                var name = entitlementFolder.Name;
                var colorType = entitlementFolder.ColorType;
                var isFavorite = entitlementFolder.IsFavorite;
                // Only favorite folders are shown, and names starting with '/' are skipped.
                if (!name.StartsWith('/') && isFavorite)
                {
                    var entitlementFolderItem = entitlementFolderItemService.CreateEntitlementFolderView(string.Empty, name, colorType, isFavorite, Server);
                    // Contains uses the view model's equality, which is reference equality unless
                    // that type overrides it.
                    if (!EntitlementFolderItems.Contains(entitlementFolderItem))
                    {
                        EntitlementFolderItems.Add(entitlementFolderItem);
                    }
                }
            }
            //Sort the collection
            var ParList = EntitlementFolderItems.OrderBy(p => p.Name).ToList();

            // The sorted items are put back into the same collection instance, so the view's
            // bindings stay attached.
            EntitlementFolderItems.Clear();
            foreach (var par in ParList)
                EntitlementFolderItems.Add(par);

            // Raised as well as the collection's own notifications, for bindings that watch the
            // property.
            RaisePropertyChanged(nameof(EntitlementFolderItems));

            // The rebuilt item with the old selection's name replaces it; none if it is gone.
            SelectedEntitlementFolderItem = oldSelection == null ? null : EntitlementFolderItems.FirstOrDefault(f => f.Name == oldSelection.Name);
        }
    }
}
