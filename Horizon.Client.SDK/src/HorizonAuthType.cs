namespace Horizon.Client.SDK
{
    /// <summary>
    /// The authentication type required by server.
    /// </summary>
    public enum HorizonAuthType
    {
        /// <summary>
        /// Disclaimer.
        /// </summary>
        Disclaimer = 1,
        /// <summary>
        /// User name and passcode.
        /// </summary>
        SecurIdPasscode = 2,
        /// <summary>
        /// User name and next tokencode.
        /// </summary>
        SecurIdNextTokencode = 3,
        /// <summary>
        /// New SecurID pin.
        /// </summary>
        SecurIdPinChange = 4,
        /// <summary>
        /// Wait for next token.
        /// </summary>
        SecurIdWait = 5,
        /// <summary>
        /// User name and password.
        /// </summary>
        WindowsPassword = 6,
        /// <summary>
        /// Password expired.
        /// </summary>
        WindowsPasswordExpired = 7,
        /// <summary>
        /// Certificate provider is required to look up the certificate by username.
        /// </summary>
        CertAuth = 8,
        /// <summary>
        /// Certificate and password.
        /// </summary>
        X509Certificate = 9,
        /// <summary>
        /// User certificate or SAML credential.
        /// </summary>
        PeerCertificate = 10,
        /// <summary>
        /// User identity assertion.
        /// </summary>
        Saml = 11,
        /// <summary>
        /// user certificate and pin.
        /// </summary>
        Gssapi = 12,
        /// <summary>
        /// Logging in as current Windows user.
        /// </summary>
        ReverseGssapi = 13,
        /// <summary>
        /// Logging in using ephemeral user certificate.
        /// </summary>
        TransportCredentials = 14,
        /// <summary>
        /// Anonymous user name.
        /// </summary>
        Anonymous = 15,
        /// <summary>
        /// Anonymous user name with client puzzle.
        /// </summary>
        AnonymousClientPuzzle = 16,
        /// <summary>
        /// OAuth refresh token.
        /// </summary>
        OAuthRefreshToken = 17,
        /// <summary>
        /// OAuth authorization code.
        /// </summary>
        OAuthCode = 18,
    }

}
