using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using Horizon.Client.Assets;
using Horizon.Client.SDK;
using System;

namespace Horizon.Client.Models
{
    /// <summary>
    /// Represents an item in the plugin list view.
    /// </summary>
    public partial class PluginListViewItem : ObservableObject
    {
        /// <summary>
        /// Gets or sets the install status of the plugin.
        /// </summary>
        [ObservableProperty]
        private string installStatus;

        /// <summary>
        /// Gets or sets the plugin ID.
        /// </summary>
        [ObservableProperty]
        private string id;

        /// <summary>
        /// Gets or sets the name of the plugin.
        /// </summary>
        [ObservableProperty]
        private string name;

        /// <summary>
        /// Gets or sets a value indicating whether the plugin is up to date.
        /// </summary>
        [ObservableProperty]
        private bool upToDate;

        /// <summary>
        /// Gets or sets the version of the plugin.
        /// </summary>
        [ObservableProperty]
        private string version;


        /// <summary>
        /// Gets or sets the installed version of the plugin.
        /// </summary>
        [ObservableProperty]
        private string installedVersion;

        /// <summary>
        /// Gets or sets a value indicating whether the plugin is an install-without-client plugin.
        /// </summary>
        [ObservableProperty]
        private bool isInstallWithoutClient;

        /// <summary>
        /// Updates the plugin list view item based plugin version manger.
        /// </summary>
        /// <param name="info">The updated plugin information.</param>
        public void UpdatePluginInfo(IHorizonPluginInfo info)
        {
            // Here a plugin that is not up to date is shown as install failed. Name, Id and
            // Version are left unchanged.
            UpToDate = info.UpToDate;
            if (UpToDate)
                InstallStatus = Resources.UpToDate_Text;
            else
                InstallStatus = Resources.InstallFailed_Text;

            InstalledVersion = info.InstalledVersion;
        }

        /// <summary>
        /// Updates the plugin list view item based on plugin file info.
        /// </summary>
        /// <param name="info">The updated plugin file information.</param>
        public void UpdatePluginFileInfo(IHorizonPluginInfo info)
        {
            // Status rules: up to date; no installed version (null or empty) means available;
            // otherwise an update is available. Every field is refreshed from info.
            UpToDate = info.UpToDate;
            if (info.UpToDate)
                InstallStatus = Resources.UpToDate_Text;
            else if (string.IsNullOrEmpty(info.InstalledVersion))
                InstallStatus = Resources.PluginAvailable_Text;
            else
                InstallStatus = Resources.PluginUpdateAvailable_Text;

            Name = info.Name;
            Id = info.Id;
            Version = info.Version;
            InstalledVersion = info.InstalledVersion;
            IsInstallWithoutClient = info.IsInstallWithoutClient;
        }

        /// <summary>
        /// Starts to install the plugin.
        /// </summary>
        public void StartToInstall()
        {
            // Only the status text changes. UpToDate keeps its value until a later update call.
            InstallStatus = Resources.Installing_Text;
        }
    }
}
