/*
 * Maps registry policy values to the nullable settings of IGroupPolicies. Most properties pair one
 * of the key-path constants below with a value name, wrap them in a GroupPolicy that a backing
 * field keeps after the first ??= assignment, and call GetValue, GetValue<T>, GetMultiStringValue,
 * GetSecureValue or GetValues on every read. A few properties combine or convert values: the TLS
 * range and cipher string both come from one cipher list, NTLM values depend on
 * AllowNTLMAuthentication, feature flags come from a semicolon list, and certificate and reconnect
 * settings become enums. Besides the lazy accessors, the only state is two cached strings and a
 * logger. Properties can be read in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Windows.Contracts;
using Horizon.Client.Preferences;
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;
using Microsoft.Extensions.Logging;
using FeaturesEnumerate = Horizon.Client.Contracts.Features;

namespace Horizon.Client.Platforms.Windows.Preferences;

/// <summary>
/// Reads each administrator policy as a nullable value, where null means the value is not
/// configured. Each registry accessor is created lazily on first use and then reused. Hives are
/// given explicitly where a value must come from the machine (HKLM) or the user (HKCU); elsewhere
/// GroupPolicy's default applies.
/// </summary>
public class GroupPolicies : IGroupPolicies
{
    // Reference Horizon Client source code, class 'RegKeyDef', 'ViewPreferencesGP'
    #region Registry

    // Log
    private const string LogPolicyRegistry = @"Renvivan\Horizon\Log";
    /// <summary>
    /// Value names under the Log key. LogMaxDebugLogs and LogMaxDaysKept below read them from the
    /// machine hive only.
    /// </summary>
    private const string LogMaxDebugLogsValue = "MaxDebugLogs";
    private const string LogMaxDaysKeptValue = "MaxDaysKept";

    /// <summary>
    /// The constructor obtains this logger. The class uses it only when ErrorFooterFileReader reads
    /// the footer file.
    /// </summary>
    private readonly ILogger logger;

    /// <summary>
    /// Lazy accessor for the debug-log count policy. The first read of LogMaxDebugLogs sets it, and
    /// later reads reuse it.
    /// </summary>
    private IGroupPolicy? logMaxDebugLogsPolicy;
    /// <summary>
    /// The same pattern for the days-kept policy behind LogMaxDaysKept.
    /// </summary>
    private IGroupPolicy? logMaxDaysKeptPolicy;

    // VDM
    private const string VdmRegistry = @"Renvivan\Horizon";

    // Printer Redir
    private const string PrinterRedirRegistry = @"Renvivan\Horizon\PrintRedir";

    // Dump
    private const string DumpRegistry = @"Renvivan\Horizon\Dump";

    // Client
    private const string ClientRegistry = @"Renvivan\Horizon\Client";

    // Security
    private const string SecurityRegistry = @"Renvivan\Horizon\Client\Security";

    // NTLM
    private const string NTLMRegistry = @"Renvivan\Horizon\Client\Security\NTLMAuthentication";

    // AuthLabel
    private const string AuthLabelRegistry = @"Renvivan\Horizon\Client\AuthLabel";

    // RDPSettings
    private const string RdpSettingsRegistry = @"Renvivan\Horizon\Client\RDP Settings";

    // Windows Policy
    private const string WindowsPolicyRegistry = @"Microsoft\Windows\CurrentVersion\Policies\System";

    // URL Redirection
    private const string UrlRedirRegistry = @"Renvivan\Horizon\URLRedirection";
    #endregion
    #region Variables
    /// <summary>
    /// Holds the cipher string parsed from SSLCipherList. Once it is non-null, CipherString returns
    /// it unchanged, so later registry edits to the cipher list have no effect for the rest of this
    /// instance's life.
    /// </summary>
    private string? cipherString;
    /// <summary>
    /// Holds the footer text loaded by ErrorFooterText. It is assigned only when the reader returns
    /// text.
    /// </summary>
    private string? errorFooterText;

    /// <summary>
    /// Each accessor field in this region starts null, and the first read of its property assigns
    /// it through ??=. Nothing resets it, so one GroupPolicy per value serves every later read,
    /// while each read still calls GetValue.
    /// </summary>
    private IGroupPolicy? serverURL;
    /// <summary>
    /// Only EnforcedServerURL reads this. It decides whether AutoConnectServerURL is also reported
    /// as the enforced URL.
    /// </summary>
    private IGroupPolicy? lockServerURL;
    private IGroupPolicy? userName;
    private IGroupPolicy? domainName;
    private IGroupPolicy? desktopName;
    private IGroupPolicy? desktopLayoutPolicy;
    private IGroupPolicy? autoSyncToggleKeys;
    /// <summary>
    /// Created with the machine hive only, so an EnableFIPSMode value in the user hive is never
    /// consulted.
    /// </summary>
    private IGroupPolicy? enableFIPSMode;
    private IGroupPolicy? enableSmartCardSSO;
    private IGroupPolicy? ignoreRevocation;
    private IGroupPolicy? lockedGuestWidth;
    private IGroupPolicy? lockedGuestHeight;
    private IGroupPolicy? noTSCAddins;
    private IGroupPolicy? disableTimeZoneForwarding;
    private IGroupPolicy? automaticInputFocus;
    private IGroupPolicy? disableToast;
    private IGroupPolicy? enableRelativeMouse;
    private IGroupPolicy? disableDisconnectMessages;
    private IGroupPolicy? disableServerSessionTimeOutMessage;
    private IGroupPolicy? hideClientAfterLaunchSession;
    private IGroupPolicy? enableJumplist;
    private IGroupPolicy? logInAsCurrentUserDisplay;
    private IGroupPolicy? helpURL;
    private IGroupPolicy? enableTLSv11TLSv12;
    /// <summary>
    /// TlsVerRange and CipherString share this through the private SSLCipherList property.
    /// </summary>
    private IGroupPolicy? sslCipherList;
    /// <summary>
    /// TlsVerRange and CipherSuites share this through the private EnableTLSv13 property.
    /// </summary>
    private IGroupPolicy? enableTLSv13;
    private IGroupPolicy? sslCipherSuites;
    private IGroupPolicy? sslSignatureAlgorithms;
    private IGroupPolicy? sslSupportedGroups;
    private IGroupPolicy? strictCertRevocationCheck;
    private IGroupPolicy? autoUpdateURL;
    private IGroupPolicy? autoUpdateAllowed;
    private IGroupPolicy? autoCheckForUpdate;
    private IGroupPolicy? downloadUpdateInBackground;
    private IGroupPolicy? autoUpdateAllowSkip;
    private IGroupPolicy? defaultServer;
    private IGroupPolicy? allowCmdLineCredentials;
    private IGroupPolicy? alwaysOnTop;
    private IGroupPolicy? enableShade;
    private IGroupPolicy? recursiveUnlockEnabled;
    private IGroupPolicy? autoInstallShortcuts;
    private IGroupPolicy? listSmartCardCertsOnly;
    private IGroupPolicy? allowDisplayScaling;
    private IGroupPolicy? allowPluginUpdate;
    private IGroupPolicy? displaySwitchModifierKey;
    private IGroupPolicy? displaySwitchFunctionKey;
    private IGroupPolicy? grabDesktopModifierKey;
    private IGroupPolicy? secondGrabDesktopModifierKey;
    private IGroupPolicy? grabDesktopFunctionKey;
    private IGroupPolicy? ungrabDesktopModifierKey;
    private IGroupPolicy? secondUngrabDesktopModifierKey;
    private IGroupPolicy? ungrabDesktopFunctionKey;
    private IGroupPolicy? minimizeToTaskBar;
    private IGroupPolicy? blastConnectThroughProxy;
    private IGroupPolicy? disableDisplayNetworkState;
    private IGroupPolicy? disableEntitlementFolderFeature;
    private IGroupPolicy? allowSSLProxy;
    private IGroupPolicy? protocolCertCheckMode;
    private IGroupPolicy? allowResolutionDpiSync;
    private IGroupPolicy? userAffinity;
    /// <summary>
    /// AllowFallBackToNTLM and ServersAlwaysUseNTLM share this. Whichever is read first creates it.
    /// </summary>
    private IGroupPolicy? allowNTLMAuth;
    private IGroupPolicy? allowFallBackToNTLM;
    private IGroupPolicy? serversAlwaysUseNTLM;
    private IGroupPolicy? serversTrustedForDelegation;
    private IGroupPolicy? logInAsCurrentUser;
    private IGroupPolicy? logInAsCurrentUserDefault;
    private IGroupPolicy? disableWindowsHelloForBusinessCredentials;
    private IGroupPolicy? globalMaxDumpCount;
    private IGroupPolicy? globalDumpType;
    /// <summary>
    /// Backs CertificateVerification, which converts the stored integer into a
    /// HorizonCertificateMode.
    /// </summary>
    private IGroupPolicy? certificateVerification;
    private IGroupPolicy? enableDamageOverlays;
    private IGroupPolicy? enableMoveDrivenHostDrag;
    private IGroupPolicy? enableTitlebarHostDrag;
    private IGroupPolicy? enableOptimizedWindowResize;
    private IGroupPolicy? enableNotificationAreaRedirection;
    private IGroupPolicy? enableAeroPeek;
    private IGroupPolicy? forceFloatingLanguageBarOff;
    private IGroupPolicy? ghiMessagesOverMKSControl;
    private IGroupPolicy? alwaysRespectTopMostWindowStyle;
    private IGroupPolicy? refreshDesktopIcons;
    private IGroupPolicy? allowConvertNormalWindowToMenu;
    private IGroupPolicy? enableHighQualityTaskbarIcons;
    private IGroupPolicy? ipProtocolUsage;
    private IGroupPolicy? forceUnityPaused;
    private IGroupPolicy? forceUnityOff;
    private IGroupPolicy? forceUnityTimeout;
    private IGroupPolicy? enableExternalDeployment;
    private IGroupPolicy? eventBasedScrollingEnabled;
    private IGroupPolicy? enableSoftKeypad;
    private IGroupPolicy? allowClientBlastCodec;
    private IGroupPolicy? allowClientH264;
    private IGroupPolicy? allowClientH264YUV444;
    private IGroupPolicy? allowClientHEVC;
    private IGroupPolicy? allowClientHEVCYUV444;
    private IGroupPolicy? allowClientHDR;
    private IGroupPolicy? allowClientAV1;
    private IGroupPolicy? enableWindowOptimizations;
    private IGroupPolicy? decodeCapsProbingMode;
    private IGroupPolicy? decoderImageCacheSize;
    private IGroupPolicy? udpVersion;
    private IGroupPolicy? clientEnableMMR;
    private IGroupPolicy? enableWebRTCRedirection;
    private IGroupPolicy? usernameLabel;
    private IGroupPolicy? passcodeLabel;
    private IGroupPolicy? authHeader;
    private IGroupPolicy? appReconnectBehavior;
    private IGroupPolicy? allSessionsDisconnectedBehavior;
    private IGroupPolicy? clientMachinePrincipal;
    private IGroupPolicy? unauthenticatedAccessEnabled;
    private IGroupPolicy? azureActiveDirectoryEnabled;
    private IGroupPolicy? azureActiveDirectoryDisplay;
    private IGroupPolicy? azureActiveDirectoryVADCAlwaysPrompt;
    private IGroupPolicy? azureActiveDirectoryLoginVADCEnabled;
    private IGroupPolicy? azureActiveDirectoryClientId;
    private IGroupPolicy? azureActiveDirectoryDeviceResourceUriPrefix;
    private IGroupPolicy? unauthenticatedAccessAccount;
    private IGroupPolicy? usbConnectOnStartup;
    private IGroupPolicy? usbConnectOnInsert;
    private IGroupPolicy? usbRedirInstalled;
    private IGroupPolicy? disableClientPrinterRedir;
    private IGroupPolicy? disableSDR;
    private IGroupPolicy? rdpColorDepth;
    private IGroupPolicy? rdpAudioRedirectionMode;
    private IGroupPolicy? rdpKeyboardHookMode;
    private IGroupPolicy? rdpBitmapCacheSize;
    private IGroupPolicy? rdpBitmapVirtualCacheSize;
    private IGroupPolicy? rdpBitmapVirtualCache16BppSize;
    private IGroupPolicy? rdpBitmapVirtualCache24BppSize;
    private IGroupPolicy? rdpBitmapVirtualCache32BppSize;
    private IGroupPolicy? rdpDisableWallpaper;
    private IGroupPolicy? rdpDisableFullWindowDrag;
    private IGroupPolicy? rdpDisableMenuAnimations;
    private IGroupPolicy? rdpDisableTheming;
    private IGroupPolicy? rdpEnableEnhancedGraphics;
    private IGroupPolicy? rdpDisableCursorShadow;
    private IGroupPolicy? rdpRedirectDrives;
    private IGroupPolicy? rdpAudioRedirectionEnable;
    private IGroupPolicy? rdpRedirectPrinters;
    private IGroupPolicy? rdpRedirectPorts;
    private IGroupPolicy? rdpRedirectSmartCards;
    private IGroupPolicy? rdpRedirectClipboard;
    private IGroupPolicy? rdpEnableCompression;
    private IGroupPolicy? rdpShadowBitmap;
    private IGroupPolicy? rdpCachePersistenceActive;
    private IGroupPolicy? rdpRedirectPlugAndPlayDevices;
    private IGroupPolicy? rdpFontSmoothing;
    private IGroupPolicy? rdpDesktopComposition;
    private IGroupPolicy? rdpEnableAutoReconnect;
    private IGroupPolicy? rdpRedirectAudioCapture;
    private IGroupPolicy? rdpEnableCredSspSupport;
    private IGroupPolicy? dontDisplayLastUserName;
    private IGroupPolicy? benitServerConnectionMode;
    private IGroupPolicy? benitTcpConnectCount;
    private IGroupPolicy? benitUdpSendCount;
    private IGroupPolicy? tunnelProxyBypassList;
    private IGroupPolicy? allowDataSharing;
    /// <summary>
    /// Backs DisabledFeatures, the semicolon list that IsFeatureDisabled and the feature-based
    /// flags consult.
    /// </summary>
    private IGroupPolicy? disabledFeatures;
    private IGroupPolicy? singleAutoConnect;
    private IGroupPolicy? clientInfoSkipMachineDN;
    private IGroupPolicy? enforceECDH;
    private IGroupPolicy? virtualChannelDLLs;
    private IGroupPolicy? mouseMoveMaxLatencyMsec;
    private IGroupPolicy? hideRestartDesktopDesktopContext;
    private IGroupPolicy? hideResetDesktopDesktopContext;
    private IGroupPolicy? hideDisplayDesktopContext;
    private IGroupPolicy? hideSettingsDesktopContext;
    private IGroupPolicy? hideCreateShortcutToDesktopDesktopContext;
    private IGroupPolicy? hideAddToStartMenuDesktopContext;
    private IGroupPolicy? hideMarkAsFavoriteDesktopContext;
    private IGroupPolicy? hideSettingsAppContext;
    private IGroupPolicy? hideCreateShortcutToDesktopAppContext;
    private IGroupPolicy? hideAddToStartMenuAppContext;
    private IGroupPolicy? hideMarkAsFavoriteAppContext;
    private IGroupPolicy? hideFavoriteToolbar;
    private IGroupPolicy? hideSettingsToolbar;
    private IGroupPolicy? hideSettingsNotificationMenu;
    private IGroupPolicy? hideHelpDesktopMenu;
    private IGroupPolicy? hideSettingsDesktopMenu;
    private IGroupPolicy? hideResetDesktopDesktopMenu;
    private IGroupPolicy? hideRestartDesktopDesktopMenu;
    private IGroupPolicy? hideConnectUsbDeviceDesktopMenu;
    private IGroupPolicy? showBluetoothIcon;
    private IGroupPolicy? allowSplitMKSWindow;
    private IGroupPolicy? nonInteractiveEnabled;
    private IGroupPolicy? deniedMacAddressList;
    private IGroupPolicy? blastCloseTimeoutMsec;
    private IGroupPolicy? runCodeAsSystem;
    private IGroupPolicy? proxyFailoverPingTimeoutSec;
    private IGroupPolicy? disableClientIdleTimeOutMessage;

    private IGroupPolicy? enablePasswordReveal;

    private IGroupPolicy? disableOOBE;
    private IGroupPolicy? allowBlastDynamicPath;

    private IGroupPolicy? urlRedirToConnectedAgent;
    #endregion

    #region Implement IGroupPolicies
    // based on 'ViewPreferencesGP::GetLocalIMESupported'
    public bool? LocalIMESupport { get; } = true;

    /// <summary>
    /// Constant capability flags, not read from the registry.
    /// </summary>
    public bool? SyncToggleKeysSupport { get; } = true; // based on 'ViewPreferencesGP::GetAutoSyncToggleKeys'

    /// <summary>
    /// Every policy field is created on first access through ??=, so the constructor only obtains a
    /// logger. Each read still calls GetValue, so changes made in the registry after creation can
    /// be seen.
    /// </summary>
    public GroupPolicies(ILoggerFactory loggerFactory)
    {
        // Only the logger is set here. The cached strings and every accessor field start null.
        logger = loggerFactory.GetLogger<GroupPolicies>();
    }
    #region ConnectionServer

    // based on 'ViewPreferencesGP::GetServerURL'
    public string? EnforcedServerURL => (lockServerURL ??= new GroupPolicy(ClientRegistry, "LockServerURL")).GetValue<bool>(true) == false ? null : AutoConnectServerURL;
    /// <summary>
    /// Returns the ServerURL string as stored, or null when it is unset. EnforcedServerURL passes
    /// true as the default value for LockServerURL, so with no lock value it still reports this URL
    /// as enforced; it gives null only when the lock reads as false. Example: ServerURL set and
    /// LockServerURL absent gives the same string from both properties.
    /// </summary>
    public string? AutoConnectServerURL => (serverURL ??= new GroupPolicy(ClientRegistry, "ServerURL")).GetValue();

    /// <summary>
    /// UserName, DomainName and DesktopName are plain strings from the Client key, returned
    /// unchanged or null.
    /// </summary>
    public string? UserName => (userName ??= new GroupPolicy(ClientRegistry, "UserName")).GetValue();

    /// <summary>
    /// No lazy field is used here, so each access creates a new GroupPolicy and reads the registry
    /// again, and no secret is held by this instance.
    /// </summary>
    public SecureString? Password => new GroupPolicy(ClientRegistry, "Password").GetSecureValue();

    /// <summary>
    /// No check is made here that the domain fits the user name; each value is read on its own.
    /// </summary>
    public string? DomainName => (domainName ??= new GroupPolicy(ClientRegistry, "DomainName")).GetValue();

    public string? DesktopName => (desktopName ??= new GroupPolicy(ClientRegistry, "DesktopName")).GetValue();

    /// <summary>
    /// TryParseDesktopLayout parses the layout string. Its two extra outputs are discarded, so only
    /// the layout itself is reported.
    /// </summary>
    public HorizonDesktopLayout? DesktopLayout
    {
        get
        {
            // An unparsable or missing layout string gives null rather than a partial layout.
            if ((desktopLayoutPolicy ??= new GroupPolicy(ClientRegistry, "DesktopLayout")).GetValue()
                    .TryParseDesktopLayout(out var desktopLayout, out _, out _)) return desktopLayout;

            // Reached whenever TryParseDesktopLayout reports failure.
            return null;
        }
    }

    /// <summary>
    /// SyncToggleKeysSupport is fixed at true, but this property reads the stored setting and gives
    /// null when it is unset.
    /// </summary>
    public bool? AutoSyncToggleKeys => (autoSyncToggleKeys ??= new GroupPolicy(ClientRegistry, "AutoSyncToggleKeys"))
        .GetValue<bool>();

    /// <summary>
    /// A locked size is returned only when both width and height are set; a single value is
    /// ignored.
    /// </summary>
    public HorizonSize? LockedScreenSize
    {
        // Each null check and each .Value reads the registry again through the cached accessors,
        // so one call can make up to four reads.
        get
        {
            // Example: width 1920 and height 1080 give a 1920 by 1080 size, while width 1920 alone
            // gives null.
            if (LockedGuestWidth != null && LockedGuestHeight != null)
                return new HorizonSize(LockedGuestWidth.Value, LockedGuestHeight.Value);

            // Also reached when neither value is set.
            return null;
        }
    }
    /// <summary>
    /// Private helpers. Width and height are exposed only together, through LockedScreenSize.
    /// </summary>
    private int? LockedGuestWidth =>
        (lockedGuestWidth ??= new GroupPolicy(ClientRegistry, "LockedGuestWidth")).GetValue<int>();
    private int? LockedGuestHeight =>
        (lockedGuestHeight ??= new GroupPolicy(ClientRegistry, "LockedGuestHeight")).GetValue<int>();
    #endregion
    #region Security

    // based on 'ViewPreferencesGP::GetFIPSMode'
    public bool? EnableFIPSMode => (enableFIPSMode ??= new GroupPolicy(SecurityRegistry, "EnableFIPSMode", hive: RegScope.HKLM))
        .GetValue<bool>();

    // based on 'ViewPreferencesGP::GetSmartCardSSO'
    public bool? EnableSmartCardSSO =>
        (enableSmartCardSSO ??= new GroupPolicy(SecurityRegistry, "EnableSmartCardSSO")).GetValue<bool>();

    // based on 'ViewPreferencesGP::GetIgnoreRevocation'
    public bool? IgnoreRevocation => (ignoreRevocation ??= new GroupPolicy(SecurityRegistry, "IgnoreRevocation"))
        .GetValue<bool>();
    #endregion
    #region Client
    /// <summary>
    /// Flags in this region read the Client key with GroupPolicy's default hive. Each returns the
    /// stored boolean, or null when the value is absent.
    /// </summary>
    public bool? NoTSCAddins => (noTSCAddins ??= new GroupPolicy(ClientRegistry, "NoTSCAddins")).GetValue<bool>();

    public bool? DisableTimeZoneForwarding => (disableTimeZoneForwarding ??= new GroupPolicy(ClientRegistry, "DisableTimeZoneForwarding"))
        .GetValue<bool>();

    public bool? AutomaticInputFocus => (automaticInputFocus ??= new GroupPolicy(ClientRegistry, "AutomaticInputFocus"))
        .GetValue<bool>();

    /// <summary>
    /// Toast suppression is a flag of its own here and is independent of the disconnect-message
    /// flags below.
    /// </summary>
    public bool? DisableToast => (disableToast ??= new GroupPolicy(ClientRegistry, "DisableToast"))
        .GetValue<bool>();

    public bool? EnableRelativeMouse => (enableRelativeMouse ??= new GroupPolicy(ClientRegistry, "EnableRelativeMouse"))
        .GetValue<bool>();

    public bool? DisableDisconnectMessages => (disableDisconnectMessages ??= new GroupPolicy(ClientRegistry, "DisableDisconnectMessages"))
        .GetValue<bool>();

    /// <summary>
    /// Only server session time-out messages are covered here; DisableClientIdleTimeOutMessage is a
    /// separate value.
    /// </summary>
    public bool? DisableServerSessionTimeOutMessage => (disableServerSessionTimeOutMessage ??= new GroupPolicy(ClientRegistry, "DisableServerSessionTimeOutMessage"))
        .GetValue<bool>();

    /// <summary>
    /// A Client-key boolean, null when the value is unset.
    /// </summary>
    public bool? HideClientAfterLaunchSession => (hideClientAfterLaunchSession ??= new GroupPolicy(ClientRegistry, "HideClientAfterLaunchSession"))
        .GetValue<bool>();

    /// <summary>
    /// Read from the Security key, not the Client key.
    /// </summary>
    public bool? EnableJumplist => (enableJumplist ??= new GroupPolicy(SecurityRegistry, "EnableJumplist"))
        .GetValue<bool>(); // based on 'ViewPreferencesGP::GetEnableJumpListIntegration'
    #region AzureActiveDirectory

    // based on 'ViewPreferencesGP::AzureActiveDirectoryLogin'
    public bool? AzureActiveDirectoryLogin =>
        (azureActiveDirectoryEnabled ??= new GroupPolicy(SecurityRegistry, "AzureActiveDirectoryLogin")).GetValue<bool>();

    /// <summary>
    /// The _Display value is a separate entry from AzureActiveDirectoryLogin. The two are read
    /// independently and never combined here.
    /// </summary>
    public bool? AzureActiveDirectoryLoginDisplay =>
        (azureActiveDirectoryDisplay ??= new GroupPolicy(SecurityRegistry, "AzureActiveDirectoryLogin_Display")).GetValue<bool>();

    /// <summary>
    /// Both VADC values are independent booleans from the Security key.
    /// </summary>
    public bool? AzureActiveDirectoryLoginVADCAlwaysPrompt =>
        (azureActiveDirectoryVADCAlwaysPrompt ??= new GroupPolicy(SecurityRegistry, "AzureActiveDirectoryLoginVADCAlwaysPrompt")).GetValue<bool>();

    public bool? AzureActiveDirectoryLoginVADCEnabled =>
        (azureActiveDirectoryLoginVADCEnabled ??= new GroupPolicy(SecurityRegistry, "AzureActiveDirectoryLoginVADCEnabled")).GetValue<bool>();

    /// <summary>
    /// The client ID and resource prefix strings are passed through without any validation.
    /// </summary>
    public string? AzureActiveDirectoryClientId =>
        (azureActiveDirectoryClientId ??= new GroupPolicy(SecurityRegistry, "AzureActiveDirectoryClientId")).GetValue();

    public string? AzureActiveDirectoryDeviceResourceUriPrefix =>
        (azureActiveDirectoryDeviceResourceUriPrefix ??= new GroupPolicy(SecurityRegistry, "AzureActiveDirectoryDeviceResourceUriPrefix")).GetValue();
    #endregion

    // based on 'ViewPreferencesGP::GetLogInAsCurrentUser'
    public bool? LogInAsCurrentUser => (logInAsCurrentUser ??= new GroupPolicy(SecurityRegistry, "LogInAsCurrentUser"))
        .GetValue<bool>();

    // based on 'ViewPreferencesGP::GetLogInAsCurrentUserDefault'
    public bool? LogInAsCurrentUserDefault =>
        (logInAsCurrentUserDefault ??= new GroupPolicy(SecurityRegistry, "LogInAsCurrentUser_Default")).GetValue<bool>();

    // based on 'ViewPreferencesGP::GetLogInAsCurrentUserDisplay'
    public bool? LogInAsCurrentUserDisplay =>
        (logInAsCurrentUserDisplay ??= new GroupPolicy(SecurityRegistry, "LogInAsCurrentUser_Display")).GetValue<bool>();

    // based on 'ViewPreferencesGP::GetMaxDebugLogs'
    public int? LogMaxDebugLogs =>
        (logMaxDebugLogsPolicy ??= new GroupPolicy(LogPolicyRegistry, LogMaxDebugLogsValue, hive: RegScope.HKLM))
        .GetValue<int>();

    // based on 'ViewPreferencesGP::GetMaxDaysKept'
    public int? LogMaxDaysKept =>
        (logMaxDaysKeptPolicy ??= new GroupPolicy(LogPolicyRegistry, LogMaxDaysKeptValue, hive: RegScope.HKLM))
        .GetValue<int>();

    // based on 'ViewPreferencesGP::GetHelpURL'
    public string? HelpURL => (helpURL ??= new GroupPolicy(ClientRegistry, "HelpURL")).GetValue();

    /// <summary>
    /// The footer text is read from a file named by the policy and then cached. Because a null
    /// result is not cached, the file is read again on each access until it yields text.
    /// </summary>
    public string? ErrorFooterText =>
        errorFooterText ??= ErrorFooterFileReader.Read(
                                new GroupPolicy(ClientRegistry, "ErrorFooterTextFile").GetValue(), logger);

    #region AutoUpdate
    /// <summary>
    /// Declared as non-nullable although GetValue is used elsewhere for values that may be absent.
    /// </summary>
    public string AutoUpdateURL => (autoUpdateURL ??= new GroupPolicy(ClientRegistry, "AutoUpdateURL")).GetValue();

    /// <summary>
    /// The four update flags come from the Client key and are not combined with AutoUpdateURL here.
    /// </summary>
    public bool? AutoUpdateAllowed => (autoUpdateAllowed ??= new GroupPolicy(ClientRegistry, "AutoUpdateAllowed")).GetValue<bool>();

    /// <summary>
    /// Independent of AutoUpdateAllowed; this property returns the stored value even when updates
    /// are disallowed.
    /// </summary>
    public bool? AutoCheckForUpdate => (autoCheckForUpdate ??= new GroupPolicy(ClientRegistry, "AutoCheckForUpdate")).GetValue<bool>();

    public bool? DownloadUpdateInBackground => (downloadUpdateInBackground ??= new GroupPolicy(ClientRegistry, "DownloadUpdateInBackground")).GetValue<bool>();

    public bool? AutoUpdateAllowSkip => (autoUpdateAllowSkip ??= new GroupPolicy(ClientRegistry, "AutoUpdateAllowSkip")).GetValue<bool>();
    #endregion

    // based on 'ViewPreferencesGP::GetMrBroker'
    public string? DefaultServer =>
        (defaultServer ??= new GroupPolicy(ClientRegistry, "MRBroker", hive: RegScope.HKLM)).GetValue();

    #region TLS
    /// <summary>
    /// Private gate for the cipher list. Only an explicit true lets TlsVerRange and CipherString
    /// look at SSLCipherList; false and null both skip it.
    /// </summary>
    private bool? EnableTLSv11TLSv12 => (enableTLSv11TLSv12 ??= new GroupPolicy(SecurityRegistry, "EnableTLSv11TLSv12")).GetValue<bool>();
    /// <summary>
    /// Returns null when no TLS version is enabled, so callers keep their own default. The minimum
    /// is the lowest enabled version and the maximum the highest. Example: a cipher list enabling
    /// TLS 1.1 and 1.2 with EnableTLSv13 set gives MinVer 1.1 and MaxVer 1.3. TLS 1.1 and 1.2 are
    /// taken from SSLCipherList only when EnableTLSv11TLSv12 is true; otherwise only EnableTLSv13
    /// can yield a range.
    /// </summary>
    public HorizonTlsVerRange? TlsVerRange
    {
        get
        {
            // Both bounds start at their default values. MinVer is always assigned below before
            // this is returned.
            HorizonTlsVerRange verRange = default;
            // Both flags stay false unless ParseSSLCipherList sets them. This covers the policy
            // being off and the list being absent.
            var isTLS11 = false;
            var isTLS12 = false;
            if (EnableTLSv11TLSv12 == true)
            {
                // Read into a local so the registry value is fetched once, and the string tested
                // is the one parsed.
                var sslCipherList = SSLCipherList;
                // A null list leaves both flags false, so only EnableTLSv13 can produce a range.
                // Example: EnableTLSv13 true with no list gives MinVer 1.3 and MaxVer 1.3.
                if (sslCipherList != null)
                    sslCipherList.ParseSSLCipherList(out isTLS11, out isTLS12, out _);
            }

            // The order of these checks makes the oldest enabled version the minimum; reordering
            // would narrow the range.
            if (isTLS11)
                verRange.MinVer = HorizonTlsVersion.TlsV11;
            else if (isTLS12)
                verRange.MinVer = HorizonTlsVersion.TlsV12;
            else if (EnableTLSv13 == true)
                verRange.MinVer = HorizonTlsVersion.TlsV13;
            else
                return null;

            // Reached only when some version is enabled, so MaxVer is always set here: if MinVer
            // came from TLS 1.1 or 1.2 one of these branches matches, and if it came from TLS 1.3
            // the first one does.
            if (EnableTLSv13 == true)
                verRange.MaxVer = HorizonTlsVersion.TlsV13;
            else if (isTLS12)
                verRange.MaxVer = HorizonTlsVersion.TlsV12;
            else if (isTLS11)
                verRange.MaxVer = HorizonTlsVersion.TlsV11;

            // Example: a list enabling only TLS 1.2, with EnableTLSv13 unset, gives MinVer 1.2 and
            // MaxVer 1.2.
            return verRange;
        }
    }

    // send to backend
    private string? SSLCipherList => (sslCipherList ??= new GroupPolicy(SecurityRegistry, "SSLCipherList")).GetValue();
    /// <summary>
    /// TlsVerRange and CipherSuites count only an explicit true. Null is treated like false.
    /// </summary>
    private bool? EnableTLSv13 => (enableTLSv13 ??= new GroupPolicy(SecurityRegistry, "EnableTLSv13")).GetValue<bool>();
    /// <summary>
    /// The parsed cipher string is cached in a field, but only once it is non-null. While the
    /// policy is off or the list is missing, each read goes back to the registry, so a policy
    /// applied later is still picked up.
    /// </summary>
    public string? CipherString
    {
        get
        {
            // The cached value takes precedence over later registry changes for the life of this
            // instance.
            if (cipherString != null) return cipherString;
            // cipherString is still null at this point, so this early return and the next one both
            // give null without parsing.
            if (EnableTLSv11TLSv12 != true) return cipherString;
            // A local copy, so the value tested for null is the one parsed.
            var sslCipherList = SSLCipherList;
            if (sslCipherList == null) return cipherString;
            // Only the cipher string output is kept here; the TLS 1.1/1.2 flags are recomputed
            // separately in TlsVerRange.
            sslCipherList.ParseSSLCipherList(out _, out _, out cipherString);

            // If the parser sets its output to null, nothing is cached and the next read parses
            // again.
            return cipherString;
        }
    }
    /// <summary>
    /// SSLCipherSuites is ignored unless EnableTLSv13 is true, so a suites value without that flag
    /// has no effect.
    /// </summary>
    public string? CipherSuites => EnableTLSv13 != true ? null : (sslCipherSuites ??= new GroupPolicy(SecurityRegistry, "SSLCipherSuites")).GetValue();

    // send to backend
    public string? SSLSignatureAlgorithms => (sslSignatureAlgorithms ??= new GroupPolicy(SecurityRegistry, "SSLSignatureAlgorithms")).GetValue();

    // send to backend
    public string? SSLSupportedGroups => (sslSupportedGroups ??= new GroupPolicy(SecurityRegistry, "SSLSupportedGroups")).GetValue();

    // send to backend
    public bool? StrictCertRevocationCheck => (strictCertRevocationCheck ??= new GroupPolicy(SecurityRegistry, "StrictCertRevocationCheck")).GetValue<bool>();
    #endregion

    // send to backend
    public bool? AllowCmdLineCredentials => (allowCmdLineCredentials ??= new GroupPolicy(SecurityRegistry, "AllowCmdLineCredentials")).GetValue<bool>();

    /// <summary>
    /// AlwaysOnTop and EnableShade keep their accessor in a field. The neighbouring uncached flags
    /// do not.
    /// </summary>
    public bool? AlwaysOnTop => (alwaysOnTop ??= new GroupPolicy(ClientRegistry, "AlwaysOnTop")).GetValue<bool>();
    /// <summary>
    /// These properties create a new policy object on every read rather than caching it in a field.
    /// </summary>
    public bool? PinTheShade => new GroupPolicy(ClientRegistry, "InitialPinState").GetValue<bool>();
    /// <summary>
    /// EnableShade and PinTheShade are separate values, and neither is checked against the other
    /// here.
    /// </summary>
    public bool? EnableShade => (enableShade ??= new GroupPolicy(ClientRegistry, "EnableShade")).GetValue<bool>();
    /// <summary>
    /// DisableSharing and DisableFileRedirection are independent flags, each null when absent.
    /// </summary>
    public bool? DisableSharing => new GroupPolicy(ClientRegistry, "DisableSharing").GetValue<bool>();
    public bool? DisableFileRedirection => new GroupPolicy(ClientRegistry, "DisableFileRedirection").GetValue<bool>();

    /// <summary>
    /// Read from the Security key under the value name EnableRecursiveUnlock, which differs from
    /// the property name.
    /// </summary>
    public bool? RecursiveUnlockEnabled => (recursiveUnlockEnabled ??= new GroupPolicy(SecurityRegistry, "EnableRecursiveUnlock")).GetValue<bool>();
    /// <summary>
    /// The value name is AutomaticallyInstallShortcuts, which also differs from the property name.
    /// </summary>
    public bool? AutoInstallShortcuts => (autoInstallShortcuts ??= new GroupPolicy(ClientRegistry, "AutomaticallyInstallShortcuts")).GetValue<bool>();
    /// <summary>
    /// A Security-key value, unlike the Client-key flags around it.
    /// </summary>
    public bool? ListSmartCardCertsOnly => (listSmartCardCertsOnly ??= new GroupPolicy(SecurityRegistry, "ListSmartCardCertsOnly")).GetValue<bool>();
    /// <summary>
    /// This policy is separate from DesktopPreference.AllowDisplayScaling, which is stored per
    /// desktop in XML. Nothing in this class merges the two.
    /// </summary>
    public bool? AllowDisplayScaling => (allowDisplayScaling ??= new GroupPolicy(ClientRegistry, "AllowDisplayScaling")).GetValue<bool>();
    public bool? AllowPluginUpdate => (allowPluginUpdate ??= new GroupPolicy(ClientRegistry, "AllowPluginUpdate")).GetValue<bool>();

    /// <summary>
    /// The key-binding values are returned as raw strings; no parsing into keys is done here.
    /// </summary>
    public string? DisplaySwitchModifierKey =>
        (displaySwitchModifierKey ??= new GroupPolicy(ClientRegistry, "DisplaySwitchModifierKey")).GetValue();

    public string? DisplaySwitchFunctionKey =>
        (displaySwitchFunctionKey ??= new GroupPolicy(ClientRegistry, "DisplaySwitchFunctionKey")).GetValue();

    public string? GrabDesktopModifierKey =>
        (grabDesktopModifierKey ??= new GroupPolicy(ClientRegistry, "GrabDesktopModifierKey")).GetValue();

    public string? SecondGrabDesktopModifierKey =>
        (secondGrabDesktopModifierKey ??= new GroupPolicy(ClientRegistry, "SecondGrabDesktopModifierKey")).GetValue();

    /// <summary>
    /// Read from the value name GrabDesktopLetterKey, so registry entries must use that name even
    /// though the property says FunctionKey.
    /// </summary>
    public string? GrabDesktopFunctionKey =>
        (grabDesktopFunctionKey ??= new GroupPolicy(ClientRegistry, "GrabDesktopLetterKey")).GetValue();

    public string? UngrabDesktopModifierKey =>
        (ungrabDesktopModifierKey ??= new GroupPolicy(ClientRegistry, "UngrabDesktopModifierKey")).GetValue();

    public string? SecondUngrabDesktopModifierKey =>
        (secondUngrabDesktopModifierKey ??= new GroupPolicy(ClientRegistry, "SecondUngrabDesktopModifierKey"))
        .GetValue();

    public string? UngrabDesktopFunctionKey =>
        (ungrabDesktopFunctionKey ??= new GroupPolicy(ClientRegistry, "UngrabDesktopFunctionKey")).GetValue();

    /// <summary>
    /// A Client-key boolean, null when unset.
    /// </summary>
    public bool? MinimizeToTaskBar => (minimizeToTaskBar ??= new GroupPolicy(ClientRegistry, "MinimizeToTaskBar")).GetValue<bool>();

    /// <summary>
    /// The Blast proxy, network-state and entitlement-folder flags are plain Client-key booleans.
    /// </summary>
    public bool? BlastConnectThroughProxy => (blastConnectThroughProxy ??= new GroupPolicy(ClientRegistry, "BlastConnectThroughProxy")).GetValue<bool>();
    public bool? DisableDisplayNetworkState => (disableDisplayNetworkState ??= new GroupPolicy(ClientRegistry, "DisableDisplayNetworkState")).GetValue<bool>();
    public bool? DisableEntitlementFolderFeature => (disableEntitlementFolderFeature ??= new GroupPolicy(ClientRegistry, "DisableEntitlementFolderFeature")).GetValue<bool>();

    // send to backend
    public bool? AllowSSLProxy => (allowSSLProxy ??= new GroupPolicy(SecurityRegistry, "AllowConnectionViaAnSslProxy"))
        .GetValue<bool>();

    /// <summary>
    /// Any integer is cast to the enum without range checking, so values outside the defined
    /// members pass through unchanged. Null stays null.
    /// </summary>
    public HorizonProtocolCertificateMode? ProtocolCertCheckMode
        => ((HorizonProtocolCertificateMode?)
            (protocolCertCheckMode ??= new GroupPolicy(SecurityRegistry, "ProtocolConnectionCertCheckMode"))
            .GetValue<int>());

    /// <summary>
    /// Both read the Client key. UserAffinity uses the value name ForceUserAffinity.
    /// </summary>
    public bool? AllowResolutionDpiSync => (allowResolutionDpiSync ??= new GroupPolicy(ClientRegistry, "AllowResolutionDpiSync")).GetValue<bool>();
    public bool? UserAffinity => (userAffinity ??= new GroupPolicy(ClientRegistry, "ForceUserAffinity")).GetValue<bool>();

    #region NTLM
    /// <summary>
    /// NTLM fallback is reported as false unless AllowNTLMAuthentication is explicitly true. An
    /// unset value counts as disallowed here, unlike in ServersAlwaysUseNTLM.
    /// </summary>
    public bool? AllowFallBackToNTLM
    {
        get
        {
            // Unset and false both make the fallback false. Only true goes on to read the fallback
            // value.
            if ((allowNTLMAuth ??= new GroupPolicy(NTLMRegistry, "AllowNTLMAuthentication")).GetValue<bool>() != true)
                return false;

            // The result can still be null. When AllowNTLMAuthentication is true and
            // AllowKerberosFallBackToNTLM is unset, this returns null rather than false.
            return (allowFallBackToNTLM ??= new GroupPolicy(NTLMRegistry, "AllowKerberosFallBackToNTLM")).GetValue<bool>();
        }
    }
    /// <summary>
    /// Returns null only when AllowNTLMAuthentication is explicitly false. When it is unset, the
    /// server list is still returned. This differs from AllowFallBackToNTLM, which also treats
    /// unset as disallowed.
    /// </summary>
    public IEnumerable<string>? ServersAlwaysUseNTLM
    {
        get
        {
            // The allowNTLMAuth policy object is shared with AllowFallBackToNTLM through the same
            // lazy field.
            if ((allowNTLMAuth ??= new GroupPolicy(NTLMRegistry, "AllowNTLMAuthentication")).GetValue<bool>() == false) return null;
            // Returned exactly as GetValues gives it, which may be null when the list is absent.
            return (serversAlwaysUseNTLM ??= new GroupPolicy(NTLMRegistry, "ServersAlwaysUseNTLM")).GetValues<string>();
        }
    }
    /// <summary>
    /// Not gated on AllowNTLMAuthentication, unlike the other values in this region.
    /// </summary>
    public IEnumerable<string>? ServersTrustedForDelegation => (serversTrustedForDelegation ??= new GroupPolicy(SecurityRegistry, "BrokersTrustedForDelegation")).GetValues<string>();
    #endregion

    /// <summary>
    /// A Security-key boolean, null when unset.
    /// </summary>
    public bool? DisableWindowsHelloForBusinessCredentials => (disableWindowsHelloForBusinessCredentials ??= new GroupPolicy(SecurityRegistry, "DisableWindowsHelloForBusinessCredentials")).GetValue<bool>();

    #region Dump

    // based on 'ViewPreferencesGP::GetMaxDumpCount'
    public uint? GlobalMaxDumpCount => (globalMaxDumpCount ??= new GroupPolicy(DumpRegistry, "GlobalMaxDumpCount")).GetValue<uint>();

    // based on 'ViewPreferencesGP::GetDumpType'
    public string? GlobalDumpType => (globalDumpType ??= new GroupPolicy(DumpRegistry, "GlobalDumpType")).GetValue();
    #endregion

    #region Certificate
    /// <summary>
    /// The registry stores integers: 0 is full security, 1 warns on invalid certificates, and 2 is
    /// no security. Any other value, or no value, gives null, which leaves the choice to the
    /// caller.
    /// </summary>
    public HorizonCertificateMode? CertificateVerification
    {
        get
        {
            // Null when CertCheckMode is absent. The discard arm below then maps that null to null
            // as well.
            var result = (certificateVerification ??= new GroupPolicy(SecurityRegistry, "CertCheckMode")).GetValue<int>();
            // Each arm matches one constant, so listing them as 2, 0, 1 has no effect. Example: a
            // stored 3 gives null, and a stored 0 gives OnlyTrusted.
            return result switch
            {
                2 => HorizonCertificateMode.NotVerified,
                0 => HorizonCertificateMode.OnlyTrusted,
                1 => HorizonCertificateMode.AllowWarnAndContinue,
                _ => null
            };
        }
    }
    #endregion
    #endregion
    #region Preference

    // based on 'ViewPreferencesGP::LoadPreferencesFromRegistry'
    #region MKS&GHI

    public bool? EnableDamageOverlays
        => (enableDamageOverlays ??= new GroupPolicy(ClientRegistry, "EnableDamageOverlays")).GetValue<bool>();

    /// <summary>
    /// The window-integration flags in this region are independent Client-key booleans, and none
    /// depends on another.
    /// </summary>
    public bool? EnableMoveDrivenHostDrag => (enableMoveDrivenHostDrag ??= new GroupPolicy(ClientRegistry, "EnableMoveDrivenHostDrag")).GetValue<bool>();

    public bool? EnableTitlebarHostDrag => (enableTitlebarHostDrag ??= new GroupPolicy(ClientRegistry, "EnableTitlebarHostDrag")).GetValue<bool>();

    public bool? EnableOptimizedWindowResize => (enableOptimizedWindowResize ??= new GroupPolicy(ClientRegistry, "EnableOptimizedWindowResize")).GetValue<bool>();

    public bool? EnableNotificationAreaRedirection => (enableNotificationAreaRedirection ??= new GroupPolicy(ClientRegistry, "EnableNotificationAreaRedirection")).GetValue<bool>();

    public bool? EnableAeroPeek => (enableAeroPeek ??= new GroupPolicy(ClientRegistry, "EnableAeroPeek")).GetValue<bool>();

    public bool? ForceFloatingLanguageBarOff => (forceFloatingLanguageBarOff ??= new GroupPolicy(ClientRegistry, "ForceFloatingLanguageBarOff")).GetValue<bool>();

    public bool? GHIMessagesOverMKSControl => (ghiMessagesOverMKSControl ??= new GroupPolicy(ClientRegistry, "GHIMessagesOverMKSControl")).GetValue<bool>();

    public bool? AlwaysRespectTopMostWindowStyle => (alwaysRespectTopMostWindowStyle ??= new GroupPolicy(ClientRegistry, "AlwaysRespectTopMostWindowStyle")).GetValue<bool>();

    /// <summary>
    /// Like its neighbours, this returns null when the value is absent rather than a default.
    /// </summary>
    public bool? RefreshDesktopIcons => (refreshDesktopIcons ??= new GroupPolicy(ClientRegistry, "RefreshDesktopIcons")).GetValue<bool>();

    public bool? AllowConvertNormalWindowToMenu => (allowConvertNormalWindowToMenu ??= new GroupPolicy(ClientRegistry, "AllowConvertNormalWindowToMenu")).GetValue<bool>();

    public bool? EnableHighQualityTaskbarIcons => (enableHighQualityTaskbarIcons ??= new GroupPolicy(ClientRegistry, "EnableHighQualityTaskbarIcons")).GetValue<bool>();
    #endregion
    #region IP Mode
    /// <summary>
    /// A string read from the machine hive only and returned without parsing.
    /// </summary>
    public string? IpProtocolUsage => (ipProtocolUsage ??= new GroupPolicy(ClientRegistry, "IpProtocolUsage", hive: RegScope.HKLM)).GetValue();
    #endregion
    #region Unity Touch
    /// <summary>
    /// ForceUnityPaused and ForceUnityOff are separate flags and are not reconciled here.
    /// </summary>
    public bool? ForceUnityPaused => (forceUnityPaused ??= new GroupPolicy(ClientRegistry, "ForceUnityPaused")).GetValue<bool>();
    public bool? ForceUnityOff => (forceUnityOff ??= new GroupPolicy(ClientRegistry, "ForceUnityOff")).GetValue<bool>();
    /// <summary>
    /// The value name starts in lower case and is passed as written.
    /// </summary>
    public bool? EnableExternalDeployment => (enableExternalDeployment ??= new GroupPolicy(ClientRegistry, "enableExternalDeployment")).GetValue<bool>();
    /// <summary>
    /// Read as an unsigned integer from the value name ForceUnityTimeoutSec, null when absent.
    /// </summary>
    public uint? ForceUnityTimeout => (forceUnityTimeout ??= new GroupPolicy(ClientRegistry, "ForceUnityTimeoutSec")).GetValue<uint>();
    /// <summary>
    /// The value name enableEventScroll differs from the property name.
    /// </summary>
    public bool? EventBasedScrollingEnabled => (eventBasedScrollingEnabled ??= new GroupPolicy(ClientRegistry, "enableEventScroll")).GetValue<bool>();
    public bool? EnableSoftKeypad => (enableSoftKeypad ??= new GroupPolicy(ClientRegistry, "enableSoftKeypad")).GetValue<bool>();
    #endregion
    #region D&V Transport - Advanced encoding support and Codec Settings
    /// <summary>
    /// The codec permissions are separate Client-key booleans with lower-case value names. Each is
    /// null when unset, and none implies another.
    /// </summary>
    public bool? AllowClientBlastCodec => (allowClientBlastCodec ??= new GroupPolicy(ClientRegistry, "allowClientBlastCodec")).GetValue<bool>();
    public bool? AllowClientH264 => (allowClientH264 ??= new GroupPolicy(ClientRegistry, "allowClientH264")).GetValue<bool>();
    public bool? AllowClientH264YUV444 => (allowClientH264YUV444 ??= new GroupPolicy(ClientRegistry, "allowClientH264YUV444")).GetValue<bool>();
    public bool? AllowClientHEVC => (allowClientHEVC ??= new GroupPolicy(ClientRegistry, "allowClientHEVC")).GetValue<bool>();
    public bool? AllowClientHEVCYUV444 => (allowClientHEVCYUV444 ??= new GroupPolicy(ClientRegistry, "allowClientHEVCYUV444")).GetValue<bool>();
    public bool? AllowClientHDR => (allowClientHDR ??= new GroupPolicy(ClientRegistry, "allowClientHDR")).GetValue<bool>();
    public bool? AllowClientAV1 => (allowClientAV1 ??= new GroupPolicy(ClientRegistry, "allowClientAV1")).GetValue<bool>();
    public bool? EnableWindowOptimizations => (enableWindowOptimizations ??= new GroupPolicy(ClientRegistry, "enableWindowOptimizations")).GetValue<bool>();
    /// <summary>
    /// Returned as a raw string.
    /// </summary>
    public string? DecodeCapsProbingMode => (decodeCapsProbingMode ??= new GroupPolicy(ClientRegistry, "DecodeCapsProbingMode")).GetValue();
    /// <summary>
    /// Read from the machine hive only, as an unsigned integer under DecoderImageCacheSizeKB.
    /// </summary>
    public uint? DecoderImageCacheSize => (decoderImageCacheSize ??= new GroupPolicy(ClientRegistry, "DecoderImageCacheSizeKB", hive: RegScope.HKLM)).GetValue<uint>();
    #endregion
    #region Blast Network Settings
    /// <summary>
    /// An unsigned integer from the Client key, null when unset.
    /// </summary>
    public uint? UDPVersion => (udpVersion ??= new GroupPolicy(ClientRegistry, "UDPVersion")).GetValue<uint>();
    #endregion
    #region Multimedia Redirection
    /// <summary>
    /// The value name is EnableMMR, without the Client prefix that the property has.
    /// </summary>
    public bool? ClientEnableMMR => (clientEnableMMR ??= new GroupPolicy(ClientRegistry, "EnableMMR")).GetValue<bool>();
    #endregion
    #region PCoIP VCAM Host Config
    public bool? EnableWebRTCRedirection => (enableWebRTCRedirection ??= new GroupPolicy(ClientRegistry, "EnableWebRTCRedirection")).GetValue<bool>();
    #endregion
    #region Anonymous Authentication
    /// <summary>
    /// The enabled flag and the account name are read independently. The account is returned even
    /// when the flag is false or unset.
    /// </summary>
    public bool? UnauthenticatedAccessEnabled =>
        (unauthenticatedAccessEnabled ??= new GroupPolicy(ClientRegistry, "UnauthenticatedAccessEnabled")).GetValue<bool>();

    public string? UnauthenticatedAccessAccount =>
        (unauthenticatedAccessAccount ??= new GroupPolicy(ClientRegistry, "UnauthenticatedAccessAccount")).GetValue();
    #endregion
    #region Authentication Labels
    /// <summary>
    /// The three label strings come from the user hive only and are returned unchanged.
    /// </summary>
    public string? UsernameLabel => (usernameLabel ??= new GroupPolicy(AuthLabelRegistry, "UsernameLabel", hive: RegScope.HKCU))
        .GetValue();

    /// <summary>
    /// The value name UserPasscodeLabel differs from the property name.
    /// </summary>
    public string? PasscodeLabel => (passcodeLabel ??= new GroupPolicy(AuthLabelRegistry, "UserPasscodeLabel", hive: RegScope.HKCU))
        .GetValue();

    public string? AuthHeader => (authHeader ??= new GroupPolicy(AuthLabelRegistry, "AuthHeader", hive: RegScope.HKCU)).GetValue();
    #endregion
    #region App Session Reconnect
    /// <summary>
    /// Parsing ignores case, so "Always" and "always" give the same result. A non-null string that
    /// names no member makes Enum.Parse throw rather than return null.
    /// </summary>
    public ApplicationReconnectBehavior? AppReconnectBehavior
    {
        get
        {
            // Read once into a local, so the null test and the parse use the same string.
            var rawBehavior =
                (appReconnectBehavior ??= new GroupPolicy(ClientRegistry, "AppSessionReconnectBehavior")).GetValue();
            // The cast to the nullable enum gives both branches of the conditional a common type,
            // which lets null be returned.
            return rawBehavior != null
                ? (ApplicationReconnectBehavior?)Enum.Parse(typeof(ApplicationReconnectBehavior), rawBehavior, true)
                : null;
        }
    }
    /// <summary>
    /// Same parsing rules as AppReconnectBehavior: case is ignored, an unknown name throws, and a
    /// missing value gives null.
    /// </summary>
    public AllSessionsDisconnectedBehavior? AllSessionsDisconnectedBehavior
    {
        get
        {
            // Read once into a local, as in AppReconnectBehavior.
            var rawBehavior = (allSessionsDisconnectedBehavior ??= new GroupPolicy(ClientRegistry, "AllSessionsDisconnectedBehavior")).GetValue();
            // Enum.Parse also accepts a numeric string. A value like "7" therefore parses to that
            // number even when no member has it.
            return rawBehavior != null
                ? (AllSessionsDisconnectedBehavior?)Enum.Parse(typeof(AllSessionsDisconnectedBehavior), rawBehavior,
                    true)
                : null;
        }
    }
    #endregion
    #region Client Machine Principal
    /// <summary>
    /// A machine-hive string, returned unchanged.
    /// </summary>
    public string? ClientMachinePrincipal => (clientMachinePrincipal ??= new GroupPolicy(ClientRegistry, "MachinePrincipal", hive: RegScope.HKLM)).GetValue();
    #endregion

    #region USB Autoconnect
    // send to backend
    public bool? AutoConnectUsbOnStartup => (usbConnectOnStartup ??= new GroupPolicy(ClientRegistry, "ConnectUSBOnStartup"))
        .GetValue<bool>();

    // send to backend
    public bool? AutoConnectUsbOnInsert => (usbConnectOnInsert ??= new GroupPolicy(ClientRegistry, "ConnectUSBOnInsert"))
        .GetValue<bool>();

    // send to backend
    public bool? UsbRedirInstalled => (usbRedirInstalled ??= new GroupPolicy(ClientRegistry, "USBInstalled", hive: RegScope.HKLM))
        .GetValue<bool>();
    #endregion
    #region Printer Redir
    /// <summary>
    /// Read from the PrintRedir key, which no other property uses.
    /// </summary>
    public bool? DisableClientPrinterRedir => (disableClientPrinterRedir ??= new GroupPolicy(PrinterRedirRegistry, "DisableClientPrinterRedir")).GetValue<bool>();
    #endregion
    #region SDR
    /// <summary>
    /// Read from the machine hive only.
    /// </summary>
    public bool? DisableSDR => (disableSDR ??= new GroupPolicy(ClientRegistry, "DisableSDR", hive: RegScope.HKLM))
        .GetValue<bool>();
    #endregion
    #region RDPSettings

    /// <summary>
    /// The RDP settings are read from HKCU only, so they apply per user.
    /// </summary>
    public int? RdpColorDepth => (rdpColorDepth ??= new GroupPolicy(RdpSettingsRegistry, "ColorDepth", hive: RegScope.HKCU)).GetValue<int>();
    /// <summary>
    /// The integer RDP settings are returned as stored, with no range check.
    /// </summary>
    public int? RdpAudioRedirectionMode => (rdpAudioRedirectionMode ??= new GroupPolicy(RdpSettingsRegistry, "AudioRedirectionMode", hive: RegScope.HKCU)).GetValue<int>();
    public int? RdpKeyboardHookMode => (rdpKeyboardHookMode ??= new GroupPolicy(RdpSettingsRegistry, "KeyboardHookMode", hive: RegScope.HKCU)).GetValue<int>();
    /// <summary>
    /// The bitmap cache sizes are separate values. Nothing here relates the general size to the
    /// per-depth sizes.
    /// </summary>
    public int? RdpBitmapCacheSize => (rdpBitmapCacheSize ??= new GroupPolicy(RdpSettingsRegistry, "BitmapCacheSize", hive: RegScope.HKCU)).GetValue<int>();
    public int? RdpBitmapVirtualCacheSize => (rdpBitmapVirtualCacheSize ??= new GroupPolicy(RdpSettingsRegistry, "BitmapVirtualCacheSize", hive: RegScope.HKCU)).GetValue<int>();
    public int? RdpBitmapVirtualCache16BppSize => (rdpBitmapVirtualCache16BppSize ??= new GroupPolicy(RdpSettingsRegistry, "BitmapVirtualCache16BppSize", hive: RegScope.HKCU)).GetValue<int>();
    public int? RdpBitmapVirtualCache24BppSize => (rdpBitmapVirtualCache24BppSize ??= new GroupPolicy(RdpSettingsRegistry, "BitmapVirtualCache24BppSize", hive: RegScope.HKCU)).GetValue<int>();
    public int? RdpBitmapVirtualCache32BppSize => (rdpBitmapVirtualCache32BppSize ??= new GroupPolicy(RdpSettingsRegistry, "BitmapVirtualCache32BppSize", hive: RegScope.HKCU)).GetValue<int>();
    /// <summary>
    /// The boolean RDP settings follow. Each comes from the user hive and is null when absent.
    /// </summary>
    public bool? RdpDisableWallpaper => (rdpDisableWallpaper ??= new GroupPolicy(RdpSettingsRegistry, "DisableWallpaper", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpDisableFullWindowDrag => (rdpDisableFullWindowDrag ??= new GroupPolicy(RdpSettingsRegistry, "DisableFullWindowDrag", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpDisableMenuAnimations => (rdpDisableMenuAnimations ??= new GroupPolicy(RdpSettingsRegistry, "DisableMenuAnimations", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpDisableTheming => (rdpDisableTheming ??= new GroupPolicy(RdpSettingsRegistry, "DisableTheming", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpEnableEnhancedGraphics => (rdpEnableEnhancedGraphics ??= new GroupPolicy(RdpSettingsRegistry, "EnableEnhancedGraphics", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpDisableCursorShadow => (rdpDisableCursorShadow ??= new GroupPolicy(RdpSettingsRegistry, "DisableCursorShadow", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpRedirectDrives => (rdpRedirectDrives ??= new GroupPolicy(RdpSettingsRegistry, "RedirectDrives", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpAudioRedirectionEnable => (rdpAudioRedirectionEnable ??= new GroupPolicy(RdpSettingsRegistry, "AudioRedirectionEnable", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpRedirectPrinters =>(rdpRedirectPrinters ??= new GroupPolicy(RdpSettingsRegistry, "RedirectPrinters", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpRedirectPorts =>(rdpRedirectPorts ??= new GroupPolicy(RdpSettingsRegistry, "RedirectPorts", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpRedirectSmartCards =>(rdpRedirectSmartCards ??= new GroupPolicy(RdpSettingsRegistry, "RedirectSmartCards", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpRedirectClipboard =>(rdpRedirectClipboard ??= new GroupPolicy(RdpSettingsRegistry, "RedirectClipboard", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpEnableCompression =>(rdpEnableCompression ??= new GroupPolicy(RdpSettingsRegistry, "EnableCompression", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpShadowBitmap =>(rdpShadowBitmap ??= new GroupPolicy(RdpSettingsRegistry, "ShadowBitmap", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpCachePersistenceActive =>(rdpCachePersistenceActive ??= new GroupPolicy(RdpSettingsRegistry, "CachePersistenceActive", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpRedirectPlugAndPlayDevices =>(rdpRedirectPlugAndPlayDevices ??= new GroupPolicy(RdpSettingsRegistry, "RedirectPlugAndPlayDevices", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpFontSmoothing =>(rdpFontSmoothing ??= new GroupPolicy(RdpSettingsRegistry, "FontSmoothing", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpDesktopComposition =>(rdpDesktopComposition ??= new GroupPolicy(RdpSettingsRegistry, "DesktopComposition", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpEnableAutoReconnect =>(rdpEnableAutoReconnect ??= new GroupPolicy(RdpSettingsRegistry, "EnableAutoReconnect", hive: RegScope.HKCU)).GetValue<bool>();
    public bool? RdpRedirectAudioCapture =>(rdpRedirectAudioCapture ??= new GroupPolicy(RdpSettingsRegistry, "RedirectAudioCapture", hive: RegScope.HKCU)).GetValue<bool>();
    /// <summary>
    /// The last RDP setting, read from the user hive like the rest.
    /// </summary>
    public bool? RdpEnableCredSspSupport => (rdpEnableCredSspSupport ??= new GroupPolicy(RdpSettingsRegistry, "EnableCredSspSupport", hive: RegScope.HKCU)).GetValue<bool>();
    #endregion

    #region Windows Policy
    /// <summary>
    /// This is a Windows system policy value, not a client key.
    /// </summary>
    public bool? DontDisplayLastUserName => (dontDisplayLastUserName ??= new GroupPolicy(WindowsPolicyRegistry, "DontDisplayLastUserName", hive: RegScope.HKLM)).GetValue<bool>();
    #endregion
    #region BlastProtocol
    /// <summary>
    /// A string returned unchanged from the Client key.
    /// </summary>
    public string? BENITServerConnectionMode => (benitServerConnectionMode ??= new GroupPolicy(ClientRegistry, "BENITServerConnectionMode")).GetValue();
    /// <summary>
    /// A machine-hive string. No splitting into entries is done here.
    /// </summary>
    public string? TunnelProxyBypassList => (tunnelProxyBypassList ??= new GroupPolicy(ClientRegistry, "TunnelProxyBypass", hive: RegScope.HKLM)).GetValue();
    /// <summary>
    /// An unsigned integer from the machine hive only.
    /// </summary>
    public uint? MouseMoveMaxLatencyMsec => (mouseMoveMaxLatencyMsec ??= new GroupPolicy(ClientRegistry, "MouseMoveMaxLatencyMsec", hive: RegScope.HKLM)).GetValue<uint>();
    public bool? AllowSplitMKSWindow => (allowSplitMKSWindow ??= new GroupPolicy(ClientRegistry, "AllowSplitMKSWindow")).GetValue<bool>();
    /// <summary>
    /// Read as a multi-string value, giving one array entry per address.
    /// </summary>
    public string[]? DeniedMacAddressList => (deniedMacAddressList ??= new GroupPolicy(ClientRegistry, "DeniedMacAddressList")).GetMultiStringValue();
    /// <summary>
    /// BENITTcpConnectCount and BENITUdpSendCount are unsigned integers from the Client key.
    /// </summary>
    public uint? BENITTcpConnectCount => (benitTcpConnectCount ??= new GroupPolicy(ClientRegistry, "BENITTcpConnectCount")).GetValue<uint>();
    public uint? BENITUdpSendCount => (benitUdpSendCount ??= new GroupPolicy(ClientRegistry, "BENITUdpSendCount")).GetValue<uint>();
    #endregion

    /// <summary>
    /// Plain Client-key booleans, null when unset.
    /// </summary>
    public bool? AllowDataSharing => (allowDataSharing ??= new GroupPolicy(ClientRegistry, "AllowDataSharing")).GetValue<bool>();
    public bool? ClientInfoSkipMachineDN => (clientInfoSkipMachineDN ??= new GroupPolicy(ClientRegistry, "ClientInfoSkipMachineDN")).GetValue<bool>();
    public bool? EnforceECDH => (enforceECDH ??= new GroupPolicy(ClientRegistry, "EnforceECDH")).GetValue<bool>();
    /// <summary>
    /// Never returns null even though the type allows it: the result is true unless the feature is
    /// listed as disabled.
    /// </summary>
    public bool? CanDisableAVBuffering => IsFeatureDisabled(FeaturesEnumerate.DisableBufferWithoutAudio) == false; // based on 'ViewPreferencesGP::CanDisableAVBuffering'
    /// <summary>
    /// Only an explicit false disables the channel; an unset value counts as enabled.
    /// </summary>
    public bool? UsbVirtualChannelEnabled => new GroupPolicy(ClientRegistry, "EnableUsbVirtualChannelOnClient").GetValue<bool>() != false;
    /// <summary>
    /// Read from the Security key with a new GroupPolicy on each access.
    /// </summary>
    public bool? ForcePrivateMode => new GroupPolicy(SecurityRegistry, "ForcePrivateMode").GetValue<bool>();
    /// <summary>
    /// DisabledFeatures is a semicolon-separated list, and entries must match feature names
    /// exactly, including case. Whitespace around an entry makes it fail to match. Example: "A;B"
    /// disables features named A and B only.
    /// </summary>
    private IList<string>? DisabledFeatures =>
        (disabledFeatures ??= new GroupPolicy(ClientRegistry, "DisabledFeatures")).GetValue()?.Split(";").ToList();

    // based on 'ViewPreferencesGP::IsFeatureDisabled'
    public bool IsFeatureDisabled(FeaturesEnumerate feature)
    {
        // An absent DisabledFeatures value means no feature is disabled.
        return DisabledFeatures?.Contains(feature.ToString()) ?? false;
    }
    public bool? SingleAutoConnect => (singleAutoConnect ??= new GroupPolicy(ClientRegistry, "SingleAutoConnect")).GetValue<bool>();
    /// <summary>
    /// Returned as one string and not split here.
    /// </summary>
    public string? VirtualChannelDLLs => (virtualChannelDLLs ??= new GroupPolicy(ClientRegistry, "VirtualChannelDLLs")).GetValue();

    #region MenuItems
    /// <summary>
    /// The menu-hiding flags in this region are independent Client-key booleans. Null means the
    /// setting is absent.
    /// </summary>
    public bool? HideRestartDesktopInDesktopContextMenu => (hideRestartDesktopDesktopContext ??= new GroupPolicy(ClientRegistry, "HideRestartDesktopDesktopContext")).GetValue<bool>();
    public bool? HideResetDesktopInDesktopContextMenu => (hideResetDesktopDesktopContext ??= new GroupPolicy(ClientRegistry, "HideResetDesktopDesktopContext")).GetValue<bool>();
    public bool? HideDisplayInDesktopContextMenu => (hideDisplayDesktopContext ??= new GroupPolicy(ClientRegistry, "HideDisplayDesktopContext")).GetValue<bool>();
    public bool? HideSettingsInDesktopContextMenu => (hideSettingsDesktopContext ??= new GroupPolicy(ClientRegistry, "HideSettingsDesktopContext")).GetValue<bool>();
    public bool? HideCreateShortcutToDesktopInDesktopContextMenu => (hideCreateShortcutToDesktopDesktopContext ??= new GroupPolicy(ClientRegistry, "HideCreateShortcutToDesktopDesktopContext")).GetValue<bool>();
    public bool? HideAddToStartMenuInDesktopContextMenu => (hideAddToStartMenuDesktopContext ??= new GroupPolicy(ClientRegistry, "HideAddToStartMenuDesktopContext")).GetValue<bool>();
    public bool? HideMarkAsFavoriteInDesktopContextMenu => (hideMarkAsFavoriteDesktopContext ??= new GroupPolicy(ClientRegistry, "HideMarkAsFavoriteDesktopContext")).GetValue<bool>();
    public bool? HideSettingsInAppContextMenu => (hideSettingsAppContext ??= new GroupPolicy(ClientRegistry, "HideSettingsAppContext")).GetValue<bool>();
    public bool? HideCreateShortcutToDesktopInAppContextMenu => (hideCreateShortcutToDesktopAppContext ??= new GroupPolicy(ClientRegistry, "HideCreateShortcutToDesktopAppContext")).GetValue<bool>();
    public bool? HideAddToStartMenuInAppContextMenu => (hideAddToStartMenuAppContext ??= new GroupPolicy(ClientRegistry, "HideAddToStartMenuAppContext")).GetValue<bool>();
    public bool? HideMarkAsFavoriteInAppContextMenu => (hideMarkAsFavoriteAppContext ??= new GroupPolicy(ClientRegistry, "HideMarkAsFavoriteAppContext")).GetValue<bool>();
    /// <summary>
    /// The value name is HideFavoritesToolbar, plural, unlike the property.
    /// </summary>
    public bool? HideFavoriteInToolbar => (hideFavoriteToolbar ??= new GroupPolicy(ClientRegistry, "HideFavoritesToolbar")).GetValue<bool>();
    public bool? HideSettingsInToolbar => (hideSettingsToolbar ??= new GroupPolicy(ClientRegistry, "HideSettingsToolbar")).GetValue<bool>();
    public bool? HideSettingsInNotificationMenu => (hideSettingsNotificationMenu ??= new GroupPolicy(ClientRegistry, "HideSettingsNotificationMenu")).GetValue<bool>();
    public bool? HideHelpInDesktopToolbarMenu => (hideHelpDesktopMenu ??= new GroupPolicy(ClientRegistry, "HideHelpDesktopMenu")).GetValue<bool>();
    public bool? HideSettingsInDesktopToolbarMenu => (hideSettingsDesktopMenu ??= new GroupPolicy(ClientRegistry, "HideSettingsDesktopMenu")).GetValue<bool>();
    public bool? HideResetDesktopInDesktopToolbarMenu => (hideResetDesktopDesktopMenu ??= new GroupPolicy(ClientRegistry, "HideResetDesktopDesktopMenu")).GetValue<bool>();
    public bool? HideRestartDesktopInDesktopToolbarMenu => (hideRestartDesktopDesktopMenu ??= new GroupPolicy(ClientRegistry, "HideRestartDesktopDesktopMenu")).GetValue<bool>();
    /// <summary>
    /// In the value name, USB is written in capitals.
    /// </summary>
    public bool? HideConnectUsbDeviceInDesktopToolbarMenu => (hideConnectUsbDeviceDesktopMenu ??= new GroupPolicy(ClientRegistry, "HideConnectUSBDeviceDesktopMenu")).GetValue<bool>();
    #endregion
    /// <summary>
    /// A Client-key boolean, null when unset.
    /// </summary>
    public bool? ShowBluetoothIcon => (showBluetoothIcon ??= new GroupPolicy(ClientRegistry, "ShowBluetoothIcon")).GetValue<bool>();

    /// <summary>
    /// The feature is on unless DisabledFeatures lists it.
    /// </summary>
    public bool LoginScreenLongevityEnabled =>
        IsFeatureDisabled(FeaturesEnumerate.LoginScreenLongevity) == false; // based on 'ViewPreferencesGP::IsLoginScreenLongevityEnabled'

    // based on 'ViewPreferencesGP::GetNIUMode'
    public bool? NonInteractiveEnabled => (nonInteractiveEnabled ??= new GroupPolicy(ClientRegistry, "NonInteractive"))
        .GetValue<bool>();

    /// <summary>
    /// An unsigned integer from the Client key.
    /// </summary>
    public uint? BlastCloseTimeoutMsec => (blastCloseTimeoutMsec ??= new GroupPolicy(ClientRegistry, "BlastCloseTimeoutMsec")).GetValue<uint>();

    /// <summary>
    /// Read with a new GroupPolicy on each access instead of a cached accessor field.
    /// </summary>
    public bool? BlockMultipleInstances => new GroupPolicy(ClientRegistry, "BlockMultipleInstances").GetValue<bool>();

    /// <summary>
    /// Both rendering flags also build a new GroupPolicy on each access.
    /// </summary>
    public bool? EnableHWAcceleration => new GroupPolicy(ClientRegistry, "EnableHWAcceleration").GetValue<bool>();
    public bool? EnableRichVisualExperience => new GroupPolicy(ClientRegistry, "EnableRichVisualExperience").GetValue<bool>();

    #region OsPolicies
    /// <summary>
    /// An absent value is reported as false, so callers never see null for tablet mode.
    /// </summary>
    public bool? TabletMode => new GroupPolicy("Microsoft\\Windows\\CurrentVersion\\ImmersiveShell", "TabletMode", hive: RegScope.HKCU).GetValue<bool>() ?? false;
    #endregion
    /// <summary>
    /// A Client-key boolean, null when unset.
    /// </summary>
    public bool? RunCodeAsSystem => (runCodeAsSystem ??= new GroupPolicy(ClientRegistry, "RunCodeAsSystem")).GetValue<bool>();

    /// <summary>
    /// An unset value becomes 0, so callers cannot tell a missing policy from an explicit zero.
    /// </summary>
    public uint ProxyFailoverPingTimeoutSec
        => (proxyFailoverPingTimeoutSec ??= new GroupPolicy(ClientRegistry, "ProxyFailoverPingTimeoutSec")).GetValue<uint>() ??
            0;

    /// <summary>
    /// Separate from DisableServerSessionTimeOutMessage; the two are read independently.
    /// </summary>
    public bool? DisableClientIdleTimeOutMessage
        => (disableClientIdleTimeOutMessage ??= new GroupPolicy(ClientRegistry, "DisableClientIdleTimeOutMessage")).GetValue<bool>();

    /// <summary>
    /// Read from the Security key in the user hive only.
    /// </summary>
    public bool? EnablePasswordReveal
        => (enablePasswordReveal ??= new GroupPolicy(SecurityRegistry, "EnablePasswordReveal", hive: RegScope.HKCU)).GetValue<bool>();
    #region In case of non-GroupPolicy
    /// <summary>
    /// These have no registry source and stay null.
    /// </summary>
    public uint? PreventSystemSleepBatteryPercentage { get; }
    public bool? PreventSystemSleepWhenBeingSessions { get; }
    public bool? CodeDownload { get; }
    public bool? CodeDownloadV2 { get; }
    public bool? ComplianceCheck { get; }
    public bool? DisableAppSelectiveMonitors { get; }
    public bool? EnableNewServerSelectionWindow { get; }
    public bool? EnableEmailAddressLookup { get; }
    public bool? EnableGreenboxSupport { get; }
    public bool? DisableClientDriveRedirection { get; }
    public bool? DontDisplayLastDomain { get; }
    public bool? EnableCollaboration { get; }
    public bool? EnableMultiDeviceRTAVSelection { get; }
    #endregion
    /// <summary>
    /// A Client-key boolean, null when unset.
    /// </summary>
    public bool? DisableOOBE => (disableOOBE ??= new GroupPolicy(ClientRegistry, "DisableOOBE")).GetValue<bool>();

    public bool? AllowBlastDynamicPath =>
        (allowBlastDynamicPath ??= new GroupPolicy(ClientRegistry, "AllowBlastDynamicPath")).GetValue<bool>();

    #region URLRedirection
    /// <summary>
    /// Read from the URLRedirection key under the value name RedirectToConnectedAgent.
    /// </summary>
    public bool? UrlRedirToConnectedAgent => (urlRedirToConnectedAgent ??= new GroupPolicy(UrlRedirRegistry, "RedirectToConnectedAgent")).GetValue<bool>();
    #endregion
    #endregion
    #endregion
}
