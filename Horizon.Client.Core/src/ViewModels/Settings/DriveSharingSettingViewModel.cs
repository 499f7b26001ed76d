/*
 * Edits the list of local folders shared with remote sessions and keeps the stored preference and
 * the open sessions in line with it. OnNavigatedTo rebuilds FolderItems from
 * Preference.SharingDirectories. The Add and Remove commands, and the IsShareHomeFolder and
 * IsSharingAccessRemovable setters, change the list or the flag and then call ApplySharingItems.
 * That method writes the folder paths back to the preference and passes them, with the
 * removable-drive flag, to SetFolderRedirection on each session of the server. The home folder
 * goes through IsShareHomeFolder, which also sets SharingHomeDirectory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;
using Microsoft.Extensions.Logging;
using Prism.Mvvm;
using Prism.Regions;

using Resources = Horizon.Client.Assets.Resources;

namespace Horizon.Client.ViewModels.Settings;

public partial class DriveSharingSettingViewModel : ServerSettingViewModelBase
{
    private readonly ILogger logger;
    private readonly IPreference preference;
    private readonly IGroupPolicies groupPolicies;

    [ObservableProperty]
    private SharingItem selectedItem;

    [ObservableProperty]
    private ObservableCollection<SharingItem> folderItems;

    [ObservableProperty]
    private string shareLocalFiles;

    public IPreference Preference => this.preference;
    public string HomePath => Platform.Current.HomePath;

    [RelayCommand]
    private async void Add(Window topWindow)
    {
        // Only one folder can be picked; if nothing is picked the result is empty and nothing
        // changes.
        var result = await topWindow.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions { AllowMultiple = false });
        if (result.Count > 0)
        {
            var folderPath = result.First().Path;
            // A file URI yields its local path and a relative one its original text; the path is
            // then made absolute and loses any trailing separator, so a picked "/home/u/" becomes
            // "/home/u" before the case-insensitive home-folder check.
            var path = folderPath.IsAbsoluteUri ? folderPath.LocalPath : folderPath.OriginalString;
            path = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path));
            if (string.Equals(path, this.HomePath, StringComparison.OrdinalIgnoreCase))
            {
                this.IsShareHomeFolder = true;
            }
            else
            {
                AddFolder(path);
            }
        }
    }

    private void AddFolder(string folderPath)
    {
        // A path already listed, matched as an exact string, is ignored, so the list holds no
        // duplicates.
        if (GetFolder(folderPath) is not null)
            return;

        var item = new SharingItem
        {
            Image = GetImageResourceKey(folderPath),
            FolderPath = folderPath,
            IsValid = FileSystem.Current.DirectoryExists(folderPath)
        };
        // The new folder becomes the selection before the change is applied.
        FolderItems.Add(item);
        SelectedItem = item;
        ApplySharingItems();
    }

    [RelayCommand]
    private void Remove(SharingItem item)
    {
        if (item is null)
            return;

        // The home folder is removed through IsShareHomeFolder so that SharingHomeDirectory is
        // cleared as well.
        if (string.Equals(item.FolderPath, this.HomePath))
        {
            IsShareHomeFolder = false;
            return;
        }

        RemoveFolder(item.FolderPath);
    }

    private void RemoveFolder(string folderPath)
    {
        var item = GetFolder(folderPath);
        if (item == null)
        {
            return;
        }

        // After removal the item now at the same index is selected, or the first item if the
        // removed one was last; e.g. removing index 2 of three leaves two and selects index 0. An
        // emptied list leaves SelectedItem unchanged.
        var index = this.FolderItems.IndexOf(item);
        if (this.FolderItems.Remove(item))
        {
            if (this.FolderItems.Count > 0)
            {
                var ncount = index >= this.FolderItems.Count ? 0 : index;
                SelectedItem = this.FolderItems[ncount];
            }
        }
        ApplySharingItems();
    }

    private void ApplySharingItems()
    {
        // The preference gets the paths in list order, and every session is then updated with the
        // full list and the current removable-drive flag.
        this.Preference.SharingDirectories = this.FolderItems.Select(item => item.FolderPath);
        foreach (var session in this.Server.Sessions)
        {
            session.RemoteContext.SetFolderRedirection(
                this.Preference.SharingAccessRemovable,
                this.preference.SharingDirectories.ToList());
        }
    }

    public bool IsShareHomeFolder
    {
        get
        {
            // Reads the stored directory list rather than SharingHomeDirectory, so the box shows
            // whether the home path is in the shared folders.
            return this.Preference.SharingDirectories.ToList().Contains(this.HomePath);
        }

        set
        {
            // The flag is stored before the list changes; AddFolder returns early for a path
            // already listed, and RemoveFolder for one not listed.
            this.Preference.SharingHomeDirectory = value;
            if (value)
            {
                AddFolder(this.HomePath);
            }
            else
            {
                RemoveFolder(this.HomePath);
            }
            RaisePropertyChanged(nameof(IsShareHomeFolder));
        }
    }

    private SharingItem GetFolder(string path)
    {
        // Uses the field, so it returns null while FolderItems is unset; matching is exact and
        // case-sensitive.
        return this.folderItems?.FirstOrDefault(item => item.FolderPath == path);
    }

    public bool IsSharingAccessRemovable
    {
        get
        {
            return this.Preference.SharingAccessRemovable;
        }

        set
        {
            this.Preference.SharingAccessRemovable = value;
            RaisePropertyChanged(nameof(IsSharingAccessRemovable));
            // Open sessions are updated right away with the new flag and the current folders.
            ApplySharingItems();
        }
    }

    public string Title { get; } = Resources.StorageDriveSetting_GlobalSharing;

    public DriveSharingSettingViewModel(IPreference preference, IGroupPolicies groupPolicies, ILogger logger)
    {
        this.preference = preference;
        this.groupPolicies = groupPolicies;
        this.logger = logger;
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);

        this.ShareLocalFiles = string.Format(Resources.DriveSharing_ShareLocalFiles, this.HomePath);

        // A new collection is built on each navigation from the stored directories, so changes
        // made to the preference elsewhere show up here.
        this.FolderItems = [];
        foreach (var item in this.Preference.SharingDirectories.ToList())
        {
            this.FolderItems.Add(new SharingItem
            {
                Image = GetImageResourceKey(item),
                FolderPath = item,
                IsValid = FileSystem.Current.DirectoryExists(item)
            });
        }

        // OnNavigatedFrom sets SelectedItem to null, so each visit starts with the first folder
        // selected.
        if (this.SelectedItem is null && this.FolderItems.Count > 0)
        {
            this.SelectedItem = this.FolderItems.First();
        }

        // Both properties read the preference directly, so their change is raised by hand for the
        // view to refresh.
        RaisePropertyChanged(nameof(IsShareHomeFolder));
        RaisePropertyChanged(nameof(IsSharingAccessRemovable));
    }

    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
        base.OnNavigatedFrom(navigationContext);
        this.SelectedItem = null;
        this.FolderItems?.Clear();
        this.ShareLocalFiles = String.Empty;
    }

    /// <summary>
    /// Lib resource key of the path
    /// </summary>
    public string GetImageResourceKey(string folderPath)
    {
        // A path that is a drive root gets the drive icon key and any other path the folder icon
        // key.
        return FileSystem.Current.IsDirectoryDrive(folderPath) ? "DriveSharing/2px" : "DriveSharingFolder/2px";
    }
}

/// <summary>
/// One row of the shared-folder list: its path, whether the directory existed when the row was
/// made, and its icon resource key.
/// </summary>
public class SharingItem()
{
    public string FolderPath { get; set; }
    public bool IsValid { get; set; }
    public string Image { get; set; }
}
