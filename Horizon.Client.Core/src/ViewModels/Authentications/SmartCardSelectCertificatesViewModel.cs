/*
 * Drives the smart card certificate step of server authentication. On navigation it reads the
 * server and authentication from the parameters, fills the certificate list, picks a certificate
 * and may submit or move on with no user input. A certificate is picked first from the one already
 * used by the authentication, then from a serial-number match against the command-line preference,
 * then as the first listed. Accept either submits the certificate directly or passes the
 * authentication, server and selection to the PIN screen in the server auth region. Leaving the
 * view clears this state, so each navigation starts fresh.
 */
using System;
using System.Collections.ObjectModel;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Regions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Horizon.Client.ViewModels;

namespace Horizon.Client.ViewModels.Authentications;

public partial class SmartCardSelectCertificatesViewModel : ViewModelBase, INavigationAware
{
    private readonly ILoggerFactory loggerFactory;
    private readonly IPreference preference;
    private IHorizonAuthentication? authentication;
    private IRegionManager regionManager;
    private ILogger logger;
    private readonly ICertificateService certificateService;
    private readonly IWindowManager windowManager;

    /// <summary>
    /// ServerUrl and ServerTrustState both read through Server, so setting it raises change
    /// notifications for them as well.
    /// </summary>
    [ObservableProperty] 
    [NotifyPropertyChangedFor(nameof(ServerUrl))]
    [NotifyPropertyChangedFor(nameof(ServerTrustState))]
    private IServer? server;

    /// <summary>
    /// Each change re-evaluates CanAccept, so the Accept command is enabled only while a
    /// certificate is selected.
    /// </summary>
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(AcceptCommand))]
    private ICertificateItem? selectedCertificate;

    /// <summary>
    /// The server address.
    /// </summary>
    public Uri? ServerUrl => Server?.Uri;
    
    public bool IsHideServerInfo => server?.IsHideServerInfo ?? false;

    /// <summary>
    /// The server certificate trust state.
    /// </summary>
    public HorizonCertificateState ServerTrustState => Server?.ServerTrustState ?? HorizonCertificateState.Unknown;

    /// <summary>
    /// List of certificates available for authentication
    /// </summary>
    public ObservableCollection<ICertificateItem> Certificates { get; } = new ObservableCollection<ICertificateItem>();

    public SmartCardSelectCertificatesViewModel(ILoggerFactory loggerFactory, IPreference preference,
        IRegionManager regionManager, ICertificateService certificateService, IWindowManager windowManager)
    {
        this.loggerFactory  = loggerFactory;
        this.logger = loggerFactory.GetLogger<SmartCardSelectCertificatesViewModel>();
        this.preference = preference;
        this.regionManager = regionManager;
        this.certificateService = certificateService;
        this.windowManager = windowManager;
    }

    /// <inheritdoc />
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        Server = navigationContext.Parameters.GetValue<IServer>("Server");
        authentication = navigationContext.Parameters.GetValue<IHorizonAuthentication>("Authentication");
        // Results from an earlier visit are cleared first, because IsNavigationTarget lets the
        // region reuse this instance.
        Certificates.Clear();
        this.SelectedCertificate = null;
        var autoContinue = false;
        
        if (authentication?.CertificateUsed != null)
        {
            // A certificate already used by this authentication wins and marks the step to
            // continue automatically. It is not added to Certificates, and since
            // SelectedCertificate is now set, the loop below does no serial-number matching.
            this.SelectedCertificate = new CertificateViewModel(loggerFactory,certificateService,  windowManager,authentication?.CertificateUsed);
            autoContinue = true;
        }

        var smartCardCertificates = authentication?.SmartCardCertificates;
        
        if (smartCardCertificates is { CertificatesList.Count: > 0 })
        {
            foreach (var certItem in smartCardCertificates.CertificatesList)
            {
                var vm = new CertificateViewModel(loggerFactory, certificateService, windowManager, certItem);
                this.Certificates.Add(vm);
                // The conversion is used only to read the serial number for the comparison below.
                var c = certItem.ToX509Certificate2();
                if (this.SelectedCertificate == null)
                {
                    if (Server?.ParametricPreference?.CertSerialNumber != null)
                    {
                        // Serial numbers are compared ignoring case, so a preference of "0a1b"
                        // matches a certificate serial of "0A1B". The first match wins, because
                        // later items see a non-null selection.
                        if (string.Equals(Server?.ParametricPreference?.CertSerialNumber, c.SerialNumber,
                                StringComparison.OrdinalIgnoreCase))
                        {
                            logger?.For().Info("Use the certificate '{SerialNumber}' specified in CLI", c.SerialNumber);
                            this.SelectedCertificate = vm;
                            autoContinue = true;
                        }
                    }
                }
            }
        }

        // This fallback runs when neither the used certificate nor a serial match gave a
        // selection. For example, with two certificates the first is selected but autoContinue is
        // false, so the user chooses. With exactly one, it continues if the auto-connect
        // preference is set or the certificate needs a PIN.
        if (this.SelectedCertificate == null)
        {
            if (Server?.ParametricPreference?.CertSerialNumber != null)
            {
                logger?.For().Warn("Not found the certificate with specified serial number {SerialNumber}", Server.ParametricPreference.CertSerialNumber);
            }

            if (this.Certificates.Count > 0)
            {
                this.SelectedCertificate = this.Certificates[0];
            }

            autoContinue = this.Certificates.Count == 1 && (this.preference.AutoConnectForSingleCert || this.SelectedCertificate?.IsPinRequired == true);
        }

        // Login is automatic only with no error, an auto-continue choice and a non-empty PIN
        // preference. Every auto-continue path above has set SelectedCertificate, and the return
        // skips all navigation below.
        if (String.IsNullOrEmpty(authentication?.Error) && autoContinue)
        {
            if (Server?.ParametricPreference?.SmartCardPIN?.Length > 0)
            {
                logger?.For().Info("Login automatically as certificate and PIN are provided.");
                Server?.SubmitSmartCardAuth(this.SelectedCertificate!.HzCertificate,
                    Server.ParametricPreference.SmartCardPIN, Server.ParametricPreference?.UsernameHint ?? string.Empty);
                return;
            }
        }
        this.AcceptCommand.NotifyCanExecuteChanged();
        // With an error or a blocked PIN, the PIN screen is shown directly, even with no
        // selection, so it can report the state. Accept is called directly here, which bypasses
        // CanAccept. With no certificates, Accept goes to the PIN screen.
        if (!String.IsNullOrEmpty(authentication?.Error) || (authentication?.IsPinBlocked ?? false))
        {
            NavigateToPinScreen();
        }
        else if (this.Certificates.Count == 0 || autoContinue)
        {
            // When continuing automatically without a preset PIN, Accept still stops at the PIN
            // screen for a certificate that needs one.
            this.Accept();
        }
    }

    /// <inheritdoc />
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Returning true makes the region reuse this instance for every navigation, which is why
        // both navigation handlers reset the state.
        return true;
    }

    /// <inheritdoc />
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // Dropping the server and authentication means a later Cancel or Accept has nothing to act
        // on until the next OnNavigatedTo.
        Server = null;
        authentication = null;
        Certificates.Clear();
        this.SelectedCertificate = null;
    }

    [RelayCommand]
    private void Cancel()
    {
        // Hands control back to the server's authentication flow without submitting any
        // certificate.
        Server?.ContinueAuthentication();
    }
    
    public bool CanAccept()
    {
        return SelectedCertificate != null;
    }

    [RelayCommand(CanExecute = nameof(CanAccept))]
    public void Accept()
    {
        // The no-certificates case is reached only through the direct call in OnNavigatedTo, since
        // CanAccept disables the command when nothing is selected. Otherwise the certificate is
        // submitted without a PIN.
        if ((this.SelectedCertificate?.IsPinRequired ?? false) || this.Certificates.Count == 0)
        {
            NavigateToPinScreen();
        }
        else if (SelectedCertificate != null)
        {
            Server?.SubmitCertificateAuth(SelectedCertificate.HzCertificate);
        }
    }

    private void NavigateToPinScreen()
    {
        logger?.For().Debug("Navigating to {Screen}", "SmartCardAuth");
        // The PIN screen receives the same authentication and server, plus the current selection,
        // which may be null.
        this.regionManager.RequestNavigate("ServerAuthRegion", "SmartCardAuth", new NavigationParameters()
        {
            { "Authentication", authentication },
            { "Server", this.Server },
            { "SelectedCertificate", this.SelectedCertificate }
        });
    }
}
