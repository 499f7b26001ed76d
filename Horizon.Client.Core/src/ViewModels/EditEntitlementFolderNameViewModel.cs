/*
 * Dialog view model that checks a folder name, turns it into a full folder path, and then either
 * renames an existing folder tree or opens the item picker for a new folder. OnDialogOpened must
 * run first, because it stores the server, action, path data and favourite flag that Done, PathOf
 * and Rename all read. Done closes this dialog before it acts, so only validation errors are shown
 * here. When a folder is added or renamed, an EntitlementFolderUpdateEvent carries the new path to
 * listeners.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.UI;
using Prism.Events;
using Prism.Services.Dialogs;
using IDialogService = Horizon.Client.UI.IDialogService;
using DialogResult = Horizon.Client.UI.DialogResult;

namespace Horizon.Client.ViewModels;

/// <summary>
/// Names a new folder, then hands it to the item picker, or renames a folder together with its subfolders.
/// Folder paths are "Name" at the top level and "/Parent/Name" below it.
/// </summary>
public partial class EditEntitlementFolderNameViewModel : ViewModelBase, IDialogAware
{
    private readonly IEventAggregator eventAggregator;
    private readonly IDialogService dialogService;
    private readonly IViewsService viewsService;
    private readonly IWindowManager windowManager;

    private IServer server;
    private EntitlementFolderActions actionType;
    /// <summary>
    /// When renaming, this is the folder's current path; when creating a subfolder, it is the
    /// parent's path. It is empty when no Data was passed.
    /// </summary>
    private string data;
    private bool isFavorite;

    [ObservableProperty]
    private string? name;
    [ObservableProperty]
    private string? error;

    public EditEntitlementFolderNameViewModel(IEventAggregator eventAggregator, IDialogService dialogService, IViewsService viewsService, IWindowManager windowManager)
    {
        this.eventAggregator = eventAggregator;
        this.dialogService = dialogService;
        this.viewsService = viewsService;
        this.windowManager = windowManager;
    }

    private bool IsRenaming => actionType == EntitlementFolderActions.EditFolder;

    /// <summary>
    /// The button reads Save for a rename, which finishes here, and Next otherwise, because the
    /// item picker follows.
    /// </summary>
    public string DoneText => IsRenaming ? Resources.EditEntitlementFolderSave_Text : Resources.EditEntitlementFolderNext_Text;

    /// <summary>
    /// A subfolder's path is its parent's path (passed with a leading '/') and the name; a renamed
    /// folder keeps its parent.
    /// </summary>
    private string PathOf(string folderName) => actionType switch
    {
        EntitlementFolderActions.CreateSubfolder => data + "/" + folderName,
        EntitlementFolderActions.EditFolder when data.StartsWith('/') => data[..(data.LastIndexOf('/') + 1)] + folderName,
        _ => folderName,
    };

    [RelayCommand]
    private async Task Done()
    {
        // A null name becomes empty and is then caught by the first check below.
        var folderName = Name?.Trim() ?? string.Empty;
        var path = PathOf(folderName);
        var folders = server.GetEntitlementFolders();
        // The first check that matches wins. "a/b" gets the invalid-name error before any
        // duplicate test. Renaming "/Work/Docs" to "Docs" rebuilds "/Work/Docs", which equals
        // data, so it gets the no-change error. The duplicate test compares full paths exactly.
        Error = folderName.Length == 0 ? Resources.EmptyFolderNameDesc_Text
            : folderName.Contains('/') ? Resources.InvalidFolderNameDesc_Text
            : IsRenaming && path == data ? Resources.NoChangeToFolderNameOrTypeDesc_Text
            : folders.Any(folder => folder.Name == path) ? Resources.ExistsFolderNameDesc_Text
            : null;
        // Error stays set for the view to show, and the dialog stays open so the user can correct
        // the name.
        if (Error != null)
        {
            return;
        }

        // This dialog closes before the rename or the picker runs; the picker is a separate dialog
        // owned by the main window.
        RequestClose?.Invoke(DialogResult.Primary);
        if (IsRenaming)
        {
            Rename(folders, path);
            return;
        }

        // A folder exists only with items in it, so it is made when the picker saves them.
        await dialogService.ShowContentAsync(Resources.SelectFolderEntitlementCreate_Text, viewsService.EditFolderEntitlementsView,
            new DialogParameters
            {
                { "Server", server },
                { "ActionType", actionType },
                { "Data", path },
                { "Favorite", isFavorite },
            }, null, null, null, DialogButton.Primary, windowManager.MainWindow);
        // The folder exists only if the picker saved items into it, so a cancelled picker
        // publishes nothing.
        if (server.GetEntitlementFolders().Any(folder => folder.Name == path))
        {
            eventAggregator.GetEvent<EntitlementFolderUpdateEvent>()?.Publish(new EntitlementFolderUpdateEventArgs()
            {
                EntitlementFolderName = path,
                DoneActionType = EntitlementFolderDoneActions.AddFolderDone,
            });
        }
    }

    /// <summary>
    /// Saves the folder and each folder below it under the new path, with their items, colour and
    /// favourite flag unchanged.
    /// </summary>
    private void Rename(IList<SDK.IHorizonEntitlementFolder> folders, string path)
    {
        // Both paths get a leading and a trailing '/', so "Work" becomes "/Work/". The trailing
        // '/' stops "/Workshop" from matching, and a subfolder "/Work/Docs" renamed to "Play"
        // becomes "/Play/Docs".
        var oldPrefix = (data.StartsWith('/') ? data : "/" + data) + "/";
        var newPrefix = (path.StartsWith('/') ? path : "/" + path) + "/";
        var entitlements = server.GetEntitlements();
        // This uses the folder list read before the dialog closed, and the renamed folder is
        // matched by its exact path.
        foreach (var folder in folders.Where(folder => folder.Name == data || folder.Name.StartsWith(oldPrefix)))
        {
            // Items are found by the folder's old name before it is updated, and application
            // sessions are left out of the saved ids.
            var ids = entitlements.Where(e => !e.IsApplicationSession && e.IsItemInEntitlementFolder(folder.Name)).Select(e => e.Id).ToArray();
            var newName = folder.Name == data ? path : newPrefix + folder.Name[oldPrefix.Length..];
            server.UpdateEntitlementFolder(folder.Name, newName, ids, folder.ColorType, folder.IsFavorite);
        }

        // A single event is published after every folder in the tree has been saved, and it
        // carries the new top path.
        eventAggregator.GetEvent<EntitlementFolderUpdateEvent>()?.Publish(new EntitlementFolderUpdateEventArgs()
        {
            EntitlementFolderName = path,
            DoneActionType = EntitlementFolderDoneActions.EditFolderNameDone,
        });
    }

    [RelayCommand]
    private void Cancel()
    {
        RequestClose?.Invoke(DialogResult.None);
    }

    public bool CanCloseDialog() => true;

    public void OnDialogClosed(DialogResult result)
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        server = parameters.GetValue<IServer>("Server");
        actionType = parameters.GetValue<EntitlementFolderActions>("ActionType");
        data = parameters.GetValue<string>("Data") ?? string.Empty;
        isFavorite = parameters.GetValue<bool>("Favorite");
        // A rename pre-fills the last path segment: "/Work/Docs" gives "Docs". For "Work",
        // LastIndexOf returns -1, the start becomes 0, and the whole name is kept.
        Name = IsRenaming ? data[(data.LastIndexOf('/') + 1)..] : string.Empty;
        // DoneText depends on actionType, which has only just been set, so the view is told to
        // read it again.
        RaisePropertyChanged(nameof(DoneText));
    }

    public event Action<DialogResult>? RequestClose;
}
