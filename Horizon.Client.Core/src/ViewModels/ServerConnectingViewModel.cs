/*
 * Shows a server's connection attempt and turns its outcome into a verdict. OnNavigatedTo takes
 * the server from the navigation parameters, hooks general errors and connected events for that
 * exact server instance, and starts a one-shot 30-second timer. An error or the timer firing
 * reports a failed connection to the server service. A successful connect only stops the timer.
 * Hooks and timer are released on navigating away or on Dispose, and Cancel aborts authentication
 * and disconnects.
 */
using System.Diagnostics.CodeAnalysis;

using CommunityToolkit.Mvvm.Input;

using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.SDK;

using Prism.Events;
using Prism.Regions;

namespace Horizon.Client.ViewModels
{
    public partial class ServerConnectingViewModel : ViewModelBase, INavigationAware, IDisposable, IRegionMemberLifetime
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IServerService serverService;
        private readonly IClientApplicationStartupMode startupMode;
        private IServer server;
        private IEventHookToken? generalErrorEvent;
        private SubscriptionToken? connectedEvent;
        private Timer? connectionTimeoutTimer;

        private const int ConnectionTimeoutSeconds = 30;

        // Override the default KeepAlive from ViewModelBase
        // This view needs fresh initialization every time it's navigated to
        public new bool KeepAlive => false;

        /// <summary>
        /// Unattended startup hides the cancel button, so the attempt can then end only by
        /// connecting, by error or by timeout.
        /// </summary>
        public bool IsCancelButtonVisible => !startupMode.Unattended;

        [RelayCommand]
        public void Cancel()
        {
            server?.AuthenticationCanceled();
            server?.Disconnect(false);
        }

        /// <inheritdoc />
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        /// <inheritdoc />
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            CleanupResources();
            // Cleared after cleanup so a timer callback already in flight finds no server and
            // reports nothing.
            server = null!;
        }

        /// <inheritdoc />
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            server = navigationContext.Parameters.GetValue<IServer>("server");
            generalErrorEvent = eventAggregator.GetEvent<ServerGeneralErrorEvent>().RegisterHook(
                args =>
                {
                    // ReferenceEquals compares instances, so errors raised for any other server
                    // object, even one with the same address, are ignored here.
                    if (!ReferenceEquals(server, args.Server))
                    {
                        return false;
                    }

                    // The timer is stopped first so a later timeout cannot report a second failure
                    // for the same attempt.
                    DisableTimeout();
                    serverService.ConnectionFailed(server, new HorizonError { Message = args.Message });
                    return true;
                });

            connectedEvent = eventAggregator.GetEvent<ServerConnectedEvent>().Subscribe(connectedServer =>
            {
                if (ReferenceEquals(server, connectedServer))
                {
                    DisableTimeout();
                }
            });

            // A period of InfiniteTimeSpan makes the timer fire once, 30 seconds after navigation,
            // on a thread-pool thread.
            connectionTimeoutTimer = new Timer(OnConnectionTimeout, null, TimeSpan.FromSeconds(ConnectionTimeoutSeconds), Timeout.InfiniteTimeSpan);
        }

        private void DisableTimeout()
        {
            connectionTimeoutTimer?.Dispose();
            connectionTimeoutTimer = null;
        }

        private void OnConnectionTimeout(object? state)
        {
            // The server is null after OnNavigatedFrom, which turns a late callback into a no-op.
            if (server != null)
            {
                DisableTimeout();
                serverService.ConnectionFailed(server, new HorizonError { Message = string.Format(Resources.ConnectionTimeout_Message) });
            }
        }

        /// <summary>
        /// Always returns false for every error.
        /// </summary>
        public bool OnServerError(IServer server, ErrorTypes kind, string message, ExitCode? code) => false;

        public ServerConnectingViewModel(IEventAggregator eventAggregator, IServerService serverService, IClientApplicationStartupMode startupMode)
        {
            this.eventAggregator = eventAggregator;
            this.serverService = serverService;
            this.startupMode = startupMode;
        }

        private void CleanupResources()
        {
            generalErrorEvent?.Dispose();
            if (connectedEvent != null)
            {
                eventAggregator.GetEvent<ServerConnectedEvent>().Unsubscribe(connectedEvent);
            }
            connectionTimeoutTimer?.Dispose();
        }

        public void Dispose() => CleanupResources();
    }
}
