/*
 * Exposes the client's preferences as typed properties over an XML document whose root element is
 * "Root", handled by the PreferenceXmlFile base class. Most getters find a child element through
 * RequireElement and read one attribute, returning a fixed default when the attribute is absent.
 * Most setters pass a lambda that edits the same attribute to SaveAsync. Some properties are plain
 * in-memory values that never touch the XML. The recent-server methods wrap each "RecentServer"
 * element in a ServerPreference and lock on the base class's locker while they search or edit that
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Windows.Contracts;
using Horizon.Client.Preferences;
using Horizon.Client.SDK;

namespace Horizon.Client.Platforms.Windows.Preferences;

public class Preference : PreferenceXmlFile, IPreference, IJumpListItemProvider
{
    #region Types

    /// <summary>
    /// Values stored in the "certCheckMode" attribute. CertificateVerification shifts them by one
    /// to and from HorizonCertificateMode, so these numbers must not be renumbered without changing
    /// that mapping.
    /// </summary>
    private enum CertificateMode
    {
        Valid = 0,
        Warn = 1,
        Insecure = 2
    }

    #endregion

    #region Constants

    /// <summary>
    /// OOBEAvailable compares the stored OOBE version with this value. Raising it makes
    /// OOBEAvailable true again for files that stored a lower version.
    /// </summary>
    public const int OOBEVersion = 1;

    #endregion

    #region VDM Elements

    /// <summary>
    /// These accessors are expression-bodied, so each use calls RequireElement on RootElement again
    /// instead of caching an element.
    /// </summary>
    private XElement ApplicationSettings => RootElement.RequireElement("ApplicationSettings");

    private XElement AnonymousLogin => RootElement.RequireElement("AnonymousLoginEnabled");

    private XElement AutoUpdate => RootElement.RequireElement("AutoCheckForUpdate");

    private XElement Blast => RootElement.RequireElement("BlastSettings");

    private XElement DataSharing => RootElement.RequireElement("DataSharingSettings");

    private XElement GeoSharing => RootElement.RequireElement("GeolocationSharingSettings");

    private XElement LastReconnectBehavior => RootElement.RequireElement("LastReconnectBehavior");

    private XElement LastLoginAsCurrentUser => RootElement.RequireElement("LastLoginAsCurrentUser");

    private XElement LastAzureActiveDirectoryLogin => RootElement.RequireElement("LastAzureActiveDirectoryLogin");

    private XElement Security => RootElement.RequireElement("SecurityMode");

    private XElement Sharing => RootElement.RequireElement("sharingList");

    private XElement WebrtcSharing => RootElement.RequireElement("WebrtcSettings");

    private XElement BrokerJumpListItems => RootElement.RequireElement("BrokerJumpList");

    private XElement DesktopJumpListItems => RootElement.RequireElement("DesktopJumpList");

    private XElement ApplicationJumpListItems => RootElement.RequireElement("ApplicationJumpList");

    private XElement LastHideClientAfterLaunchSession => RootElement.RequireElement("HIDECLIENTAFTERLAUNCHSESSION");

    private XElement SingleAutoConnect => RootElement.RequireElement("SingleAutoConnect");

    private XElement AutoConnectServerName => RootElement.RequireElement("AutoConnectServer");

    private XElement ScreenCaptureSettings => RootElement.RequireElement("ScreenCaptureSettings");

    private XElement Rtav => RootElement.RequireElement("RtavSettings");

    private XElement EntitlementFolder => RootElement.RequireElement("EntitlementFolder");

    private XElement Tls => RootElement.RequireElement("TlsSettings");

    private XElement OOBE => RootElement.RequireElement("OOBE");

    private XElement EarlyRemoteWindow => RootElement.RequireElement("EarlyRemoteWindow");

    #endregion

    #region Custom Values

    /// <summary>
    /// The properties in this region are in-memory only: no getter or setter here reads or writes
    /// the XML.
    /// </summary>
    public bool IsLocalIMEEnabled { get; set; } = true;

    public string UnauthenticatedAccessAccount { get; set; } = null;
    #endregion

    #region Horizon Values

    public string IpProtocolUsage { get; }

    public int LogMaxDebugLogs => 0;

    public int LogMaxDaysKept => 0;

    public ApplicationReconnectBehavior AppReconnectBehavior
    {
        // When the attribute is missing, the default is Ask.
        get => LastReconnectBehavior.GetAttributeValue("ReconnectBehavior", ApplicationReconnectBehavior.Ask);
        set => SaveAsync(() => { LastReconnectBehavior.SetAttributeValue("ReconnectBehavior", value); });
    }

    /// <summary>
    /// The getter builds a new list from the index attribute of each Monitor child, and a Monitor
    /// with no index yields 0. Editing the returned list changes nothing stored; assign a list to
    /// save it.
    /// </summary>
    public List<int> AppSelectedMonitors
    {
        get => ApplicationSettings
            .RequireElement("SelectedMonitors").Elements("Monitor")
            .Select(e => e.GetAttributeValue("index", 0))
            .ToList();
        // Replaces every Monitor child rather than merging. For example, assigning [0, 2] leaves
        // exactly two children, Monitor index="0" and Monitor index="2", in that order.
        set => SaveAsync(() =>
        {
            XElement selectedMonitors = ApplicationSettings.RequireElement("SelectedMonitors");
            selectedMonitors.Elements("Monitor")?.Remove();
            foreach (int index in value.OrEmpty())
            {
                selectedMonitors.Add(new XElement("Monitor", new XAttribute("index", index)));
            }
        });
    }

    public List<HotKey> KeyComboFilters { get; }

    public bool AutoCheckForUpdate
    {
        get => AutoUpdate.GetAttributeValue("autoCheckForUpdate", true);
        set => SaveAsync(() => { AutoUpdate.SetAttributeValue("autoCheckForUpdate", value); });
    }

    public bool AutoDownloadForUpdates
    {
        get => AutoUpdate.GetAttributeValue("autoDownloadForUpdates", true);
        set => SaveAsync(() => { AutoUpdate.SetAttributeValue("autoDownloadForUpdates", value); });
    }

    public string GlobalDefaultServer
    {
        // The getter uses Element rather than RequireElement, so a missing GlobalDefaultServer
        // element yields null. The setter uses RequireElement.
        get => RootElement.Element("GlobalDefaultServer")?.GetAttributeValue<string>("serverName", null);
        set => SaveAsync(() => RootElement.RequireElement("GlobalDefaultServer").SetAttributeValue("serverName", value));
    }

    public string HelpUri
    {
        get
        {
            // Read-only: nothing in this class writes the Help element.
            string helpUri = RootElement.Element("Help")?.GetAttributeValue<string>("helpURL", null);
            // HelpUri might be empty string
            return string.IsNullOrEmpty(helpUri) ? null : helpUri;
        }
    }

    public string AutoUpdateLastCheckTime
    {
        get => AutoUpdate.GetAttributeValue<string>("autoUpdateLastCheckTime", null);
        set => SaveAsync(() => { AutoUpdate.SetAttributeValue("autoUpdateLastCheckTime", value); });
    }

    public string AutoUpdateViewedVersion
    {
        get => AutoUpdate.GetAttributeValue<string>("autoUpdateViewedVersion", null);
        set => SaveAsync(() => { AutoUpdate.SetAttributeValue("autoUpdateViewedVersion", value); });
    }

    public string AutoUpdateNotifiedVersion
    {
        get => AutoUpdate.GetAttributeValue<string>("autoUpdateNotifiedVersion", null);
        set => SaveAsync(() => { AutoUpdate.SetAttributeValue("autoUpdateNotifiedVersion", value); });
    }

    public string InstallPath { get; }

    public bool DataSharingAllowed
    {
        // Stored as an integer, and any value above zero counts as allowed. A missing attribute
        // defaults to 1, which is true; 0 or a negative number is false. The setter writes only 1
        // or 0.
        get => DataSharing.GetAttributeValue("Allowed", 1) > 0;
        set => SaveAsync(() => { DataSharing.SetAttributeValue("Allowed", value ? 1 : 0); });
    }

    public bool DisableClientDriveRedirection { get; set; }

    // blast
    public bool BlastAllowBlastCodec
    {
        get => Blast.GetAttributeValue("allowClientBlastCodec", true);
        set => SaveAsync(() => { Blast.SetAttributeValue("allowClientBlastCodec", value); });
    }

    public bool BlastAllowH264
    {
        get => Blast.GetAttributeValue("allowClientH264", true);
        set => SaveAsync(() => { Blast.SetAttributeValue("allowClientH264", value); });
    }

    public bool BlastAllowH264YUV444
    {
        get => Blast.GetAttributeValue("allowClientH264YUV444", false);
        set => SaveAsync(() => { Blast.SetAttributeValue("allowClientH264YUV444", value); });
    }

    public bool BlastAllowHEVC
    {
        get => Blast.GetAttributeValue("allowClientHEVC", true);
        set => SaveAsync(() => { Blast.SetAttributeValue("allowClientHEVC", value); });
    }

    public bool BlastAllowHEVCYUV444
    {
        get => Blast.GetAttributeValue("allowClientHEVCYUV444", false);
        set => SaveAsync(() => { Blast.SetAttributeValue("allowClientHEVCYUV444", value); });
    }

    public bool BlastAllowHDR
    {
        get => Blast.GetAttributeValue("allowClientHDR", false);
        set => SaveAsync(() => { Blast.SetAttributeValue("allowClientHDR", value); });
    }

    public bool BlastAllowAV1
    {
        get => Blast.GetAttributeValue("allowClientAV1", true);
        set => SaveAsync(() => { Blast.SetAttributeValue("allowClientAV1", value); });
    }

    public bool BlastThroughProxy
    {
        get => Blast.GetAttributeValue("BlastConnectThroughProxy", false);
        set => SaveAsync(() => { Blast.SetAttributeValue("BlastConnectThroughProxy", value); });
    }

    public bool DisableDisplayNetworkState
    {
        get => Blast.GetAttributeValue("DisableDisplayNetworkState", false);
        set => SaveAsync(() => { Blast.SetAttributeValue("DisableDisplayNetworkState", value); });
    }

    public bool DisableDisplayNetworkStateManually
    {
        get => Blast.GetAttributeValue("DisableDisplayNetworkStateManually", false);
        set => SaveAsync(() => { Blast.SetAttributeValue("DisableDisplayNetworkStateManually", value); });
    }

    public uint DisplayNetworkStateInterval
    {
        // When the attribute is missing, the interval is 5.
        get => Blast.GetAttributeValue("DisplayNetworkStateInterval", 5u);
        set => SaveAsync(() => { Blast.SetAttributeValue("DisplayNetworkStateInterval", value); });
    }

    public bool BlastViaUDP
    {
        get => Blast.GetAttributeValue("enableUDP", true);
        set => SaveAsync(() => { Blast.SetAttributeValue("enableUDP", value); });
    }

    // security
    public HorizonCertificateMode CertificateVerification
    {
        // The stored mode is shifted up by one. For example, a missing attribute defaults to Warn
        // (1), so the getter returns the HorizonCertificateMode whose value is 2. Storing the mode
        // whose value is 1 writes 0 (Valid).
        get => (HorizonCertificateMode)(Security.GetAttributeValue("certCheckMode", CertificateMode.Warn) + 1);
        set => SaveAsync(() => { Security.SetAttributeValue("certCheckMode", (int)value - 1); });
    }

    public bool SSLProxyAllowed
    {
        get => Security.GetAttributeValue("secondaryConnectionAllowSSLProxy", false);
        set => SaveAsync(() => { Security.SetAttributeValue("secondaryConnectionAllowSSLProxy", value); });
    }

    public HorizonProtocolCertificateMode? ProtocolCertCheckMode
    {
        get
        {
            // Returns null only when the attribute is absent, which keeps "never set" apart from
            // any stored mode. The setter reads value.Value inside the save lambda, so it can
            // store only non-null values and cannot clear the attribute.
            if (Security.Attribute("ProtocolCertCheckMode") != null)
                return Security.GetAttributeValue<HorizonProtocolCertificateMode>("ProtocolCertCheckMode");
            return null;
        }
        set => SaveAsync(() => { Security.SetAttributeValue("ProtocolCertCheckMode", (int)value.Value); });
    }

    public bool GeoSharingPrompt
    {
        get => GeoSharing.GetAttributeValue("GeoShowPromptDlg", true);
        set => SaveAsync(() => { GeoSharing.SetAttributeValue("GeoShowPromptDlg", value); });
    }

    public bool GeoSharingAllowed
    {
        get => GeoSharing.GetAttributeValue("GeoSharingAllowed", false);
        set => SaveAsync(() => { GeoSharing.SetAttributeValue("GeoSharingAllowed", value); });
    }

    /// <summary>
    /// Evaluated again on every enumeration. An element whose ServerPreference constructor throws
    /// becomes null, and the property pattern removes both nulls and servers whose Hidden is true.
    /// </summary>
    public IEnumerable<IServerPreference> Servers => RootElement.Elements("RecentServer")
        .Select(s =>
        {
            try { return new ServerPreference(s); }
            catch { return null; }
        }).Where(s => s is { Hidden: false });

    /// <summary>
    /// Comes from group policy rather than from the XML, and may be null.
    /// </summary>
    public bool? LogInAsCurrentUserDefault => policies.LogInAsCurrentUserDefault;

    public bool LoginAsCurrentUser // Default value needs to check gp/xml
    {
        get
        {
            // Read as a string and converted with ToBoolean. When that gives null, the getter
            // falls back to the policy default, and to false if the policy is also null.
            string attribute = LastLoginAsCurrentUser.GetAttributeValue<string>("loginAsCurrentUser", null);
            bool? value = attribute.ToBoolean();
            logger.For().Info($"current loginAsCurrentUser is {value} from prefs.");

            return value ?? LogInAsCurrentUserDefault.GetValueOrDefault();
        }
        set
        {
            SaveAsync(() => LastLoginAsCurrentUser.SetAttributeValue("loginAsCurrentUser", value));
            logger.For().Info($"loginAsCurrentUser is set to {value}.");
        }
    }

    public bool LoginAsCurrentUserInitialized
    {
        get
        {
            // True only when the attribute is present, even if it holds "false". This is what
            // separates a value the user stored from one that is still following the policy
            // default.
            bool? anyAttrs = LastLoginAsCurrentUser.Attributes("loginAsCurrentUser")?.Any();
            return anyAttrs is true;
        }
    }

    public bool AnonymousLoginEnabled
    {
        get
        {
            bool value = AnonymousLogin.GetAttributeValue("anonymousLoginEnabled", false);
            logger.For().Info($"current anonymousLoginEnabled is {value}");
            return value;
        }
        set
        {
            SaveAsync(() => AnonymousLogin.SetAttributeValue("anonymousLoginEnabled", value));
            logger.For().Info($"anonymousLoginEnabled is set to {value}.");
        }
    }

    public bool AzureActiveDirectoryLogin
    {
        get
        {
            // Unlike most flags here, this one defaults to true when the attribute is missing.
            bool value = LastAzureActiveDirectoryLogin.GetAttributeValue("azureActiveDirectoryLogin", true);
            logger.For().Info($"current azureActiveDirectoryLogin is {value}");
            return value;
        }
        set
        {
            SaveAsync(() => LastAzureActiveDirectoryLogin.SetAttributeValue("azureActiveDirectoryLogin", value));
            logger.For().Info($"azureActiveDirectoryLogin is set to {value}.");
        }
    }

    public bool SendCADToVMEnabled { get; }

    public bool SharingHomeDirectory
    {
        get => Sharing.GetAttributeValue("shareHomeDirectory", false);
        set => SaveAsync(() => { Sharing.SetAttributeValue("shareHomeDirectory", value); });
    }

    public bool SharingAccessRemovable
    {
        get => Sharing.GetAttributeValue("allowAccessRemovable", false);
        set => SaveAsync(() => { Sharing.SetAttributeValue("allowAccessRemovable", value); });
    }

    public bool HideClientAfterLaunchSession
    {
        get => LastHideClientAfterLaunchSession.GetAttributeValue("hideClientAfterLaunchSession", false);
        set => SaveAsync(() => { LastHideClientAfterLaunchSession.SetAttributeValue("hideClientAfterLaunchSession", value); });
    }

    public bool HideEntitlementFolderGuidePage
    {
        get => EntitlementFolder.GetAttributeValue("hideEntitlementFolderGuidePage", false);
        set => SaveAsync(() => { EntitlementFolder.SetAttributeValue("hideEntitlementFolderGuidePage", value); });
    }

    public IEnumerable<string> SharingDirectories
    {
        // Distinct removes repeated paths. A sharingItem with no "from" attribute adds a null
        // entry.
        get => Sharing.Elements("sharingItem").Select(item => item.GetAttributeValue<string>("from", null)).Distinct();
        set
        {
            // The dirty flag is set before the save is queued, even if the new list matches the
            // old one. Nothing in this class clears it.
            IsSharingDirectoriesDirty = true;
            SaveAsync(() =>
            {
                // Replaces all sharingItem children with one per directory in value, in
                // enumeration order.
                Sharing.Elements("sharingItem").Remove();
                foreach (var dir in value)
                {
                    Sharing.Add(new XElement("sharingItem", new XAttribute("from", dir)));
                }
            });
        }
    }

    public bool IsSharingDirectoriesDirty { get; set; } = false;

    public bool WebrtcSharingAllowed // "WebrtcScreenSharePerm"
    {
        // Stored as an integer, and only exactly 1 counts as allowed. For example, a stored 2
        // reads as false. A missing attribute defaults to 0.
        get => WebrtcSharing.GetAttributeValue("WebrtcScreenSharePerm", 0) == 1;
        set => SaveAsync(() => { WebrtcSharing.SetAttributeValue("WebrtcScreenSharePerm", value ? 1 : 0); });
    }

    public bool IsWebRTCRedirectionEnabled // "enableWebRTCRedirection"
    {
        get => WebrtcSharing.GetAttributeValue("enableWebRTCRedirection", true);
        set => SaveAsync(() => { WebrtcSharing.SetAttributeValue("enableWebRTCRedirection", value); });
    }

    public IEnumerable<IJumpListItem> BrokerJumpList
    {
        // Keeps only brokers whose name, turned into an https Uri, matches a visible saved server
        // by host and port. Entries for removed or hidden servers are skipped when read but stay
        // in the XML until the list is assigned again. Each item takes the lock once through
        // FindServer.
        get => BrokerJumpListItems.Elements("BrokerJump").Select(b => new BrokerJumpListItem(b)).Where(b => FindServer(b.Name.BuildHttpsUri()) != null);
        set
        {
            SaveAsync(() =>
            {
                BrokerJumpListItems.Elements("BrokerJump")?.Remove();
                foreach (IJumpListItem b in value.OrEmpty())
                {
                    // Broker items store only name and arguments. The desktop and application
                    // lists also store JumpListIconPath.
                    BrokerJumpListItems.Add(new XElement("BrokerJump", new XAttribute("BrokerName", b.Name),
                        new XAttribute("BrokerArguments", b.Arguments)));
                }
            });
        }
    }

    public IEnumerable<IJumpListItem> DesktopJumpList
    {
        get => DesktopJumpListItems.Elements("DesktopJump").Select(d => new DesktopJumpListItem(d));
        set
        {
            SaveAsync(() =>
            {
                DesktopJumpListItems.Elements("DesktopJump")?.Remove();
                foreach (IJumpListItem d in value.OrEmpty())
                {
                    DesktopJumpListItems.Add(new XElement("DesktopJump",
                        new XAttribute("DesktopName", d.Name),
                        new XAttribute("DesktopArguments", d.Arguments),
                        new XAttribute("JumpListIconPath", d.IconPath)));
                }
            });
        }
    }

    public IEnumerable<IJumpListItem> ApplicationJumpList
    {
        get => ApplicationJumpListItems.Elements("ApplicationJump").Select(a => new ApplicationJumpListItem(a));
        set
        {
            SaveAsync(() => {
                ApplicationJumpListItems.Elements("ApplicationJump")?.Remove();
                foreach (IJumpListItem a in value.OrEmpty())
                {
                    ApplicationJumpListItems.Add(new XElement("ApplicationJump",
                        new XAttribute("ApplicationName", a.Name),
                        new XAttribute("ApplicationArguments", a.Arguments),
                        new XAttribute("JumpListIconPath", a.IconPath)));
                }
            });
        }
    }

    public Uri AutoConnectServer
    {
        // Only the authority (host and optional port) is stored, and BuildHttpsUri rebuilds a Uri
        // from it. For example, assigning a Uri with authority "host:8443" and a path stores
        // "host:8443", and the scheme and path are lost. Assigning null writes null, which removes
        // the attribute.
        get => AutoConnectServerName.GetAttributeValue<string>("AutoConnectServerName", null)
            .BuildHttpsUri();
        set
        {
            SaveAsync(() =>
            {
                AutoConnectServerName.SetAttributeValue("AutoConnectServerName", value?.Authority);
            });
        }
    }

    public bool ScreenCapturePromptSuppressed
    {
        // Stored inverted as "show prompt". A missing attribute means show, so suppressed reads as
        // false.
        get => !ScreenCaptureSettings.GetAttributeValue("showScreenCapturePromptDlg", true);
        set => SaveAsync(() => { ScreenCaptureSettings.SetAttributeValue("showScreenCapturePromptDlg", !value); });
    }

    public bool ShowBluetoothIcon
    {
        get => Rtav.GetAttributeValue("showBluetoothIcon", false);
        set => SaveAsync(() => { Rtav.SetAttributeValue("showBluetoothIcon", value); });
    }

    public bool NeverRememberUsernameDomain { get; set; }

    public bool AutoConnectWhenOnlyOneEntitlement
    {
        get => SingleAutoConnect.GetAttributeValue("singleAutoConnect", false);
        set => SaveAsync(() => { SingleAutoConnect.SetAttributeValue("singleAutoConnect", value); });
    }

    public bool? EnableFIPSMode { get; }
    
    public bool DisableClientPrinterRedir { get; }

    public HorizonTlsVerRange? TlsVerRange
    {
        get
        {
            // The default range depends on FIPS mode, and a null EnableFIPSMode counts as false.
            // The getter always builds a value, so it never returns null even though the type
            // allows it. Each bound falls back to its default separately.
            HorizonTlsVerRange defaultTlsRange = TlsDefaultSettings.GetTlsVersionRange(EnableFIPSMode ?? false);
            return new HorizonTlsVerRange(
                Tls.GetAttributeValue("minTlsVerion", defaultTlsRange.MinVer),
                Tls.GetAttributeValue("maxTlsVerion", defaultTlsRange.MaxVer)
            );
        }
        set
        {
            // Null removes both attributes, because SetAttributeValue with null deletes them.
            // Later reads then return the FIPS-based defaults. The two bounds are queued as
            // separate saves.
            if (value is null)
            {
                SaveAsync(() => { Tls.SetAttributeValue("minTlsVerion", null); });
                SaveAsync(() => { Tls.SetAttributeValue("maxTlsVerion", null); });
                return;
            }
            SaveAsync(() => { Tls.SetAttributeValue("minTlsVerion", value.Value.MinVer); });
            SaveAsync(() => { Tls.SetAttributeValue("maxTlsVerion", value.Value.MaxVer); });
        }
    }

    public string CipherString
    {
        get => Tls.GetAttributeValue<string>("cipherString", null);
        set => SaveAsync(() => { Tls.SetAttributeValue("cipherString", value); });
    }

    public string CipherSuites
    {
        get => Tls.GetAttributeValue<string>("cipherSuites", null);
        set => SaveAsync(() => { Tls.SetAttributeValue("cipherSuites", value); });
    }

    public bool PromptedUserToInstallUSBServices { get; set; } = false;

    public string BuildNumber { get; set; } = null;

    public string BuildVersion { get; set; } = null;

    public string PreviousBuildNumber { get; set; } = null;

    public bool OOBEAvailable
    {
        // A missing version reads as 0, which is below OOBEVersion (1), so OOBEAvailable is true
        // on a fresh file. Assigning false stores OOBEVersion to mark it as seen; assigning true
        // stores 0.
        get => OOBE.GetAttributeValue("version", 0) < OOBEVersion;
        set => SaveAsync(() => { OOBE.SetAttributeValue("version", !value ? OOBEVersion : 0); });
    }

    public bool EnableEarlyRemoteWindow
    {
        get
        {
            // Stored as an integer, and any nonzero value enables it. A missing attribute reads as
            // 0, which means disabled.
            return EarlyRemoteWindow.GetAttributeValue("enableEarlyRemoteWindow", 0) != 0;  
        }
        set
        {
        }
    }

    public bool EnableMMR { get; set; } = false;

    public bool TrueSSOUnlockEnabled => true;
    #endregion

    /// <summary>
    /// The base class is given the file path and the root element name "Root", which all element
    /// accessors above rely on.
    /// </summary>
    public Preference(string filePath, IGroupPolicies policies, ILoggerFactory loggerFactory) : base(filePath,
        "Root",
        loggerFactory)
    {
        this.policies = policies;

        this.logger = loggerFactory.GetLogger<Preference>();
    }

    private readonly ILogger logger;
    private readonly IGroupPolicies policies;

    #region Servers
    /// <summary>
    /// Removes only the first RecentServer whose parsed Uri is exactly equal to uri, so any later
    /// duplicates stay. Elements that fail to parse count as no match rather than stopping the
    /// search. This exact equality is stricter than FindServer's host-and-port match.
    /// </summary>
    private void RemoveServerElement(Uri uri)
    {
        lock (locker)
        {
            XElement elem = RootElement.Elements("RecentServer")
                .FirstOrDefault(elem =>
                {
                    try { return uri.Equals(new ServerPreference(elem).Uri); }
                    catch { return false; }
                });

            elem?.Remove();
        }
    }

    public void RemoveServer(Uri uri)
    {
        // Runs the removal through Save instead of SaveAsync, which is what the property setters
        // use.
        Save(() => { RemoveServerElement(uri); });
    }

    public IServerPreference FindServer(Uri uri)
    {
        lock (locker)
        {
            // Matches on host and port only, so a Uri with a different path still matches. Hidden
            // servers are never found because Servers already filters them out.
            return Servers.FirstOrDefault(s => s.Uri.IsSameHostAndPort(uri));
        }
    }

    public IServerPreference FindServer(Func<IServerPreference, bool> predicate)
    {
        lock (locker)
        {
            return Servers.FirstOrDefault(s => predicate(s));
        }
    }

    /// <summary>
    /// Uses Uri equality rather than host and port. When there is no match it returns a new
    /// ServerPreference that is not in the XML until it is passed to SaveServer.
    /// </summary>
    public IServerPreference LoadServer(Uri uri)
    {

        lock (locker)
        {
            return Servers.FirstOrDefault(s => uri == s.Uri) ??
                   new ServerPreference(uri);
        }
    }

    public void SaveServer(IServerPreference server)
    {
        // Only ServerPreference instances are stored; any other IServerPreference implementation
        // is ignored.
        if (server is ServerPreference serverPrefs)
        {
            Save(() =>
            {
                // Removing the old element before AddFirst keeps one entry per exact Uri. It also
                // moves the saved server to the front, so Servers lists the most recently saved
                // server first.
                RemoveServerElement(serverPrefs.Uri);
                RootElement.AddFirst(serverPrefs.Preference);
            });
        }
    }
    #endregion

    public IPreference Clone()
    {
        // The copy is shallow. Reference fields, including the base class's fields, the logger and
        // the policies, point to the same objects as the original. Auto-property values such as
        // IsLocalIMEEnabled are copied, so changing them on one instance does not affect the
        // other.
        return (IPreference)MemberwiseClone();
    }
}
