/*
 * Answers the macOS client's administrator-policy queries from three kinds of member: values fixed
 * in code, a small set of user-defaults keys, and get-only auto-properties that nothing assigns.
 * Stored keys are reached through the UserDefaults property, so a null store given to the
 * constructor is replaced by a new UserDefaults on the first stored read. Only the error footer
 * text is cached, in its own field; no member writes to the store.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Macos.Contracts;
using Horizon.Client.Preferences;
using Horizon.Client.SDK;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Platforms.Macos.Preferences
{
    /// <summary>
    /// Global administrator policies. Only the expression-bodied members read user defaults, on
    /// each access. Get-only auto-properties keep their initial values or stay null, false or zero.
    /// </summary>
    public class GroupPolicies : IGroupPolicies
    {
        /// <summary>
        /// Used here only as the logger handed to ErrorFooterFileReader.Read when the footer file
        /// is read.
        /// </summary>
        readonly ILogger logger;
        /// <summary>
        /// May be null after construction; every stored read in the class goes through the
        /// UserDefaults property, which fills it.
        /// </summary>
        IUserDefaults userDefaults;
        string errorFooterText;

        /// <summary>
        /// These four are fixed at construction and never read from storage.
        /// </summary>
        public bool VerbeAll { get; } = true;
        public bool? DisableSDR { get; } = true;
        public bool? LocalIMESupport { get; } = false;
        public bool? SyncToggleKeysSupport { get; } = false;

        /// <summary>
        /// If the constructor was given null, a new UserDefaults is made on first use and kept for
        /// later calls.
        /// </summary>
        IUserDefaults UserDefaults => userDefaults ?? (userDefaults = new UserDefaults());

        /// <summary>
        /// No key is read here, so no stored value is fixed at construction.
        /// </summary>
        public GroupPolicies(ILoggerFactory loggerFactory, IUserDefaults userDefaults)
        {
            logger = loggerFactory.GetLogger<GroupPolicies>();
            this.userDefaults = userDefaults;
        }

        /// <summary>
        /// This is never assigned, so it always holds the enum's zero value.
        /// </summary>
        public LogLevel LogLevel { get; }

        /// <summary>
        /// Never assigned, so it reads null; the auto-connect URL, user name, password, domain and
        /// desktop name below are the same.
        /// </summary>
        public string EnforcedServerURL { get; }

        public string AutoConnectServerURL { get; }

        public string UserName { get; }

        public SecureString Password { get; }

        public string DomainName { get; }

        public string DesktopName { get; }

        /// <summary>
        /// Nullable structs such as the layout and the locked screen size read null, not a default
        /// layout or a zero size.
        /// </summary>
        public HorizonDesktopLayout? DesktopLayout { get; }

        public HorizonSize? LockedScreenSize { get; }

        /// <summary>
        /// No value is kept in a field, so a change made to the store after construction shows on
        /// the next read.
        /// </summary>
        public bool? EnableFIPSMode => UserDefaults.GetBool("enableFIPSMode");

        /// <summary>
        /// The smart-card, revocation, add-in, time-zone, focus and toast settings are never
        /// assigned and read null.
        /// </summary>
        public bool? EnableSmartCardSSO { get; }

        public bool? IgnoreRevocation { get; }

        public bool? NoTSCAddins { get; }

        public bool? DisableTimeZoneForwarding { get; }

        public bool? AutomaticInputFocus { get; }

        public bool? DisableToast { get; }

        /// <summary>
        /// The key is forceEnableRelativeMouse, so the stored name differs from the property name.
        /// </summary>
        public bool? EnableRelativeMouse => UserDefaults.GetBool("forceEnableRelativeMouse");

        public bool? DisableDisconnectMessages { get; }

        public bool? DisableServerSessionTimeOutMessage { get; }

        public bool? HideClientAfterLaunchSession { get; }

        public bool? EnableJumplist { get; }

        public bool? LogInAsCurrentUser { get; }

        public bool? LogInAsCurrentUserDefault { get; }

        /// <summary>
        /// Always false no matter what is stored.
        /// </summary>
        public bool? LogInAsCurrentUserDisplay => false;

        /// <summary>
        /// All three Azure Active Directory login values read null.
        /// </summary>
        public bool? AzureActiveDirectoryLogin { get; }

        public bool? AzureActiveDirectoryLoginDisplay { get; }

        public bool? AzureActiveDirectoryLoginVADCAlwaysPrompt { get; }

        /// <summary>
        /// Unlike ErrorFooterText, this result is not cached, so a HelpURL change in the store
        /// shows on the next read.
        /// </summary>
        public string HelpURL => UserDefaults.GetString("HelpURL");

        /// <summary>
        /// The file is read once and the result is cached. A null result is not cached, so the read
        /// is tried again on the next access.
        /// </summary>
        public string ErrorFooterText => errorFooterText ?? (errorFooterText =
            ErrorFooterFileReader.Read(UserDefaults.GetString("ErrorFooterTextFile"), logger));

        /// <summary>
        /// The update URL comes from the key kCDSRepoURL; the four update switches below stay null.
        /// </summary>
        public string AutoUpdateURL => UserDefaults.GetString("kCDSRepoURL");

        public bool? AutoUpdateAllowed { get; }

        public bool? AutoCheckForUpdate { get; }

        public bool? DownloadUpdateInBackground { get; }

        public bool? AutoUpdateAllowSkip { get; }

        /// <summary>
        /// The default server, TLS version range, cipher strings, signature algorithms and
        /// supported groups are never assigned and read null.
        /// </summary>
        public string DefaultServer { get; }

        public HorizonTlsVerRange? TlsVerRange { get; }

        public string CipherString { get; }

        public string CipherSuites { get; }

        public string SSLSignatureAlgorithms { get; }

        public string SSLSupportedGroups { get; }

        public bool? StrictCertRevocationCheck { get; }

        public bool? AllowCmdLineCredentials { get; }

        public bool? AlwaysOnTop { get; }

        public bool? PinTheShade { get; }

        public bool? EnableShade { get; }

        public bool? DisableClientDriveRedirection { get; }

        public bool? DisableFileRedirection { get; }

        public bool? RecursiveUnlockEnabled { get; }

        public bool? AutoInstallShortcuts { get; }

        public bool? ListSmartCardCertsOnly { get; }

        public bool? AllowDisplayScaling { get; }

        public bool? MinimizeToTaskBar { get; }

        /// <summary>
        /// The key name contains spaces: Blast via Proxy Mode.
        /// </summary>
        public bool? BlastConnectThroughProxy => UserDefaults.GetBool("Blast via Proxy Mode");

        public bool? DisableDisplayNetworkState { get; }

        public bool? DisableEntitlementFolderFeature { get; }

        /// <summary>
        /// Dump count and dump type stay null; uint? keeps an unset count apart from a stored zero.
        /// </summary>
        public uint? GlobalMaxDumpCount { get; }

        public string GlobalDumpType { get; }

        /// <summary>
        /// Reads "Security Mode" as an enum bounded by 1 and 3. How a stored value outside that
        /// range is handled is up to GetEnum.
        /// </summary>
        public HorizonCertificateMode? CertificateVerification =>
            UserDefaults.GetEnum<HorizonCertificateMode>("Security Mode", 1, 3);

        public bool? AllowSSLProxy { get; }

        /// <summary>
        /// Same as CertificateVerification, but the range starts at 0.
        /// </summary>
        public HorizonProtocolCertificateMode? ProtocolCertCheckMode =>
            UserDefaults.GetEnum<HorizonProtocolCertificateMode>("Protocol Connection Certificate Checking Mode", 0, 3);

        public bool? AutoSyncToggleKeys { get; }

        public bool? AllowResolutionDpiSync { get; }

        public bool? UserAffinity { get; }

        public bool? AllowFallBackToNTLM { get; }

        /// <summary>
        /// Null rather than an empty sequence, as is the delegation list below.
        /// </summary>
        public IEnumerable<string> ServersAlwaysUseNTLM { get; }

        public IEnumerable<string> ServersTrustedForDelegation { get; }

        public bool? DisableWindowsHelloForBusinessCredentials { get; }

        public bool? EnableDamageOverlays { get; }

        public bool? EnableMoveDrivenHostDrag { get; }

        public bool? EnableTitlebarHostDrag { get; }

        public bool? EnableOptimizedWindowResize { get; }

        public bool? EnableNotificationAreaRedirection { get; }

        public bool? EnableAeroPeek { get; }

        public bool? ForceFloatingLanguageBarOff { get; }

        public bool? GHIMessagesOverMKSControl { get; }

        public bool? AlwaysRespectTopMostWindowStyle { get; }

        public bool? RefreshDesktopIcons { get; }

        public bool? AllowConvertNormalWindowToMenu { get; }

        public bool? EnableHighQualityTaskbarIcons { get; }

        /// <summary>
        /// Fixed value; no stored setting can change it.
        /// </summary>
        public string IpProtocolUsage => "Dual";

        public bool? ForceUnityPaused { get; }

        public bool? ForceUnityOff { get; }

        public uint? ForceUnityTimeout { get; }

        public bool? EventBasedScrollingEnabled { get; }

        public bool? EnableSoftKeypad { get; }

        public bool? AllowClientBlastCodec { get; }

        public bool? AllowClientH264 { get; }

        public bool? AllowClientH264YUV444 { get; }

        /// <summary>
        /// Of the codec switches only this one reads the store, from Allow HEVC; Blast, H.264, the
        /// YUV 4:4:4 variants, HDR and AV1 stay null.
        /// </summary>
        public bool? AllowClientHEVC => UserDefaults.GetBool("Allow HEVC");

        public bool? AllowClientHEVCYUV444 { get; }

        public bool? AllowClientHDR { get; }

        public bool? AllowClientAV1 { get; }

        public bool? EnableWindowOptimizations { get; }

        public string DecodeCapsProbingMode { get; }

        public uint? DecoderImageCacheSize { get; }

        public uint? UDPVersion { get; }

        /// <summary>
        /// The redirection and unauthenticated-access values from here to the client machine
        /// principal are never assigned and read null.
        /// </summary>
        public bool? ClientEnableMMR { get; }

        public bool? EnableWebRTCRedirection { get; }

        public bool? UnauthenticatedAccessEnabled { get; }

        public string UnauthenticatedAccessAccount { get; }

        public string UsernameLabel { get; }

        public string PasscodeLabel { get; }

        public string AuthHeader { get; }

        /// <summary>
        /// Both reconnect behaviors are nullable enums that read null rather than the enum's zero
        /// value.
        /// </summary>
        public ApplicationReconnectBehavior? AppReconnectBehavior { get; }

        public AllSessionsDisconnectedBehavior? AllSessionsDisconnectedBehavior { get; }

        public string ClientMachinePrincipal { get; }

        public bool? AutoConnectUsbOnStartup { get; }

        public bool? AutoConnectUsbOnInsert { get; }

        public bool? UsbRedirInstalled { get; }

        public bool? DisableClientPrinterRedir { get; }

        /// <summary>
        /// Every Rdp setting from here through RdpEnableCredSspSupport is never assigned, so each
        /// reads null.
        /// </summary>
        public int? RdpColorDepth { get; }

        public int? RdpAudioRedirectionMode { get; }

        public int? RdpKeyboardHookMode { get; }

        public int? RdpBitmapCacheSize { get; }

        public int? RdpBitmapVirtualCacheSize { get; }

        public int? RdpBitmapVirtualCache16BppSize { get; }

        public int? RdpBitmapVirtualCache24BppSize { get; }

        public int? RdpBitmapVirtualCache32BppSize { get; }

        public bool? RdpDisableWallpaper { get; }

        public bool? RdpDisableFullWindowDrag { get; }

        public bool? RdpDisableMenuAnimations { get; }

        public bool? RdpDisableTheming { get; }

        public bool? RdpEnableEnhancedGraphics { get; }

        public bool? RdpDisableCursorShadow { get; }

        public bool? RdpRedirectDrives { get; }

        public bool? RdpAudioRedirectionEnable { get; }

        public bool? RdpRedirectPrinters { get; }

        public bool? RdpRedirectPorts { get; }

        public bool? RdpRedirectSmartCards { get; }

        public bool? RdpRedirectClipboard { get; }

        public bool? RdpEnableCompression { get; }

        public bool? RdpShadowBitmap { get; }

        public bool? RdpCachePersistenceActive { get; }

        public bool? RdpRedirectPlugAndPlayDevices { get; }

        public bool? RdpFontSmoothing { get; }

        public bool? RdpDesktopComposition { get; }

        public bool? RdpEnableAutoReconnect { get; }

        public bool? RdpRedirectAudioCapture { get; }

        public bool? RdpEnableCredSspSupport { get; }

        /// <summary>
        /// The BENIT mode is a null string and its two counts are null uint values, as is the proxy
        /// bypass list.
        /// </summary>
        public string BENITServerConnectionMode { get; }

        public uint? BENITTcpConnectCount { get; }

        public uint? BENITUdpSendCount { get; }

        public string TunnelProxyBypassList { get; }

        public bool? AllowDataSharing { get; }

        public bool? AllowPluginUpdate { get; }

        public bool? ClientInfoSkipMachineDN { get; }

        public bool? EnforceECDH { get; }

        /// <summary>
        /// A stored 1 gives false and any other stored integer gives true. With no stored value the
        /// result is null, so the caller's own default applies.
        /// </summary>
        public bool? CanDisableAVBuffering => UserDefaults.GetInteger("Disable Buffer Without Audio") is long value
            ? value != 1 : default(bool?);

        public bool? UsbVirtualChannelEnabled { get; }

        public bool? ForcePrivateMode { get; }

        /// <summary>
        /// Every feature counts as enabled on this platform.
        /// </summary>
        public bool IsFeatureDisabled(Features feature) => false;

        public bool? SingleAutoConnect { get; }

        public string VirtualChannelDLLs { get; }

        public uint? MouseMoveMaxLatencyMsec { get; }

        public bool? HideRestartDesktopInDesktopContextMenu { get; }

        public bool? HideResetDesktopInDesktopContextMenu { get; }

        public bool? HideDisplayInDesktopContextMenu { get; }

        public bool? HideSettingsInDesktopContextMenu { get; }

        /// <summary>
        /// The shortcut and start-menu entries are always hidden here, in both the desktop and app
        /// menus.
        /// </summary>
        public bool? HideCreateShortcutToDesktopInDesktopContextMenu => true;

        public bool? HideAddToStartMenuInDesktopContextMenu => true;

        /// <summary>
        /// Unlike the shortcut and start-menu entries around it, the favorite entry is not forced
        /// and stays null, as does its app-menu twin.
        /// </summary>
        public bool? HideMarkAsFavoriteInDesktopContextMenu { get; }

        public bool? HideSettingsInAppContextMenu { get; }

        public bool? HideCreateShortcutToDesktopInAppContextMenu => true;

        public bool? HideAddToStartMenuInAppContextMenu => true;

        public bool? HideMarkAsFavoriteInAppContextMenu { get; }

        /// <summary>
        /// The toolbar, notification-menu and desktop-toolbar Hide settings below all stay null, so
        /// none of these entries is hidden from here.
        /// </summary>
        public bool? HideFavoriteInToolbar { get; }

        public bool? HideSettingsInToolbar { get; }

        public bool? HideSettingsInNotificationMenu { get; }

        public bool? HideHelpInDesktopToolbarMenu { get; }

        public bool? HideSettingsInDesktopToolbarMenu { get; }

        public bool? HideResetDesktopInDesktopToolbarMenu { get; }

        public bool? HideRestartDesktopInDesktopToolbarMenu { get; }

        public bool? HideConnectUsbDeviceInDesktopToolbarMenu { get; }

        public bool? ShowBluetoothIcon { get; }

        /// <summary>
        /// A plain bool, so it reads false rather than null; TabletMode below is the same.
        /// </summary>
        public bool LoginScreenLongevityEnabled { get; }

        public bool? AllowSplitMKSWindow { get; }

        public bool? NonInteractiveEnabled { get; }

        /// <summary>
        /// Null when the key is absent. Otherwise the stored list is copied into a new array on
        /// each access.
        /// </summary>
        public string[] DeniedMacAddressList =>
            UserDefaults.GetListString("DeniedMacAddressList")?.ToArray();

        public uint? BlastCloseTimeoutMsec { get; }

        public bool? BlockMultipleInstances { get; }

        public bool TabletMode { get; }

        public bool? EnableHWAcceleration { get; }

        public bool? EnableRichVisualExperience { get; }

        public bool? RunCodeAsSystem { get; }

        /// <summary>
        /// Non-nullable, so the failover ping timeout reads 0 seconds rather than null.
        /// </summary>
        public uint ProxyFailoverPingTimeoutSec { get; }

        public bool? DisableClientIdleTimeOutMessage { get; }

        public bool? EnablePasswordReveal { get; }

        /// <summary>
        /// The key is read twice, once for the null check and once for the conversion.
        /// Convert.ToUInt32 throws OverflowException for a negative stored value or one above
        /// uint.MaxValue. For example, -5 throws, while 20 gives 20.
        /// </summary>
        public uint? PreventSystemSleepBatteryPercentage => UserDefaults.GetInteger("kPreventSystemSleepBatteryPercentage") !=
            null ? Convert.ToUInt32(
                UserDefaults.GetInteger("kPreventSystemSleepBatteryPercentage")) : default(uint?);

        /// <summary>
        /// Unlike the battery percentage above, the GetBool result is passed on as it is, with no
        /// conversion that could throw.
        /// </summary>
        public bool? PreventSystemSleepWhenBeingSessions =>
            UserDefaults.GetBool("kPreventSystemSleepWhenBeingSessions");

        /// <summary>
        /// The two code-download flags and the compliance flag come from keys that start with
        /// Support and contain spaces.
        /// </summary>
        public bool? CodeDownload => UserDefaults.GetBool("Support Code Download");

        public bool? CodeDownloadV2 => UserDefaults.GetBool("Support Code Download V2");

        public bool? ComplianceCheck => UserDefaults.GetBool("Support Compliance Check");

        /// <summary>
        /// These five read keys spelled like their property names, starting lowercase except
        /// DisableAppSelectiveMonitors.
        /// </summary>
        public bool? DisableAppSelectiveMonitors => UserDefaults.GetBool("DisableAppSelectiveMonitors");

        public bool? EnableNewServerSelectionWindow => UserDefaults.GetBool("enableNewServerSelectionWindow");

        public bool? EnableEmailAddressLookup => UserDefaults.GetBool("enableEmailAddressLookup");

        public bool? EnableGreenboxSupport => UserDefaults.GetBool("enableGreenboxSupport");

        public bool? EnableMultiDeviceRTAVSelection => UserDefaults.GetBool("enableMultiDeviceRTAVSelection");

        /// <summary>
        /// The members from here to the end are never assigned and stay null.
        /// </summary>
        public bool? AllowBlastDynamicPath { get; }
        /// <summary>
        /// The string? annotation marks the client id and resource prefix as possibly null, which
        /// they always are here.
        /// </summary>
        public string? AzureActiveDirectoryClientId { get; }
        public string? AzureActiveDirectoryDeviceResourceUriPrefix { get; }
        public bool? AzureActiveDirectoryLoginVADCEnabled { get; }
        public bool? DontDisplayLastDomain { get; }
        public bool? DontDisplayLastUserName { get; }
        public bool? EnableCollaboration { get; }
        public bool? EnableExternalDeployment { get; }
        public bool? UrlRedirToConnectedAgent { get; }
    }
}
