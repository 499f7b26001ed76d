using System;
using System.Security.Cryptography.X509Certificates;

namespace Horizon.Client.SDK
{
    ///<summary>
    /// Wraps a X.509 certificate.
    ///</summary>
    public interface IHorizonCertificateObject : IHorizonObject, IDisposable
    {
        /// <summary>
        /// Retrieves the attributes of the underlying X509Certificate object as an X509Certificate2 object.
        /// </summary>
        X509Certificate2 ToX509Certificate2();

        /// <summary>
        /// Indicates that a PIN is required if the user certificate is associated with a smart card.
        /// </summary>
        bool IsPinRequired { get; }
    }
}
