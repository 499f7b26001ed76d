/*
 * Backs the screen shown after a failed connection, filled from the "Error" and "Server"
 * navigation parameters. Cancel disconnects the server and TryAgain sends a retry request for it.
 * The view model also exposes the error footer text built from group policies and the server's
 * certificate trust state. Setting Server raises change notices for its three derived URL and
 * visibility properties.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.Models.Requests;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Regions;

namespace Horizon.Client.ViewModels;

public partial class ConnectFailedViewModel : ViewModelBase, INavigationAware, IErrorFooterViewModel
{
    private readonly ILogger logger;
    private readonly IServerService serverService;
    private readonly IGroupPolicies groupPolicies;

    [ObservableProperty]
    private string error;

    /// <summary>
    /// ServerTrustState and ErrorFooterText are not in this notification list.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ServerUrl)), NotifyPropertyChangedFor(nameof(ServerUrlRawInput)), NotifyPropertyChangedFor(nameof(IsHideServerInfo))]
    private IServer server;

    public string ServerUrlRawInput => Server?.RawInputUrl;

    public Uri ServerUrl => Server?.Uri;

    /// <summary>
    /// A null server counts as not hidden.
    /// </summary>
    public bool IsHideServerInfo => Server?.IsHideServerInfo == true;

    [RelayCommand]
    private void Cancel()
    {
        Server?.Disconnect();
    }

    [RelayCommand]
    private void TryAgain()
    {
        // With no server the command does nothing.
        if (Server is not null)
        {
            // A new request for the same server carries over its ParametricPreference, so the
            // retry uses the same launch parameters. As a retry it ends the failed connection
            // first and connects once the server has logged out.
            var request = new ServerConnectRequest(Server, this.serverService)
            {
                ParametricPreference = Server.ParametricPreference
            };
            serverService.RequestConnect(request, retry: true);
        }
    }

    public string ErrorFooterText => ErrorFooterHelper.GetText(groupPolicies);

    /// <summary>
    /// Unknown when no server is set.
    /// </summary>
    public HorizonCertificateState ServerTrustState => Server?.ServerTrustState ?? HorizonCertificateState.Unknown;

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // Error is reset to an empty string, not null.
        Error = string.Empty;
        Server = null;
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        Error = navigationContext.Parameters.GetValue<string>("Error");
        Server = navigationContext.Parameters.GetValue<IServer>("Server");
        // Server.Uri is read without a null check, so a navigation here needs a non-null "Server"
        // parameter.
        logger.For().Info("Connect to server {ServerUri} failed for error: {Error}", Server.Uri, Error);

        // Only the footer length is logged. For example, a 42-character text logs "configured (42
        // chars)", and a null or empty text logs "not configured".
        var footerStatus = string.IsNullOrEmpty(ErrorFooterText) ? "not configured" : $"configured ({ErrorFooterText.Length} chars)";
        logger.For().Debug("Error footer: {FooterStatus}.", footerStatus);
    }

    public ConnectFailedViewModel(ILoggerFactory loggerFactory, IServerService serverService, IGroupPolicies groupPolicies)
    {
        logger = loggerFactory.GetLogger<ConnectFailedViewModel>();
        this.serverService = serverService;
        this.groupPolicies = groupPolicies;
    }
}
