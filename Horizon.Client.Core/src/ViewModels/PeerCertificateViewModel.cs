/*
 * Drives the certificate warning screen shown during login. OnNavigatedTo takes the authentication
 * screen and the server from the navigation parameters and derives a private error code, which
 * sets the error text and decides whether Continue is offered. Continue resumes authentication on
 * the server, and Cancel cancels the login with the screen's reauthentication flag. ShowCerts
 * opens the server's peer certificates in a viewer owned by the main window. Leaving the view
 * clears the screen, the server and the code.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels;

public partial class PeerCertificateViewModel : ViewModelBase, INavigationAware
{
    /// <summary>
    /// Set in OnNavigatedTo and reset when leaving. It is a plain field, so CanContinue and
    /// CertErrorText, which read it, are refreshed by explicit property-changed calls.
    /// </summary>
    private HorizonCertificateErrorCode certErrorCode = HorizonCertificateErrorCode.None;
    private readonly ILogger logger;

    private readonly ICertificateService certificateService;

    private readonly IWindowManager windowManager;

    /// <summary>
    /// Constructor for setting the DI injections.
    /// </summary>.
    public PeerCertificateViewModel(ILoggerFactory loggerFactory, ICertificateService certificateService, IWindowManager windowManager)
    {
        logger = loggerFactory.GetLogger<PeerCertificateViewModel>();
        this.certificateService = certificateService;
        this.windowManager = windowManager;
    }

    public bool IsHideServerInfo => Server?.IsHideServerInfo ?? false;

    /// <summary>
    /// Setting Server also raises change notifications for ServerUrl, ServerTrustState and
    /// IsHideServerInfo, because those are computed from it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ServerUrl), nameof(ServerTrustState), nameof(IsHideServerInfo))]
    public partial IServer Server { get; set; }

    public string CertErrorText
    {
        get
        {
            return certErrorCode.GetDescription();
        }
    }

    public bool CanContinue
    {
        // Only show 'Continue' if the certificate is valid but not trusted, or self-signed
        get
        {
            return certErrorCode == HorizonCertificateErrorCode.WarnButProceed;
        }
    }

    public Uri ServerUrl => Server?.Uri;

    public string Error
    {
        get
        {
            // Read through Screen, which does not notify Error when it changes, so OnNavigatedTo
            // raises this property by hand.
            return Screen?.Error;
        }
    }

    public HorizonCertificateState ServerTrustState
    {
        get
        {
            return Server?.ServerTrustState ?? HorizonCertificateState.Unknown;
        }
    }

    [RelayCommand]
    private void Continue()
    {
        Server?.ContinueAuthentication();
    }

    [RelayCommand]
    private void Cancel()
    {
        // The null-conditional passes null when no screen is set.
        Server?.CancelLogin(Screen?.IsReAuthentication);
    }

    [RelayCommand]
    private void ShowCerts()
    {
        if (Server?.PeerCertificates is not null)
        {
            certificateService.ViewCertificates(Server.PeerCertificates, Server?.Uri.Host, windowManager?.MainWindow);
        }
    }

    [ObservableProperty]
    public partial IHorizonAuthentication Screen { get; set; }

    #region INavigationAware members
    /// <inheritdoc />
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    /// <inheritdoc />
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        Screen = null;
        Server = null;
        certErrorCode = HorizonCertificateErrorCode.None;
    }

    /// <inheritdoc />
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        Screen = navigationContext.Parameters.GetValue<IHorizonAuthentication>("Authentication");
        Server = navigationContext.Parameters.GetValue<IServer>("Server");
        // Read before branching, but the screen's code is only used when the server's trust state
        // is not Untrusted.
        var certErrorCodeFromScreen = Screen.CertificatesErrorCode;

        if (Server.ServerTrustState == HorizonCertificateState.Untrusted)
        {
            // If the server trust state is rejected it means that the certificate validity period was checked 
            // and the certificate is within the validity period.
            // The certificate is still invalid (likely not trusted only) if the server is marked as 'IsValidCertificate'
            var isValid = Server.ServerPreference.IsValidCertificate;
            // For example, an Untrusted server whose preference marks the certificate as valid
            // gets ServerCertError, which hides Continue. If the certificate is not marked valid,
            // the server gets WarnButProceed, which shows Continue.
            certErrorCode = isValid ? HorizonCertificateErrorCode.ServerCertError : HorizonCertificateErrorCode.WarnButProceed;
        }
        else if (certErrorCodeFromScreen == HorizonCertificateErrorCode.WarnButProceed)
        {
            // Keep the specific error code of SelfSignedCert.
            certErrorCode = HorizonCertificateErrorCode.WarnButProceed;
        }
        else
        {
            // Any other screen code, including other error codes, maps to None, which also hides
            // Continue.
            certErrorCode = HorizonCertificateErrorCode.None;
        }

        // Raised only after certErrorCode and Screen are set, because none of these three values
        // is notified by an observable property.
        RaisePropertyChanged(nameof(Error));
        RaisePropertyChanged(nameof(CanContinue));
        RaisePropertyChanged(nameof(CertErrorText));
    }
    #endregion
}
