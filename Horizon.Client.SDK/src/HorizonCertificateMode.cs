using System.ComponentModel.DataAnnotations;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// Defines the certificate verification mode.
    /// </summary>
    public enum HorizonCertificateMode
    {
        /// <summary>
        /// Only accept valid certificates.
        /// </summary>
        [Display(Name = "CertificateVerifyMode.Valid")]
        OnlyTrusted = 1,
        /// <summary>
        /// Accept certificates with warnings.
        /// </summary>
        [Display(Name = "CertificateVerifyMode.Warn")]
        AllowWarnAndContinue = 2,
        /// <summary>
        /// Accept all certificates.
        /// </summary>
        [Display(Name = "CertificateVerifyMode.Insecure")]
        NotVerified = 3
    }
}
