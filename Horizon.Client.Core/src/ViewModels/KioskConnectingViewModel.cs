/*
 * Shows the client while connecting and turns general errors for the current server into
 * connection failures. OnNavigatedTo stores the "server" parameter, publishes ClientShowEvent and
 * registers a hook on ServerGeneralErrorEvent. The hook passes matching errors to
 * serverService.ConnectionFailed as a HorizonError carrying the event message. OnNavigatedFrom
 * disposes the hook token and drops the server, so the hook acts only while the page is shown.
 */
using Horizon.Client.Events;
using Horizon.Client.SDK;
using Horizon.Client.Contracts;
using Prism.Mvvm;
using Prism.Regions;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;
using Prism.Events;

namespace Horizon.Client.ViewModels
{
    /// <summary>
    /// Connecting view model.  Shows the client and reports general server errors as connection failures.
    /// </summary>
    public class KioskConnectingViewModel : BindableBase, INavigationAware
    {
        private readonly IApplication app;
        private readonly IEventAggregator eventAggregator;
        private readonly IServerService serverService;

        private IServer? server;
        /// <summary>
        /// Holds the hook registration; disposing it in OnNavigatedFrom removes the hook.
        /// </summary>
        private IEventHookToken? generalErrorToken;

        public KioskConnectingViewModel(IApplication app, IEventAggregator eventAggregator, IServerService serverService)
        {
            this.app = app;
            this.eventAggregator = eventAggregator;
            this.serverService = serverService;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            generalErrorToken?.Dispose();
            generalErrorToken = null;
            server = null;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            server = navigationContext.Parameters.GetValue<IServer>("server");
            eventAggregator.GetEvent<ClientShowEvent>().Publish();
            generalErrorToken = eventAggregator.GetEvent<ServerGeneralErrorEvent>().RegisterHook((args) =>
            {
                // Compares instances, not values, and returns false for errors from any other
                // server, including all errors once server is null.
                if (ReferenceEquals(server, args.Server) == false)
                {
                    return false;
                }
                serverService.ConnectionFailed(server, new HorizonError { Message = args.Message });
                return true;
            });
        }
    }
}
