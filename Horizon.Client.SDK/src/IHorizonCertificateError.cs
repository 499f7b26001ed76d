using System.Security.Cryptography.X509Certificates;

namespace Horizon.Client.SDK
{
    ///<summary>
    /// Encapsulates connection handle for certificate error.
    ///</summary>
    public interface IHorizonCertificateError
    {
        ///<summary>
        /// Gets underlying connection handle.
        ///</summary>
        IHorizonInsecureConnection Connection { get; }

        /////<summary>
        /// Gets the URL.
        /////</summary>
        string Url { get; }

        ///<summary>
        /// Gets the certificates.
        ///</summary>
        X509Certificate2Collection Certificates { get; }

        ///<summary>
        /// Gets the error message.
        ///</summary>
        string ErrorMessage { get; }

        ///<summary>
        /// Gets the error code.
        ///</summary>
        HorizonCertificateErrorCode ErrorCode { get; }
    }
}
