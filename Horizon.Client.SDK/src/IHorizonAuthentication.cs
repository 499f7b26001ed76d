using System.Collections.Generic;
using System.Security;

namespace Horizon.Client.SDK
{
    ///<summary>
    /// Provides access to the authentication information.
    ///</summary>
    public interface IHorizonAuthentication
    {
        /// <summary>
        /// User authentication type.
        /// </summary>
        HorizonAuthType AuthType { get; }

        /// <summary>
        /// User authentication error message.
        /// </summary>
        string Error { get; }

        /// <summary>
        /// reconnect by session timeout / token
        /// </summary>
        bool IsReAuthentication { get; }

        /// <summary>
        /// if launched by partner Application.
        /// </summary>
        bool HasPartnerAppCredential { get; }

        ///<summary>User name.</summary>
        string User { get; }

        ///<summary>Indicates if the user name is editable.</summary>
        bool UserReadonly { get; }

        ///<summary>Domain.</summary>
        string Domain { get; }

        /////<summary>Gets the domain list. Empty list for no suggestion.</summary>
        IList<string> Domains { get; }

        ///<summary>Set true to disable the domain list suggestion.</summary>
        bool HideDomainList { get; }

        /// <summary>
        /// Gets the disclaimer.
        /// </summary>
        string Disclaimer { get; }

        ///<summary>
        /// Provides a way for the client to set New Pin code when authentication type is SecurIdPinChange.
        ///</summary>
        SecureString NewPin { get; }

        ///<summary>
        /// Indicate if the New Pin Edit Box is readonly or editable.
        ///</summary>
        bool NewPinReadOnly { get; }

        /// <summary>
        /// Gets a collection of the allowed anonymous authentication accounts for the server.
        /// </summary>
        IList<string> AnonymousAccounts { get; }

        /// <summary>
        /// Gets the default anonymous authentication account for the server.
        /// </summary>
        string AnonymousDefaultAccount { get; }

		/// <summary>
        /// Gets the authentication header for Instant Clone Engine.
        /// </summary>
        string AuthHeader { get; }

        /// <summary>
        /// The username label in the login page.
        /// </summary>
        string UsernameLabel { get; }

        /// <summary>
        /// The passcode label in the login page.
        /// </summary>
        string PasscodeLabel { get; }

        /// <summary>
        /// whether to prefill last user name in the login page.
        /// </summary>
        bool IsUsernameHintEnabled { get; }

        /// <summary>
        /// Indicates if the PIN/password needs to be provided for Smart Card/True SSO authentication.
        /// </summary>
        bool IsPinBlocked { get; }

        ///<summary>
        /// Define the enum types of the behavior for the view server when the passcode is checked.
        ///</summary>
        HorizonPasscodeAuthType SecurIdPasscodeAuthType { get; }

        /// <summary>
        /// Gets the certificates popup dialog error state.
        /// </summary>
        HorizonCertificateErrorCode CertificatesErrorCode { get; }

        ///<summary>
        /// Gets the code challenge.
        ///</summary>
        string CodeChallenge { get; }

        ///<summary>
        /// Gets the code challenge method.
        ///</summary>
        string CodeChallengeMethod { get; }

        ///<summary>
        /// Gets the authentication URL.
        ///</summary>
        string AuthenticationUrl { get; }

        /// <summary>
        /// Credential cache timeout on server.
        /// </summary>
        int CredentialCacheTimeout { get; }

        /// <summary>
        /// Biometrics cache timeout on server.
        /// </summary>
        int BiometricsCacheTimeout { get; }

        ///<summary>
        /// Provide read-only access to the collection of X.509 certificates used for 
        /// SmartCard authentication.
        ///</summary>
        IHorizonCertificatesObject SmartCardCertificates { get; }

        ///<summary>
        /// Gets the certificate used for authentication.
        ///</summary>
        IHorizonCertificateObject CertificateUsed { get; }
    }
}
