/*
 * Shows that authentication against a server failed. Navigation supplies the server and the error
 * text, and both are cleared again when the view is left. Setting Server raises change
 * notifications for the URL, trust state and hide-info properties that derive from it. The footer
 * text is read from group policies on each access, and the Cancel command disconnects the server.
 */
using System;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;

using Microsoft.Extensions.Logging;

using Prism.Common;
using Prism.Regions;

namespace Horizon.Client.ViewModels;

public partial class AuthenticationFailedViewModel : ViewModelBase, INavigationAware, IErrorFooterViewModel
{
    #region [Contructor]

    public AuthenticationFailedViewModel(ILogger logger, IGroupPolicies groupPolicies) 
    {
        this.logger = logger;
        this.groupPolicies = groupPolicies;
    }

    #endregion


    #region [INavigationAware Members]

    /// <summary>
    /// Returning true makes the region reuse this instance for every navigation, so OnNavigatedTo
    /// has to replace all state from the new parameters.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    /// <summary>
    /// Dropping the server and error means the reused instance keeps nothing from an earlier
    /// failure.
    /// </summary>
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        Server = null;
        Error = string.Empty;
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        Server = navigationContext.Parameters.GetValue<IServer>("Server");
        Error = navigationContext.Parameters.GetValue<string>("Error");

        logger.For().Info($"Authenticate with server {server?.Uri} failed: {Error}");
        // Only whether footer text exists and its length are logged, for example "configured (42
        // chars)", not the text itself.
        logger.For().Debug(
            "Error footer: {FooterStatus}.",
            string.IsNullOrEmpty(ErrorFooterText) ? "not configured" : $"configured ({ErrorFooterText.Length} chars)");
    }

    #endregion


    #region [Fields]

    private readonly ILogger logger;
    private readonly IGroupPolicies groupPolicies;

    [ObservableProperty]
    private string error;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ServerUrl))]
    [NotifyPropertyChangedFor(nameof(ServerTrustState))]
    [NotifyPropertyChangedFor(nameof(IsHideServerInfo))]
    private IServer server;

    #endregion


    #region [Properties]

    /// <summary>
    /// Computed from group policies on every get; no change notification is raised for it.
    /// </summary>
    public string ErrorFooterText => ErrorFooterHelper.GetText(this.groupPolicies);

    public Uri ServerUrl => Server?.Uri;

    /// <summary>
    /// With no server the page reports Untrusted rather than a trust state taken from a server.
    /// </summary>
    public HorizonCertificateState ServerTrustState => Server?.ServerTrustState ?? HorizonCertificateState.Untrusted;

    public bool IsHideServerInfo => Server?.IsHideServerInfo ?? false;

    #endregion


    #region [Commands]

    /// <summary>
    /// Does nothing when no server was passed in with the navigation parameters.
    /// </summary>
    [RelayCommand]
    private void Cancel()
    {
        Server?.Disconnect(false);
    }

    #endregion
}
