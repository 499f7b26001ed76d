/*
 * Supplies the Linux client's group-policy answers through the IGroupPolicies contract as a fixed
 * set of values. No constructor is declared, so every get-only auto-property without an
 * initializer keeps its type's default: null for the nullable policies, false for a plain bool,
 * zero for a uint and LogLevel.Trace for LogLevel. Only a few members give concrete answers,
 * either through initializers (VerbeAll, MaxDebugLogs, MaxDaysKept, DisableSDR, LocalIMESupport,
 * SyncToggleKeysSupport) or through expression bodies that return a constant on each read. Nothing
 * here has a setter, so values never change after construction and can be read in any order, any
 * number of times.
 */
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Security;

namespace Horizon.Client.Platforms.Linux.Preferences;

/// <summary>
/// Every answer is fixed by the declarations below, so any two instances report the same values.
/// </summary>
public class GroupPolicies : IGroupPolicies
{
    private readonly GlobalPreferences globalPrefs;
    private HorizonCertificateMode? certificateVerification;

    private HorizonProtocolCertificateMode? protocolCertCheckMode;

    /// <summary>
    /// The initializer runs once at construction, and with no setter the value stays true for the
    /// object's lifetime.
    /// </summary>
    public bool VerbeAll { get; } = true;

    /// <summary>
    /// A non-nullable enum with no initializer, so it reads as LogLevel.Trace, the zero value of
    /// the Microsoft.Extensions.Logging enum, rather than as unset.
    /// </summary>
    public LogLevel LogLevel { get; }

    public string? EnforcedServerURL { get; }

    public string? AutoConnectServerURL { get; }

    public string? UserName { get; }
    /// <summary>
    /// Remains null, and no SecureString is created in this class, so it has nothing of its own to
    /// dispose.
    /// </summary>
    public SecureString? Password { get; }

    public string? DomainName { get; }
    public string? DesktopName { get; }

    public HorizonDesktopLayout? DesktopLayout { get; }

    public HorizonSize? LockedScreenSize { get; }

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

    public bool? BlastConnectThroughProxy { get; }

    public bool? DisableDisplayNetworkState { get; }

    public bool? DisableEntitlementFolderFeature { get; }

    public bool? EnableFIPSMode { get; }

    public bool? EnableSmartCardSSO { get; }

    public bool? IgnoreRevocation { get; }

    public bool? NoTSCAddins { get; }

    public bool? DisableTimeZoneForwarding { get; }

    public bool? AutomaticInputFocus { get; }

    public bool? DisableToast { get; }

    public bool? EnableRelativeMouse { get; }

    public bool? DisableDisconnectMessages { get; }

    public bool? DisableServerSessionTimeOutMessage { get; }

    public bool? HideClientAfterLaunchSession { get; }

    public bool? EnableJumplist { get; }

    public bool? LogInAsCurrentUser { get; }
    public bool? LogInAsCurrentUserDefault { get; }
    /// <summary>
    /// Expression-bodied, so it reports an explicit false on every read. LogInAsCurrentUser and
    /// LogInAsCurrentUserDefault above stay null instead.
    /// </summary>
    public bool? LogInAsCurrentUserDisplay => false;

    public bool? AzureActiveDirectoryLogin { get; }
    public bool? AzureActiveDirectoryLoginDisplay { get; }
    public bool? AzureActiveDirectoryLoginVADCAlwaysPrompt { get; }

    public string? HelpURL { get; }

    public string? ErrorFooterText { get; }

    public string? AutoUpdateURL { get; }
    public bool? AutoUpdateAllowed { get; }
    public bool? AutoCheckForUpdate { get; }
    public bool? DownloadUpdateInBackground { get; }
    public bool? AutoUpdateAllowSkip { get; }

    public string? DefaultServer { get; }

    public string? LogFileDirectory { get; }

    public HorizonTlsVerRange? TlsVerRange { get; }

    public string? CipherString { get; }

    public string? CipherSuites { get; }

    public string? SSLSignatureAlgorithms { get; }

    public string? SSLSupportedGroups { get; }

    public bool? StrictCertRevocationCheck { get; }

    public bool? AllowCmdLineCredentials { get; }

    /// <summary>
    /// The initializer gives 10 here, and 5 for MaxDaysKept below. The int? type still permits null
    /// in the contract, but this class never returns null for either.
    /// </summary>
    public int? MaxDebugLogs { get; } = 10;

    public int? MaxDaysKept { get; } = 5;

    public uint? GlobalMaxDumpCount { get; }

    public string? GlobalDumpType { get; }
    /// <summary>
    /// An auto-property that is separate from the certificateVerification field declared above. It
    /// reads null, and ProtocolCertCheckMode and protocolCertCheckMode relate in the same way.
    /// </summary>
    public HorizonCertificateMode? CertificateVerification { get; }
    public bool? AllowSSLProxy { get; }
    public HorizonProtocolCertificateMode? ProtocolCertCheckMode { get; }

    public bool? AutoSyncToggleKeys { get; }

    public bool? AllowResolutionDpiSync { get; }
    public bool? UserAffinity { get; }
    public bool? AllowFallBackToNTLM { get; }
    /// <summary>
    /// Both server lists stay null rather than empty, so a foreach over either without a null check
    /// would throw.
    /// </summary>
    public IEnumerable<string>? ServersAlwaysUseNTLM { get; }
    public IEnumerable<string>? ServersTrustedForDelegation { get; }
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

    public string? IpProtocolUsage { get; }

    public bool? ForceUnityPaused { get; }

    public bool? ForceUnityOff { get; }

    /// <summary>
    /// The timeout stays null, like ForceUnityPaused and ForceUnityOff, so no Unity override or
    /// duration is given.
    /// </summary>
    public uint? ForceUnityTimeout { get; }

    public bool? EventBasedScrollingEnabled { get; }

    public bool? EnableSoftKeypad { get; }

    public bool? AllowClientBlastCodec { get; }

    public bool? AllowClientH264 { get; }

    public bool? AllowClientH264YUV444 { get; }

    public bool? AllowClientHEVC { get; }

    public bool? AllowClientHEVCYUV444 { get; }

    public bool? AllowClientHDR { get; }
    public bool? AllowClientAV1 { get; }

    public bool? EnableWindowOptimizations { get; }

    public string? DecodeCapsProbingMode { get; }

    public uint? DecoderImageCacheSize { get; }

    public uint? UDPVersion { get; }

    public bool? ClientEnableMMR { get; }

    public bool? EnableWebRTCRedirection { get; }
    public bool? UnauthenticatedAccessEnabled { get; }

    public string? UnauthenticatedAccessAccount { get; }

    public string? UsernameLabel { get; }
    public string? PasscodeLabel { get; }

    public string? AuthHeader { get; }
    /// <summary>
    /// This nullable enum stays null, as does AllSessionsDisconnectedBehavior below, so neither
    /// reconnect policy picks an enum member.
    /// </summary>
    public ApplicationReconnectBehavior? AppReconnectBehavior { get; }

    public AllSessionsDisconnectedBehavior? AllSessionsDisconnectedBehavior { get; }

    public string? ClientMachinePrincipal { get; }

    public bool? AutoConnectUsbOnStartup { get; }

    public bool? AutoConnectUsbOnInsert { get; }

    public bool? UsbRedirInstalled { get; }

    public bool? DisableClientPrinterRedir { get; }

    /// <summary>
    /// The Rdp integer settings from here through RdpBitmapVirtualCache32BppSize all stay null, so
    /// no color depth, audio mode, keyboard hook mode or cache size is supplied.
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
    /// The connection mode and both BENIT counts stay null, so no count of zero is ever reported
    /// from here.
    /// </summary>
    public string? BENITServerConnectionMode { get; }

    public uint? BENITTcpConnectCount { get; }

    public uint? BENITUdpSendCount { get; }

    public string? TunnelProxyBypassList { get; }

    public bool? AllowDataSharing { get; }

    public bool? AllowPluginUpdate { get; }

    public bool? ClientInfoSkipMachineDN { get; }

    public bool? EnforceECDH { get; }

    public bool? CanDisableAVBuffering { get; }

    public bool? UsbVirtualChannelEnabled { get; }

    public bool? ForcePrivateMode { get; }

    /// <summary>
    /// Ignores its argument and returns false for every Features value, so this class switches no
    /// feature off.
    /// </summary>
    public bool IsFeatureDisabled(Features c)
    {
        return false;
    }

    public bool? SingleAutoConnect { get; }
    public string? VirtualChannelDLLs { get; }

    public uint? MouseMoveMaxLatencyMsec { get; }

    public bool? HideRestartDesktopInDesktopContextMenu { get; }

    public bool? HideResetDesktopInDesktopContextMenu { get; }

    public bool? HideDisplayInDesktopContextMenu { get; }

    public bool? HideSettingsInDesktopContextMenu { get; }

    /// <summary>
    /// This flag and the next three expression-bodied Create-Shortcut and Add-to-Start-Menu flags,
    /// for both the desktop and app context menus, are the only Hide* members fixed to true. Every
    /// other Hide* member, including HideClientAfterLaunchSession, stays null.
    /// </summary>
    public bool? HideCreateShortcutToDesktopInDesktopContextMenu => true;

    public bool? HideAddToStartMenuInDesktopContextMenu => true;

    public bool? HideMarkAsFavoriteInDesktopContextMenu { get; }

    public bool? HideSettingsInAppContextMenu { get; }

    public bool? HideCreateShortcutToDesktopInAppContextMenu => true;

    public bool? HideAddToStartMenuInAppContextMenu => true;

    public bool? HideMarkAsFavoriteInAppContextMenu { get; }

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
    /// A plain bool with no initializer, so it is false rather than unset. TabletMode below behaves
    /// the same way.
    /// </summary>
    public bool LoginScreenLongevityEnabled { get; }

    public bool? AllowSplitMKSWindow { get; }

    public bool? NonInteractiveEnabled { get; }

    /// <summary>
    /// The denied list is a null array, not an empty one.
    /// </summary>
    public string[]? DeniedMacAddressList { get; }

    public uint? BlastCloseTimeoutMsec { get; }

    public bool? BlockMultipleInstances { get; }
    public bool TabletMode { get; }

    public bool? EnableHWAcceleration { get; }

    public bool? EnableRichVisualExperience { get; }

    public bool? RunCodeAsSystem { get; }

    /// <summary>
    /// A non-nullable uint with no initializer, so the ping timeout reads as zero seconds and
    /// cannot be null.
    /// </summary>
    public uint ProxyFailoverPingTimeoutSec { get; }

    public bool? DisableClientIdleTimeOutMessage { get; }

    public bool? EnablePasswordReveal { get; }
    public uint? PreventSystemSleepBatteryPercentage { get; }

    public bool? PreventSystemSleepWhenBeingSessions { get; }

    public bool? CodeDownload { get; }

    public bool? CodeDownloadV2 { get; }

    public bool? ComplianceCheck { get; }

    public bool? DisableAppSelectiveMonitors { get; }

    public bool? EnableNewServerSelectionWindow { get; }

    public bool? EnableEmailAddressLookup { get; }

    public bool? EnableGreenboxSupport { get; }

    /// <summary>
    /// DisableSDR and SyncToggleKeysSupport default to true and LocalIMESupport to false. Unlike
    /// most members here, these three never read as null.
    /// </summary>
    public bool? DisableSDR { get; } = true;

    public bool? LocalIMESupport { get; } = false;

    public bool? SyncToggleKeysSupport { get; } = true;

    public bool? AllowBlastDynamicPath { get; }
    /// <summary>
    /// The Azure Active Directory client id and resource URI prefix stay null, as do the remaining
    /// flags through to the end of the class.
    /// </summary>
    public string? AzureActiveDirectoryClientId { get; }
    public string? AzureActiveDirectoryDeviceResourceUriPrefix { get; }
    public bool? AzureActiveDirectoryLoginVADCEnabled { get; }
    public bool? DontDisplayLastDomain { get; }
    public bool? DontDisplayLastUserName { get; }
    public bool? EnableCollaboration { get; }
    public bool? EnableExternalDeployment { get; }
    public bool? EnableMultiDeviceRTAVSelection { get; }
    public bool? UrlRedirToConnectedAgent { get; }
}
