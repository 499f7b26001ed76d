using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Models;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Services.Dialogs;
using Resources = Horizon.Client.Assets.Resources;

namespace Horizon.Client.ViewModels.Settings;

/// <summary>
/// View model for the plugin update settings section, supporting single and bulk plugin installation.
/// </summary>
public partial class PluginUpdateSettingViewModel : ServerSettingViewModelBase
{
    private readonly IViewsService viewsService;
    private readonly IDialogService dialogService;
    private readonly IEventAggregator eventAggregator;
    private readonly IPluginInstallationService pluginInstallService;
    private readonly ILogger logger;
    /// <summary>
    /// Tokens from the three installation subscriptions made in Initialize; they are disposed only
    /// in the finalizer.
    /// </summary>
    private readonly List<SubscriptionToken> subscriptionTokens = [];

    /// <summary>
    /// Gets or sets a value indicating whether plugin updates are allowed.
    /// </summary>
    [ObservableProperty] private bool allowPluginUpdate;

    /// <summary>
    /// Refreshed only when all installs finish; it decides whether the error dialog is shown.
    /// </summary>
    private bool allPluginsUpToDate;
    /// <summary>
    /// Kept so that a new error dialog first disposes the token of the one before it.
    /// </summary>
    private DialogCloseToken contentDialogCloseToken;

    /// <summary>
    /// Gets or sets a value indicating whether plugin installation is in progress.
    /// </summary>
    [ObservableProperty] private bool isInstalling;

    /// <summary>
    /// Gets or sets a value indicating whether to show the "log out and retake" tip.
    /// </summary>
    [ObservableProperty] private bool isTermSessionTipVisible;

    /// <summary>
    /// Gets or sets the collection of plugins available for review and installation.
    /// </summary>
    [ObservableProperty] private ObservableCollection<PluginListViewItem> plugins;

    /// <summary>
    /// Initializes a new instance of the <see cref="PluginUpdateSettingViewModel"/> class.
    /// </summary>
    /// <param name="viewsService">Service for accessing help view locations.</param>
    /// <param name="dialogService">Service for showing confirmation dialogs.</param>
    /// <param name="eventAggregator">Event aggregator for subscribing to installation events.</param>
    /// <param name="pluginInstallService">Service for managing plugin installation.</param>
    /// <param name="logger">Application logger.</param>
    /// <param name="server">The server whose settings are being managed.</param>
    public PluginUpdateSettingViewModel(
        IViewsService viewsService,
        IDialogService dialogService,
        IEventAggregator eventAggregator,
        IPluginInstallationService pluginInstallService,
        ILogger logger,
        IServerService server)
    {
        this.dialogService = dialogService;
        this.viewsService = viewsService;
        this.eventAggregator = eventAggregator;
        this.pluginInstallService = pluginInstallService;
        this.logger = logger;
        Initialize();
    }

    /// <summary>
    /// Destructor that disposes all event subscription tokens.
    /// </summary>
    ~PluginUpdateSettingViewModel()
    {
        subscriptionTokens.ForEach(token => token.Dispose());
        subscriptionTokens.Clear();
    }

    /// <summary>
    /// Triggers plugin(s) update installation process.
    /// </summary>
    /// <param name="pluginId">When it contains a valid id string, only that plugin is installed; otherwise all outdated plugins are installed.</param>
    [RelayCommand]
    private void Update(string pluginId)
    {
        UpdatePlugins(pluginId);
    }

    /// <summary>
    /// Performs the installation of either a single or multiple plugins.
    /// </summary>
    /// <param name="installId">The ID of a specific plugin to install, or null for all outdated plugins.</param>
    private void UpdatePlugins(string installId)
    {
        // Null and empty both fall through to the install-all branch, so an empty command
        // parameter updates every outdated plugin.
        if (installId?.Length > 0)
        {
            List<string> ids = [installId];
            // Items are marked as installing only when the service accepts the request; on a false
            // return the list and IsInstalling stay as they were.
            if (pluginInstallService.InstallPlugins(ids))
            {
                IsInstalling = true;
                Plugins.ToList().ForEach(item =>
                {
                    if (item.Id == installId)
                    {
                        item.StartToInstall();
                    }
                });
            }
        }
        else
        {
            // Deferred query: it is evaluated again by Select and by ToList below, so both see the
            // same outdated items only while Plugins is not changed in between.
            IEnumerable<PluginListViewItem> items = Plugins.Where(item => !item.UpToDate);
            if (pluginInstallService.InstallPlugins(items.Select(item => item.Id).ToList()))
            {
                IsInstalling = true;
                // Matches the ids sent to the service, so only plugins that were requested show
                // install progress.
                items.ToList().ForEach(item => { item.StartToInstall(); });
            }
        }
    }

    /// <summary>
    /// Displays an alert dialog informing the user of an installation error and directing them to help.
    /// </summary>
    private async void ShowInstallationErrorDialog()
    {
        // Disposing the previous token before making a new one keeps a single live token for the
        // latest dialog.
        contentDialogCloseToken?.Dispose();
        contentDialogCloseToken = new DialogCloseToken();
        await dialogService.ShowAlertAsyncWithOwner(Resources.PluginUpdateDialog_Title,
            viewsService.InstallationErrorHelpView, new DialogParameters(), null, null,
            "Close", DialogButton.Close, null, null, null,
            contentDialogCloseToken);
    }

    /// <summary>
    /// Updates the displayed plugin information for a specific plugin in the collection.
    /// </summary>
    /// <param name="info">The updated plugin information.</param>
    private void UpdatePluginInfo(IHorizonPluginInfo info)
    {
        // Completion events for ids not in the list are ignored, for example after a reload has
        // replaced the collection.
        Plugins.FirstOrDefault(item => item.Id == info.Id)?.UpdatePluginInfo(info);
    }

    /// <summary>
    /// Loads plugin information from the installation service and populates the plugins collection.
    /// </summary>
    private void LoadPluginsInfo()
    {
        // Built apart and assigned at the end, so Plugins raises one change notification instead
        // of one per item.
        ObservableCollection<PluginListViewItem> pluginList = [];
        Plugins?.Clear();
        IList<IHorizonPluginInfo> plugins = pluginInstallService.Plugins;
        // When the service has no plugin list yet, the old items are still cleared and Plugins
        // keeps the emptied collection, or gets an empty one if it had none.
        if (plugins is null)
        {
            Plugins ??= pluginList;
            return;
        }

        List<IHorizonPluginInfo> newPlugins = plugins.ToList();
        // List.Sort is not stable, so plugins with the same UpToDate state may change their
        // relative order on each reload.
        newPlugins.Sort(CompareFileUpToDate);
        foreach (IHorizonPluginInfo info in newPlugins)
        {
            PluginListViewItem item = new PluginListViewItem();
            item.UpdatePluginFileInfo(info);
            pluginList.Add(item);
        }

        // The tip shows only when some outdated plugin installs without the client.
        IsTermSessionTipVisible = pluginList.Any(item => item.IsInstallWithoutClient && !item.UpToDate);
        Plugins = pluginList;
    }

    /// <summary>
    /// Compares two plugin info objects to determine their sort order based on up-to-date status.
    /// </summary>
    /// <param name="srcInfo">The source plugin info.</param>
    /// <param name="destInfo">The destination plugin info.</param>
    /// <returns>Negative if source is up-to-date and destination is not, positive if reversed, zero if equal.</returns>
    private int CompareFileUpToDate(IHorizonPluginInfo srcInfo, IHorizonPluginInfo destInfo)
    {
        if (srcInfo.UpToDate && !destInfo.UpToDate)
        {
            return -1;
        }

        if (!srcInfo.UpToDate && destInfo.UpToDate)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Initializes the view model by loading plugin information and subscribing to installation events.
    /// </summary>
    private void Initialize()
    {
        // Loading comes before subscribing, so an info-ready event raised during construction is
        // not handled here; the list is still refreshed on the next one.
        LoadPluginsInfo();
        subscriptionTokens.Add(eventAggregator.GetEvent<FileInstallInfoAllReadyEvent>()
            .Subscribe(OnPluginInfoAllReady, ThreadOption.UIThread));
        subscriptionTokens.Add(eventAggregator.GetEvent<FileInstallDoneEvent>()
            .Subscribe(OnPluginUpdateDone, ThreadOption.UIThread));
        subscriptionTokens.Add(eventAggregator.GetEvent<FileInstallAllDoneEvent>()
            .Subscribe(OnPluginsUpdateAllDone, ThreadOption.UIThread));
    }

    /// <summary>
    /// Handles the event when plugin information is ready from the server.
    /// </summary>
    /// <param name="args">The event arguments containing server and plugin information.</param>
    private void OnPluginInfoAllReady(FileInstallInfoAllReadyEventArgs args)
    {
        logger.For().Info("Information of the plugins of server: {Uri} is ready.", args.Server?.Uri);
        LoadPluginsInfo();
    }

    /// <summary>
    /// Handles the event when plugin updates are complete, checking overall up-to-date status.
    /// </summary>
    /// <param name="args">The event arguments.</param>
    private void OnPluginsUpdateAllDone(FileInstallAllDoneEventArgs args)
    {
        IsTermSessionTipVisible = Plugins.Any(item => item.IsInstallWithoutClient && !item.UpToDate);
        // Empty Plugins counts as all up to date, so no error dialog is shown.
        allPluginsUpToDate = !Plugins.Any(item => !item.UpToDate);

        // Only installs started from this page are reported; a completion event while IsInstalling
        // is false just refreshes the tip.
        if (IsInstalling)
        {
            IsInstalling = false;
            if (!allPluginsUpToDate)
            {
                // Any plugin still outdated after the run counts as a failure, including ones that
                // were not part of a single-plugin request.
                ShowInstallationErrorDialog();
            }
        }
    }

    /// <summary>
    /// Handles the event when a single plugin update is completed.
    /// </summary>
    /// <param name="args">The event arguments.</param>
    private void OnPluginUpdateDone(FileInstallDoneEventArgs args)
    {
        logger.For().Info("File {InstallId} installation is done.", args.Info.Id);
        UpdatePluginInfo(args.Info);
    }
}
