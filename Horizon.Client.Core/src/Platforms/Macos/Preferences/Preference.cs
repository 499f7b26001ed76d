/*
 * Exposes the client's macOS settings through IPreference and IAppSettings. Each property reads or
 * writes a key in an IUserDefaults store on every access, and falls back to its own default when
 * the key is missing. Some properties are plain values held only by this instance, and a few
 * discard assignments. The saved server list is the broker-history string list: Servers rebuilds
 * it on each read, SaveServer moves a server to its front and records Guid bookkeeping for new
 * servers, and RemoveServer clears those entries and related keys. TlsVerRange turns a stored
 * bitmask plus two flags into a version range and back.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Foundation;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Macos.Contracts;
using Horizon.Client.Platforms.Macos.Extensions;
using Horizon.Client.SDK;

namespace Horizon.Client.Platforms.Macos.Preferences;

public class Preference : IPreference, IAppSettings
{
    private const string MaxDebugLogsKey = "MaxDebugLogs";
    private const string MaxDaysKeptKey = "MaxDaysToKeepLogs";

    public int LogMaxDebugLogs => ReadPositiveInteger(MaxDebugLogsKey);

    public int LogMaxDaysKept => ReadPositiveInteger(MaxDaysKeptKey);

    /// <summary>
    /// Bit positions inside the stored sslProtocolOptions mask, always applied as 1 &lt;&lt; value;
    /// for example TlsV12MaskShift yields 1 &lt;&lt; 27 = 134217728. The positions are not in
    /// version order, so bits must be looked up through these names.
    /// </summary>
    private enum TlsVersionMaskShift
    {
        TlsV1MaskShift = 26,
        TlsV11MaskShift = 28,
        TlsV12MaskShift = 27,
        TlsV3MaskShift = 25
    }

    /// <summary>
    /// The onboarding version that OOBEAvailable compares the stored kOOBEVersion against.
    /// </summary>
    public const int OOBEVersion = 1;

    /// <summary>
    /// Set by the constructor; clones made by Clone share this same store instance.
    /// </summary>
    private IUserDefaults? userDefault;
    private IUserDefaults? keyMappingUserDefaults;

    /// <summary>
    /// Creates a default UserDefaults only when the field is still null, so every property reads
    /// and writes through one store per instance.
    /// </summary>
    private IUserDefaults UserDefaults => userDefault ??= new UserDefaults();

    /// <summary>
    /// Created lazily on first access, against its own plist and separate from the main store.
    /// </summary>
    private IUserDefaults KeyMappingUserDefaults => keyMappingUserDefaults ??=
        new UserDefaults("com.renvivan.horizon.keyboard.plist");

    /// <summary>
    /// A missing, zero or negative stored integer reads as 0, so the log limits are never negative;
    /// a stored -3 reads as 0 and 7 reads as 7.
    /// </summary>
    private int ReadPositiveInteger(string key)
    {
        long? value = UserDefaults.GetInteger(key);
        return value is > 0 ? (int)value.Value : 0;
    }

    public ApplicationReconnectBehavior AppReconnectBehavior
    {
        // Passes 0 and 2 to GetEnum along with the key; when GetEnum yields null, the enum's
        // default value is returned. The setter stores the enum's integer value.
        get => UserDefaults.GetEnum<ApplicationReconnectBehavior>("appSessionResumptionMode", 0, 2) ??
               default;
        set => UserDefaults.SetInteger((int)value, "appSessionResumptionMode");
    }

    private const string AppSelectedDisplayUpdateNotification = "DUIUnityScreenUpdateApp";

    /// <summary>
    /// The setter stores the list before posting the notification, so observers can read the new
    /// value when they hear about the change.
    /// </summary>
    public List<int> AppSelectedMonitors
    {
        get => UserDefaults.GetListInterger("appSelectedMonitors");
        set
        {
            UserDefaults.SetListInteger(value, "appSelectedMonitors");
            PostAppSelectedDisplayUpdateNotification();
        }
    }

    public List<HotKey> KeyComboFilters { get; }

    /// <summary>
    /// Posts on the default center with no sender object; virtual so a derived class can replace
    /// the post.
    /// </summary>
    protected virtual void PostAppSelectedDisplayUpdateNotification()
    {
        NSNotificationCenter.DefaultCenter.PostNotificationName(
            AppSelectedDisplayUpdateNotification,
            null);
    }

    /// <summary>
    /// This and the other plain auto-properties live only in this object and are never written to
    /// the store, so Clone copies them rather than sharing them.
    /// </summary>
    public bool AnonymousLoginEnabled { get; set; }

    public string? UnauthenticatedAccessAccount { get; set; }

    /// <summary>
    /// As with the other store-backed flags, a missing key yields the value after ??, here true;
    /// the setter writes an explicit value, and from then on that default no longer applies.
    /// </summary>
    public bool AutoCheckForUpdate
    {
        get => UserDefaults.GetBool("kAutoCheckForUpdates") ?? true;
        set => UserDefaults.SetBool(value, "kAutoCheckForUpdates");
    }

    public bool AutoConnectForSingleCert
    {
        get => UserDefaults.GetBool("autoConnectForSingleCert") ?? false;
        set => UserDefaults.SetBool(value, "autoConnectForSingleCert");
    }

    public bool AutoDownloadForUpdates
    {
        get => UserDefaults.GetBool("kAutoDownloadForUpdates") ?? true;
        set => UserDefaults.SetBool(value, "kAutoDownloadForUpdates");
    }

    public string? AutoUpdateLastCheckTime
    {
        get => UserDefaults.GetString("kAutoUpdateLastCheckTime");
        set => UserDefaults.SetString(value, "kAutoUpdateLastCheckTime");
    }

    public string? AutoUpdateViewedVersion
    {
        get => UserDefaults.GetString("kAutoUpdateViewedVersion");
        set => UserDefaults.SetString(value, "kAutoUpdateViewedVersion");
    }

    public string? AutoUpdateNotifiedVersion
    {
        get => UserDefaults.GetString("kAutoUpdateNotifiedVersion");
        set => UserDefaults.SetString(value, "kAutoUpdateNotifiedVersion");
    }

    public string InstallPath => "/Applications/Renvivan Horizon Client.app";

    public string? GlobalDefaultServer { get; set; }

    public bool DataSharingAllowed
    {
        get => UserDefaults.GetBool("kAllowDataSharing") ?? true;
        set => UserDefaults.SetBool(value, "kAllowDataSharing");
    }

    public bool DisableClientDriveRedirection { get; set; }

    public bool BlastAllowBlastCodec
    {
        get => UserDefaults.GetBool("kAllowBlastCodec") ?? true;
        set => UserDefaults.SetBool(value, "kAllowBlastCodec");
    }

    public bool BlastAllowH264
    {
        get => UserDefaults.GetBool("kAllowH264") ?? true;
        set => UserDefaults.SetBool(value, "kAllowH264");
    }

    public bool BlastAllowH264YUV444
    {
        get => UserDefaults.GetBool("kAllowYUV444") ?? false;
        set => UserDefaults.SetBool(value, "kAllowYUV444");
    }

    public bool BlastAllowHEVC
    {
        get => UserDefaults.GetBool("kAllowHEVC") ?? true;
        set => UserDefaults.SetBool(value, "kAllowHEVC");
    }

    public bool BlastAllowHEVCYUV444
    {
        get => UserDefaults.GetBool("kAllowHEVCYUV444") ?? false;
        set => UserDefaults.SetBool(value, "kAllowHEVCYUV444");
    }

    public bool IsLocalIMEEnabled
    {
        get => UserDefaults.GetBool("canIMEPassthrough") ?? false;
        set => UserDefaults.SetBool(value, "canIMEPassthrough");
    }

    public string IpProtocolUsage { get; }

    public bool BlastAllowHDR { get; set; }

    public bool BlastAllowAV1 { get; set; }

    public bool BlastThroughProxy
    {
        get => UserDefaults.GetBool("kAllowConnectionsViaProxy") ?? false;
        set => UserDefaults.SetBool(value, "kAllowConnectionsViaProxy");
    }

    public bool BlastViaUDP { get; set; }

    public bool DisableDisplayNetworkState
    {
        get => UserDefaults.GetBool("kDisableNetworkStateDisplay") ?? false;
        set => UserDefaults.SetBool(value, "kDisableNetworkStateDisplay");
    }

    public bool DisableDisplayNetworkStateManually
    {
        get => UserDefaults.GetBool("DisableDisplayNetworkStateManually") ?? false;
        set => UserDefaults.SetBool(value, "DisableDisplayNetworkStateManually");
    }

    /// <summary>
    /// A missing key reads as 5; the stored long is cast straight to uint.
    /// </summary>
    public uint DisplayNetworkStateInterval
    {
        get => (uint)(UserDefaults.GetInteger("DisplayNetworkStateInterval") ?? 5L);
        set => UserDefaults.SetInteger(value, "DisplayNetworkStateInterval");
    }

    public HorizonCertificateMode CertificateVerification
    {
        // Falls back to VerifyAuto when GetEnum yields null.
        get => UserDefaults.GetEnum<HorizonCertificateMode>("certificateVerificationMode") ??
               HorizonCertificateMode.VerifyAuto;
        set => UserDefaults.SetInteger((int)value, "certificateVerificationMode");
    }

    public bool GeoSharingPrompt { get; set; }

    public bool GeoSharingAllowed { get; set; }

    public bool AzureActiveDirectoryLogin { get; set; }

    public bool SendCADToVMEnabled { get; }

    /// <summary>
    /// Always reads false and discards assignments.
    /// </summary>
    public bool LoginAsCurrentUser
    {
        get => false;
        set { }
    }

    public bool LoginAsCurrentUserInitialized { get; }

    /// <summary>
    /// Each read builds a new list from broker-history. It skips null, empty or whitespace entries
    /// and keeps the stored order, so the most recently saved server comes first. Every
    /// ServerPreference gets this object's store.
    /// </summary>
    public IEnumerable<IServerPreference> Servers
    {
        get
        {
            var servers = new List<IServerPreference>();
            var history = UserDefaults.GetListString("broker-history");
            foreach (var item in history.Where(item => !string.IsNullOrWhiteSpace(item)))
                servers.Add(new ServerPreference(item.BuildHttpsUri(), UserDefaults));

            return servers;
        }
    }

    public bool SharingHomeDirectory { get; set; }


    // The allowRemovableStorage toggle adds CAMMUSB support. Mac uses PCoIP to
    // share removable storage, and no driver on the host side is needed.
    public bool SharingAccessRemovable
    {
        get => UserDefaults.GetBool("kAllowRemovableStorage") ?? false;
        set => UserDefaults.SetBool(value, "kAllowRemovableStorage");
    }


    public bool WebrtcSharingAllowed
    {
        get => UserDefaults.GetBool("kAllowAppSessionScreenSharing") ?? false;
        set => UserDefaults.SetBool(value, "kAllowAppSessionScreenSharing");
    }

    public bool IsWebRTCRedirectionEnabled
    {
        get => true;
        set { }
    }

    public bool EnableMMR { get; set; }

    /// <summary>
    /// Write-only. Any assignment marks IsSharingDirectoriesDirty, even an empty one, and a null or
    /// empty sequence deletes SharedFolders instead of storing an empty array. The sequence is
    /// enumerated twice, by Count and then by the loop, so it must yield the same items both times.
    /// </summary>
    public IEnumerable<string> SharingDirectories
    {
        set
        {
            IsSharingDirectoriesDirty = true;
            if (value == null || value.Count() == 0)
            {
                UserDefaults.Remove("SharedFolders");
            }
            else
            {
                var folders = new NSMutableArray();
                var usedTargets = new HashSet<string>();
                foreach (var directory in value.OrEmpty())
                {
                    var targetShare = new NSMutableDictionary
                    {
                        ["redirectFrom"] = new NSString(directory),
                        ["sharePermission"] = NSNumber.FromInt16(2), //read-write mode access the shared files.
                        ["redirectiontStatus"] = NSNumber.FromInt16(1), //enabled or not
                    };

                    // The share name is the last path component, or the whole path when that
                    // component is empty, as with a trailing separator.
                    var directoryName = string.IsNullOrEmpty(Path.GetFileName(directory)) ?
                                    directory : Path.GetFileName(directory);
                    var redirectTo = directoryName;
                    var suffix = 1;
                    // Appends (1), (2) and so on until the name is unused within this assignment:
                    // /a/Docs, /b/Docs and /c/Docs become Docs, Docs(1) and Docs(2). The suffix
                    // restarts at 1 for each directory, so the third one probes Docs(1) before
                    // settling on Docs(2).
                    while (usedTargets.Contains(redirectTo) && suffix <= int.MaxValue)
                    {
                        redirectTo = $"{directoryName}({suffix})";
                        suffix++;
                    }

                    targetShare["redirectTo"] = new NSString(redirectTo);
                    usedTargets.Add(redirectTo);

                    var tags = new NSMutableArray();
                    tags.Add(new NSString("custom")); // Required by agent for WFPA share driver
                    targetShare["shareTags"] = tags;

                    folders.Add(targetShare);
                }

                // The whole array replaces any earlier SharedFolders value in one write.
                UserDefaults.SetObject(folders, "SharedFolders");
            }
        }
    }

    /// <summary>
    /// Only SharingDirectories sets this to true; clearing it is left to callers.
    /// </summary>
    public bool IsSharingDirectoriesDirty { get; set; }

    public bool SSLProxyAllowed
    {
        get => UserDefaults.GetBool("isSSLProxyAllowed") ?? false;
        set => UserDefaults.SetBool(value, "isSSLProxyAllowed");
    }

    public HorizonProtocolCertificateMode? ProtocolCertCheckMode
    {
        // Null when no mode is stored. The setter reads value!.Value, so assigning null throws
        // InvalidOperationException instead of removing the key.
        get => UserDefaults.GetEnum<HorizonProtocolCertificateMode>("protocolConnectionCertificateCheckingMode");
        set => UserDefaults.SetInteger((int)value!.Value, "protocolConnectionCertificateCheckingMode");
    }

    public bool HideClientAfterLaunchSession
    {
        get => UserDefaults.GetBool("autoHideAfterLaunched") ?? false;
        set => UserDefaults.SetBool(value, "autoHideAfterLaunched");
    }

    public bool HideEntitlementFolderGuidePage
    {
        get => UserDefaults.GetBool("hideEntitlementFolderGuidePage") ?? false;
        set => UserDefaults.SetBool(value, "hideEntitlementFolderGuidePage");
    }

    public Uri? AutoConnectServer
    {
        get
        {
            // An empty or missing string reads as null; otherwise new Uri parses it and throws on
            // text that is not an absolute URI. The setter stores the legacy server URL form, or
            // null.
            var serverUrl = UserDefaults.GetString("defaultBroker");
            return string.IsNullOrEmpty(serverUrl) ? null : new Uri(serverUrl);
        }
        set => UserDefaults.SetString(value?.GetLegacyServerUrl(), "defaultBroker");
    }

    public bool ScreenCapturePromptSuppressed
    {
        // Stored inverted: the key holds whether the prompt shows, so a missing key means
        // prompting and reads as not suppressed.
        get => !(UserDefaults.GetBool("promptPrintScreenDialog") ?? true);
        set => UserDefaults.SetBool(!value, "promptPrintScreenDialog");
    }

    public bool ShowBluetoothIcon
    {
        get => UserDefaults.GetBool("showBluetoothIcon") ?? false;
        set => UserDefaults.SetBool(value, "showBluetoothIcon");
    }

    public bool NeverRememberUsernameDomain
    {
        get => UserDefaults.GetBool("kNeverRememberUserADInfo") ?? false;
        set => UserDefaults.SetBool(value, "kNeverRememberUserADInfo");
    }

    /// <summary>
    /// Shares the autoConnectForSingleCert key with AutoConnectForSingleCert, so writing either
    /// property changes both.
    /// </summary>
    public bool AutoSelectCertificate
    {
        get => UserDefaults.GetBool("autoConnectForSingleCert") ?? false;
        set => UserDefaults.SetBool(value, "autoConnectForSingleCert");
    }

    public bool AutoConnectWhenOnlyOneEntitlement
    {
        get => UserDefaults.GetBool("AutoConnectIfOnlyOneLaunchItemIsEntitled") ?? true;
        set => UserDefaults.SetBool(value, "AutoConnectIfOnlyOneLaunchItemIsEntitled");
    }

    /// <summary>
    /// Null when the key is missing; TlsVerRange treats only an explicit true as FIPS mode.
    /// </summary>
    public bool? EnableFIPSMode => UserDefaults.GetBool("enableFIPSMode");
    public bool DisableClientPrinterRedir => UserDefaults.GetBool("DisableClientPrinterRedir") ?? false;

    /// <summary>
    /// Starts from a range built from Tls13 and Tls12 and narrows it by the stored mask and flags.
    /// If MinVer ends above MaxVer, it deletes both stored TLS keys and returns Tls11 to Tls13, or
    /// Tls11 to Tls11 under FIPS. Because of that reset, reading this property can write to the
    /// store.
    /// </summary>
    public HorizonTlsVerRange? TlsVerRange
    {
        get
        {
            // Default to the supported TLS version range
            var versionRange = new HorizonTlsVerRange(HorizonTlsVersion.Tls13, HorizonTlsVersion.Tls12);
            var disableTLSv13 = false;

            // A stored disableTLSv13 always wins. When the key is missing, the flag is true under
            // FIPS or when the TLSv1 bit (26) is clear and the TLSv1.1 bit (28) is set.
            if (DisableTLSv13 != null)
            {
                disableTLSv13 = (bool)DisableTLSv13;
            }
            else
            {
                disableTLSv13 = false;

                if (EnableFIPSMode == true)
                {
                    disableTLSv13 = true;
                }
                else if ((SslProtocolOptions & (1 << (int)TlsVersionMaskShift.TlsV1MaskShift)) == 0
                         && (SslProtocolOptions & (1 << (int)TlsVersionMaskShift.TlsV11MaskShift)) != 0)
                {
                    disableTLSv13 = true;
                }
            }

            // A missing mask reads as 0 and pins both ends to Tls11 before the TLS 1.3 check
            // below.
            if (SslProtocolOptions == 0)
            {
                versionRange.MinVer = HorizonTlsVersion.Tls11;
                versionRange.MaxVer = HorizonTlsVersion.Tls11;
            }
            else
            {
                // Example: mask 1<<25 | 1<<27 | 1<<28 = 436207616, with disableTLSv13 stored false
                // and FIPS off. Bit 28 is set, so this block is skipped; bit 26 is clear, so
                // MinVer becomes Tls12; the check below then sets MaxVer to Tls13.
                if ((SslProtocolOptions & (1 << (int)TlsVersionMaskShift.TlsV11MaskShift)) == 0)
                {
                    versionRange.MinVer = HorizonTlsVersion.Tls11;
                    versionRange.MaxVer = HorizonTlsVersion.Tls11;
                }

                if ((SslProtocolOptions & (1 << (int)TlsVersionMaskShift.TlsV1MaskShift)) == 0
                    && EnableFIPSMode != true)
                {
                    versionRange.MinVer = HorizonTlsVersion.Tls12;
                }
            }

            // Runs after the mask checks, so a range not marked TLS 1.3-disabled ends at Tls13
            // even when the mask pinned MaxVer to Tls11.
            if (!disableTLSv13)
            {
                versionRange.MaxVer = HorizonTlsVersion.Tls13;
            }

            if (versionRange.MinVer > versionRange.MaxVer)
            {
                RestoreTlsVerRange();
                versionRange.MinVer = HorizonTlsVersion.Tls11;
                versionRange.MaxVer = HorizonTlsVersion.Tls13;
                if (EnableFIPSMode == true)
                {
                    versionRange.MaxVer = HorizonTlsVersion.Tls11;
                }
            }

            return versionRange;
        }
        // Null clears both stored keys so the getter's defaults apply again. A range with MinVer
        // above MaxVer is ignored and nothing is written.
        set
        {
            if (value == null)
            {
                RestoreTlsVerRange();
                return;
            }

            if (value.Value.MinVer > value.Value.MaxVer)
            {
                return;
            }

            // Bits 25 and 27 are always set, so every mask written here is at least 167772160 and
            // never the 0 the getter treats as unset. Bit 26 is added only when MinVer is above
            // Tls12, and bit 28 when MinVer is above Tls11 or MaxVer is below it.
            var bitmask = 1 << (int)TlsVersionMaskShift.TlsV3MaskShift;
            bitmask |= 1 << (int)TlsVersionMaskShift.TlsV12MaskShift;
            if (value.Value.MinVer > HorizonTlsVersion.Tls12)
            {
                bitmask |= 1 << (int)TlsVersionMaskShift.TlsV1MaskShift;
            }

            if (value.Value.MinVer > HorizonTlsVersion.Tls11 || value.Value.MaxVer < HorizonTlsVersion.Tls11)
            {
                bitmask |= 1 << (int)TlsVersionMaskShift.TlsV11MaskShift;
            }

            // disableTLSv13 is always written explicitly, so the getter uses it instead of
            // deriving it from the mask and FIPS.
            SslProtocolOptions = bitmask;
            if (value.Value.MaxVer < HorizonTlsVersion.Tls13)
                DisableTLSv13 = true;
            else
                DisableTLSv13 = false;
        }
    }


    private long SslProtocolOptions
    {
        get => UserDefaults.GetInteger("sslProtocolOptions") ?? 0;
        set => UserDefaults.SetInteger(value, "sslProtocolOptions");
    }

    public string? CipherString
    {
        get => UserDefaults.GetString("cipherString");
        set => UserDefaults.SetString(value, "cipherString");
    }

    /// <summary>
    /// Null when missing, which lets the TlsVerRange getter derive the flag; assigning null stores
    /// false rather than removing the key.
    /// </summary>
    private bool? DisableTLSv13
    {
        get => UserDefaults.GetBool("disableTLSv13");
        set => UserDefaults.SetBool(value ?? false, "disableTLSv13");
    }

    public string? CipherSuites
    {
        get => UserDefaults.GetString("cipherSuites");
        set => UserDefaults.SetString(value, "cipherSuites");
    }

    public bool PromptedUserToInstallUSBServices
    {
        get => UserDefaults.GetBool("promptedUSBServicesInstall") ?? false;
        set => UserDefaults.SetBool(value, "promptedUSBServicesInstall");
    }

    public string? BuildNumber
    {
        get => UserDefaults.GetString("BuildVersion");
        set => UserDefaults.SetString(value, "BuildVersion");
    }

    public string? BuildVersion
    {
        get => UserDefaults.GetString("Version");
        set => UserDefaults.SetString(value, "Version");
    }

    public string? PreviousBuildNumber
    {
        get => UserDefaults.GetString("kPreviousBundleVersion");
        set => UserDefaults.SetString(value, "kPreviousBundleVersion");
    }

    /// <summary>
    /// The ! only silences the nullable warning and adds no check; the value is whatever GetString
    /// returns.
    /// </summary>
    public string HelpSearchingProductName => UserDefaults.GetString("kHelpSearchingProductName")!;

    public string? HelpUri
    {
        get
        {
            var helpUrl = UserDefaults.GetString("kHelpURL");
            return !string.IsNullOrEmpty(helpUrl) ? helpUrl : null;
        }
    }

    public bool TrueSSOUnlockEnabled => UserDefaults.GetBool("kEnableTrueSSOUnlock") ?? true;

    public bool OOBEAvailable
    {
        // Available while the stored version is below OOBEVersion, and a missing key counts as 0.
        // Setting true stores 0 and false stores 1, so with OOBEVersion at 1 the value
        // round-trips.
        get => (UserDefaults.GetInteger("kOOBEVersion") ?? 0) < OOBEVersion;
        set => UserDefaults.SetInteger(value ? 0 : 1, "kOOBEVersion");
    }

    /// <summary>
    /// This and the next two properties read from the store but discard assignments.
    /// </summary>
    public bool EnableEarlyRemoteWindow
    {
        get => UserDefaults.GetBool("kEnableEarlyRemoteWindow") ?? false;
        set { }
    }

    public bool AllowBlastDynamicPath
    {
        get => UserDefaults.GetBool("kAllowBlastDynamicPath") ?? true;
        set { }
    }

    public bool AllowExternalDeployment
    {
        get => UserDefaults.GetBool("enableExternalDeployment") ?? true;
        set { }
    }

    public Preference(IUserDefaults userDefaults)
    {
        userDefault = userDefaults;
    }

    /// <summary>
    /// Removes every trace of the first saved server with a matching host and port. That covers its
    /// broker-history entry, the default broker if it is the same URL, its trusted-server entry,
    /// its Guid host-name bookkeeping, and the keys named by its URL and authority. It then
    /// synchronizes the store, and does nothing when no saved server matches.
    /// </summary>
    public void RemoveServer(Uri uri)
    {
        var server = Servers.FirstOrDefault(s => s.Uri.IsSameHostAndPort(uri));
        if (server == null)
        {
            return;
        }

        var serverUrl = server.Uri.GetLegacyServerUrl();
        // remove from broker-history
        var history = UserDefaults.GetListString("broker-history");
        // List.Remove drops only the first equal string; InsertBrokerHistoryAtFirst leaves a
        // single copy of each URL it saves.
        history.Remove(serverUrl);
        UserDefaults.SetListString(history, "broker-history");

        // remove autoConnect server
        if (this.AutoConnectServer != null &&
            string.Equals(serverUrl, this.AutoConnectServer.GetLegacyServerUrl()))
        {
            UserDefaults.Remove("defaultBroker");
        }

        // remove from trust cert
        var trustedServers = UserDefaults.GetListString("trustedServers");
        if (trustedServers.Contains(serverUrl))
        {
            trustedServers.Remove(serverUrl);
            UserDefaults.SetListString(trustedServers, "trustedServers");
        }

        // remove server host names
        var server_name = $"{server.Guid}-hostNames";
        var hostNamesWithGuid = UserDefaults.GetListString(server_name);
        // A one-entry list is the last URL for this Guid, so both the list and the Guid key
        // written by SaveServer are deleted. With more entries, only this URL is removed. A null
        // list fails both checks through ?.
        if (hostNamesWithGuid?.Count == 1)
        {
            UserDefaults.Remove(server_name);
            UserDefaults.Remove(server.Guid);
        }

        if (hostNamesWithGuid?.Count > 1)
        {
            hostNamesWithGuid.Remove(server.Uri.GetLegacyServerUrl());
            UserDefaults.SetListString(hostNamesWithGuid, server_name);
        }

        // remove user credential and secondary servers
        UserDefaults.Remove(serverUrl);
        UserDefaults.Remove(server.Uri.Authority().ToString(),
            "secondaryServers");
        UserDefaults.Synchronize();
    }

    /// <summary>
    /// Both overloads return the first match in history order, so the most recently saved server
    /// wins when several qualify.
    /// </summary>
    public IServerPreference? FindServer(Uri uri)
    {
        return Servers.FirstOrDefault(s => s.Uri.IsSameHostAndPort(uri));
    }

    public IServerPreference? FindServer(Func<IServerPreference, bool> predicate)
    {
        return Servers.FirstOrDefault(predicate);
    }

    /// <summary>
    /// When nothing matches, returns a new ServerPreference that reaches broker-history only
    /// through SaveServer.
    /// </summary>
    public IServerPreference LoadServer(Uri uri)
    {
        return Servers.FirstOrDefault(s => s.Uri.IsSameHostAndPort(uri))
               ?? new ServerPreference(uri, UserDefaults);
    }

    /// <summary>
    /// The lookup must run before InsertBrokerHistoryAtFirst; in the other order the server would
    /// always be found and the Guid bookkeeping for new servers skipped. Already-saved servers are
    /// only moved to the front.
    /// </summary>
    public void SaveServer(IServerPreference server)
    {
        var foundServer = Servers.FirstOrDefault(s => s.Uri.IsSameHostAndPort(server.Uri));
        InsertBrokerHistoryAtFirst(server);
        if (foundServer == null)
        {
            // Stores the Guid as a key whose value is the server URL, and adds the URL to the
            // Guid's host-name list once; RemoveServer deletes both.
            UserDefaults.SetString(server.Guid!, server.Uri.GetLegacyServerUrl());
            var server_name = $"{server.Guid}-hostNames";
            var hostNamesWithGuid = UserDefaults.GetListString(server_name);
            if(!hostNamesWithGuid.Contains(server.Uri.GetLegacyServerUrl()))
            {
                hostNamesWithGuid.Add(server.Uri.GetLegacyServerUrl());
                UserDefaults.SetListString(hostNamesWithGuid, server_name);
            }
        }

        UserDefaults.Synchronize();
    }

    /// <summary>
    /// Every property reads and writes the store directly, so there is nothing to load or save in
    /// bulk.
    /// </summary>
    public void Load()
    {
        //do nothing
    }

    public void Save()
    {
        //do nothing
    }

    /// <summary>
    /// Shallow copy: in-memory properties are copied, but the store field is shared, so
    /// store-backed changes made through the clone show up on the original.
    /// </summary>
    public IPreference Clone()
    {
        return (IPreference)MemberwiseClone();
    }

    /// <summary>
    /// With both keys gone, the mask reads as 0 and disableTLSv13 is derived again.
    /// </summary>
    private void RestoreTlsVerRange()
    {
        UserDefaults.Remove("sslProtocolOptions");
        UserDefaults.Remove("disableTLSv13");
    }

    /// <summary>
    /// Moves the server's legacy URL to index 0 after removing its first earlier copy: [b, a, c]
    /// saving a gives [a, b, c], and saving a new d gives [d, b, a, c].
    /// </summary>
    private void InsertBrokerHistoryAtFirst(IServerPreference server)
    {
        var history = UserDefaults.GetListString("broker-history");
        var currentServerUrl = server.Uri.GetLegacyServerUrl();

        history.Remove(currentServerUrl);
        history.Insert(0, currentServerUrl);
        UserDefaults.SetListString(history, "broker-history");
    }
}
