using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Horizon.Client.SDK
{
    ///<summary>
    /// Wraps a collection of X.509 certificates.
    ///</summary>
    public interface IHorizonCertificatesObject
    {
        /// <summary>
        /// Retrieves a X509Certificate2Collection object for the collection.
        /// </summary>
        X509Certificate2Collection ToX509Certificate2Collection();
        ///<summary>
        /// Gets underlying list of handles to X.509 public key certificates.
        ///</summary>
        IList<IHorizonCertificateObject> CertificatesList { get; }
        ///<summary>
        /// Gets the number of certificates in the collection.
        ///</summary>
        int Count { get; }
    }
}
