/*
 * Shows a server's entitlement folders as a sorted list in a Prism navigation region and keeps the
 * selection, focus and guide-page state in step with it. When the view is navigated to, it reads
 * the server and name from the navigation parameters, marks itself active and rebuilds the list.
 * When it is navigated away from, it clears the list and selection and stops reacting. Folder add,
 * delete and edit events arrive on the UI thread through the event aggregator, and each one
 * triggers the same rebuild while the view is active. Both commands open a naming dialog that asks
 * to create a folder for the current server.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;
using System.Linq;
using IDialogService = Horizon.Client.UI.IDialogService;

namespace Horizon.Client.ViewModels
{
    public partial class EntitlementFoldersViewModel : ViewModelBase, INavigationAware
    {
        [ObservableProperty]
        private IServer server;
        [ObservableProperty]
        private string name;
        [ObservableProperty]
        private EntitlementFolderViewModel selectedItem;
        private bool selectedItemAutoFocused = default;
        public ObservableCollection<EntitlementFolderViewModel> FolderItems { get; } = [];
        private const string regionName = "ServerMainRegion";
        private readonly IEventAggregator eventAggregator;
        private readonly IViewsService viewsService;
        private readonly IEntitlementFolderItemService folderItemService;
        private readonly IPreference preference;
        private readonly IDialogService dialogService;
        private readonly IWindowManager windowManager;

        /// <summary>
        /// Holds the close token of the most recent naming dialog; it is disposed and replaced each
        /// time a new dialog is opened.
        /// </summary>
        private DialogCloseToken contentDialogCloseToken;

        // Used to detect if the page is navigated back to prevent UI being updated even the eventAggregator
        // is still sending the update event.
        private bool activated = false;

        public static string Title => Resources.Folders_Text;

        public static string RegionName => regionName;

        /// <summary>
        /// ForceSelectedItemGetFocus toggles this false then true after every rebuild, so bindings
        /// always see a change.
        /// </summary>
        public bool SelectedItemAutoFocused
        {
            get => selectedItemAutoFocused;
            set => SetProperty(ref selectedItemAutoFocused, value);
        }

        /// <summary>
        /// The value lives in preference rather than a backing field, so the setter raises the
        /// change notification itself.
        /// </summary>
        public bool IsEntitlementFolderGuidePageHidden
        {
            get => preference.HideEntitlementFolderGuidePage;
            set
            {
                preference.HideEntitlementFolderGuidePage = value;
                RaisePropertyChanged(nameof(IsEntitlementFolderGuidePageHidden));
            }
        }

        /// <summary>
        /// Also true when Server is null, because null compared with true is not equal.
        /// </summary>
        public bool IsFavoriteMenuItemVisible => Server?.IsAnonymousAuthenticated != true;

        /// <summary>
        /// For example, guide hidden and zero folders shows the icon; while the guide is visible
        /// the icon stays hidden whatever the count.
        /// </summary>
        public bool ShowNoFolderIcon => IsEntitlementFolderGuidePageHidden && FolderItems.Count == 0;

        public EntitlementFoldersViewModel(IEventAggregator eventAggregator,
                                           IPreference preference,
                                           IViewsService viewsService,
                                           IDialogService dialogService,
                                           IWindowManager windowManager,
                                           IEntitlementFolderItemService folderItemService)
        {
            this.eventAggregator = eventAggregator;
            this.preference = preference;
            this.viewsService = viewsService;
            this.dialogService = dialogService;
            this.windowManager = windowManager;
            this.folderItemService = folderItemService;

            // Handlers run on the UI thread because they rebuild FolderItems. Action types not
            // listed below are ignored.
            this.eventAggregator.GetEvent<EntitlementFolderUpdateEvent>()?.Subscribe((EntitlementFolderUpdateEventArgs args) =>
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
                    case EntitlementFolderDoneActions.EditFolderEntitlementsDone:
                    case EntitlementFolderDoneActions.EditFolderColorTypeDone:
                        OnEditEntitlementFolderEvent();
                        break;

                    default:
                        break;
                }
            }, ThreadOption.UIThread);
        }

        /// <summary>
        /// The explicit hide also covers a rebuild that left the list empty, such as in WS1 mode,
        /// where the rebuild's own hide would not run.
        /// </summary>
        private void OnAddEntitlementFolderEvent(string folderName)
        {
            if (activated)
            {
                UpdateEntitlementFolders();
                if (!IsEntitlementFolderGuidePageHidden)
                {
                    IsEntitlementFolderGuidePageHidden = true;
                }
            }
        }

        /// <summary>
        /// Only rebuilds; the guide-page flag is left as it is, so a hidden guide stays hidden even
        /// after the last folder is deleted.
        /// </summary>
        private void OnDeleteEntitlementFolderEvent()
        {
            if (activated)
            {
                UpdateEntitlementFolders();
            }
        }

        /// <summary>
        /// Name, entitlement and color edits all behave like an add.
        /// </summary>
        private void OnEditEntitlementFolderEvent()
        {
            if (activated)
            {
                UpdateEntitlementFolders();
                if (!IsEntitlementFolderGuidePageHidden)
                {
                    IsEntitlementFolderGuidePageHidden = true;
                }
            }
        }

        /// <summary>
        /// Disposes the previous token before creating a new one, so the field only ever refers to
        /// the latest dialog. The parameters pass the current Server and the CreateFolder action to
        /// the name-editing view.
        /// </summary>
        private async void ShowNamingEntitlementFolderDialog()
        {
            contentDialogCloseToken?.Dispose();
            contentDialogCloseToken = new DialogCloseToken();
            await dialogService.ShowContentAsync(
                Resources.NewFolderTitle_Text,
                viewsService.EditEntitlementFolderNameView,
                new DialogParameters
                {
                    { "Server", Server },
                    { "ActionType", EntitlementFolderActions.CreateFolder },
                    { "Data", "CreateFolder" },
                },
                primaryButtonContent: null,
                secondaryButtonContent: null,
                closeButtonContent: null,
                defaultButton: DialogButton.Primary,
                owner: windowManager.MainWindow,
                onClose: null,
                closeButtonTooltipText: null,
                closeToken: contentDialogCloseToken);
        }

        /// <summary>
        /// CreateFolder and GetStarted run the same dialog; the attribute generates the bindable
        /// command for each.
        /// </summary>
        [RelayCommand]
        public void CreateFolder()
        {
            ShowNamingEntitlementFolderDialog();
        }

        [RelayCommand]
        public void GetStarted()
        {
            ShowNamingEntitlementFolderDialog();
        }

        /// <summary>
        /// Falls back to the first folder when nothing is selected, or null when the list is empty.
        /// The change is raised even when the value is unchanged, so bound views refresh.
        /// </summary>
        private void UpdateSelectedItem()
        {
            if (SelectedItem == null)
            {
                SelectedItem = FolderItems.FirstOrDefault();
            }

            RaisePropertyChanged(nameof(SelectedItem));
        }

        /// <summary>
        /// Always true, so Prism reuses this instance for every navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Clearing activated makes later folder events a no-op until the view is navigated to
        /// again.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            activated = false;
            FolderItems.Clear();
            SelectedItem = null;
        }

        /// <summary>
        /// activated is set before the rebuild so events arriving from now on are handled.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            Server = navigationContext.Parameters.GetValue<IServer>("Server");
            Name = navigationContext.Parameters.GetValue<string>("Data");

            activated = true;
            UpdateEntitlementFolders();
        }

        private void UpdateEntitlementFolders()
        {
            // Captured before the list is cleared, so the same folder can be reselected by name
            // afterwards.
            var item = SelectedItem;

            FolderItems.Clear();
            // Entitlement folders are not available under WS1 mode.
            if (Server?.IsWs1Mode != false)
            {
                // Also returns when Server is null, because null compared with false is not equal.
                // The list stays empty and the selection is not restored.
                return;
            }

            foreach (var folder in Server.GetEntitlementFolders())
            {
                var name = folder.Name;
                var colorType = folder.ColorType;
                var isFavorite = folder.IsFavorite;

                // Folders whose name begins with '/' are left out of the list.
                if (!name.StartsWith('/'))
                {
                    var folderViewModel = folderItemService.CreateEntitlementFolderView(string.Empty, name, colorType, isFavorite, Server);

                    // Skips a view model already present according to the collection's equality
                    // comparison.
                    if (!FolderItems.Contains(folderViewModel))
                    {
                        FolderItems.Add(folderViewModel);
                    }
                }
            }

            // Sorts by Name with the default string comparer, then refills the collection, since
            // ObservableCollection has no in-place sort; for example "Work", "Apps" becomes
            // "Apps", "Work".
            var sortedList = FolderItems.OrderBy(p => p.Name).ToList();

            FolderItems.Clear();
            foreach (var entitlementFolder in sortedList)
            {
                FolderItems.Add(entitlementFolder);
            }

            // A folder exists, turn off the guide page.
            if (FolderItems.Count > 0 && !IsEntitlementFolderGuidePageHidden)
            {
                IsEntitlementFolderGuidePageHidden = true;
            }

            // Reselects by name. If the folder was renamed or deleted, the lookup yields null and
            // UpdateSelectedItem then picks the first folder.
            SelectedItem = item == null ? null : FolderItems.FirstOrDefault(f => f.Name == item.Name);
            UpdateSelectedItem();
            ForceSelectedItemGetFocus();

            // Notifies both properties, because the folder count that ShowNoFolderIcon depends on
            // may have changed.
            RaisePropertyChanged(nameof(FolderItems));
            RaisePropertyChanged(nameof(ShowNoFolderIcon));
        }

        private void ForceSelectedItemGetFocus()
        {
            // We can not directly set selectedItemAutoFocused as true,
            // because it won't trigger data binding in XAML as the original value is also true.

            // So we need to first set it to false and then set it to true to trigger
            // data binding to update for auto focus for selected item.

            SelectedItemAutoFocused = false;
            SelectedItemAutoFocused = true;
        }
    }
}
