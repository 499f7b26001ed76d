using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Models.Requests;
using Horizon.Client.SDK;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;

namespace Horizon.Client.ViewModels
{
    /// <summary>
    /// One desktop or application tile of a server's entitlement lists.
    /// </summary>
    public class EntitlementViewModel : ViewModelBase, IEntitlementItem
    {
        private readonly IServer server;
        private readonly IServerService serverService;
        private readonly IEventAggregator eventAggregator;
        private readonly IGroupPolicies groupPolicies;
        private readonly ILogger logger;
        private readonly IServerSettingsService serverSettingsService;

        private DelegateCommand? launchCommand;
        private DelegateCommand? toggleFavoriteCommand;
        private DelegateCommand? settingsCommand;
        private DelegateCommand? logOffCommand;
        private DelegateCommand? resetCommand;
        private DelegateCommand? restartCommand;

        public EntitlementViewModel(IHorizonEntitlement entitlement, IServer server,
            IServerService serverService, IEventAggregator eventAggregator, IGroupPolicies groupPolicies,
            ILogger logger, IEntitlementItemService entitlementItemService,
            IServerSettingsService serverSettingsService)
        {
            Entitlement = entitlement;
            this.server = server;
            this.serverService = serverService;
            this.eventAggregator = eventAggregator;
            this.groupPolicies = groupPolicies;
            this.logger = logger;
            this.serverSettingsService = serverSettingsService;
        }

        public IHorizonEntitlement Entitlement { get; }

        public string Name => Entitlement.Name;

        public bool IsApplication => Entitlement.IsApplication;

        public string Icon => Entitlement.AppPreferredIcon;

        /// <summary>
        /// Reads and writes the server's own flag, so every list showing this entitlement agrees.
        /// </summary>
        public bool IsFavorite
        {
            get => Entitlement.IsFavorite;
            set
            {
                if (Entitlement.IsFavorite != value)
                {
                    Entitlement.IsFavorite = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// The app's multi-session choice, kept in its farm preference where the server reads it
        /// back when the app launches; only apps whose mode allows a change can be switched.
        /// </summary>
        public bool IsMultiLaunchEnabled
        {
            get => server.ServerPreference.GetFarm(Entitlement.OriginId)?.GetMultiSessionEnabled(Entitlement.Id) ?? Entitlement.IsMultiLaunchMode;
            set
            {
                if (Entitlement.IsMultiLaunchChangeAllowed() && IsMultiLaunchEnabled != value)
                {
                    Entitlement.IsMultiLaunchMode = value;
                    server.ServerPreference.GetFarm(Entitlement.OriginId)?.SetMultiSessionEnabled(Entitlement.Id, value);
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Favourites are off for an anonymous sign-in and when policy hides them, as in the lists.
        /// </summary>
        public bool CanToggleFavorite => !server.IsAnonymousAuthenticated && groupPolicies.HideFavoriteInToolbar != true;

        /// <summary>
        /// Queues a manual launch on the server and asks its scheduler to run it, the way the
        /// other launch requests reach the server.
        /// </summary>
        public DelegateCommand LaunchCommand => launchCommand ??= new DelegateCommand(() =>
        {
            logger?.For().Debug("Request launch of {Entitlement}.", Entitlement.Name);
            server.RequestEntitlementAction(new EntitlementLaunchRequest(serverService) { Entitlement = Entitlement.Id });
            eventAggregator.GetEvent<EntitlementRequestEvent>().Publish(server);
        });

        public DelegateCommand ToggleFavoriteCommand => toggleFavoriteCommand ??= new DelegateCommand(() =>
        {
            if (CanToggleFavorite)
            {
                IsFavorite = !IsFavorite;
            }
        });

        /// <summary>
        /// Opens the server settings page of this item's kind, with the item picked.
        /// </summary>
        public DelegateCommand SettingsCommand => settingsCommand ??= new DelegateCommand(() =>
            serverSettingsService.NavigateToPage(server, IsApplication ? SettingType.Applications : SettingType.Desktops, Entitlement.Id));

        /// <summary>
        /// Desktop menu: the application service confirms, then the server logs off, resets or
        /// restarts the desktop; a refusal comes back from the server as a warning.
        /// </summary>
        public DelegateCommand LogOffCommand => logOffCommand ??= new DelegateCommand(() =>
            eventAggregator.GetEvent<LogoffDesktopRequestEvent>().Publish(new LogoffDesktopRequestEventArgs { EntitlementId = Entitlement.Id, Server = server }));

        public DelegateCommand ResetCommand => resetCommand ??= new DelegateCommand(() =>
            eventAggregator.GetEvent<ResetDesktopRequestEvent>().Publish(new ResetDesktopRequestEventArgs { EntitlementId = Entitlement.Id, Server = server }));

        public DelegateCommand RestartCommand => restartCommand ??= new DelegateCommand(() =>
            eventAggregator.GetEvent<RestartDesktopRequestEvent>().Publish(new RestartDesktopRequestEventArgs { EntitlementId = Entitlement.Id, Server = server }));

        /// <summary>
        /// Called when the server has fetched the icons, so the tile reads its icon again.
        /// </summary>
        public void UpdateIcon() => RaisePropertyChanged(nameof(Icon));
    }
}
