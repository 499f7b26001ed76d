/*
 * Shows a launch failure and lets the user cancel or retry. OnNavigatedTo reads the "Error" and
 * "Server" parameters, with capitalised keys, and logs them. The generated Error and Server
 * properties feed the view. Any change to Server re-evaluates TryAgainCommand through CanTryAgain.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Regions;

namespace Horizon.Client.ViewModels
{
    public partial class LaunchFailedViewModel : ViewModelBase, INavigationAware, IErrorFooterViewModel
    {
        private readonly ILogger logger;
        private readonly IGroupPolicies groupPolicies;

        [ObservableProperty]
        string? error;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(TryAgainCommand))]
        IServer? server;

        public string ErrorFooterText => ErrorFooterHelper.GetText(groupPolicies);

        /// <summary>
        /// A null Server gives false for both parts, so retry is disabled. Otherwise retry is
        /// allowed when the server is not in Ws1 mode, or when ParametricPreference.Once is false.
        /// For example, Ws1 mode with Once true gives false.
        /// </summary>
        public bool CanTryAgain => !(Server?.IsWs1Mode ?? true) || (Server?.ParametricPreference.Once is false);

        public LaunchFailedViewModel(ILoggerFactory loggerFactory, IGroupPolicies groupPolicies)
        {
            logger = loggerFactory.GetLogger<LaunchFailedViewModel>();
            this.groupPolicies = groupPolicies;
        }

        [RelayCommand]
        public void Cancel()
        {
            // Cancels pending entitlement actions first, then the launch connection, allowing the
            // client to exit.
            Server?.CancelEntitlementActions();
            Server?.CancelLaunchItemConnect(canExitClient: true);
        }


        [RelayCommand(CanExecute = nameof(CanTryAgain))]
        public void TryAgain()
        {
            // The null-forgiving use relies on CanTryAgain being false whenever Server is null.
            Server!.RetryLaunch();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            Error = string.Empty;
            Server = null;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            Error = navigationContext.Parameters.GetValue<string>("Error");
            Server = navigationContext.Parameters.GetValue<IServer>("Server");
            // Dereferences Server.Uri, so the "Server" parameter must be supplied.
            logger.For().Info("Launch entitlement from {Url} failed: {Error}", Server.Uri, Error);
            // Logs only whether a footer is set and its length, never the footer text.
            logger.For().Debug("Error footer: {FooterStatus}.", string.IsNullOrEmpty(ErrorFooterText) ? "not configured" : $"configured ({ErrorFooterText.Length} chars)");
        }
    }
}
