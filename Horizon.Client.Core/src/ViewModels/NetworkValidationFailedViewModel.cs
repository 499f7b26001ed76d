/*
 * Shows a failed network validation, which is logged as a Conditional Access failure. On
 * navigation the page publishes ClientShowEvent, reads the "message" and "server" parameters and
 * logs them. The Cancel command reports that server as logged out through the server service.
 * Leaving the page clears Error and the server.
 */
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Regions;

namespace Horizon.Client.ViewModels
{
    public partial class NetworkValidationFailedViewModel : ViewModelBase, INavigationAware, IErrorFooterViewModel
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IServerService serverService;
        private readonly ILogger logger;
        private readonly IGroupPolicies groupPolicies;

        private string? error;
        private IServer? server;

        public string? Error
        {
            get
            {
                return error;
            }
            set
            {
                // SetProperty raises the change notification only when the value differs.
                SetProperty(ref error, value);
            }
        }

        public string ErrorFooterText => ErrorFooterHelper.GetText(groupPolicies);

        public NetworkValidationFailedViewModel(IEventAggregator eventAggregator, IServerService serverService, ILogger logger, IGroupPolicies groupPolicies)
        {
            this.eventAggregator = eventAggregator;
            this.serverService = serverService;
            this.logger = logger;
            this.groupPolicies = groupPolicies;
        }

        [RelayCommand]
        private void Cancel()
        {
            // server! relies on OnNavigatedTo having set the server; after OnNavigatedFrom it is
            // null.
            serverService.LoggedOut(server!);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            this.Error = string.Empty;
            this.server = null;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            eventAggregator.GetEvent<ClientShowEvent>().Publish();
            this.Error = navigationContext.Parameters.GetValue<string>("message");
            this.server = navigationContext.Parameters.GetValue<IServer>("server");
            // Dereferences server.Uri, so the "server" parameter must be present; the message is
            // built by string interpolation before logging.
            logger.LogInformation($"Conditional Access from {server.Uri} failed: {Error}");
            // Logs only whether a footer is set and its length, not the footer text itself.
            logger.LogDebug("Error footer: {FooterStatus}.", string.IsNullOrEmpty(ErrorFooterText) ? "not configured" : $"configured ({ErrorFooterText.Length} chars)");
        }
    }
}
