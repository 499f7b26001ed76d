/*
 * Exposes the Linux client's settings through IPreference. Most properties map to one key in a
 * global preferences store, and separate stores, each a file under one directory, hold broker
 * servers, recent brokers, trusted brokers and key-combination filters. Getters read a key with a
 * fallback default, and setters hand SaveAsync a closure that writes the new value. Load and Save
 * cascade to the global, server, recent-broker and trusted-broker stores. The server methods keep
 * the recent and trusted host lists in step with the server store, and the TLS properties derive a
 * version range from a stored protocol string and a TLS 1.3 flag.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Platforms.Linux.Preferences
{
    /// <summary>
    /// Each property reads from or writes to one of the stores built in the constructor, so
    /// instances differ only by the directory they were given.
    /// </summary>
    public class Preference : IPreference
    {
        /// <summary>
        /// Per-broker server settings, also looked up by FindServer and LoadServer.
        /// </summary>
        private readonly ServersPreference brokersPrefs;
        private readonly GlobalPreferences globalPrefs;
        /// <summary>
        /// Host names of recently used brokers, with the most recently saved server first.
        /// </summary>
        private readonly RecentBrokerList recentBrokerList;
        /// <summary>
        /// Host names whose server was last saved with a valid certificate.
        /// </summary>
        private readonly TrustedBrokerList trustedBrokerList;
        private readonly KeyComboFilterList keyComboFilterList;
        public const int OOBEVersion = 1; /* Increments OOBE for new features */ // User dismissed OOBEVersion is inserted to the GlobalPreferences, which will be less than OOBEVersion defined in code.

        /// <summary>
        /// Builds every store from a fixed file name joined onto the directory. The key-combo
        /// filter store also receives this instance, so it can reach the other settings while it is
        /// being built.
        /// </summary>
        public Preference(string directory, ILoggerFactory loggerFactory)
        {
            brokersPrefs = new ServersPreference(Path.Join(directory, "horizon-brokers-prefs"), loggerFactory);
            globalPrefs = new GlobalPreferences(Path.Join(directory, "horizon-preferences"), loggerFactory);
            recentBrokerList = new RecentBrokerList(Path.Join(directory, "horizon-recent-brokers"), loggerFactory);
            trustedBrokerList = new TrustedBrokerList(Path.Join(directory, "horizon-trusted-brokers"), loggerFactory);
            keyComboFilterList = new KeyComboFilterList(Path.Join(directory, "horizon-keycombos-filter"), loggerFactory, this);
        }
        #region IPreference
        public ApplicationReconnectBehavior AppReconnectBehavior
        {
            get
            {
                // The stored number is one higher than the enum value, so a stored 1 maps to enum
                // value 0.
                var reconnectionMode = globalPrefs.GetValue<int>("view.reconnectBehaviorMode") - 1;
                var mode = (ApplicationReconnectBehavior)reconnectionMode;
                // If the stored number minus one is not a defined member, for example because of a
                // stray stored value, the property falls back to Ask.
                return Enum.IsDefined(typeof(ApplicationReconnectBehavior), mode) ? mode : ApplicationReconnectBehavior.Ask;
            }
            set
            {
                // Adds one again to keep the stored encoding in step with the getter.
                var reconnectionMode = (int)value + 1;
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.reconnectBehaviorMode", reconnectionMode);
                });
            }
        }

        public List<int> AppSelectedMonitors
        {
            get
            {
                // The value is a comma-separated list of monitor indexes, for example "0,2"
                // becomes [0, 2]. Every entry goes through int.Parse, so a non-numeric entry
                // throws.
                List<string> _monitors = globalPrefs.GetValue<string>("view.app_monitors", "").Split(',').ToList();
                // Splitting an empty string yields one empty entry, which would make int.Parse
                // throw, so that case returns an empty list.
                if (_monitors.Count == 1 && _monitors[0] == String.Empty) {
                    return new List<int>();
                }
                return _monitors.ConvertAll(new Converter<string, int>(int.Parse));
            }
            set
            {
                globalPrefs.SaveAsync(() => {
                    // Writes the inverse of the getter's format, so [0, 2] is saved as "0,2" and
                    // an empty list as "".
                    globalPrefs.SetString("view.app_monitors", string.Join(',', value.Select(x => x.ToString())));
                });
            }
        }

        public bool AutoCheckForUpdate { get; set; }
        /// <summary>
        /// Passes straight through to the filter store's list, without copying it.
        /// </summary>
        public List<HotKey> KeyComboFilters => keyComboFilterList.KeyComboFilters;
        public bool SendCADToVMEnabled => globalPrefs.GetValue<bool>("view.sendCADToVM", false);
        public string GlobalDefaultServer
        {
            // Read-only from here, because the setter discards any assigned value.
            get => globalPrefs.GetString("view.defaultBroker");
            set { }
        }
        public string AutoUpdateLastCheckTime { get; set; }
        public string AutoUpdateViewedVersion { get; set; }
        public string AutoUpdateNotifiedVersion { get; set; }
        public string InstallPath { get; }
        public bool DataSharingAllowed
        {
            get
            {
                return globalPrefs.GetValue<bool>("view.enableDataSharing", true);
            }
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.enableDataSharing", value);
                });
            }
        }
        public string IpProtocolUsage
        {
            get => globalPrefs.GetValue<string>("view.ipProtocolUsage", "dual");
        }
        public bool BlastAllowBlastCodec
        {
            get => globalPrefs.GetValue<bool>("view.enableBlastCodec", true);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.enableBlastCodec", value);
                });
            }
        }
        public bool BlastAllowH264
        {
            get => globalPrefs.GetValue<bool>("view.enableH264", true);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.enableH264", value);
                });
            }
        }
        public bool BlastAllowH264YUV444
        {
            get => globalPrefs.GetValue<bool>("view.enableH264YUV444", false);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.enableH264YUV444", value);
                });
            }
        }
        public bool BlastAllowHEVC
        {
            get => globalPrefs.GetValue<bool>("view.enableHEVC", true);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.enableHEVC", value);
                });
            }
        }
        public bool BlastAllowHEVCYUV444
        {
            get => globalPrefs.GetValue<bool>("view.enableHEVCYUV444", false);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.enableHEVCYUV444", value);
                });
            }
        }
        public bool BlastAllowHDR { get; set; }
        public bool BlastAllowAV1
        {
            get => globalPrefs.GetValue<bool>("view.enableAV1", true);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.enableAV1", value);
                });
            }
        }
        public bool BlastThroughProxy
        {
            get => globalPrefs.GetValue<bool>("view.allowBlastProxy", false);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.allowBlastProxy", value);
                });
            }
        }
        public bool DisableDisplayNetworkState
        {
            get => globalPrefs.GetValue<bool>("view.disableDisplayNetworkState", false);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.disableDisplayNetworkState", value);
                });
            }
        }
        public bool DisableDisplayNetworkStateManually
        {
            get => globalPrefs.GetValue<bool>("view.disableDisplayNetworkStateManually", false);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.disableDisplayNetworkStateManually", value);
                });
            }
        }
        public uint DisplayNetworkStateInterval
        {
            // The key is read as an int with a default of 5 and cast to uint, while the setter
            // writes the uint unchanged.
            get => (uint)globalPrefs.GetValue<int>("view.displayNetworkStateInterval", 5);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.displayNetworkStateInterval", value);
                });
            }
        }
        public bool BlastViaUDP
        {
            // Only the stored value counts, because assignments are discarded.
            get => globalPrefs.GetValue<bool>("view.enableUDP", true);
            set
            {
            }
        }
        public HorizonCertificateMode CertificateVerification
        {
            // The stored value is read straight as the enum. The setter saves it as its int value.
            get => globalPrefs.GetValue("view.sslVerificationMode", HorizonCertificateMode.AllowWarnAndContinue);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.sslVerificationMode", (int)value);
                });
            }
        }
        public bool SSLProxyAllowed
        {
            get
            {
                // Shares its key with ProtocolCertCheckMode. Any stored mode number above zero
                // counts as allowed, and a missing key reads as 0, which means not allowed.
                return globalPrefs.GetValue<int>("view.protocolConnectionCertCheckMode", 0) > 0;
            }
            set { }
        }

        public HorizonProtocolCertificateMode? ProtocolCertCheckMode
        {
            // Falls back to Thumbprint_or_PKI when the key is missing.
            get => globalPrefs.GetValue("view.protocolConnectionCertCheckMode", HorizonProtocolCertificateMode.Thumbprint_or_PKI);
            set
            {
                // Assigning null leaves the stored mode unchanged.
                if (value != null) {
                    globalPrefs.SaveAsync(() => {
                        globalPrefs.SetValue("view.protocolConnectionCertCheckMode", (int)value);
                    });
                }
            }
        }

        public bool GeoSharingPrompt { get; set; }
        public bool GeoSharingAllowed { get; set; }
        public bool AzureActiveDirectoryLogin { get; set; }

        /// <summary>
        /// Enumerates whatever the server store currently holds.
        /// </summary>
        public IEnumerable<IServerPreference> Servers { get => brokersPrefs.Servers; }
        public bool LoginAsCurrentUser
        {
            // Always false, and assignments are discarded.
            get => false;
            set { }
        }
        public bool LoginAsCurrentUserInitialized { get => false; }
        public bool AnonymousLoginEnabled
        {
            get => globalPrefs.GetValue<bool>("view.UnauthenticatedAccessEnabled", false);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.UnauthenticatedAccessEnabled", value);
                });
            }
        }
        public string UnauthenticatedAccessAccount
        {
            get => globalPrefs.GetValue<string>("view.UnauthenticatedAccessAccount");
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.UnauthenticatedAccessAccount", value);
                });
            }
        }

        public bool SharingHomeDirectory { get; set; }
        public bool SkipCrlRevocation { get => globalPrefs.GetValue<bool>("view.skipCRLRevocationCheck", false); }
        public bool SharingAccessRemovable
        {
            get => globalPrefs.GetValue<bool>("view.shareRemovableStorage", false);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.shareRemovableStorage", value);
                });
            }
        }
        public bool HideClientAfterLaunchSession
        {
            get => globalPrefs.GetValue<bool>("view.hideClientAfterLaunchSession", false);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.hideClientAfterLaunchSession", value);
                });
            }
        }
        public bool HideEntitlementFolderGuidePage
        {
            get => globalPrefs.GetValue<bool>("view.hideEntitlementFolderGuidePage", false);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.hideEntitlementFolderGuidePage", value);
                });
            }
        }

        public IEnumerable<string> SharingDirectories
        {
            // Reads the folders as a multi-valued key.
            get => globalPrefs.GetValues("view.sharingFolders");
            set {
                // The dirty flag is raised before the save is queued, and nothing in this class
                // clears it.
                IsSharingDirectoriesDirty = true;
                // Copies the incoming sequence now, so the deferred save writes the folders as
                // they were at assignment, even if the caller's enumerable is lazy or changes
                // later.
                List<string> folders = new List<string>();
                foreach (var folder in value) {
                    folders.Add(folder);
                }
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValues("view.sharingFolders", folders);
                });
            }
        }
        public bool IsSharingDirectoriesDirty { get; set; }

        public bool WebrtcSharingAllowed
        {
            get => globalPrefs.GetValue<bool>("view.enableScreenShare", false);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.enableScreenShare", value);
                });
            }
        }
        public bool IsWebRTCRedirectionEnabled
        {
            get => true;
            set { }
        }
        public Uri AutoConnectServer
        {
            // Only a host name is stored, and an https URI is rebuilt from it on each read.
            get => globalPrefs.GetString("view.autoConnectBroker").BuildHttpsUri();
            set{
                globalPrefs.SaveAsync(() => {
                    // Saves only the host, so any scheme, port or path of the assigned URI is
                    // dropped. Assigning null stores an empty string.
                    globalPrefs.SetString("view.autoConnectBroker", value == null ? string.Empty : (string)value.Host);
                });
            }
        }
        public bool ScreenCapturePromptSuppressed { get; set; }
        public bool ShowBluetoothIcon { get; set; }
        public bool NeverRememberUsernameDomain
        {
            get => globalPrefs.GetValue<bool>("view.neverRememberUsernameDomain", true);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.neverRememberUsernameDomain", value);
                });
            }
        }
        public bool AutoConnectWhenOnlyOneEntitlement
        {
            get => globalPrefs.GetValue<bool>("view.singleAutoConnect", false);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.singleAutoConnect", value);
                });
            }
        }
        public bool IsLocalIMEEnabled
        {
            get => globalPrefs.GetValue<bool>("view.enableImePassthrough", false);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.enableImePassthrough", value);
                });
            }
        }
        /// <summary>
        /// Declared nullable, but it always holds a value, false when the key is missing. Callers
        /// use GetValueOrDefault on it.
        /// </summary>
        public bool? EnableFIPSMode => globalPrefs.GetValue<bool>("view.fipsMode", false);
        public bool DisableClientPrinterRedir
        {
            // Inverts the stored flag. A missing key reads as enabled, so redirection is not
            // disabled.
            get => !(globalPrefs.GetValue<bool>("view.VIPEnabled", true));
        }

        /// <summary>
        /// The getter and setter convert between a version range and two stored keys: a
        /// colon-separated protocol string and a TLS 1.3 disable flag.
        /// </summary>
        public HorizonTlsVerRange? TlsVerRange {
            get {
                /* Read minimum and maximum TLS version for run time */
                HorizonTlsVerRange verRange = TlsDefaultSettings.GetTlsVersionRange(EnableFIPSMode.GetValueOrDefault());
                // Both flags come from the stored protocol string and are read once, then reused
                // for both bounds.
                bool isTlsv11Enabled = this.isTlsv11Enabled();
                bool isTlsv12Enabled = this.isTlsv12Enabled();
                // Starts from the FIPS-dependent default range, then narrows the minimum and the
                // maximum using the enabled versions and the TLS 1.3 flag.
                verRange.SetMinVersion(EnableFIPSMode.GetValueOrDefault(), isTlsv11Enabled, isTlsv12Enabled, DisableTLSv13);
                verRange.SetMaxVersion(EnableFIPSMode.GetValueOrDefault(), isTlsv11Enabled, isTlsv12Enabled, DisableTLSv13);
                return verRange;
            }
            set {
                /* Write minimum and maximum TLS version */
                string protocols = string.Empty;
                bool disableTLSv13 = false;
                if (value != null) {
                    // A minimum of TLS 1.3 clears the protocol string and keeps TLS 1.3 enabled.
                    if (value.Value.MinVer == HorizonTlsVersion.TlsV13) {
                        disableTLSv13 = false;
                        protocols = string.Empty;
                    } else if (value.Value.MinVer == value.Value.MaxVer) {
                        /* Change to exact in case min and max version is the same */
                        protocols = value.Value.MinVer.GetString();
                        // For example, min and max both TlsV12 store that version's string alone,
                        // with TLS 1.3 disabled.
                        disableTLSv13 = true;
                    } else if (value.Value.MinVer != value.Value.MaxVer) {
                        /* Change to range version */
                        if (EnableFIPSMode.GetValueOrDefault()) {
                            // In FIPS mode, any range stores only TLSv1.2.
                            protocols = "TLSv1.2";
                        } else {
                            /* non-FIPS */
                            if (value.Value.MinVer == HorizonTlsVersion.TlsV12) {
                                protocols = "TLSv1.2";
                            } else {
                                // For example, non-FIPS min TlsV11 to max TlsV13 stores
                                // "TLSv1.1:TLSv1.2" and leaves TLS 1.3 enabled, because the max is
                                // 1.3.
                                protocols = "TLSv1.1:TLSv1.2";
                            }
                        }
                        // TLS 1.3 stays enabled only when the range reaches it.
                        disableTLSv13 = (value.Value.MaxVer != HorizonTlsVersion.TlsV13);
                    }
                    // Each of the two assignments queues its own SaveAsync write.
                    SslProtocolString = protocols;
                    DisableTLSv13 = disableTLSv13;
                } else {
                    // A null range resets to TLSv1.2, with TLS 1.3 disabled only in FIPS mode.
                    SslProtocolString = "TLSv1.2";
                    DisableTLSv13 = EnableFIPSMode.GetValueOrDefault() ? true : false;
                }
            }
        }

        /// <summary>
        /// Uses a case-insensitive substring test on the stored protocol string, so
        /// "tlsv1.1:tlsv1.2" counts. An empty string means TLS 1.1 is off.
        /// </summary>
        private bool isTlsv11Enabled() {
            string protocolString = SslProtocolString.ToLower();
            if (string.IsNullOrEmpty(protocolString)) {
                return false;
            }

            string tlsv11 = "TLSv1.1".ToLower();
            return protocolString.Contains(tlsv11);
        }

        /// <summary>
        /// Unlike the TLS 1.1 check, an empty protocol string counts as TLS 1.2 enabled. The empty
        /// string is what the setter stores for a TLS 1.3 minimum and is also the default.
        /// </summary>
        private bool isTlsv12Enabled() {
            string protocolString = SslProtocolString.ToLower();
            if (string.IsNullOrEmpty(protocolString)) {
                return true;
            }

            string tlsv12 = "TLSv1.2".ToLower();
            return protocolString.Contains(tlsv12);
        }

        private bool DisableTLSv13 {
            get {
                /* Get value from settings */
                return globalPrefs.GetValue<bool>("view.disableTLSv13", EnableFIPSMode.GetValueOrDefault() || (isTlsv11Enabled() && !isTlsv12Enabled()));
            }
            set {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.disableTLSv13", value);
                });
            }
        }

        private string SslProtocolString {
            get {
                // Defaults to empty, which the two version checks read as TLS 1.2 only.
                return globalPrefs.GetValue<string>("view.sslProtocolString", string.Empty);
            }
            set {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.sslProtocolString", value);
                });
            }
        }

        public string CipherString {
            get {
                // When no cipher string is stored, the default depends on the FIPS flag, so
                // switching FIPS changes the result.
                return globalPrefs.GetString("view.sslCipherString", TlsDefaultSettings.GetCipherString(EnableFIPSMode.GetValueOrDefault()));
            }
            set {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetString("view.sslCipherString", value);
                });
            }
        }
        
        public string CipherSuites {
            get {
                // Same fallback as CipherString, using the FIPS-dependent default suite list.
                return globalPrefs.GetString("view.sslCipherSuites", TlsDefaultSettings.GetCipherSuites(EnableFIPSMode.GetValueOrDefault()));
            }
            set {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetString("view.sslCipherSuites", value);
                });
            }
        }
        
        public bool EnableMMR
        {
            get => globalPrefs.GetValue<bool>("view.enableMMR", false);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.enableMMR", value);
                });
            }
        }
        
        public bool DisableClientDriveRedirection
        {
            get => globalPrefs.GetValue<bool>("view.disableClientDriveRedirection", false);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.disableClientDriveRedirection", value);
                });
            }
        }
        
        public bool EnableFileAssociation
        {
            get => globalPrefs.GetValue<bool>("view.enableFileAssociation", true);
            set
            {
                globalPrefs.SaveAsync(() => {
                    globalPrefs.SetValue("view.enableFileAssociation", value);
                });
            }
        }
        public bool PromptedUserToInstallUSBServices { get; set; }
        public string BuildNumber { get; set; }
        public string BuildVersion { get; set; }
        public string PreviousBuildNumber { get; set; }
        public bool AutoDownloadForUpdates { get; set; }
        public bool TrueSSOUnlockEnabled { get => globalPrefs.GetValue<bool>("view.enableTrueSSOUnlock", true); }

        /// <summary>
        /// Returns the stored count, or 0 when the key is missing.
        /// </summary>
        public int LogMaxDebugLogs { get => globalPrefs.GetValue<int>("view.MaxDebugLogs", 0); }

        public int LogMaxDaysKept { get => globalPrefs.GetValue<int>("view.MaxDaysKept", 0); }

        public bool AllowBlastDynamicPath {
            // The stored value, true when missing, is the only source, because assignments are
            // discarded.
            get => globalPrefs.GetValue<bool>("view.allowBlastDynamicPath", true);
            set { }
        }

        public bool AllowExternalDeployment { 
            get => globalPrefs.GetValue<bool>("view.enableExternalDeployment", true);
            set { }
        }

        public bool EnableEarlyRemoteWindow
        {
            get => globalPrefs.GetValue<bool>("view.enableEarlyRemoteWindow", false);
            set { }
        }

        public bool OOBEAvailable {
            get {
                // Holds the OOBE version the user dismissed, and a missing key reads as 0.
                var oobeVersion = globalPrefs.GetValue<int>("view.OOBEVersion", 0);
                // With OOBEVersion at 1, a stored 0 means the OOBE is available and a stored 1
                // means it is not.
                return oobeVersion < OOBEVersion;
            }
            set {
                globalPrefs.SaveAsync(() => {
                    // Assigning true stores 0 so the OOBE shows again, and assigning false stores
                    // the current OOBEVersion to mark it dismissed.
                    globalPrefs.SetValue("view.OOBEVersion", (value ? 0 : OOBEVersion));
                });
            }
        }

        #endregion

        /// <summary>
        /// Removes the server, then its host from the recent and trusted lists, which are keyed by
        /// host rather than by full URI.
        /// </summary>
        public void RemoveServer(Uri uri)
        {
            brokersPrefs.RemoveServer(uri);
            recentBrokerList.Remove(uri.Host);
            trustedBrokerList.Remove(uri.Host);
        }

        public IServerPreference FindServer(Uri uri) => brokersPrefs.FindServer(uri);
        public IServerPreference FindServer(Func<IServerPreference, bool> predicate) => brokersPrefs.FindServer(predicate);
        public IServerPreference LoadServer(Uri uri) => brokersPrefs.LoadServer(uri);
        /// <summary>
        /// Saves the server, then records its host in both host lists, which SaveServer keeps in
        /// sync.
        /// </summary>
        public void SaveServer(IServerPreference serverPreference)
        {
            brokersPrefs.SaveServer(serverPreference);

            // add the broker to recent broker history
            recentBrokerList.InsertBrokerHistoryAtFirst(serverPreference.Uri.Host);

            // add the trusted broker list if the certificate is valid
            if (!serverPreference.IsValidCertificate)
            {
                trustedBrokerList.Remove(serverPreference.Uri.Host);
            }
            else
            {
                trustedBrokerList.Add(serverPreference.Uri.Host);
            }
        }

        /// <summary>
        /// Reloads four of the stores from their files. The key-combo filter store is not touched
        /// here.
        /// </summary>
        public void Load()
        {
            globalPrefs.Load();
            brokersPrefs.Load();
            recentBrokerList.Load();
            trustedBrokerList.Load();
        }

        /// <summary>
        /// Writes the same four stores that Load reads.
        /// </summary>
        public void Save()
        {
            globalPrefs.Save();
            brokersPrefs.Save();
            recentBrokerList.Save();
            trustedBrokerList.Save();
        }

        public IPreference Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the same store objects and a write
            // through either instance shows in both.
            return (IPreference)MemberwiseClone();
        }
    }
}
