/*
 * View model for one entitlement folder. It builds the folder's path from the parent and subfolder
 * names, then reads the folder's current color from the server's folder list. It exposes commands
 * to open, recolor, favorite, rename, edit entitlements, create a subfolder or delete the folder.
 * Color and favorite changes go through UpdateFolderInfo, which sends the folder's
 * non-application-session entitlement ids, color and favorite flag to
 * Server.UpdateEntitlementFolder and then publishes an EntitlementFolderUpdateEvent. The three
 * content dialogs share one close token, which is replaced on each show. Equality and hashing use
 * only the subfolder name.
 */
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.UI;
using Prism.Regions;
using Prism.Events;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Horizon.Client.Assets;
using IDialogService = Horizon.Client.UI.IDialogService;
using DialogResult = Horizon.Client.UI.DialogResult;

namespace Horizon.Client.ViewModels
{
    public partial class EntitlementFolderViewModel : ViewModelBase
    {
        private const string regionName = "ServerMainRegion";

        public static string RegionName => regionName;

        [ObservableProperty]
        private IServer server;
        public ObservableCollection<EntitlementFolderColorViewModel> ColorItems { get; } = new ObservableCollection<EntitlementFolderColorViewModel>();

        /// <summary>
        /// Bound to the color picker: it moves the IsSelected mark from the old item to the new
        /// one, saves the folder, and publishes EditFolderColorTypeDone whatever UpdateFolderInfo
        /// returns.
        /// </summary>
        public EntitlementFolderColorViewModel SelectedColorType
        {
            get => selectedColorType;
            set
            {
                if (selectedColorType != null)
                {
                    selectedColorType.IsSelected = false;
                }
                // The field must be assigned before UpdateFolderInfo, because that method reads
                // SelectedColorType.ColorType to send the new color.
                SetProperty(ref selectedColorType, value);
                selectedColorType.IsSelected = true;

                UpdateFolderInfo();

                RaisePropertyChanged(nameof(SelectedColorType));
                // Image is derived from the selected color item, so its binding is refreshed too.
                RaisePropertyChanged(nameof(Image));

                eventAggregator.GetEvent<EntitlementFolderUpdateEvent>()?.Publish(new EntitlementFolderUpdateEventArgs()
                {
                    DoneActionType = EntitlementFolderDoneActions.EditFolderColorTypeDone,
                });
            }
        }

        /// <summary>
        /// Fixed layout values for the check mark drawn on the selected color item.
        /// </summary>
        public static Thickness CheckMarkMargin
        {
            get
            {
                return new Thickness(3, 3, 3, 3);
            }
        }

        public static int CheckMarkWidth
        {
            get
            {
                return 16;
            }
        }

        public static int CheckMarkHeight
        {
            get
            {
                return 16;
            }
        }

        public string Image
        {
            get
            {
                // The selected item's color wins; before any item is selected, the color passed to
                // the constructor is used. For example, a selected Blue item gives
                // "/Assets/bluefoldericon.svg", and a value outside the listed cases falls back to
                // the light green icon.
                return (selectedColorType != null ? (uint)selectedColorType.ColorType : colorType) switch
                {
                    (uint)FolderColorType.LightGreen => "/Assets/lightgreenfoldericon.svg",
                    (uint)FolderColorType.Purple => "/Assets/purplefoldericon.svg",
                    (uint)FolderColorType.DarkPurple => "/Assets/darkpurplefoldericon.svg",
                    (uint)FolderColorType.Orange => "/Assets/orangefoldericon.svg",
                    (uint)FolderColorType.Gray => "/Assets/grayfoldericon.svg",
                    (uint)FolderColorType.Green => "/Assets/greenfoldericon.svg",
                    (uint)FolderColorType.Blue => "/Assets/bluefoldericon.svg",
                    _ => "/Assets/lightgreenfoldericon.svg", // Default to light green
                };
            }
        }

        [RelayCommand]
        public void ToggleFavoriteFolder()
        {
            // The field is flipped before the update because UpdateFolderInfo sends isFavorite.
            // For example, false becomes true and true is sent; if the server returns false, the
            // flag is flipped back to false and no notification or event follows.
            isFavorite = !isFavorite;
            var result = UpdateFolderInfo();
            if (result)
            {
                RaisePropertyChanged(nameof(IsFavorite));

                eventAggregator.GetEvent<EntitlementFolderUpdateEvent>()?.Publish(new EntitlementFolderUpdateEventArgs()
                {
                    DoneActionType = EntitlementFolderDoneActions.SetFavoriteDone,
                });
            }
            else
            {
                isFavorite = !isFavorite;
            }
        }

        public bool IsFavorite => isFavorite;

        /// <summary>
        /// Opens the name dialog in CreateSubfolder mode. The parent path is passed with a leading
        /// slash: "Work" becomes "/Work", while "/Work/Reports" is left unchanged.
        /// </summary>
        private async void ShowCreateSubFolderDialog()
        {
            var foldername = "";
            if (fullPath.StartsWith('/'))
            {
                foldername = fullPath;
            }
            else
            {
                foldername = "/" + fullPath;
            }

            // Only the newest dialog's token is kept, so the previous token is disposed before the
            // field is overwritten.
            contentDialogCloseToken?.Dispose();
            contentDialogCloseToken = new DialogCloseToken();

            await dialogService.ShowContentAsync(Resources.NewSubfolderTitle_Text,
                viewsService.EditEntitlementFolderNameView,
                new DialogParameters
                {
                    { "Server", Server },
                    { "ActionType", EntitlementFolderActions.CreateSubfolder },
                    { "Data", foldername }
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
        /// Passes the path unchanged, together with the color given at construction and the current
        /// favorite flag.
        /// </summary>
        private async void ShowEditEntitlementsDialog()
        {
            contentDialogCloseToken?.Dispose();
            contentDialogCloseToken = new DialogCloseToken();

            await dialogService.ShowContentAsync(Resources.EditEntitlementsTitle_Text,
                viewsService.EditFolderEntitlementsView,
                new DialogParameters
                {
                    { "Server", Server },
                    { "ActionType", EntitlementFolderActions.EditFolder },
                    { "Data", fullPath },
                    { "ColorType", colorType },
                    { "Favorite", isFavorite },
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
        /// Reuses the same view as subfolder creation, but in EditFolder mode and with the raw
        /// path.
        /// </summary>
        private async void ShowEditFolderNameDialog()
        {
            contentDialogCloseToken?.Dispose();
            contentDialogCloseToken = new DialogCloseToken();

            await dialogService.ShowContentAsync(Resources.EditFolderTitle_Text,
                viewsService.EditEntitlementFolderNameView,
                new DialogParameters
                {
                    { "Server", Server },
                    { "ActionType", EntitlementFolderActions.EditFolder },
                    { "Data", fullPath },
                    { "Favorite", isFavorite },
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

        [RelayCommand]
        public void Open()
        {
            // Title is the leaf name, and AssociatedData carries the full path that the folder
            // view receives as "Data".
            var navigationItem = new NavigationItem("ServerFolder", null)
            {
                Title = subFolder,
                Image = "EntitlementFoldersIcon/2px",
                ImageSolid = "EntitlementFoldersIcon/2pxSolid",
                View = viewsService.FolderEntitlementsView,
                AssociatedData = fullPath
            };

            navigationService.RequestNavigate(
                EntitlementFolderViewModel.RegionName,
                navigationItem.Title,
                navigationItem.View,
                new NavigationParameters
                {
                    { "Server", Server },
                    { "Data", navigationItem.AssociatedData },
                    { "ColorType", colorType },
                    { "Favorite", isFavorite }
                });
        }

        /// <summary>
        /// Collects the ids of entitlements that are in this folder and are not application
        /// sessions, then rewrites the folder under the same path, so nothing is renamed. The
        /// folder is sent with the current color and favorite flag. SelectedColorType must be set
        /// first, since its ColorType is read. The method returns false unless the server call
        /// reports success.
        /// </summary>
        private bool UpdateFolderInfo()
        {
            var result = false;
            var entitlements = new List<string>();
            foreach (var entitlement in Server.GetEntitlements())
            {
                if (!entitlement.IsApplicationSession && entitlement.IsItemInEntitlementFolder(fullPath))
                {
                    entitlements.Add(entitlement.Id);
                }
            }
            // Paths with and without a leading slash both reach the server update.
            if (fullPath.StartsWith('/'))
            {
                if (fullPath.LastIndexOf('/') != -1)
                {
                    result = Server.UpdateEntitlementFolder(fullPath, fullPath, entitlements.ToArray(), (uint)SelectedColorType.ColorType, isFavorite);
                }
            }
            else
            {
                result = Server.UpdateEntitlementFolder(fullPath, fullPath, entitlements.ToArray(), (uint)SelectedColorType.ColorType, isFavorite);
            }
            return result;
        }

        [RelayCommand]
        public void CreateSubFolder()
        {
            ShowCreateSubFolderDialog();
        }

        [RelayCommand]
        public void AddOrRemoveEntitlements()
        {
            ShowEditEntitlementsDialog();
        }

        [RelayCommand]
        public void EditFolderName()
        {
            ShowEditFolderNameDialog();
        }

        [RelayCommand]
        void Delete()
        {
            // The confirmation dialog and the deletion run inside the callback passed to
            // application.InvokeAsync.
            application.InvokeAsync(async () =>
            {
                var result = await dialogService.ShowContentAsync(Resources.DeleteEntitlementFolder_Text,
                Resources.DeleteEntitlementFolderDesc_Text,
                Resources.Delete_Text,
                Resources.Cancel_Text,
                null,
                DialogButton.Primary,
                windowManager.MainWindow,
                null,
                new[] { "DeleteFolderWarning" });
                if (result == DialogResult.Primary)
                {
                    // A folder is cleared by sending it with no entitlements, color 0 and not
                    // favorite; the same values are used for every descendant.
                    var entitlements = Array.Empty<string>();

                    Server.UpdateEntitlementFolder(fullPath, fullPath, entitlements, 0, false);

                    // The path is rewritten to "/path/" so that the prefix check matches only
                    // descendants. For example, "Work" becomes "/Work/", which matches
                    // "/Work/Reports" but not "/Workspace".
                    if (fullPath.StartsWith('/'))
                    {
                        fullPath += "/";
                    }
                    else
                    {
                        fullPath = "/" + fullPath + "/";
                    }

                    // Each server folder under the prefix is cleared. The results of these updates
                    // are not checked, and DeleteFolderDone is published either way.
                    var serverFolders = Server.GetEntitlementFolders();
                    foreach (var serverFolder in serverFolders)
                    {
                        var serverFolderName = serverFolder.Name;
                        if (serverFolderName.StartsWith(fullPath))
                        {
                            Server.UpdateEntitlementFolder(serverFolderName, serverFolderName, entitlements, 0, false);
                        }
                    }

                    eventAggregator.GetEvent<EntitlementFolderUpdateEvent>()?.Publish(new EntitlementFolderUpdateEventArgs()
                    {
                        DoneActionType = EntitlementFolderDoneActions.DeleteFolderDone,
                    });
                }
            });
        }

        private readonly IEventAggregator eventAggregator;
        private readonly IViewsService viewsService;
        private readonly IDialogService dialogService;
        private readonly IWindowManager windowManager;
        private readonly IApplication application;
        private readonly INavigationService navigationService;
        /// <summary>
        /// Read only in the constructor, to build fullPath.
        /// </summary>
        private readonly string parentFolder;
        private readonly string subFolder;

        /// <summary>
        /// "/parent/sub" when there is a parent, otherwise just the subfolder name with no leading
        /// slash.
        /// </summary>
        private string fullPath;
        /// <summary>
        /// The color given at construction. Selecting another color does not change it, yet it is
        /// what Image falls back to and what the edit dialog and Open pass on.
        /// </summary>
        private readonly uint colorType;
        private bool isFavorite;
        /// <summary>
        /// Stays null if the server has no folder whose name equals fullPath.
        /// </summary>
        private EntitlementFolderColorViewModel selectedColorType;

        private DialogCloseToken contentDialogCloseToken;

        public string Name => subFolder;

        public EntitlementFolderViewModel(
            string parentFolder, 
            string subFolder, 
            uint colorType, 
            bool isFavorite, 
            IServer server,
            IEventAggregator eventAggregator,
            IViewsService viewsService,
            IDialogService dialogService,
            IWindowManager windowManager,
            IApplication application,
            INavigationService navigationService)
        {
            this.parentFolder = parentFolder;
            this.subFolder = subFolder;
            this.colorType = colorType;
            this.isFavorite = isFavorite;
            Server = server;
            this.viewsService = viewsService;
            this.eventAggregator = eventAggregator;
            this.dialogService = dialogService;
            this.windowManager = windowManager;
            this.application = application;
            this.navigationService = navigationService;

            // For example, parent "Work" and sub "Reports" give "/Work/Reports", while an empty
            // parent with sub "Reports" gives "Reports".
            if (parentFolder.Length > 0)
            {
                fullPath = "/" + parentFolder + "/" + subFolder;
            } else
            {
                fullPath = subFolder;
            }

            var lightGreenColorItem = new EntitlementFolderColorViewModel(FolderColorType.LightGreen, "LightGreen");
            var purpleColorItem = new EntitlementFolderColorViewModel(FolderColorType.Purple, "Purple");
            var darkPurpleColorItem = new EntitlementFolderColorViewModel(FolderColorType.DarkPurple, "DarkPurple");
            var orangeColorItem = new EntitlementFolderColorViewModel(FolderColorType.Orange, "Orange");
            var grayColorItem = new EntitlementFolderColorViewModel(FolderColorType.Gray, "Gray");
            var greenColorItem = new EntitlementFolderColorViewModel(FolderColorType.Green, "Green");
            var blueColorItem = new EntitlementFolderColorViewModel(FolderColorType.Blue, "Blue");
            // Order matters: the lookup below indexes ColorItems by the folder's ColorType, which
            // assumes each FolderColorType value equals its item's position here.
            ColorItems.Add(lightGreenColorItem);
            ColorItems.Add(purpleColorItem);
            ColorItems.Add(darkPurpleColorItem);
            ColorItems.Add(orangeColorItem);
            ColorItems.Add(grayColorItem);
            ColorItems.Add(greenColorItem);
            ColorItems.Add(blueColorItem);

            var serverFolders = Server.GetEntitlementFolders();
            foreach (var serverFolder in serverFolders)
            {
                if (fullPath == serverFolder.Name )
                {
                    // Sets the field directly instead of the property, so construction triggers no
                    // server update and no published event.
                    selectedColorType = ColorItems[(int)serverFolder.ColorType];
                    selectedColorType.IsSelected = true;
                    break;
                }
            }
            // These are static constants, so the notifications only prompt bindings to read them.
            RaisePropertyChanged(nameof(CheckMarkMargin));
            RaisePropertyChanged(nameof(CheckMarkWidth));
            RaisePropertyChanged(nameof(CheckMarkHeight));
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Compares leaf names only, so "Reports" under two different parents counts as equal.
        /// GetHashCode matches this because ToString returns Name.
        /// </summary>
        public override bool Equals(object obj)
        {
            if ((obj == null) || (this.GetType() != obj.GetType()))
            {
                return false;
            }
            EntitlementFolderViewModel other = (EntitlementFolderViewModel)obj;
            return this.Name == other.Name;
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }
    }
}
