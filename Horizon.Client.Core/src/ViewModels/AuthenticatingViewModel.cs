/*
 * View model for the screen shown while a server authenticates. Navigating to it reads the server
 * and endpoint from the navigation parameters and hooks ServerGeneralErrorEvent. Navigating away
 * disposes the hook and clears both. While it is active, a not-entitled error for its server only
 * stops the progress display, and any other error for that server is reported to the server
 * service as an authentication failure. Cancel cancels the endpoint's authentication and then
 * disconnects the server.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.UI;
using Horizon.Client.SDK;
using Prism.Common;
using Prism.Events;
using Prism.Regions;
using System.Diagnostics.CodeAnalysis;

namespace Horizon.Client.ViewModels
{
    [SuppressMessage("Design", "CA1001:Types that own disposable fields should be disposable", Justification = "<Pending>")]
    public partial class AuthenticatingViewModel : ViewModelBase, INavigationAware, IRegionMemberLifetime
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IServerService serverService;
        private readonly IAuthenticationEndpointService authenticationEndpointService;

        /// <summary>
        /// Held so the hook can be disposed on navigation away, or before hooking again.
        /// </summary>
        private IEventHookToken generalErrorEvent;

        [ObservableProperty]
        private IServer server;

        [ObservableProperty]
        private IAuthenticationEndpoint endpoint;

        [ObservableProperty]
        private bool showProgress = true;

        /// <summary>
        /// False tells Prism to remove this view from its region once it is navigated away from.
        /// </summary>
        public bool KeepAlive => false;

        [RelayCommand]
        public void Cancel()
        {
            this.authenticationEndpointService.CancelAuthentication(this.Endpoint);
            this.Server.AuthenticationCanceled();
            this.Server.Disconnect(false);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            this.generalErrorEvent?.Dispose();
            this.generalErrorEvent = null;
            this.Server = null;
            this.Endpoint = null;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            this.Server = navigationContext.Parameters.GetValue<IServer>("Server");
            this.Endpoint = navigationContext.Parameters.GetValue<IAuthenticationEndpoint>("Endpoint");
            this.ShowProgress = true;

            // Disposes any earlier hook so that repeated navigation here leaves only one hook
            // active.
            this.generalErrorEvent?.Dispose();

            this.generalErrorEvent = this.eventAggregator.GetEvent<ServerGeneralErrorEvent>()
                .RegisterHook(args =>
                {
                    // Errors raised for any other server are ignored and return false.
                    if (this.Server != args.Server)
                    {
                        return false;
                    }

                    // A not-entitled error only hides the progress indicator, and the server
                    // service is not told of a failure.
                    if (args.Kind == ErrorTypes.NotEntitled)
                    {
                        // block notifying server about it, and not showing error
                        this.ShowProgress = false;
                        return false;
                    }

                    // Any other error for this server is reported as an authentication failure
                    // carrying the event's message.
                    this.serverService.AuthenticationFailed(this.Server, new HorizonError { Message = args.Message });
                    return true;
                });
        }

        public AuthenticatingViewModel(IEventAggregator eventAggregator, IServerService serverService,
            IAuthenticationEndpointService authenticationEndpointService)
        {
            this.eventAggregator = eventAggregator;
            this.serverService = serverService;
            this.authenticationEndpointService = authenticationEndpointService;
        }
    }
}
