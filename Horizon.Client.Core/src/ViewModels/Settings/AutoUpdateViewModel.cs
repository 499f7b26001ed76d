/*
 * Drives a settings page for client auto-update and plugin updates. The update state and the
 * auto-check and auto-download flags are read from the update service rather than stored here, and
 * the state setter re-raises change notifications for every flag derived from it. On navigation to
 * the page it subscribes to update and plugin-install events on the UI thread, marks the service
 * view active, then either starts a check or replays the pending state, and rebuilds the plugin
 * list. Navigating away disposes those subscriptions and the plugin error dialog token. Progress
 * events are folded into one 0–100 bar, and a finished install relaunches the process.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Models.Services;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace Horizon.Client.ViewModels.Settings
{
    public partial class AutoUpdateViewModel : NavigationViewModelBase
    {
        private readonly IEventAggregator eventAggregator;
        #region Services

        private readonly IAutoUpdateService autoUpdateService;
        private readonly IPluginInstallationService pluginInstallService;
        private readonly IViewsService viewsService;
        private readonly IDialogService dialogService;
        private readonly ILogger logger;

        #endregion

        private readonly IGroupPolicies groupPolicies;
        private readonly IPreference preference;

        /// <summary>
        /// Close token handed to the plugin error dialog. It is null when no dialog has been shown
        /// since the last navigation away.
        /// </summary>
        private DialogCloseToken? pluginDialogCloseToken;

        [ObservableProperty] private string newVersionTitle;
        [ObservableProperty] private string newVersionReleaseNotes;
        /// <summary>
        /// One bar covers all download sub-phases, from 0 to 100. It is reset to 0 when a
        /// background download is cancelled.
        /// </summary>
        [ObservableProperty] private double autoUpdateProgress;
        [ObservableProperty] private bool isPluginInstalling;
        [ObservableProperty] private bool isTermSessionTipVisible;
        /// <summary>
        /// Replaced as a whole by LoadPluginsInfo; single items are only updated in place when a
        /// plugin install finishes.
        /// </summary>
        [ObservableProperty] private ObservableCollection<Models.PluginListViewItem> plugins;

        /// <summary>
        /// Auto update state
        /// </summary>
        public AutoUpdateState AutoUpdateState
        {
            get
            {
                // The state lives in the service, which is why OnNavigatedTo can restore the page
                // from it after the view is recreated.
                return autoUpdateService.AutoUpdateState;
            }
            set
            {
                autoUpdateService.AutoUpdateState = value;
                // The flags and titles below are computed from the state, so each needs its own
                // notification here. A new state-derived property must be added to this list or
                // the view will not refresh it.
                OnPropertyChanged(nameof(IsCheckingUpdate));
                OnPropertyChanged(nameof(IsNewUpdateAvailable));
                OnPropertyChanged(nameof(IsUpgrading));
                OnPropertyChanged(nameof(IsWaitForInstall));
                OnPropertyChanged(nameof(IsLatestBuild));
                OnPropertyChanged(nameof(AutoUpdateProgressTitle));
                OnPropertyChanged(nameof(LastCheckDesc));
                OnPropertyChanged(nameof(HasNewVersion));
            }
        }

        /// <summary>
        /// 是否正在检查更新
        /// </summary>
        public bool IsCheckingUpdate => AutoUpdateState == AutoUpdateState.CheckingUpdate;
        /// <summary>
        /// 是否有新版本可更新
        /// </summary>
        public bool IsNewUpdateAvailable => AutoUpdateState == AutoUpdateState.WaitForDownload;
        /// <summary>
        /// 是否正在更新版本
        /// </summary>
        public bool IsUpgrading => AutoUpdateState == AutoUpdateState.Downloading ||
                                   AutoUpdateState == AutoUpdateState.DownloadFailed ||
                                   AutoUpdateState == AutoUpdateState.Installing ||
                                   AutoUpdateState == AutoUpdateState.Installed ||
                                   AutoUpdateState == AutoUpdateState.InstallFailed;

        /// <summary>
        /// 是否等待安装更新
        /// </summary>
        public bool IsWaitForInstall => AutoUpdateState == AutoUpdateState.WaitForInstall;

        /// <summary>
        /// 是否已是最新版本
        /// </summary>
        public bool IsLatestBuild => AutoUpdateState == AutoUpdateState.NoNewVersion;


        /// <summary>
        /// 是否已启用自动检测更新
        /// </summary>
        public bool AutoCheckForUpdate
        {
            get
            {
                // Reads the value from the update service but writes it to the preference store,
                // so the two sides are not the same object.
                return autoUpdateService.AutoCheckForUpdate;
            }
            set
            {
                preference.AutoCheckForUpdate = value;
                // Enabling of the background-download checkbox depends on this flag, so both
                // dependent properties are re-raised.
                RaisePropertyChanged(nameof(DownloadUpdateInBackground));
                RaisePropertyChanged(nameof(DownloadUpdateInBackgroundCheckBoxEnable));
            }
        }

        /// <summary>
        /// 是否已启用自动该下载最新版本
        /// </summary>
        public bool DownloadUpdateInBackground
        {
            get
            {
                return autoUpdateService.AutoDownloadForUpdates;
            }
            set
            {
                preference.AutoDownloadForUpdates = value;
                // Turning background download off in the middle of a download aborts it, resets
                // the bar and returns to WaitForDownload, which makes IsNewUpdateAvailable true
                // again so the user can start the download by hand.
                if (!value && AutoUpdateState == AutoUpdateState.Downloading)
                {
                    autoUpdateService.Abort();
                    AutoUpdateProgress = 0;
                    AutoUpdateState = AutoUpdateState.WaitForDownload;
                }
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {            
            // Handlers run on the UI thread because they set bound properties. Each token is kept
            // so OnNavigatedFrom can unsubscribe.
            registeredEventTokens.Add(eventAggregator.GetEvent<NewVersionAvailableEvent>().Subscribe(OnNewVersionAvailable, ThreadOption.UIThread));

            registeredEventTokens.Add(eventAggregator.GetEvent<AutoUpdateProgressEvent>().Subscribe(OnAutoUpdateProgress, ThreadOption.UIThread));
            registeredEventTokens.Add(eventAggregator.GetEvent<NewVersionDownloadFailedEvent>().Subscribe(OnNewVersionDownloadFailed, ThreadOption.UIThread));
            registeredEventTokens.Add(eventAggregator.GetEvent<NewVersionDownloadedEvent>().Subscribe(OnNewVersionDownloaded, ThreadOption.UIThread));
            registeredEventTokens.Add(eventAggregator.GetEvent<NewVersionInstalledEvent>().Subscribe(OnNewVersionInstalled, ThreadOption.UIThread));
            registeredEventTokens.Add(eventAggregator.GetEvent<NewVersionInstallFailedEvent>().Subscribe(OnNewVersionInstallFailed, ThreadOption.UIThread));
            registeredEventTokens.Add(eventAggregator.GetEvent<NewVersionNotFoundEvent>().Subscribe(OnNewVersionNotFound, ThreadOption.UIThread));
            registeredEventTokens.Add(eventAggregator.GetEvent<CheckForUpdatesStartEvent>().Subscribe(CheckForUpdatesStart, ThreadOption.UIThread));
            // The plugin handlers are private, so they are wrapped in lambdas.
            registeredEventTokens.Add(eventAggregator.GetEvent<FileInstallInfoAllReadyEvent>().Subscribe(args => OnPluginInfoAllReady(args), ThreadOption.UIThread));
            registeredEventTokens.Add(eventAggregator.GetEvent<FileInstallDoneEvent>().Subscribe(args => OnPluginUpdateDone(args), ThreadOption.UIThread));
            registeredEventTokens.Add(eventAggregator.GetEvent<FileInstallAllDoneEvent>().Subscribe(args => OnPluginsUpdateAllDone(args), ThreadOption.UIThread));

            // Marks the page as shown for the service until OnNavigatedFrom clears it.
            autoUpdateService.IsViewActive = true;

            // With no known new version and auto-check on, a fresh check starts. Otherwise a
            // pending state is replayed: for example, returning after a finished download finds
            // WaitForInstall and refills the title and notes from the service's NewVersion.
            if (!HasNewVersion && (autoUpdateService?.AutoCheckForUpdate ?? false))
            {
                autoUpdateService.CheckForUpdates();
            }
            else if (AutoUpdateState == AutoUpdateState.WaitForDownload)
            {
                OnNewVersionAvailable(autoUpdateService.NewVersion);
            }
            else if (AutoUpdateState == AutoUpdateState.WaitForInstall)
            {
                OnNewVersionDownloaded();
            }

            // The plugin list is rebuilt on every visit, whichever update branch ran.
            LoadPluginsInfo();
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            autoUpdateService.IsViewActive = false;

            // Disposing each token unsubscribes its handler. Clearing the list keeps the next
            // visit from collecting stale tokens next to the new ones.
            foreach (var eventToken in registeredEventTokens)
                eventToken.Dispose();
            registeredEventTokens.Clear();

            // Releases the token of the last plugin error dialog so that a later dialog gets a
            // fresh one.
            pluginDialogCloseToken?.Dispose();
            pluginDialogCloseToken = null;
        }

        /// <summary>
        /// Only an explicit AutoUpdateAllowed of false disables the box, and a null policies object
        /// counts as allowed. The box is also disabled once a policy fixes AutoCheckForUpdate to
        /// any non-null value.
        /// </summary>
        public bool AutoUpdateCheckBoxEnable =>
            groupPolicies?.AutoUpdateAllowed != false && groupPolicies?.AutoCheckForUpdate == null;

        /// <summary>
        /// Also requires auto-check to be on, which is why the AutoCheckForUpdate setter re-raises
        /// this property.
        /// </summary>
        public bool DownloadUpdateInBackgroundCheckBoxEnable =>
            groupPolicies?.AutoUpdateAllowed != false && AutoCheckForUpdate && groupPolicies?.DownloadUpdateInBackground == null;

       
        /// <summary>
        /// Get whether has new version
        /// </summary>
        public bool HasNewVersion => autoUpdateService.HasNewVersion;

        public bool ShowCloseSessionWarning => false;

        public string InstallButtonTitle => Resources.AutoUpdateInstall_Text;

        /// <summary>
        /// Get current version information
        /// </summary>
        public string CurrentVersionInfo => string.Format(Resources.AutoUpdateCurrentVersion_Text,
            HorizonPlatform.MarketVersion, HorizonPlatform.ProductVersion, HorizonPlatform.BuildNumber);

        /// <summary>
        /// Get last check time description
        /// </summary>
        public string LastCheckDesc => string.Format(Resources.AutoUpdateLastCheckTime_Text, preference.AutoUpdateLastCheckTime);

        public string AutoUpdateProgressTitle
        {
            get
            {
                // A title is given only for the states that IsUpgrading covers; every other state
                // shows an empty title.
                return AutoUpdateState switch
                {
                    AutoUpdateState.Downloading => Resources.AutoUpdateDownloading_Text,
                    AutoUpdateState.DownloadFailed => Resources.AutoUpdateDownloadFailed_Text,
                    AutoUpdateState.Installing => Resources.AutoUpdateInstalling_Text,
                    AutoUpdateState.Installed => Resources.AutoUpdateInstalled_Text,
                    AutoUpdateState.InstallFailed => Resources.AutoUpdateInstallFailed_Text,
                    _ => string.Empty
                };
            }
        }

        #region Command

        /// <summary>
        /// Download latest client
        /// </summary>
        [RelayCommand]
        public void Download()
        {
            // Switches the view to Downloading at 0% before the service call, so the page changes
            // without waiting for the first progress event.
            OnAutoUpdateProgress(new AutoUpdateProgressEventArgs
            {
                Action = HorizonAutoUpdateAction.Downloading,
                Percent = 0
            });
            autoUpdateService.Download();
        }

        /// <summary>
        /// Install latest client
        /// </summary>
        [RelayCommand]
        public void Install()
        {
            // Switches the view to Installing at 0% before the service call.
            OnAutoUpdateProgress(new AutoUpdateProgressEventArgs
            {
                Action = HorizonAutoUpdateAction.Installing,
                Percent = 0
            });
            autoUpdateService.Install();

        }

        public void Relaunch()
        {
            // Starts a new instance from the current executable's path, then ends this process
            // with exit code 0. The order matters, because exiting first would never start the new
            // instance.
            Process.Start(Process.GetCurrentProcess().MainModule.FileName);
            Environment.Exit(0);
        }

        #endregion

        #region Event Handler

       
        /// <summary>
        /// Subscription tokens collected in OnNavigatedTo and disposed in OnNavigatedFrom.
        /// </summary>
        public List<SubscriptionToken> registeredEventTokens { get; private set; } = new List<SubscriptionToken>();

        #endregion


        /// <summary>
        /// Only stores the dependencies; no events are subscribed until the page is navigated to.
        /// </summary>
        public AutoUpdateViewModel(
            IGroupPolicies groupPolicies,
            IPreference preference,
            IEventAggregator eventAggregator,
            IAutoUpdateService autoUpdateService,
            IPluginInstallationService pluginInstallService,
            IViewsService viewsService,
            IDialogService dialogService,
            ILogger logger
            )
        {
            this.groupPolicies = groupPolicies;
            this.preference = preference;
            this.eventAggregator = eventAggregator;
            this.autoUpdateService = autoUpdateService;
            this.pluginInstallService = pluginInstallService;
            this.viewsService = viewsService;
            this.dialogService = dialogService;
            this.logger = logger;
        }

        public void CheckForUpdatesStart()
        {
            AutoUpdateState = AutoUpdateState.CheckingUpdate;
        }

        public void OnNewVersionAvailable(HorizonClientVersion horizonClientVersion)
        {
            // Builds the title from the market version, version and build number of the announced
            // release.
            NewVersionTitle = string.Format(Resources.AutoUpdateNewVersionTitle_Text, horizonClientVersion.MarketVersion,
                horizonClientVersion.Version, horizonClientVersion.BuildNumber);
            NewVersionReleaseNotes = horizonClientVersion.WhatIsNew;

            // When background download is on, the state is left alone, and the first download
            // progress event moves it to Downloading.
            if (!DownloadUpdateInBackground)
                AutoUpdateState = AutoUpdateState.WaitForDownload;
        }

        /// <summary>
        /// Download, Verify and Extract each take a third of the bar, for a Percent of 0–100:
        /// Verifying at 50 gives 50 × 0.33 + 33 = 49.5, and Extracting at 100 gives 33 + 67 = 100.
        /// Installing uses Percent unchanged. Any other action only re-raises the current value.
        /// </summary>
        public void OnAutoUpdateProgress(AutoUpdateProgressEventArgs progress)
        {
            // 进度条需要分为下载、安装两个阶段
            // 下载阶段有子阶段
            if (progress.Action == HorizonAutoUpdateAction.Downloading
                || progress.Action == HorizonAutoUpdateAction.Verifying
                || progress.Action == HorizonAutoUpdateAction.Extracting)
            {
                // The guard avoids raising every derived notification on each progress tick.
                if (AutoUpdateState != AutoUpdateState.Downloading)
                {
                    AutoUpdateState = AutoUpdateState.Downloading;
                }

                // 进度条改为0%-33%
                AutoUpdateProgress = progress.Percent * 0.33;

                // 增加偏移量
                if (progress.Action == HorizonAutoUpdateAction.Verifying)
                {
                    AutoUpdateProgress += 33;
                }
                else if (progress.Action == HorizonAutoUpdateAction.Extracting)
                {
                    AutoUpdateProgress += 67;
                }
            }
            else if (progress.Action == HorizonAutoUpdateAction.Installing)
            {
                if (AutoUpdateState != AutoUpdateState.Installing)
                {
                    AutoUpdateState = AutoUpdateState.Installing;
                }

                AutoUpdateProgress = progress.Percent;
            }
            RaisePropertyChanged(nameof(AutoUpdateProgress));
        }

        public void OnNewVersionDownloaded()
        {
            // Reads the version from the service instead of event arguments, so the same method
            // can be replayed from OnNavigatedTo.
            NewVersionTitle = string.Format(Resources.AutoUpdateNewVersionTitle_Text, autoUpdateService.NewVersion.MarketVersion,
                autoUpdateService.NewVersion.Version, autoUpdateService.NewVersion.BuildNumber);

            NewVersionReleaseNotes = autoUpdateService.NewVersion.WhatIsNew;

            AutoUpdateState = AutoUpdateState.WaitForInstall;
        }

        public void OnNewVersionDownloadFailed()
        {
            AutoUpdateState = AutoUpdateState.DownloadFailed;
        }

        public void OnNewVersionInstalled()
        {
            // Sets the bar to full, then relaunches. Relaunch exits the process, so nothing placed
            // after it would run.
            AutoUpdateState = AutoUpdateState.Installed;

            AutoUpdateProgress = 100;
            RaisePropertyChanged(nameof(AutoUpdateProgress));

            Relaunch();
        }

        public void OnNewVersionInstallFailed()
        {
            AutoUpdateState = AutoUpdateState.InstallFailed;
        }

        public void OnNewVersionNotFound()
        {
            AutoUpdateState = AutoUpdateState.NoNewVersion;
        }

        /// <summary>
        /// A null Plugins gives null &gt; 0, which is false.
        /// </summary>
        public bool HasPlugins => Plugins?.Count > 0;

        [RelayCommand]
        private void UpdatePlugin(string pluginId)
        {
            PerformPluginUpdate(pluginId);
        }

        private void PerformPluginUpdate(string installId)
        {
            // A non-empty id updates only that plugin. A null or empty id updates every plugin
            // that is not up to date. Items are marked as installing only when the service accepts
            // the request.
            if (installId?.Length > 0)
            {
                if (pluginInstallService.InstallPlugins(new List<string> { installId }))
                {
                    IsPluginInstalling = true;
                    Plugins.ToList().ForEach(item =>
                    {
                        if (item.Id == installId)
                            item.StartToInstall();
                    });
                }
            }
            else
            {
                // Lazy query; it is evaluated once for the id list and again for marking the
                // items.
                var toInstall = Plugins.Where(item => !item.UpToDate);
                if (pluginInstallService.InstallPlugins(toInstall.Select(item => item.Id).ToList()))
                {
                    IsPluginInstalling = true;
                    toInstall.ToList().ForEach(item => item.StartToInstall());
                }
            }
        }

        private void LoadPluginsInfo()
        {
            // 获取插件信息
            var newPlugins = new ObservableCollection<Models.PluginListViewItem>();
            // Empties the old collection before a new one replaces it.
            Plugins?.Clear();

            var installedPlugins = pluginInstallService.Plugins;
            // With no plugin data the page gets an empty list, and IsTermSessionTipVisible keeps
            // its previous value.
            if (installedPlugins is null)
            {
                Plugins = newPlugins;
                OnPropertyChanged(nameof(HasPlugins));
                return;
            }
            var sortedPlugins = installedPlugins.ToList();
            // Puts plugins that are not up to date first. List.Sort is not stable, so order among
            // equal items is not kept.
            sortedPlugins.Sort(ComparePluginUpToDate);

            foreach (var info in sortedPlugins)
            {
                var item = new Models.PluginListViewItem();
                item.UpdatePluginFileInfo(info);
                newPlugins.Add(item);
            }

            // The tip shows when any plugin that installs without the client still needs an
            // update.
            IsTermSessionTipVisible = newPlugins.Any(item => item.IsInstallWithoutClient && !item.UpToDate);
            Plugins = newPlugins;
            // HasPlugins is computed from Plugins, so it must be raised by hand.
            OnPropertyChanged(nameof(HasPlugins));
        }

        private int ComparePluginUpToDate(IHorizonPluginInfo srcInfo, IHorizonPluginInfo destInfo)
        {
            // Returns -1 when only the first plugin is out of date, 1 when only the second is, and
            // 0 when both match.
            if (!srcInfo.UpToDate && destInfo.UpToDate) return -1;
            else if (srcInfo.UpToDate && !destInfo.UpToDate) return 1;
            return 0;
        }

        private void OnPluginInfoAllReady(FileInstallInfoAllReadyEventArgs args)
        {
            logger.For("OnPluginInfoAllReady").Info("Information of the plugins of server: {Uri} is ready.", args.Server?.Uri);
            // Any server's plugin info becoming ready rebuilds the whole list.
            LoadPluginsInfo();
        }

        /// <summary>
        /// This function is invoked within the plugin iteration
        /// when the installation of current plugin is done.
        /// </summary>
        /// <param name="args">The installation result of the plugin.</param>
        private void OnPluginUpdateDone(FileInstallDoneEventArgs args)
        {
            logger.For("OnPluginUpdateDone").Info("Plugin {InstallId} installation is done.", args.Info.Id);
            // Updates the matching item in place; an id not in the list is ignored.
            Plugins.FirstOrDefault(item => item.Id == args.Info.Id)?.UpdatePluginInfo(args.Info);
        }

        /// <summary>
        /// This function is invoked when plugin iteration is done.
        /// </summary>
        private void OnPluginsUpdateAllDone(FileInstallAllDoneEventArgs args)
        {
            // The tip is recomputed because installs may have brought plugins up to date.
            IsTermSessionTipVisible = Plugins?.Any(item => item.IsInstallWithoutClient && !item.UpToDate) == true;
            // A null list counts as all up to date, so no error dialog is shown for it.
            var allUpToDate = Plugins?.All(item => item.UpToDate) ?? true;
            // The error dialog is shown only when this page started the install. For example, if
            // three plugins were queued and one is still out of date, the flag clears and the
            // dialog opens.
            if (IsPluginInstalling)
            {
                IsPluginInstalling = false;
                if (!allUpToDate)
                {
                    ShowPluginInstallationErrorDialog();
                }
            }
        }

        private async void ShowPluginInstallationErrorDialog()
        {
            try
            {
                // Any previous token is disposed before it is replaced by a new one.
                pluginDialogCloseToken?.Dispose();
                pluginDialogCloseToken = new DialogCloseToken();
                // Awaited inside an async void method, so a failure is caught and logged here
                // instead of escaping to the caller.
                await dialogService.ShowAlertAsyncWithOwner(
                    title: Resources.PluginUpdateDialog_Title,
                    messageView: viewsService.InstallationErrorHelpView,
                    dialogParameters: new DialogParameters(),
                    okActionTitle: Resources.Close_Text,
                    closeButton: DialogButton.Close,
                    closeTokenHolder: pluginDialogCloseToken);
            }
            catch (Exception e)
            {
                logger.For("ShowPluginInstallationErrorDialog").Error(e.ToString(), "Failed to show plugin installation error dialog.");
            }
        }
    }
}
