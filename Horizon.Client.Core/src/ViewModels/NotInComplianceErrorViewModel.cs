/*
 * Shows a failed compliance check for a server. Navigation supplies the error text and the server,
 * which are logged and bound, and the Cancel command reports that server as logged out through the
 * server service. The footer text is recomputed from group policies on every read. Leaving the
 * view clears both fields, so the next visit starts empty.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels;

public partial class NotInComplianceErrorViewModel(IServerService serverService, ILogger logger, IGroupPolicies groupPolicies) : NavigationViewModelBase, IErrorFooterViewModel
{
    [RelayCommand]
    private void Cancel()
    {
        serverService.LoggedOut(Server);
    }

    public string ErrorFooterText => ErrorFooterHelper.GetText(groupPolicies);


    [ObservableProperty]
    public partial string Error { get; set; }

    [ObservableProperty]
    public partial IServer Server { get; set; }

    public override bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        Error = navigationContext.Parameters.GetValue<string>("Error");
        Server = navigationContext.Parameters.GetValue<IServer>("Server");
        logger.For().Info("Compliance check error from {ServerURL}: {Error}", Server.Uri, Error);
        // Logs only whether a footer is set and its length, never the footer text itself.
        logger.For().Debug("Error footer: {FooterStatus}.",
            string.IsNullOrEmpty(ErrorFooterText) ? "not configured" : $"configured ({ErrorFooterText.Length} chars)");
    }

    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
        Error = string.Empty;
        Server = null;
    }
}
