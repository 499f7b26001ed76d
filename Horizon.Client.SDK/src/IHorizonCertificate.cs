using System.Security.Cryptography.X509Certificates;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// Provide the state and chain of a certificate.
    /// </summary>
    public interface IHorizonCertificate
    {
        /// <summary>
        /// Local validation of certificate status.
        /// </summary>
        HorizonCertificateState State { get; }

        /// <summary>
        /// Provide the state and chain of a certificate wraps the current certificate in the certificate chain.
        /// </summary>
        X509Certificate2Collection Chain { get; }
    }
}
