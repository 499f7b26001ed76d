/*
 * Backs a dialog where the user picks which desktop and application entitlements of a server
 * belong to an entitlement folder. OnDialogOpened reads the dialog parameters and fills the
 * desktop and app item lists from the server's entitlements, skipping application sessions. When
 * an existing folder is edited, it preselects that folder's members through the two selection
 * models. Selection events keep SelectedDesktops and SelectedApps in step, and the LatestSelected
 * lists keep the last choice made directly in the lists, so a row picked through
 * SelectedEntitlement is dropped again on the next pick unless the user chose it there.
 * UpdateFolderInfo sends the chosen ids to the server, publishes an update event on success and
 * closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia.Controls.Selection;
using Avalonia.Data.Converters;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DynamicData;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.UI;
using Prism.Events;
using Prism.Ioc;

namespace Horizon.Client.ViewModels
{
    public partial class EditFolderEntitlementsViewModel : ViewModelBase, IDialogAware
    {
        private readonly IEntitlementItemService entitlementItemService;
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Entitlement picked through the SelectedEntitlement setter; SelectEntitlement selects the
        /// list row whose name matches it.
        /// </summary>
        private EntitlementForFolderViewModel selectedEntitlement;
        /// <summary>
        /// The pick before the current one; SelectEntitlement deselects its row when the next pick
        /// arrives, unless its name is found in a LatestSelected list.
        /// </summary>
        public EntitlementForFolderViewModel previousSelectedEntitlement;
        public ObservableCollection<EntitlementForFolderViewModel> SelectedDesktops { get; }
        public ObservableCollection<EntitlementForFolderViewModel> SelectedApps { get; }
        /// <summary>
        /// Snapshots of SelectedDesktops and SelectedApps, taken after each selection change that
        /// did not come from SelectEntitlement; CheckInLatestSelectedEntitlementList searches both.
        /// </summary>
        public ObservableCollection<EntitlementForFolderViewModel> LatestSelectedDesktops { get; set; }
        public ObservableCollection<EntitlementForFolderViewModel> LatestSelectedApps { get; set; }

        /// <summary>
        /// Multi-select models whose indexes are positions in DesktopItems and AppItems; their
        /// SelectionChanged handlers update the item flags and the Selected lists.
        /// </summary>
        public SelectionModel<EntitlementForFolderViewModel> DesktopsSelection { get; }
        public SelectionModel<EntitlementForFolderViewModel> AppsSelection { get; }

        private uint colorType;
        private bool isFavorite;
        /// <summary>
        /// Set just before a programmatic Select or Deselect so that the handler it fires skips the
        /// LatestSelected snapshot; that handler clears the flag again.
        /// </summary>
        private bool selectedFromSearching;

        [ObservableProperty]
        private string originalName;
        [ObservableProperty]
        private EntitlementFolderActions actionType;
        [ObservableProperty]
        private IServer server;
        [ObservableProperty]
        private string? error;

        /// <summary>
        /// True when the dialog creates a folder rather than editing one; set in OnDialogOpened and
        /// read by CreateOrUpdateText.
        /// </summary>
        private bool isNewCreated;

        private void SelectEntitlement()
        {
            // Counters start at -1 and are bumped before the name check, so each one counts the
            // non-session entitlements of its kind, the same filter OnDialogOpened uses to build
            // AppItems and DesktopItems. For example, with desktop D1, app A1, application session
            // S and app A2, A2 gets appIdx 1 and S is not counted.
            int appIdx = -1;
            int desktopIdx = -1;

            if (selectedEntitlement != null)
            {
                foreach (var item in Server.GetEntitlements())
                {
                    if (item.IsApplicationSession == false)
                    {
                        if (item.IsApplication)
                        {
                            appIdx++;
                            if (selectedEntitlement.Name == item.Name)
                            {
                                // The loop breaks, so only the first entitlement with a matching
                                // name is selected.
                                SelectedApps.Add(entitlementItemService.CreateEntitlementForFolderView(item, Server));
                                // Raised before Select so the handler it fires treats this as a
                                // search pick and leaves LatestSelectedApps untouched.
                                selectedFromSearching = true;
                                AppsSelection.Select(appIdx);
                                break;
                            }
                        }
                        else
                        {
                            desktopIdx++;
                            if (selectedEntitlement.Name == item.Name)
                            {
                                SelectedDesktops.Add(entitlementItemService.CreateEntitlementForFolderView(item, Server));
                                selectedFromSearching = true;
                                DesktopsSelection.Select(desktopIdx);
                                break;
                            }
                        }
                    }
                }
            }

            // Counters restart for a second pass that undoes the previous pick.
            appIdx = -1;
            desktopIdx = -1;
            if (previousSelectedEntitlement != null)
            {
                foreach (var item in Server.GetEntitlements())
                {
                    if (item.IsApplicationSession == false)
                    {
                        if (item.IsApplication)
                        {
                            appIdx++;
                            // A row the user chose directly in the lists, found by name in a
                            // LatestSelected list, stays selected.
                            if (previousSelectedEntitlement.Name == item.Name && !CheckInLatestSelectedEntitlementList(previousSelectedEntitlement.Name))
                            {
                                SelectedApps.Remove(previousSelectedEntitlement);
                                // Set again because the handler fired by the earlier Select has
                                // already cleared the flag.
                                selectedFromSearching = true;
                                AppsSelection.Deselect(appIdx);
                                break;
                            }
                        }
                        else
                        {
                            desktopIdx++;
                            if (previousSelectedEntitlement.Name == item.Name && !CheckInLatestSelectedEntitlementList(previousSelectedEntitlement.Name))
                            {
                                SelectedDesktops.Remove(previousSelectedEntitlement);
                                selectedFromSearching = true;
                                DesktopsSelection.Deselect(desktopIdx);
                                break;
                            }
                        }
                    }
                }
            }

            // Stored only when not null, so setting SelectedEntitlement to null keeps the earlier
            // pick as the one to undo next.
            if (selectedEntitlement != null)
            {
                previousSelectedEntitlement = selectedEntitlement;
            }
        }

        /// <summary>
        /// Matches on Entitlement.Name, checking the desktop snapshot first and returning on the
        /// first hit; empty snapshots give false.
        /// </summary>
        private bool CheckInLatestSelectedEntitlementList(string name)
        {
            foreach (var item in LatestSelectedDesktops)
            {
                if (item.Entitlement.Name == name)
                {
                    return true;
                }
            }

            foreach (var item in LatestSelectedApps)
            {
                if (item.Entitlement.Name == name)
                {
                    return true;
                }
            }

            return false;
        }

        public EntitlementForFolderViewModel SelectedEntitlement
        {
            get => selectedEntitlement;
            set
            {
                // The flag covers the whole update so that selection events raised from
                // SelectEntitlement do not overwrite the LatestSelected snapshots; it is cleared
                // afterwards in case no event fired.
                selectedFromSearching = true;
                SetProperty(ref selectedEntitlement, value);
                SelectEntitlement();
                selectedFromSearching = false;
            }
        }

        private void DesktopsSelectionChanged(object sender, SelectionModelSelectionChangedEventArgs e)
        {

            // Handle selection changes.
            foreach (int index in e.SelectedIndexes)
            {
                // e.SelectedIndexes are positions in DesktopItems; only items with
                // IsSupportedEntitlementFolder true get their flag changed, so unsupported rows
                // never reach SelectedDesktops.
                var item = DesktopItems[index];
                if (item.IsSupportedEntitlementFolder == true)
                {
                    item.IsSelected = true;
                }
            }

            // Handle deselection changes.

            foreach (int index in e.DeselectedIndexes)
            {
                var item = DesktopItems[index];
                if (item.IsSupportedEntitlementFolder == true)
                {
                    item.IsSelected = false;
                }
            }

            // SelectedDesktops is rebuilt from the IsSelected flags in list order rather than from
            // the event, so items added to it directly elsewhere are replaced by the flagged rows
            // of DesktopItems.
            var selectedItems = DesktopItems
                  .Where(vm => vm.IsSelected)
                  .ToList();

            // Compared first so that an unchanged selection does not clear, refill and renotify
            // the collection.
            if (!SelectedDesktops.SequenceEqual(selectedItems))
            {
                SelectedDesktops.Clear();
                SelectedDesktops.AddRange(selectedItems);
                RaisePropertyChanged("SelectedDesktops");
            }

            // A change caused by a SelectedEntitlement pick uses up the flag; any other change,
            // such as a user click, becomes the new LatestSelectedDesktops snapshot.
            if (selectedFromSearching)
            {
                selectedFromSearching = false;
            }
            else
            {
                LatestSelectedDesktops.Clear();
                LatestSelectedDesktops.AddRange(SelectedDesktops);
            }
        }

        private void AppsSelectionChanged(object sender, SelectionModelSelectionChangedEventArgs e)
        {
            // Handle selection changes.
            foreach (int index in e.SelectedIndexes)
            {
                // Same steps as DesktopsSelectionChanged, applied to AppItems, SelectedApps and
                // LatestSelectedApps.
                var item = AppItems[index];
                if (item.IsSupportedEntitlementFolder == true)
                {
                    item.IsSelected = true;
                }
            }

            // Handle deselection changes.

            foreach (int index in e.DeselectedIndexes)
            {
                var item = AppItems[index];
                if (item.IsSupportedEntitlementFolder == true)
                {
                    item.IsSelected = false;
                }
            }

            var selectedItems = AppItems
                  .Where(vm => vm.IsSelected)
                  .ToList();

            if (!SelectedApps.SequenceEqual(selectedItems))
            {
                SelectedApps.Clear();
                SelectedApps.AddRange(selectedItems);
                RaisePropertyChanged("SelectedApps");
            }

            if (selectedFromSearching)
            {
                selectedFromSearching = false;
            }
            else
            {
                LatestSelectedApps.Clear();
                LatestSelectedApps.AddRange(SelectedApps);
            }

        }

        public string CreateOrUpdateText
        {
            // Update text when editing an existing folder, add text when creating one.
            get => !isNewCreated ? Resources.SelectFolderEntitlementUpdate_Text : Resources.AddNewEntitlementFolders_Text;
        }

        private void CloseContentDialog()
        {
            // DialogResult.None is sent both on cancel and after an update.
            RequestClose?.Invoke(DialogResult.None);
        }

        [RelayCommand]
        private void Cancel()
        {
            CloseContentDialog();
        }

        [RelayCommand]
        public void UpdateFolderInfo()
        {
            Error = null;
            // Desktop ids come first, then app ids, each in the order of its Selected list.
            var desktopList = SelectedDesktops.Select(e => e.Entitlement.Id).ToList();
            var appList = SelectedApps.Select(e => e.Entitlement.Id).ToList();

            var result = new List<string>(desktopList);
            result.AddRange(appList);

            // With nothing selected, the dialog shows an error and stays open.
            if (result.Count == 0)
            {
                Error = Resources.NoEntitlementsSelectedDesc_Text;
                RaisePropertyChanged("Error");
                return;
            }

            // originalName is passed as both names, so the folder keeps its name, colour and
            // favourite state as received when the dialog opened.
            var ret = Server.UpdateEntitlementFolder(originalName, originalName, result.ToArray(), colorType, isFavorite);
            if (ret == true)
            {
                var folderUpdateEvent = eventAggregator.GetEvent<EntitlementFolderUpdateEvent>();
                if (folderUpdateEvent != null)
                {
                    var args = new EntitlementFolderUpdateEventArgs() { DoneActionType = EntitlementFolderDoneActions.EditFolderEntitlementsDone };
                    folderUpdateEvent.Publish(args);
                }
            }
            // Runs whether or not the update returned true; the event is published only on true.
            CloseContentDialog();

        }

        /// <summary>
        /// Computed from the item lists and not notified on their own; OnDialogOpened raises them
        /// after filling the lists.
        /// </summary>
        public bool HasDesktops => DesktopItems.Count > 0;
        public bool HasApps => AppItems.Count > 0;

        public ObservableCollection<EntitlementForFolderViewModel> DesktopItems { get; } = new();
        public ObservableCollection<EntitlementForFolderViewModel> AppItems { get; } = new();
        public ObservableCollection<EntitlementForFolderViewModel> EntitlementList { get; } = new();

        public EditFolderEntitlementsViewModel(IEntitlementItemService entitlementItemService, IEventAggregator eventAggregator)
        {
            this.entitlementItemService = entitlementItemService;
            this.eventAggregator = eventAggregator;
            SelectedDesktops = new ObservableCollection<EntitlementForFolderViewModel>();
            SelectedApps = new ObservableCollection<EntitlementForFolderViewModel>();
            LatestSelectedDesktops = new ObservableCollection<EntitlementForFolderViewModel>();
            LatestSelectedApps = new ObservableCollection<EntitlementForFolderViewModel>();
            DesktopsSelection = new SelectionModel<EntitlementForFolderViewModel>();
            // SingleSelect is turned off on both models so several rows can be selected in each
            // list.
            DesktopsSelection.SelectionChanged += DesktopsSelectionChanged;
            DesktopsSelection.SingleSelect = false;
            AppsSelection = new SelectionModel<EntitlementForFolderViewModel>();
            AppsSelection.SelectionChanged += AppsSelectionChanged;
            AppsSelection.SingleSelect = false;
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed(DialogResult result)
        {

        }

        /// <summary>
        /// Reads the parameters keyed Server, ActionType, Data (the folder name), ColorType and
        /// Favorite.
        /// </summary>
        public void OnDialogOpened(Prism.Services.Dialogs.IDialogParameters parameters)
        {
            Server = parameters.GetValue<IServer>("Server");
            ActionType = parameters.GetValue<EntitlementFolderActions>("ActionType");
            OriginalName = parameters.GetValue<string>("Data");
            colorType = parameters.GetValue<uint>("ColorType");
            isFavorite = parameters.GetValue<bool>("Favorite");
                        
            // ActionType 0, CreateSubfolder and CreateFolderFromFavorites count as creation; any
            // other action edits the folder named by OriginalName.
            isNewCreated = ActionType == 0 || ActionType == EntitlementFolderActions.CreateSubfolder || ActionType == EntitlementFolderActions.CreateFolderFromFavorites;
            // In WS1 mode the method returns before touching the lists, so their earlier contents
            // stay.
            if (Server?.IsWs1Mode == true)
            {
                return;
            }
            else
            {
                // Clearing the search pick runs SelectEntitlement with null, which can only
                // deselect the earlier pick.
                SelectedEntitlement = null;
                DesktopItems.Clear();
                AppItems.Clear();
                EntitlementList.Clear();

                // Application sessions are skipped; each other entitlement goes to DesktopItems or
                // AppItems, and also to EntitlementList.
                foreach (var item in Server.GetEntitlements())
                {
                    if (item.IsApplicationSession == false)
                    {
                        if (item.IsApplication == false)
                        {
                            DesktopItems.Add(entitlementItemService.CreateEntitlementForFolderView(item, Server));
                        }
                        else
                        {
                            AppItems.Add(entitlementItemService.CreateEntitlementForFolderView(item, Server));
                        }
                        EntitlementList.Add(entitlementItemService.CreateEntitlementForFolderView(item, Server));
                    }
                }
                if (!isNewCreated)
                {
                    // Editing starts from empty selection and snapshot lists, then selects each
                    // current member of the folder.
                    SelectedDesktops.Clear();
                    SelectedApps.Clear();
                    LatestSelectedDesktops.Clear();
                    LatestSelectedApps.Clear();
                    int appIdx = -1;
                    int desktopIdx = -1;

                    foreach (var item in Server.GetEntitlements())
                    {
                        if (item.IsApplicationSession == false)
                        {
                            if (item.IsApplication == false)
                            {
                                desktopIdx++;
                                // selectedFromSearching is false here, so each Select fires a
                                // handler that records the folder's existing members in the
                                // LatestSelected snapshots, which keeps SelectEntitlement from
                                // deselecting them.
                                if (item.IsItemInEntitlementFolder(OriginalName))
                                {
                                    SelectedDesktops.Add(entitlementItemService.CreateEntitlementForFolderView(item, Server));
                                    DesktopsSelection.Select(desktopIdx);
                                }
                            }
                            else
                            {
                                appIdx++;
                                if (item.IsItemInEntitlementFolder(OriginalName))
                                {
                                    SelectedApps.Add(entitlementItemService.CreateEntitlementForFolderView(item, Server));
                                    AppsSelection.Select(appIdx);
                                }
                            }
                        }
                    }
                }
                // The item lists, selection lists and computed properties are announced together
                // once filling is done.
                RaisePropertyChanged("DesktopItems");
                RaisePropertyChanged("AppItems");
                RaisePropertyChanged("SelectedDesktops");
                RaisePropertyChanged("SelectedApps");
                RaisePropertyChanged("CreateOrUpdateText");
                RaisePropertyChanged("HasDesktops");
                RaisePropertyChanged("HasApps");

            }

        }

        public event Action<DialogResult>? RequestClose;
    }
}
