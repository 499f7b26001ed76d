/*
 * Onboarding page model for drive sharing, with two checkboxes that read and write the preference
 * store directly. One adds or removes the user's home directory in the shared directory list, and
 * the other toggles access to removable devices. On navigation it takes the host's navigation
 * service from the parameters, sets a theme-matched page image and loads the home-folder label
 * text from resources. Neither property caches a value, so the preference store is the single
 * source of truth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Horizon.Client.Contracts;
using Prism.Regions;
using Prism.Common;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using Horizon.Client.Assets;
using Horizon.Client.Services;

namespace Horizon.Client.ViewModels.OOBE;

public partial class OOBEDriveSharingPageViewModel : ViewModelBase, INavigationAware
{

    public OOBEDriveSharingPageViewModel(IPreference preference, ILoggerFactory loggerFactory)
    {
        this.preference = preference;
        this.logger = loggerFactory.GetLogger<OOBEDriveSharingPageViewModel>();
    }


    /// <summary>
    /// Read from the platform on every access; the property code below treats a null value as
    /// nothing to share.
    /// </summary>
    public string HomePath => Essentials.Platform.Current.HomePath;
    private const string PageImage = "Assets/oobe_driveSharing_light.svg";
    private const string PageImageDark = "Assets/oobe_driveSharing_dark.svg";

    private readonly IPreference preference;
    private readonly ILogger logger;
    private IOOBENavigationService? navigationService;

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        navigationService = (IOOBENavigationService?)navigationContext.Parameters["NavigationService"];

        // Set page image based on theme
        var isDark = Application.Current?.ActualThemeVariant == Avalonia.Styling.ThemeVariant.Dark;
        if (isDark)
        {
            navigationService!.SetPageImage(PageImageDark);
        }
        else
        {
            navigationService!.SetPageImage(PageImage);
        }

        // Initialize text bindings
        ShareHomeFolderText = Resources.OOBEDriveSharingShareHomeFolder_Text;
    }
    [ObservableProperty]
    private string shareHomeFolderText = "";

    public bool IsShareHomeFolder
    {
        get
        {
            // True only when the home path is in the shared list, so it follows the list even if
            // the list was changed elsewhere.
            var directories = preference.SharingDirectories.ToList();
            return HomePath != null && directories.Contains(HomePath);
        }
        set
        {
            logger?.For().Info("Share home folder ({homePath}): {value}.", HomePath, value);
            preference.SharingHomeDirectory = value;
            // Edits a copy of the list and writes the whole list back. Example: list ["/data"],
            // home "/home/u": setting true gives ["/data", "/home/u"], with no duplicate if the
            // path was already there; setting false removes every occurrence, leaving ["/data"].
            List<string> directories = preference.SharingDirectories.ToList();
            if (value)
            {
                if (HomePath != null && !directories.Contains(HomePath))
                    directories.Add(HomePath);
            }
            else
            {
                if (HomePath != null)
                    directories.RemoveAll(v => v == HomePath);
            }

            preference.SharingDirectories = directories;
            // Raised by hand because the value lives in the preference store, not in a generated
            // backing field.
            RaisePropertyChanged(nameof(IsShareHomeFolder));
        }
    }

    public bool IsShareRemovableDevices
    {
        get
        {
            return preference.SharingAccessRemovable;
        }
        set
        {
            preference.SharingAccessRemovable = value;
            RaisePropertyChanged(nameof(IsShareRemovableDevices));
        }
    }
}
