/*
 * Turns an X.509 certificate into display data: a short name, an issuer line, a validity text and
 * grouped key/value details. Each CertificateViewModel constructor stores the certificate and
 * calls ParseCertificate once. ParseCertificate runs ParseCertificateDistinguishedName on the
 * subject and issuer, then adds validity and fingerprint groups, each one wrapped in a
 * CertificatePropertyGroupViewModel. ShowCertificate passes the certificate to the certificate
 * service to be displayed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels.Authentications;

public partial class CertificatePropertyGroupViewModel : ViewModelBase, IPropertyGroup
{
    [ObservableProperty]
    private string header;

    [ObservableProperty]
    private List<KeyValuePair<string, string>> properties;

    public CertificatePropertyGroupViewModel(string header, List<KeyValuePair<string, string>> properties)
    {
        this.Header = header;
        // The list is copied because ParseCertificate reuses and clears one details list for every
        // group; without the copy all groups would share it and lose their entries.
        this.Properties = properties.ToList();
    }
}

public partial class CertificateViewModel : ViewModelBase, ICertificateItem
{
    private readonly ILogger logger;
    private readonly ICertificateService certificateService;
    private readonly IWindowManager windowManager;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ValidTime))]
    private X509Certificate2? x509Cert;

    /// <summary>
    /// False when the view model was built from a plain X509Certificate2, since HzCertificate is
    /// then null.
    /// </summary>
    public bool IsPinRequired => this.HzCertificate?.IsPinRequired ?? false;

    /// <summary>
    /// Retrieves Certificate Name (Common Name)
    /// </summary>
    public string? Name { get; private set; }

    /// <summary>
    /// Retrieves Certificate Issued By
    /// </summary>
    public string? IssuedByText { get; private set; }

    /// <summary>
    /// Retrieves Certificate Validity Time Period
    /// </summary>
    public string? ValidTime
    {
        // Both dates use the short date form with slashes turned into dots; the outer Replace also
        // covers the end date and any slash in the format text.
        get => this.X509Cert is null ? null : string.Format(Resources.CertificateValidFrom_Format, this.X509Cert.NotBefore.ToShortDateString().Replace("/", "."), this.X509Cert.NotAfter.ToShortDateString()).Replace("/", ".");
    }

    /// <summary>
    /// Reference to the SDK certificate object.
    /// </summary>
    public IHorizonCertificateObject HzCertificate { get; init; }

    public List<IPropertyGroup> Details { get; } = new();

    public bool NeedShowCertificateDetail => false;

    /// <summary>
    /// Captures a CN, OU, O or DC key and the text up to the next comma; other attributes such as C
    /// are not matched.
    /// </summary>
    private const string RegularExpression = "(?<key>CN|OU|O|DC)=(?<value>[^,]+)";

    /// <summary>
    /// Returns true when any of the four keys matched, even without a CN, so commonName can be null
    /// on success. For "CN=host, OU=Ops, C=US" it sets commonName to "host", adds CN and OU rows to
    /// details and ignores C. Exceptions are logged and yield false.
    /// </summary>
    public bool ParseCertificateDistinguishedName(string? identifier, out string? commonName, List<KeyValuePair<string, string>>? details)
    {
        commonName = null;
        if (identifier is null)
            return false;
        try
        {
            var matches = new Regex(RegularExpression).Matches(identifier);
            for (int i = 0; i < matches.Count; i++)
            {
                var m = matches[i];
                if (m.Groups["key"].Value == "CN")
                {
                    // Only the first CN becomes the common name; later ones still appear in
                    // details.
                    if (commonName == null)
                    {
                        commonName = m.Groups["value"].Value;
                    }
                    details?.Add(new KeyValuePair<string, string>(Resources.CertificateCommonName_Text, m.Groups["value"].Value));
                }
                else if (m.Groups["key"].Value == "O")
                {
                    details?.Add(new KeyValuePair<string, string>(Resources.CertificateOrganisation_Text, m.Groups["value"].Value));
                }
                else if (m.Groups["key"].Value == "OU")
                {
                    details?.Add(new KeyValuePair<string, string>(Resources.CertificateOrganisationUnit_Text, m.Groups["value"].Value));
                }
                else if (m.Groups["key"].Value == "DC")
                {
                    details?.Add(new KeyValuePair<string, string>(Resources.CertificateDomainComponent_Text, m.Groups["value"].Value));
                }
            }
            return matches.Count > 0;
        }
        catch (Exception ex)
        {
            logger.For(nameof(this.ParseCertificateDistinguishedName)).Warn("Failed to parse the subject of certificate: {error}", ex.Message);
        }
        return false;
    }

    private void ParseCertificate()
    {
        // Details is not cleared here; the method is private and runs only from the constructors,
        // while Details is still empty.
        this.Name = null;
        this.IssuedByText = null;
        var details = new List<KeyValuePair<string, string>>();
        var cert = this.X509Cert;
        if (cert is null)
            return;
        if (this.ParseCertificateDistinguishedName(cert.Subject, out var commonName, details))
        {
            this.Name = commonName;
            this.Details.Add(new CertificatePropertyGroupViewModel(Resources.CertificateIssuedTo_Text, details));
        }

        // The group constructor copied the subject entries, so clearing the shared list does not
        // remove them from the subject group.
        details.Clear();
        if (this.ParseCertificateDistinguishedName(cert.Issuer, out var issuedByText, details))
        {
            // The issuer's first CN goes into the formatted issued-by text; with no CN it is
            // formatted with null.
            this.IssuedByText = string.Format(Resources.CertificateIssuedBy_Format, issuedByText);
            this.Details.Add(new CertificatePropertyGroupViewModel(Resources.CertificateIssuedBy_Text, details));
        }

        try
        {
            details.Clear();
            details.Add(new KeyValuePair<string, string>(Resources.CertificateIssuedOn_Text, cert.NotBefore.ToString(System.Globalization.CultureInfo.CurrentCulture)));
            details.Add(new KeyValuePair<string, string>(Resources.CertificateExpiresOn_Text, cert.NotAfter.ToString(System.Globalization.CultureInfo.CurrentCulture)));
            this.Details.Add(new CertificatePropertyGroupViewModel(Resources.CertificateValidityPeriod_Text, details));

            details.Clear();
            // GetCertHash returns the SHA-1 hash; BitConverter gives hex pairs joined by dashes,
            // so bytes shown as AB-01 become AB 01.
            details.Add(new KeyValuePair<string, string>(Resources.CertificateFingerprintSHA1_Text, BitConverter.ToString(cert.GetCertHash()).Replace('-', ' ')));
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                // SHA-256 is computed over the DER encoding held in RawData.
                byte[] sha256Hash = sha256.ComputeHash(cert.RawData);
                details.Add(new KeyValuePair<string, string>(Resources.CertificateFingerprintSHA256_Text, BitConverter.ToString(sha256Hash).Replace('-', ' ')));
            }
            this.Details.Add(new CertificatePropertyGroupViewModel(Resources.CertificateFingerprints_Text, details));
        }
        catch (System.Security.Cryptography.CryptographicException ex)
        {
            // Groups added before the failure stay in Details.
            logger.For(nameof(this.ParseCertificate)).Warn("Failed to parse the properties of certificate: {error}", ex.Message);
        }

        // Name, IssuedByText and Details have no generated notifications, so they are announced
        // once after parsing.
        this.RaisePropertyChanged(nameof(this.Name));
        this.RaisePropertyChanged(nameof(this.IssuedByText));
        this.RaisePropertyChanged(nameof(this.Details));
    }

    [RelayCommand]
    private void ShowCertificate()
    {
        if (this.X509Cert is not null)
        {
            // The service takes a collection, so the single certificate is wrapped, and the main
            // window is passed along with it.
            var X509Certificates = new X509Certificate2Collection();
            X509Certificates.Add(this.X509Cert);
            certificateService.ViewCertificates(X509Certificates, string.Empty, this.windowManager.MainWindow);
        }
    }

    public CertificateViewModel(ILoggerFactory loggerFactory, ICertificateService certService, IWindowManager windowManager, IHorizonCertificateObject hzCert)
    {
        // The logger must be assigned before ParseCertificate, which logs parse failures.
        logger = loggerFactory.GetLogger<CertificateViewModel>();
        this.certificateService = certService;
        this.windowManager = windowManager;
        this.HzCertificate = hzCert;
        // Setting X509Cert raises notifications for it and ValidTime before the parse fills the
        // other properties.
        this.X509Cert = hzCert.ToX509Certificate2();
        this.ParseCertificate();
    }

    public CertificateViewModel(ILoggerFactory loggerFactory, ICertificateService certService, IWindowManager windowManager, X509Certificate2 cert)
    {
        logger = loggerFactory.GetLogger<CertificateViewModel>();
        this.certificateService = certService;
        this.windowManager = windowManager;
        // No SDK object exists on this path, so IsPinRequired reports false.
        this.HzCertificate = null!;
        this.X509Cert = cert;
        this.ParseCertificate();
    }
}
