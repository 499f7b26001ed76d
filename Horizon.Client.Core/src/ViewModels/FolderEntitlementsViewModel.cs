/*
 * Backs the view of one entitlement folder. On navigation it takes a server and a folder path,
 * lists the entitlements filed under that path and the folder's direct child folders, and marks
 * the folder's color among seven choices. Prism navigation drives its lifetime: OnNavigatedTo
 * loads everything and sets activated, and OnNavigatedFrom clears the data and sets Server to
 * null. Folder-update events from the event aggregator reload the view only while activated.
 * Changes reach the server through UpdateEntitlementFolder, either directly (color change,
 * entitlement removal) or through content dialogs that share one close token.
 */
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;

namespace Horizon.Client.ViewModels;

public partial class FolderEntitlementsViewModel : ViewModelBase, INavigationAware
{
    /// <summary>
    /// Prism region this view model registers in the constructor and uses for journal updates and
    /// breadcrumb back-navigation.
    /// </summary>
    private const string regionName = "ServerMainRegion";

    private static string RegionName => regionName;

    public IEnumerable<NavigationJournal> Histories { get; private set; }

    public static Thickness CheckMarkMargin => new Thickness(3, 3, 3, 3);
    public static int CheckMarkWidth => 16;
    public static int CheckMarkHeight => 16;

    public static bool IsFavoriteMenuItemVisible => false;

    /// <summary>
    /// Indexed by the folder's numeric color type (ColorItems[(int)folder.ColorType]), so the
    /// constructor must add the items in FolderColorType value order.
    /// </summary>
    public ObservableCollection<EntitlementFolderColorViewModel> ColorItems { get; } = new();
    private EntitlementFolderColorViewModel? selectedColorType;

    public EntitlementFolderColorViewModel? SelectedColorType
    {
        get => selectedColorType;
        // Assigning through this setter writes the whole folder back to the server. Code that only
        // needs to reflect the server's state (navigation, rename events) assigns the backing
        // field instead, so that no write is triggered.
        set
        {
            // Reset exist selectedColorType, if it exist.
            if (selectedColorType != null)
                selectedColorType.IsSelected = false;

            SetProperty(ref selectedColorType, value);

            // Set the new selectedColorType to be selected.
            selectedColorType.IsSelected = true;

            // Update changes to server to save the folder settings.
            UpdateFolderInfo();
            // Raised a second time after the server update, so bindings see the change even when
            // SetProperty found the same instance and raised nothing.
            RaisePropertyChanged(nameof(SelectedColorType));
        }
    }

    /// <summary>
    /// True between OnNavigatedTo and OnNavigatedFrom. The event handlers check it because
    /// OnNavigatedFrom sets Server to null and clears Name, and every reload dereferences them.
    /// </summary>
    private bool activated;

    public ObservableCollection<EntitlementViewModel> EntitlementItems { get; } = new();
    public ObservableCollection<EntitlementFolderViewModel> FolderItems { get; } = new();
    private bool selectedItemAutoFocused;
    /// <summary>
    /// Loop bound in OnNavigatedTo for clearing IsSelected; it equals the seven items added in the
    /// constructor.
    /// </summary>
    private const uint ColorTypeCount = 7;

    public bool SelectedItemAutoFocused
    {
        get => selectedItemAutoFocused;
        set => SetProperty(ref selectedItemAutoFocused, value);
    }

    public bool IsInEntitlementFolderView => true;
    private readonly IEventAggregator eventAggregator;
    private readonly IViewsService viewsService;
    private readonly IEntitlementItemService entitlementItemService;
    private readonly IEntitlementFolderItemService folderItemService;
    private readonly IDialogService dialogService;
    private readonly IWindowManager windowManager;
    private readonly IApplication application;
    private readonly INavigationService navigationService;
    /// <summary>
    /// One token shared by all three dialog methods. Each opening disposes the previous token
    /// before creating a new one, so only the latest dialog holds a live token.
    /// </summary>
    private DialogCloseToken? contentDialogCloseToken;

    [ObservableProperty]
    private IServer server;

    [ObservableProperty]
    private string name;
    /// <summary>
    /// Raw color value taken from the navigation parameters. It is passed on unchanged in journal
    /// entries and the edit-entitlements dialog, and is separate from SelectedColorType, which is
    /// what gets sent to the server.
    /// </summary>
    private uint folderColorType;
    private bool isFavorite;

    [ObservableProperty]
    private string displayName;

    [ObservableProperty]
    private EntitlementViewModel? selectedEntitlementItem;

    [ObservableProperty]
    private EntitlementFolderViewModel? selectedFolderItem;

    public FolderEntitlementsViewModel(
        IEventAggregator eventAggregator,
        IViewsService viewsService,
        IDialogService dialogService,
        IWindowManager windowManager,
        IApplication application,
        IEntitlementItemService entitlementItemService,
        INavigationService navigationService,
        IEntitlementFolderItemService folderItemService)
    {
        this.eventAggregator = eventAggregator;
        this.viewsService = viewsService;
        this.dialogService = dialogService;
        this.windowManager = windowManager;
        this.application = application;
        this.entitlementItemService = entitlementItemService;
        this.folderItemService = folderItemService;
        this.navigationService = navigationService;

        // Histories is the journal of this region, used for the breadcrumb; the handlers raise its
        // change notification after journal updates.
        Histories = navigationService.SetupRegion(regionName, null);

        // Set up color items.
        ColorItems.Add(new EntitlementFolderColorViewModel(FolderColorType.LightGreen, "LightGreen"));
        ColorItems.Add(new EntitlementFolderColorViewModel(FolderColorType.Purple, "Purple"));
        ColorItems.Add(new EntitlementFolderColorViewModel(FolderColorType.DarkPurple, "DarkPurple"));
        ColorItems.Add(new EntitlementFolderColorViewModel(FolderColorType.Orange, "Orange"));
        ColorItems.Add(new EntitlementFolderColorViewModel(FolderColorType.Gray, "Gray"));
        ColorItems.Add(new EntitlementFolderColorViewModel(FolderColorType.Green, "Green"));
        ColorItems.Add(new EntitlementFolderColorViewModel(FolderColorType.Blue, "Blue"));
        // ThreadOption.UIThread makes Prism run the handler on the UI thread, which the handlers
        // need because they rebuild bound ObservableCollections.
        this.eventAggregator.GetEvent<EntitlementFolderUpdateEvent>()?.
            Subscribe(args =>
            {
                switch (args.DoneActionType)
                {
                    case EntitlementFolderDoneActions.AddFolderDone:
                        OnAddEntitlementFolderEvent(args.EntitlementFolderName);
                        break;
                    case EntitlementFolderDoneActions.DeleteFolderDone:
                        OnDeleteEntitlementFolderEvent();
                        break;
                    case EntitlementFolderDoneActions.EditFolderNameDone:
                        OnEditEntitlementNameFolderEvent(args.EntitlementFolderName);
                        break;
                    case EntitlementFolderDoneActions.EditFolderEntitlementsDone:
                        OnEditEntitlementFolderEntitlementsEvent();
                        break;
                    case EntitlementFolderDoneActions.EditFolderColorTypeDone:
                        OnEditEntitlementFolderColorTypeEvent();
                        break;
                }
            }, ThreadOption.UIThread);
    }

    /// <summary>
    /// The add, edit-entitlements and color handlers do the same full reload; the folder name
    /// argument here is not used.
    /// </summary>
    private void OnAddEntitlementFolderEvent(string folderName)
    {
        if (activated)
        {
            UpdateEntitlements();
            UpdateEntitlementFolders();

            // Send Properties change notifications.
            RaisePropertyChanged(nameof(Histories));
            RaisePropertyChanged(nameof(SelectedColorType));
            RaisePropertyChanged(nameof(HasEntitlements));
            RaisePropertyChanged(nameof(HasSubFolders));
            RaisePropertyChanged(nameof(IsBorderVisible));
        }
    }

    /// <summary>
    /// Same reload, but without the Histories and SelectedColorType notifications that the other
    /// reload handlers raise.
    /// </summary>
    private void OnDeleteEntitlementFolderEvent()
    {
        if (activated)
        {
            UpdateEntitlements();
            UpdateEntitlementFolders();

            // Send Properties change notifications.
            RaisePropertyChanged(nameof(HasEntitlements));
            RaisePropertyChanged(nameof(HasSubFolders));
            RaisePropertyChanged(nameof(IsBorderVisible));
        }
    }

    private void OnEditEntitlementFolderEntitlementsEvent()
    {
        if (activated)
        {
            UpdateEntitlements();
            UpdateEntitlementFolders();

            // Send Properties change notifications.
            RaisePropertyChanged(nameof(Histories));
            RaisePropertyChanged(nameof(SelectedColorType));
            RaisePropertyChanged(nameof(HasEntitlements));
            RaisePropertyChanged(nameof(HasSubFolders));
            RaisePropertyChanged(nameof(IsBorderVisible));
        }
    }

    private void OnEditEntitlementFolderColorTypeEvent()
    {
        if (activated)
        {
            UpdateEntitlements();
            UpdateEntitlementFolders();

            // Send Properties change notifications.
            RaisePropertyChanged(nameof(Histories));
            RaisePropertyChanged(nameof(SelectedColorType));
            RaisePropertyChanged(nameof(HasEntitlements));
            RaisePropertyChanged(nameof(HasSubFolders));
            RaisePropertyChanged(nameof(IsBorderVisible));
        }
    }

    /// <summary>
    /// Rename handler: adopts the new path, reloads, replaces the current journal entry so the
    /// breadcrumb shows the new name, then re-marks the folder's color from the server.
    /// </summary>
    private void OnEditEntitlementNameFolderEvent(string folderName)
    {
        if (activated)
        {
            // Name must be set before the reloads, because UpdateEntitlements filters by it and
            // UpdateEntitlementFolders builds the child path from it.
            Name = folderName;
            RaisePropertyChanged(nameof(Name));

            UpdateEntitlements();
            UpdateEntitlementFolders();

            // Update Navigation Journal/Histories.
            if (folderName.StartsWith('/'))
            {
                // The journal title is the last path segment: "/Work/Apps" becomes "Apps". A name
                // without a leading slash is used whole.
                var lastSlash = folderName.LastIndexOf('/');
                if (lastSlash != -1)
                    folderName = folderName.Substring(lastSlash + 1);
            }

            // The entry carries the same parameter keys that OnNavigatedTo reads, so going back to
            // it restores this folder with its new name.
            navigationService.UpdateCurrentJournal(regionName, new NavigationJournal(folderName, viewsService.FolderEntitlementsView, new NavigationParameters
                    {
                        { "Server", Server},
                        { "Data", Name},
                        { "ColorType", folderColorType},
                        { "Favorite", isFavorite}
                    }));

            // Send Histories change notifications.
            RaisePropertyChanged(nameof(Histories));

            // Update the selected color.
            foreach (var folder in Server.GetEntitlementFolders())
            {
                // Exact match on the full folder name; if no folder matches, the previous color
                // stays selected.
                if (Name == folder.Name)
                {
                    if (selectedColorType != null)
                        selectedColorType.IsSelected = false;
                    // Assigns the field, not the property, to avoid the setter's write back to the
                    // server.
                    selectedColorType = ColorItems[(int)folder.ColorType];
                    selectedColorType.IsSelected = true;
                    break;
                }
            }

            RaisePropertyChanged(nameof(SelectedColorType));
        }
    }

    /// <summary>
    /// Prism removes journal entries after the given one and navigates back to it.
    /// </summary>
    [RelayCommand]
    private void BreadcrumbNavigate(NavigationJournal journal)
    {
        navigationService.RequestBackTo(regionName, journal);
    }

    [RelayCommand]
    private void UpdateFavorite()
    {
    }

    /// <summary>
    /// async void: the caller does not wait for the dialog. Any changes it makes come back as
    /// EntitlementFolderUpdateEvent, not through this method.
    /// </summary>
    private async void ShowEditEntitlementsDialog()
    {
        // Clear last dialog resource.
        contentDialogCloseToken?.Dispose();
        // Fresh token for this dialog; the previous one was disposed on the line above.
        contentDialogCloseToken = new DialogCloseToken();

        await dialogService.ShowContentAsync(
        Resources.EditEntitlementsTitle_Text,
        viewsService.EditFolderEntitlementsView,
        new DialogParameters
        {
            { "Server", Server},
            { "ActionType", EntitlementFolderActions.EditFolder},
            { "Data", Name},
            { "ColorType", folderColorType},
            { "Favorite", isFavorite}
        },
        null,
        null,
        null,
        DialogButton.Primary,
        windowManager.MainWindow,
        null,
        null,
        contentDialogCloseToken);
    }

    /// <summary>
    /// The dialog receives the parent path with a leading slash, so "Work" is sent as "/Work",
    /// while "/Work/Apps" is sent unchanged.
    /// </summary>
    private async void ShowCreateSubFolderDialog()
    {
        var folderPath = Name.StartsWith('/') ? Name : "/" + Name;

        // Clear last dialog resource.
        contentDialogCloseToken?.Dispose();
        contentDialogCloseToken = new DialogCloseToken();

        await dialogService.ShowContentAsync(
        Resources.NewSubfolderTitle_Text,
        viewsService.EditEntitlementFolderNameView,
        new DialogParameters
                {
                { "Server", Server},
                { "ActionType", EntitlementFolderActions.CreateSubfolder},
                { "Data", folderPath }
        },
        null,
        null,
        null,
        DialogButton.Primary,
        windowManager.MainWindow,
        null,
        null,
        contentDialogCloseToken);
    }

    private async void ShowEditFolderNameDialog()
    {
        // Clear last dialog resource.
        contentDialogCloseToken?.Dispose();
        contentDialogCloseToken = new DialogCloseToken();


        await dialogService.ShowContentAsync(
        Resources.EditFolderTitle_Text,
        viewsService.EditEntitlementFolderNameView,
        new DialogParameters
                {
                { "Server", Server},
                { "ActionType", EntitlementFolderActions.EditFolder},
                { "Data", Name}
        },
        null,
        null,
        null,
        DialogButton.Primary,
        windowManager.MainWindow,
        null,
        null,
        contentDialogCloseToken);
    }

    /// <summary>
    /// The three public commands only open dialogs. The reload happens later, in the event handler
    /// for the matching done action.
    /// </summary>
    [RelayCommand]
    public void CreateSubFolder()
    {
        ShowCreateSubFolderDialog();
    }

    [RelayCommand]
    public void AddRemoveEntitlements()
    {
        ShowEditEntitlementsDialog();
    }

    [RelayCommand]
    public void EditFolderName()
    {
        ShowEditFolderNameDialog();
    }

    /// <summary>
    /// Static because it touches only the item. The view is refreshed by the later write-back
    /// event, not here.
    /// </summary>
    [RelayCommand]
    private static void ToggleFavorite(IEntitlementItem entitlementItem)
    {
        // Toggle the view model `IsFavorite`.
        // Wait for the write back event, and then update the view if needed.
        entitlementItem.IsFavorite = !entitlementItem.IsFavorite;
    }

    /// <summary>
    /// Asks for confirmation, then saves the folder's remaining entitlement ids to the server. All
    /// of this runs through application.InvokeAsync so the dialogs can be awaited.
    /// </summary>
    [RelayCommand]
    public void Remove(EntitlementViewModel entitlementView)
    {
        // The checkbox text and the wording depend on whether the item is an application or a
        // desktop; the folder's DisplayName fills the description.
        application.InvokeAsync(async () =>
        {
            string title;
            string description;
            string[] checkboxText;

            if (entitlementView.IsApplication)
            {
                checkboxText = ["RemoveAppWarning"];
                title = string.Format(Resources.RemoveEntitlement_Text, Resources.Application_Text);
                description = string.Format(Resources.RemoveEntitlementDesc_Text, entitlementView.Name, DisplayName, Resources.Application_Text);
            }
            else
            {
                checkboxText = ["RemoveDesktopWarning"];
                title = string.Format(Resources.RemoveEntitlement_Text, Resources.Desktop_Text);
                description = string.Format(Resources.RemoveEntitlementDesc_Text, entitlementView.Name, DisplayName, Resources.Desktop_Text);
            }

            // A folder must keep at least one entitlement. With one item or none left, only the
            // cannot-remove notice is shown.
            if (EntitlementItems.Count > 1)
            {
                var result = await dialogService.ShowContentAsync(title,
                                                             description,
                                                             (Resources.Continue_Button_Text),
                                                             (Resources.Cancel_Text), null, DialogButton.Primary,
                                                             windowManager.MainWindow, null, checkboxText);

                if (result == DialogResult.Primary)
                {
                    // The item is removed locally first, so the id list sent to the server is the
                    // folder minus this entitlement. For example, three ids become two.
                    EntitlementItems?.Remove(entitlementView);
                    var entitlementIds = EntitlementItems?.Select(item => item.Entitlement.Id).ToArray() ?? Array.Empty<string>();
                    // Old and new name are both Name, so the folder keeps its path and only its
                    // contents change. The list is rebuilt from the server only if the update
                    // reports success.
                    if (Server.UpdateEntitlementFolder(Name, Name, entitlementIds, (uint)SelectedColorType.ColorType, isFavorite))
                    {
                        UpdateEntitlements();
                    }
                }
            }
            else
            {
                await dialogService.ShowContentAsync(Resources.CannotRemoveTitle_Text, Resources.CannotRemoveDesc_Text,
                                                   Resources.OK_Text, null, null, DialogButton.Primary,
                                                   windowManager.MainWindow, null, checkboxText);
            }
        });
    }

    /// <summary>
    /// Writes the folder's current entitlement ids, the selected color and the favorite flag to the
    /// server under its unchanged name, and returns the server's result. The SelectedColorType
    /// setter calls it.
    /// </summary>
    private bool UpdateFolderInfo()
    {
        var ret = false;

        // Update this folder info from server.
        IList<string> entitlementIds = EntitlementItems.Select(e => e.Entitlement.Id).ToList();
        // Both branches send the same update.
        if (Name.StartsWith('/'))
        {
            // path(name) fomat is "/.../.../name".
            if (Name.LastIndexOf('/') != -1)
            {
                ret = Server.UpdateEntitlementFolder(Name, Name, entitlementIds.ToArray(), (uint)SelectedColorType.ColorType, isFavorite);
            }
        }
        else
        {
            ret = Server.UpdateEntitlementFolder(Name, Name, entitlementIds.ToArray(), (uint)SelectedColorType.ColorType, isFavorite);
        }

        return ret;
    }

    /// <summary>
    /// Show a border around the entitlement and folder panel to make it easier to drag between the two.
    /// </summary>
    public bool IsBorderVisible => HasEntitlements && HasSubFolders;

    /// <summary>
    /// Check if the folder has sub folders.
    /// </summary>
    public bool HasSubFolders => FolderItems.Count > 0;

    /// <summary>
    /// Check if the folder has entitlements.
    /// </summary>
    public bool HasEntitlements => EntitlementItems.Count > 0;

    /// <summary>
    /// Keeps the user's selection across a rebuild by matching entitlement Id. If the item is gone,
    /// the first item is selected; on an empty list the selection becomes null.
    /// </summary>
    private void UpdateSelectedEntitlementItem()
    {
        // Check if there was a selected item before the update.
        if (SelectedEntitlementItem == null)
        {
            // No previous selection: select the first item, or null when the list is empty.
            SelectedEntitlementItem = EntitlementItems.FirstOrDefault();
        }
        else
        {
            // Update the selected item with the latest item in the collection.
            SelectedEntitlementItem = EntitlementItems.FirstOrDefault(item => item.Entitlement.Id == SelectedEntitlementItem.Entitlement.Id)
                ?? EntitlementItems.FirstOrDefault();
        }
        // Raised explicitly, even when the generated setter has already reported a change.
        RaisePropertyChanged(nameof(SelectedEntitlementItem));
    }

    /// <summary>
    /// Same rule as for entitlements, but folders are matched by Name, because each rebuild creates
    /// new view instances.
    /// </summary>
    private void UpdateSelectedFolderItem()
    {
        // Check if there was a selected item before the update.
        if (SelectedFolderItem == null)
        {
            SelectedFolderItem = FolderItems.FirstOrDefault();
        }
        else
        {
            // Update the selected item with the latest item in the collection.
            SelectedFolderItem = FolderItems.FirstOrDefault(item => item.Name == SelectedFolderItem.Name)
                ?? FolderItems.FirstOrDefault();
        }
        RaisePropertyChanged(nameof(SelectedFolderItem));
    }

    /// <summary>
    /// Returning true makes Prism reuse this instance for every navigation to the view, so
    /// OnNavigatedTo must fully reset its state.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    /// <summary>
    /// Deactivates first, so events arriving after this point are ignored, then tells listeners the
    /// folder view was left and empties all data.
    /// </summary>
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        activated = false;

        eventAggregator.GetEvent<EnterFolderEntitlementsViewEvent>()
                       ?.Publish(new EnterFolderEntitlementsViewEventArgs() { Enter = false });

        // Clear server and data.
        // Set view model empty data.
        Server = null;
        // Name becomes empty, not null; other code still calls StartsWith on it.
        Name = string.Empty;
        EntitlementItems.Clear();
        FolderItems.Clear();

        SelectedEntitlementItem = null;
        SelectedFolderItem = null;
    }

    /// <summary>
    /// The parameters must contain the keys "Server", "Data", "ColorType" and "Favorite", as built
    /// in OnEditEntitlementNameFolderEvent and given to the dialogs.
    /// </summary>
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // A missing "Server" entry would leave Server unset, and the reloads below dereference it.
        Server = navigationContext.Parameters.GetValue<IServer>("Server");
        Name = navigationContext.Parameters.GetValue<string>("Data");
        folderColorType = navigationContext.Parameters.GetValue<uint>("ColorType");
        isFavorite = navigationContext.Parameters.GetValue<bool>("Favorite");
        // Set before the reloads, so update events that arrive from now on are handled.
        activated = true;

        eventAggregator.GetEvent<EnterFolderEntitlementsViewEvent>()
                       ?.Publish(new EnterFolderEntitlementsViewEventArgs() { Enter = true });

        // Reset color selected.
        for (int i = 0; i < ColorTypeCount; ++i)
        {
            // The reused instance may still mark the previous folder's color; all marks are
            // cleared before the current one is set.
            ColorItems[i].IsSelected = false;
        }

        // Entitlements load before folders; the notifications that UpdateEntitlementFolders raises
        // also cover HasEntitlements and IsBorderVisible.
        UpdateEntitlements();
        UpdateEntitlementFolders();

        // Set color selected as the color of the current folder.
        foreach (var folder in Server.GetEntitlementFolders())
        {
            if (Name == folder.Name)
            {
                // Field assignment, as in the rename handler, so that opening a folder writes
                // nothing to the server. If no folder matches, no color is marked.
                selectedColorType = ColorItems[(int)folder.ColorType];
                selectedColorType.IsSelected = true;
                break;
            }
        }

        // PropertyChanged notifications.
        RaisePropertyChanged(nameof(EntitlementItems));
        RaisePropertyChanged(nameof(FolderItems));
        RaisePropertyChanged(nameof(HasSubFolders));
        RaisePropertyChanged(nameof(HasEntitlements));
        RaisePropertyChanged(nameof(Histories));
        RaisePropertyChanged(nameof(IsBorderVisible));
        RaisePropertyChanged(nameof(SelectedColorType));
        RaisePropertyChanged(nameof(CheckMarkMargin));
        RaisePropertyChanged(nameof(CheckMarkWidth));
        RaisePropertyChanged(nameof(CheckMarkHeight));
    }

    /// <summary>
    /// Rebuilds EntitlementItems from the server's full list, keeping entries filed under Name that
    /// are not application sessions, then restores the selection and re-triggers focus.
    /// </summary>
    private void UpdateEntitlements()
    {
        // Save the before-update item that user selected.
        var selectedEntitlementItem = SelectedEntitlementItem;

        // The selection was saved above because clearing the collection can reset
        // SelectedEntitlementItem through its binding.
        EntitlementItems.Clear();

        // In WS1 mode the list stays empty and the selection is left as it was.
        if (!Server.IsWs1Mode)
        {
            foreach (var entitlement in Server.GetEntitlements())
            {
                if (!entitlement.IsApplicationSession && entitlement.IsItemInEntitlementFolder(Name))
                {
                    EntitlementItems.Add(entitlementItemService.CreateEntitlementView(entitlement, Server));
                }
            }

            // Update the selected item with the latest item in the collection.
            SelectedEntitlementItem = selectedEntitlementItem;
            // The saved item is put back first, so UpdateSelectedEntitlementItem can look up its
            // Id in the new list.
            UpdateSelectedEntitlementItem();
            ForceSelectedItemGetFocus();
        }
    }

    /// <summary>
    /// Sets DisplayName and rebuilds FolderItems with the direct children of Name, sorted by name.
    /// Children are derived from the server's flat list of full folder paths.
    /// </summary>
    private void UpdateEntitlementFolders()
    {
        // Save the before-update item that user selected.
        var selectedFolderItem = SelectedFolderItem;

        string path;

        // Child paths begin with "/Name/". For Name "Work", path is "/Work/" and DisplayName is
        // "Work".
        if (!Name.StartsWith('/'))
        {
            path = "/" + Name + "/";
            DisplayName = Name;
        }
        else
        {
            path = Name + "/";

            // For "/Work/Apps", path is "/Work/Apps/" and DisplayName is "Apps".
            var lastSlash = Name.LastIndexOf('/');
            if (lastSlash != -1)
                DisplayName = Name.Substring(lastSlash + 1);
        }

        // Cleared before the mode check, so in WS1 mode, or with a null Server, the folder list
        // stays empty.
        FolderItems.Clear();

        if (Server?.IsWs1Mode == false)
        {
            foreach (var item in Server.GetEntitlementFolders())
            {
                var folderName = item.Name;
                var folderColorType = item.ColorType;
                var folderFavorite = item.IsFavorite;
                // Prefix match on the path including the trailing slash, so "/Work/" does not
                // match "/Workshop/x".
                if (folderName.StartsWith(path))
                {
                    // Remove the head path.
                    var substrHeadOfFullName = folderName.Substring(1, path.Length - 2);
                    // Remainder below this folder. For "/Work/Apps/Tools/A" with path
                    // "/Work/Apps/", this is "Tools/A".
                    var perhapsPath = folderName.Substring(path.Length);

                    if (perhapsPath.Contains('/'))
                    {
                        // path(name) fomat is "/.../.../name".
                        // find the first '/' from index 0.
                        int firstSlashIndex = perhapsPath.IndexOf('/', 0);
                        // Index 0 means an empty first segment (a doubled slash), which is
                        // skipped. Otherwise the first segment, such as "Tools", is the direct
                        // child.
                        if (firstSlashIndex > 0)
                        {
                            // get real sub folder name like as "sub1"
                            // extract to subfolder list if necessary.
                            var subFolderName = perhapsPath.Substring(0, firstSlashIndex);

                            // Deeper folders such as /Work/Tools/A and /Work/Tools/B both produce
                            // a view for Tools, so the list is checked before adding. Color and
                            // favorite come from whichever deeper folder is seen first.
                            var efvm = folderItemService.CreateEntitlementFolderView(substrHeadOfFullName, subFolderName, folderColorType, folderFavorite, Server);

                            // add sub folder if it is not contained in FolderItems
                            if (!FolderItems.Contains(efvm))
                            {
                                FolderItems.Add(efvm);
                            }
                        }
                    }
                    else
                    {
                        // path(name) fomat is "name".
                        var efvm = folderItemService.CreateEntitlementFolderView(substrHeadOfFullName, perhapsPath, folderColorType, folderFavorite, Server);

                        // add sub folder if it is not contained in FolderItems
                        if (!FolderItems.Contains(efvm))
                        {
                            // Remainder without a slash: the matched folder is itself a direct
                            // child, as with "/Work/Docs".
                            FolderItems.Add(efvm);
                        }
                    }
                }
            }

            // Sort the FolderItems in alphabetical order.
            var foldersSorted = FolderItems.OrderBy(p => p.Name).ToList();

            // The sorted copy is written back into the same collection instance, because the view
            // binds to FolderItems.
            FolderItems.Clear();
            foreach (var item in foldersSorted)
                FolderItems.Add(item);

            // Update the selected item with the latest item in the collection.
            SelectedFolderItem = selectedFolderItem;
            UpdateSelectedFolderItem();
            ForceSelectedItemGetFocus();

            RaisePropertyChanged(nameof(EntitlementItems));
            RaisePropertyChanged(nameof(FolderItems));
            RaisePropertyChanged(nameof(HasSubFolders));
            RaisePropertyChanged(nameof(Histories));
            RaisePropertyChanged(nameof(IsBorderVisible));
            RaisePropertyChanged(nameof(HasEntitlements));
        }
    }

    /// <summary>
    /// SetProperty raises a change only when the value differs, so setting false and then true
    /// makes sure the view sees a false-to-true change on each call, even if the flag was already
    /// true.
    /// </summary>
    private void ForceSelectedItemGetFocus()
    {
        SelectedItemAutoFocused = false;
        SelectedItemAutoFocused = true;
    }
}
