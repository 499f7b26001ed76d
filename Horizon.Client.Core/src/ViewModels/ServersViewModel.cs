/*
 * Backs the server selection list by rebuilding one ServerViewModel per saved server preference
 * each time the view is navigated to. Add, settings, connect and delete actions go to the event
 * aggregator or the server service, and a successful delete rebuilds the list. The auto-connect
 * choice lives in the preferences, and toggling it re-notifies only the rows whose flag can
 * change. Adding a server is gated by a lock that comes from the startup mode or from an
 * enforced-server group policy.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using ImTools;
using Prism.Events;
using Prism.Regions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels
{
    public partial class ServersViewModel : ViewModelBase, INavigationAware, ITechPreviewBannerInteraction
    {
        private readonly IEventAggregator eventAggregator;
        private readonly ILogger logger;
        private readonly IPreference preference;
        private readonly IGroupPolicies groupPolicies;
        private readonly IServerService serverService;
        private readonly IClientApplicationStartupMode startupMode;

        [ObservableProperty]
        private ObservableCollection<ServerViewModel> servers = [];

        [ObservableProperty]
        private object? selectedItem;

        private bool isPreviewToolTipVisible;

        public ServersViewModel(IEventAggregator eventAggregator, ILoggerFactory loggerFactory, IPreference preference, IGroupPolicies groupPolicies, IServerService serverService, IClientApplicationStartupMode startupMode)
        {
            this.eventAggregator = eventAggregator;
            logger = loggerFactory.GetLogger<ServersViewModel>();
            this.preference = preference;
            this.groupPolicies = groupPolicies;
            this.serverService = serverService;
            this.startupMode = startupMode;
        }

        [RelayCommand(CanExecute = nameof(CanAddServer))]
        internal void AddServer()
        {
            eventAggregator.GetEvent<NewServerAddingEvent>().Publish();
        }

        /// <summary>
        /// A locked setup still allows the first server to be added. For example, with LockServer
        /// true and one saved server this returns false, and with zero servers it returns true.
        /// </summary>
        internal bool CanAddServer()
        {
            return ((!IsServerLocked) || Servers.Count == 0);
        }

        /// <summary>
        /// A whitespace-only enforced URL counts as no policy.
        /// </summary>
        private bool IsServerLocked => startupMode.LockServer || !string.IsNullOrWhiteSpace(groupPolicies.EnforcedServerURL);

        [RelayCommand]
        public void Settings()
        {
            eventAggregator.GetEvent<ClientSettingsNavigationEvent>().Publish(new NavigationParameters());
        }

        [RelayCommand]
        public void Connect(Uri serverUri)
        {
            logger.For().Info("Connect to server {ServerUri}", serverUri);
            serverService.Connect(serverUri);
        }

        [RelayCommand]
        public void Delete(Uri serverUri)
        {
            logger.For().Info("Delete server {ServerUri}", serverUri);
            // The list is rebuilt only when the service reports that the delete happened.
            if (serverService.DeleteServer(serverUri))
            {
                RefreshServerList();
            }
        }

        [RelayCommand]
        public void ToggleAutoConnectServer(Uri uri)
        {
            // The previously flagged row must be captured before the preference changes, because
            // afterwards the search finds only the new one.
            var oldAutoConnectServer = Servers.FindFirst(s => s.IsAutoConnectServer);

            // Passing the current auto-connect URI again clears it, so the same command both sets
            // and unsets the choice.
            AutoConnectServer = uri.Equals(preference.AutoConnectServer) ? null : uri;
            // The setter writes straight to the preference and raises nothing itself.
            RaisePropertyChanged(nameof(AutoConnectServer));

            var newAutoConnectServer = Servers.FindFirst(s => s.IsAutoConnectServer);

            // Each row computes its flag on read, so both the old and the new row must be told to
            // re-read it. If an enforced server URL is set, it wins in
            // ServerViewModel.IsAutoConnectServer, and neither row's flag actually changes.
            oldAutoConnectServer?.RefreshAutoConnect();
            newAutoConnectServer?.RefreshAutoConnect();
        }

        public Uri? AutoConnectServer
        {
            get => preference.AutoConnectServer;
            set => preference.AutoConnectServer = value;
        }

        /// <summary>
        /// Gets or sets whether the preview tooltip is visible.
        /// </summary>
        public bool IsPreviewToolTipVisible
        {
            get => isPreviewToolTipVisible;
            set => SetProperty(ref isPreviewToolTipVisible, value);
        }

        /// <summary>
        /// Closes the preview tooltip.
        /// </summary>
        [RelayCommand]
        public void ClosePreviewToolTip()
        {
            IsPreviewToolTipVisible = false;
        }

        #region INavigationAware

        /// <summary>
        /// Returning true lets navigation reuse this instance.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The list is rebuilt on every arrival, so changes to the preferences made elsewhere
            // are picked up.
            RefreshServerList();
        }

        private void RefreshServerList()
        {
            Servers.Clear();

            foreach (var serverPreference in preference.Servers.OrEmpty())
            {
                Servers.Add(new ServerViewModel(serverPreference, preference, groupPolicies));
            }

            // The rows are new instances with reference equality, so an earlier selection is not
            // found here. The first row becomes selected, or null when the list is empty.
            if (!Servers.Contains(SelectedItem))
            {
                SelectedItem = Servers.FirstOrDefault();
            }

            // CanAddServer depends on Servers.Count, so the Add button's enabled state is
            // re-evaluated after each rebuild.
            AddServerCommand.NotifyCanExecuteChanged();
        }

        #endregion
    }
}
