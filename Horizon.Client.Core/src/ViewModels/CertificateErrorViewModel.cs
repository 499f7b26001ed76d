/*
 * Shows a certificate error that stopped a connection to a server. Navigation supplies the server,
 * error text, certificate error code, certificate collection and a secondary connection. The error
 * code decides whether Continue is offered and which trust state is shown; for ServerCertError and
 * ServerCertMismatch the error text is blanked so only the code's description remains. Cancel
 * disconnects, Continue proceeds with the secondary connection, and ShowCerts opens a certificate
 * viewer over the main window. Leaving the view disposes the certificates and clears all state.
 */
using System;
using System.Security.Cryptography.X509Certificates;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Horizon.Client.UI;

using Microsoft.Extensions.Logging;

using Prism.Common;
using Prism.Regions;

namespace Horizon.Client.ViewModels;

public partial class CertificateErrorViewModel : ViewModelBase, INavigationAware
{
    #region [Contructor]

    public CertificateErrorViewModel(ILoggerFactory loggerFactory, ICertificateService certificateService, IWindowManager windowManager)
    {
        this.logger = loggerFactory.GetLogger<CertificateErrorViewModel>();
        this.certificateService = certificateService;
        this.windowManager = windowManager;
    }

    #endregion

    #region [INavigationAware Members]

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // The certificates received through navigation are disposed here, and the passed-in
        // collection is left empty.
        if (certificates != null)
        {
            foreach (var cert in certificates)
            {
                cert.Dispose();
            }
            certificates.Clear();
        }
        this.secondaryConnection = null;
        Server = null;
        Error = string.Empty;
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        Server = navigationContext.Parameters.GetValue<IServer>("Server");
        Error = navigationContext.Parameters.GetValue<string>("Error");
        certErrorCode = navigationContext.Parameters.GetValue<HorizonCertificateErrorCode>("ErrorCode");
        certificates = navigationContext.Parameters.GetValue<X509Certificate2Collection>("Certificates");
        this.secondaryConnection = navigationContext.Parameters.GetValue<ISecondaryConnection>("SecondaryConnection");

        // The error is logged before it may be blanked below, so the log keeps the full text.
        this.logger.LogInformation($"Connect to server {Server?.Uri} failed for SSL error: {certErrorCode}, {Error}");

        // For these two codes the page relies on CertErrorText alone, so the separate error text
        // is dropped.
        if (certErrorCode == HorizonCertificateErrorCode.ServerCertError ||
            certErrorCode == HorizonCertificateErrorCode.ServerCertMismatch)
        {
            Error = string.Empty;
        }

        // The error code and certificates are plain fields. These notifications refresh the
        // properties derived from them; ServerTrustState depends on the code, not only on Server.
        RaisePropertyChanged(nameof(Error));
        RaisePropertyChanged(nameof(CertErrorText));
        RaisePropertyChanged(nameof(CanContinue));
        RaisePropertyChanged(nameof(ServerTrustState));
    }

    #endregion

    private readonly ILogger logger;
    private readonly ICertificateService certificateService;
    private readonly IWindowManager windowManager;
    private X509Certificate2Collection certificates;
    private ISecondaryConnection secondaryConnection;
    private HorizonCertificateErrorCode certErrorCode;

    [ObservableProperty]
    private string error;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ServerUrl))]
    [NotifyPropertyChangedFor(nameof(ServerTrustState))]
    [NotifyPropertyChangedFor(nameof(IsHideServerInfo))]
    private IServer server;

    #region [Properties]

    public Uri ServerUrl => Server?.Uri;

    public bool IsHideServerInfo => Server?.IsHideServerInfo ?? false;

    public string CertErrorText => certErrorCode.GetDescription();

    /// <summary>
    /// Only WarnButProceed and None allow continuing; any other code, such as ServerCertMismatch,
    /// makes this false.
    /// </summary>
    public bool CanContinue
    {
        get
        {
            return certErrorCode == HorizonCertificateErrorCode.WarnButProceed ||
                   certErrorCode == HorizonCertificateErrorCode.None;
        }
    }

    /// <summary>
    /// The trust state follows CanContinue rather than a value read from the server.
    /// </summary>
    public HorizonCertificateState ServerTrustState => CanContinue
        ? HorizonCertificateState.Trusted
        : HorizonCertificateState.Untrusted;

    #endregion


    #region [Commands]

    [RelayCommand]
    private void Cancel()
    {
        Server?.Disconnect(false);
    }

    [RelayCommand]
    private void Continue()
    {
        // Passes on the secondary connection from the navigation parameters, which is null when
        // none was supplied.
        Server?.ProceedToConnection(this.secondaryConnection);
    }

    [RelayCommand]
    private void ShowCerts()
    {
        // A null collection makes the comparison false, so the viewer opens only when at least one
        // certificate exists.
        if (this.certificates?.Count > 0)
        {
            // The server host is passed along with the certificates, and the main window is passed
            // when a window manager exists.
            certificateService.ViewCertificates(this.certificates, ServerUrl?.Host, windowManager?.MainWindow);
        }
    }

    #endregion
}
