namespace Horizon.Client.Contracts;

using System;
using System.Collections.Generic;

using Horizon.Client.SDK;

/// <summary>
/// Client Preference Interface.
/// </summary>
public interface IPreference
{
  # region Construction

  /// <summary>
  /// Gets maximum number of debug logs that keep.
  /// </summary>
  int LogMaxDebugLogs { get; }

  /// <summary>
  /// Gets maximum days of log.
  /// </summary>
  int LogMaxDaysKept { get; }

  # endregion

  # region Preference

  /// <summary>
  /// Gets or sets the App Reconnect Behavior.
  /// </summary>
  ApplicationReconnectBehavior AppReconnectBehavior { get; set; }

  /// <summary>
  /// Gets or sets the monitors that the user has explicitly selected when launching a session to a Windows app.
  /// </summary>
  List<int> AppSelectedMonitors { get; set; }

  /// <summary>
  /// Gets the key combination filters.
  /// </summary>
  List<HotKey> KeyComboFilters { get; }

  /// <summary>
  /// Gets or sets a value indicating whether anonymous logins are allowed.
  /// </summary>
  bool AnonymousLoginEnabled { get; set; }

  /// <summary>
  /// Gets or sets the anonymous user name used on unauthenticated login.
  /// </summary>
  string? UnauthenticatedAccessAccount { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether the client should periodically check for updates.
  /// </summary>
  bool AutoCheckForUpdate { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether auto-updates are automatically downloaded.
  /// </summary>
  bool AutoDownloadForUpdates { get; set; }

  /// <summary>
  /// Gets or sets the last time in UTC time when the client checked for updates.
  /// </summary>
  string? AutoUpdateLastCheckTime { get; set; }

  /// <summary>
  /// Gets or sets the version of the auto-update that the user has viewed in the aut-update result dialog.
  /// </summary>
  string? AutoUpdateViewedVersion { get; set; }

  /// <summary>
  /// Gets or sets the version of the auto-update that the user has notified.
  /// </summary>
  string? AutoUpdateNotifiedVersion { get; set; }

  /// <summary>
  /// Gets the install path.
  /// </summary>
  string InstallPath { get; }

  /// <summary>
  /// Gets or sets the default connection server for each client execution.
  /// </summary>
  string? GlobalDefaultServer { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether data sharing is allowed.
  /// </summary>
  bool DataSharingAllowed { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether multimedia redirection for decoding is enabled.
  /// </summary>
  bool EnableMMR { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether drive redirection should be disabled.
  /// </summary>
  bool DisableClientDriveRedirection { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether blast codec is allowed.
  /// </summary>
  bool BlastAllowBlastCodec { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether blast codec with H.264 is allowed.
  /// </summary>
  bool BlastAllowH264 { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether blast codec with H.264 YUV444 is allowed.
  /// </summary>
  bool BlastAllowH264YUV444 { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether blast codec with HEVC is allowed.
  /// </summary>
  bool BlastAllowHEVC { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether blast codec with HEVC YUV444 is allowed.
  /// </summary>
  bool BlastAllowHEVCYUV444 { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether blast codec with HDR is allowed.
  /// </summary>
  bool BlastAllowHDR { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether blast codec with AV1 is allowed.
  /// </summary>
  bool BlastAllowAV1 { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether blast has to through proxy.
  /// </summary>
  bool BlastThroughProxy { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether to use UDP for blast sessions.
  /// </summary>
  bool BlastViaUDP { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether IME is allowed.
  /// </summary>
  bool IsLocalIMEEnabled { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether network state display should be disabled.
  /// </summary>
  bool DisableDisplayNetworkState { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether network state display is disabled by the user manually.
  /// </summary>
  bool DisableDisplayNetworkStateManually { get; set; }

  /// <summary>
  /// Gets or sets network state refreshing interval.
  /// </summary>
  uint DisplayNetworkStateInterval { get; set; }

  /// <summary>
  /// Gets or sets the certificate verification mode for connection server and secure gateway.
  /// </summary>
  HorizonCertificateMode CertificateVerification { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether asking the user before sharing location info is enabled.
  /// </summary>
  bool GeoSharingPrompt { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether location info should be shared.
  /// </summary>
  bool GeoSharingAllowed { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether the login for Azure Active Directory is used.
  /// </summary>
  bool AzureActiveDirectoryLogin { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether the current user should be used to login.
  /// </summary>
  bool LoginAsCurrentUser { get; set; }

  /// <summary>
  /// Gets the value indicating whether Login As Current User flag is initialized to correct values.
  /// </summary>
  bool LoginAsCurrentUserInitialized { get; }

  /// <summary>
  /// Gets a collection of servers.
  /// </summary>
  IEnumerable<IServerPreference> Servers { get; }

  /// <summary>
  /// Gets or sets a value indicating whether the client should share local home directory with remote desktop via CDR.
  /// </summary>
  bool SharingHomeDirectory { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether the client should share access to removable media via CDR.
  /// </summary>
  bool SharingAccessRemovable { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether the client should enable WEBRTC features.
  /// </summary>
  bool WebrtcSharingAllowed { get; set; }

  /// <summary>
  /// Gets Show IP protocol usage.
  /// </summary>
  string? IpProtocolUsage { get; }

  /// <summary>
  /// Gets or sets a value indicating whether the client should enable WEBRTC Redirection features.
  /// </summary>
  bool IsWebRTCRedirectionEnabled { get; set; }

  /// <summary>
  /// Gets or sets the user-specified directories the client should share.
  /// </summary>
  IEnumerable<string> SharingDirectories { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether the sharing directories entry is marked as updated.
  /// </summary>
  bool IsSharingDirectoriesDirty { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether the client should allow SSL proxy.
  /// </summary>
  bool SSLProxyAllowed { get; set; }

  /// <summary>
  /// Gets or sets the protocol certificate mode.
  /// </summary>
  HorizonProtocolCertificateMode? ProtocolCertCheckMode { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether the client should be hidden after a session is connected.
  /// </summary>
  bool HideClientAfterLaunchSession { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether the entitlement folder guide page should be hidden.
  /// </summary>
  bool HideEntitlementFolderGuidePage { get; set; }

  /// <summary>
  /// Gets or sets the server should be auto connected.
  /// </summary>
  Uri? AutoConnectServer { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether the screen capture prompt is suppressed in a session.
  /// </summary>
  bool ScreenCapturePromptSuppressed { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether bluetooth icon should be shown.
  /// </summary>
  bool ShowBluetoothIcon { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether user don't wanna remember the username domain.
  /// </summary>
  bool NeverRememberUsernameDomain { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether a single entitlement should be auto connected.
  /// </summary>
  bool AutoConnectWhenOnlyOneEntitlement { get; set; }

  /// <summary>
  /// Gets a value indicating whether FIPS compliant mode is enabled.
  /// </summary>
  bool? EnableFIPSMode { get; }

  /// <summary>
  /// This has no setter, so callers cannot change the value through this contract and can only read
  /// whatever the implementer loaded.
  /// </summary>
  bool DisableClientPrinterRedir { get; }

  /// <summary>
  /// Gets or sets the TLS version range.
  /// </summary>
  HorizonTlsVerRange? TlsVerRange { get; set; }

  /// <summary>
  /// Gets or sets the cipher string.
  /// </summary>
  string? CipherString { get; set; }

  /// <summary>
  /// Gets or sets the cipher suites.
  /// </summary>
  string? CipherSuites { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether it has prompted the user to install Renvivan USB Services.
  /// </summary>
  bool PromptedUserToInstallUSBServices { get; set; }

  /// <summary>
  /// Gets or sets the build number for build specific setting files
  /// </summary>
  public string? BuildNumber { get; set; }

  /// <summary>
  /// Gets or sets the build version for build specific setting files
  /// </summary>
  public string? BuildVersion { get; set; }

  /// <summary>
  /// Gets or sets the previous build number for build specific setting files
  /// </summary>
  public string? PreviousBuildNumber { get; set; }

  /// <summary>
  /// Gets a value which indicates whether TrueSSO unlock is enabled.
  /// </summary>
  public bool TrueSSOUnlockEnabled { get; }

  /// <summary>
  /// Gets a value which indicates whether send CAD to VM is enabled.
  /// </summary>
  public bool SendCADToVMEnabled { get; }

  # endregion

  # region Function

  /// <summary>
  /// Clone current preference.
  /// </summary>
  /// <returns>Clone result.</returns>
  IPreference Clone();

  /// <summary>
  /// Find server preference by URI.
  /// </summary>
  /// <param name="uri">URI.</param>
  /// <returns>Server</returns>
  IServerPreference? FindServer(Uri uri);

  /// <summary>
  /// Find server preference by predicate
  /// </summary>
  /// <param name="predicate">predicate callback method</param>
  /// <returns>Server</returns>
  IServerPreference? FindServer(Func<IServerPreference, bool> predicate);

  /// <summary>
  /// Load server.
  /// </summary>
  /// <param name="uri">URI.</param>
  /// <returns>Server.</returns>
  IServerPreference? LoadServer(Uri uri);

  /// <summary>
  /// Remove server by URI.
  /// </summary>
  /// <param name="uri">URI.</param>
  void RemoveServer(Uri uri);

  /// <summary>
  /// Save the server in list.
  /// </summary>
  /// <param name="server">Server to save.</param>
  void SaveServer(IServerPreference server);

  /// <summary>
  /// Load from preference store.
  /// </summary>
  void Load();

  /// <summary>
  /// Save to preference store.
  /// </summary>
  void Save();

  # endregion

  # region Unused - Preference

  /// <summary>
  /// Gets a value indicating whether desktop should be auto connected.
  /// </summary>
  bool AutoConnectDesktop => false;

  /// <summary>
  /// Gets the default name of the desktop.
  /// </summary>
  string DefaultDesktopName => string.Empty;

  /// <summary>
  /// Gets the help URI.
  /// </summary>
  string HelpUri => null!;

  /// <summary>
  /// Gets or sets a value indicating whether file association is enabled.
  /// </summary>
  bool EnableFileAssociation { get => true; set { } }

  /// <summary>
  /// Gets a value indicating whether the client should skip crl revocation check.
  /// </summary>
  bool SkipCrlRevocation => false;

  /// <summary>
  /// Gets or sets a value indicating whether auto-connect for single certificate  is enabled.
  /// </summary>
  bool AutoConnectForSingleCert { get => false; set { } }

  /// <summary>
  /// Gets or sets the availability of the OOBE.
  /// </summary>
  bool OOBEAvailable { get => false; set { } }

  /// <summary>
  /// Gets or sets a value indicating whether Blast dynamic path is allowed.
  /// </summary>
  bool AllowBlastDynamicPath { get => true; set { } }

  /// <summary>
  /// Gets or sets a value indicating whether external deployment is allowed.
  /// </summary>
  bool AllowExternalDeployment { get => true; set { } }
 
  /// <summary>
  /// Gets or sets a value indicating whether early remote window is enabled.
  /// </summary>
  bool EnableEarlyRemoteWindow { get => false; set { } }

  # endregion
}
