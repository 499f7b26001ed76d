namespace Horizon.Client.SDK
{
    /// <summary>
    /// Pop dialog error code.
    /// </summary>
    public enum HorizonCertificateErrorCode
    {
        /// <summary>
        /// No error.
        /// </summary>
        None,
        /// <summary>
        /// User is prompted for the certificate verification popup dialog box (warn and allow connection) and
        /// agree to warn but proceed.
        /// </summary>
        WarnButProceed,
        /// <summary>
        /// Client received error from server for certificates. Server cert subject does not match server DNS name.
        /// </summary>
        ServerCertMismatch,
        /// <summary>
        /// Client received untrusted error from server for certificates. 
        /// </summary>
        ServerCertError,
        /// <summary>
        /// CS returns when mismatch has tunnel server certificate.
        /// </summary>
        TunnelCertMismatch,
        /// <summary>
        /// Client is requested to pop a message dialog because tunnel's thumbprint received from server is empty.
        /// </summary>
        TunnelThumbPrintIsEmpty,
        /// <summary>
        /// User confirms to use tunnel certificate thumbprint received from server is empty.
        /// </summary>
        EmptyTunnelThumbPrintConfirm,
    }
}
