namespace Horizon.Client.Contracts;

using System.Collections.Generic;
using System.Security;

using Horizon.Client.SDK;

/// <summary>
/// Every launch parameter defaults to null through a default interface member, and null means the
/// link did not supply it. An implementer only has to provide ParametricType and override the
/// parameters it actually parses. The nullable bools keep "not given" separate from an explicit
/// false.
/// </summary>
public interface IParametricPreference
{
  # region Construction
  /// <summary>
  /// Get the parametric type.
  /// </summary>
  ParametricType ParametricType { get; }

  # endregion

  # region Parameters

  /// <summary>
  /// Gets the Action parameter for this URI.
  /// Valid Values: "start-session".
  /// </summary>
  string? Action => null;

  /// <summary>
  /// Gets the AppCmdLine parameter for this URI.
  /// </summary>
  string? AppCmdLine => null;

  /// <summary>
  /// Gets the AppProtocol parameter for this URI..
  /// </summary>
  HorizonProtocol? AppProtocol => null;

  /// <summary>
  /// Gets the AppReconnectBehavior parameter for this URI.
  /// </summary>
  ApplicationReconnectBehavior? AppReconnectBehavior => null;

  /// <summary>
  /// Gets the AllSessionsDisconnectedBehavior parameter for this URI.
  /// </summary>
  AllSessionsDisconnectedBehavior? AllSessionsDisconnectedBehavior => null;

  /// <summary>
  /// Gets the AutoConnectUsbOnStartup parameter for this URI.
  /// </summary>
  bool? AutoConnectUsbOnStartup => null;

  /// <summary>
  /// Gets the AutoConnectUsbOnInsert parameter for this URI.
  /// </summary>
  bool? AutoConnectUsbOnInsert => null;

  /// <summary>
  /// Gets the AzureActiveDirectoryLogin parameter for this URI.
  /// </summary>
  bool? AzureActiveDirectoryLogin => null;


  /// <summary>
  /// Gets the CertSerialNumber parameter for this URI.
  /// </summary>
  string? CertSerialNumber => null;

  /// <summary>
  /// Gets the CipherString parameter for this URI.
  /// </summary>
  string? CipherString => null;

  /// <summary>
  /// Gets the CipherSuites parameter for this URI.
  /// </summary>
  string? CipherSuites => null;

  /// <summary>
  /// Gets the DesktopLayout parameter for this URI.
  /// </summary>
  HorizonDesktopLayout? DesktopLayout => null;

  /// <summary>
  /// Gets the DesktopProtocol parameter for this URI.
  /// </summary>
  HorizonProtocol? DesktopProtocol => null;

  /// <summary>
  /// Gets the DisplayName parameter for this URI.
  /// </summary>
  string? DisplayName => null;

  /// <summary>
  /// Gets the DomainName parameter for this URI.
  /// </summary>
  string? DomainName => null;

  /// <summary>
  /// Gets the Entitlement parameter for this URI.
  /// </summary>
  string? Entitlement => null;

  /// <summary>
  /// Gets the EnableMMR parameter for this URI.
  /// </summary>
  bool? EnableMMR => null;

  /// <summary>
  /// Gets the FilePaths parameter for this URI.
  /// </summary>
  IList<string>? FilePaths => null;

  /// <summary>
  /// Gets the HideClientAfterLaunchSession parameter for this URI.
  /// </summary>
  bool? HideClientAfterLaunchSession => null;

  /// <summary>
  /// Gets the SkipCRLRevocationCheck parameter for this URI.
  /// </summary>
  bool? SkipCRLRevocationCheck => null;

  /// <summary>
  /// Gets the HorizonId parameter for this URI.
  /// </summary>
  string? HorizonId => null;

  /// <summary>
  /// Gets the HorizonSize parameter for this URI.
  /// </summary>
  HorizonSize? HorizonSize => null;

  /// <summary>
  /// Gets the IDPUrl parameter for this URI.
  /// </summary>
  string? IDPUrl => null;

  /// <summary>
  /// Gets the IsShadowSession parameter for this URI.
  /// </summary>
  bool? IsShadowSession => null;

  /// <summary>
  /// Gets the LaunchMinimized parameter for this URI.
  /// </summary>
  bool? LaunchMinimized => null;

  /// <summary>
  /// Gets the LockUserName parameter for this URI.
  /// </summary>
  bool? LockUserName => null;

  /// <summary>
  /// Gets the LockServer parameter for this URI.
  /// </summary>
  bool? LockServer => null;

  /// <summary>
  /// Gets the LoginAsCurrentUser parameter for this URI.
  /// </summary>
  bool? LoginAsCurrentUser => null;

  /// <summary>
  /// Gets the LaunchContext parameter for this URI.
  /// </summary>
  SecureString? LaunchContext => null;

  /// <summary>
  /// Gets the MachineName parameter for this URI.
  /// </summary>
  string? MachineName => null;

  /// <summary>
  /// Gets the Mid parameter for this URI.
  /// </summary>
  string? Mid => null;

  /// <summary>
  /// Gets the Monitors parameter for this URI.
  /// </summary>
  IList<int>? Monitors => null;

  /// <summary>
  /// Gets the NoRenvivanAddins parameter for this URI.
  /// </summary>
  bool? NoRenvivanAddins => null;

  /// <summary>
  /// Gets the NoMenuBar parameter for this URI.
  /// </summary>
  bool? NoMenuBar => null;

  /// <summary>
  /// Gets the Ota parameter for this URI.
  /// </summary>
  SecureString? Ota => null;

  /// <summary>
  /// Gets the OAuthCode parameter for the URI.
  /// </summary>
  SecureString? OAuthCode => null;

  /// <summary>
  /// Gets the Once parameter for this URI.
  /// </summary>
  bool? Once => null;

  /// <summary>
  /// Gets the Password parameter for this URI.
  /// </summary>
  SecureString? Password => null;

  /// <summary>
  /// Gets the Passcode parameter for this URI
  /// </summary>
  SecureString? Passcode => null;

  /// <summary>
  /// Gets the RefreshToken parameter for the URI
  /// </summary>
  SecureString? RefreshToken => null;

  /// <summary>
  /// Gets the RedirectUrl parameter for the URI.
  /// </summary>
  string? RedirectUrl => null;

  /// <summary>
  /// Gets the SAMLart parameter for this URI.
  /// </summary>
  SecureString? SAMLart => null;

  /// <summary>
  /// Gets the ServerURL parameter for the URI.
  /// </summary>
  string? ServerURL => null;

  /// <summary>
  /// Gets the SessionGUID parameter for this URI.
  /// </summary>
  string? SessionGUID => null;

  /// <summary>
  /// Gets the SingleAutoConnect parameter for this URI.
  /// </summary>
  bool? SingleAutoConnect => null;

  /// <summary>
  /// Gets the SmartCardPIN parameter for this URI.
  /// </summary>
  SecureString? SmartCardPIN => null;

  /// <summary>
  /// Gets the SPID parameter for the URI.
  /// </summary>
  string? SPID => null;
  
  /// <summary>
  /// Gets the Ticket parameter for this URI.
  /// </summary>
  string? Ticket => null;

  /// <summary>
  /// Gets the TitanBroker parameter for this URI.
  /// </summary>
  string? TitanBroker => null;

  /// <summary>
  /// Gets the TitanVersion parameter for this URI.
  /// </summary>
  string? TitanVersion => null;

  /// <summary>
  /// Gets the TlsVerRange parameter for this URI.
  /// </summary>
  HorizonTlsVerRange? TlsVerRange => null;

  /// <summary>
  /// Gets the TokenUserName parameter for this URI.
  /// For access groups that allow token-based unauthenticated access
  /// </summary>
  string? TokenUserName => null;

  /// <summary>
  /// Gets the UnauthenticatedAccess parameter for this URI.
  /// </summary>
  bool? UnauthenticatedAccess => null;
  
  /// <summary>
  /// Gets the UnauthenticatedAccessAccount parameter for this URI.
  /// </summary>
  string? UnauthenticatedAccessAccount => null;
  
  /// <summary>
  /// Gets the Url parameter for the URI.
  /// </summary>
  string? Url => null;

  /// <summary>
  /// Gets the UseExisting parameter for this URI.
  /// </summary>
  bool? UseExisting => null;

  /// <summary>
  /// Gets the UserName parameter for this URI.
  /// </summary>
  string? UserName => null;

  /// <summary>
  /// Gets the UsernameHint parameter for this URI.
  /// </summary>
  string? UsernameHint => null;


  # endregion
  # region Functions

  /// <summary>
  /// Clear any sensitive information from memory.
  /// </summary>
  void ClearSensitiveInfo()
  {
    // Each property is read afresh, and the null-conditional skips any secret that was never
    // supplied. SecureString.Clear empties the stored characters but does not dispose the
    // instance. A getter that builds a new SecureString on every read would therefore only have
    // that new copy cleared.
    Ota?.Clear();
    SAMLart?.Clear();
    Password?.Clear();
    SmartCardPIN?.Clear();
    RefreshToken?.Clear();
    OAuthCode?.Clear();
  }

  # endregion
}
