/*
 * Holds one server's preferences on top of an IUserDefaults store. Most persisted settings live
 * inside a dictionary named by the server's Guid. The Guid is itself looked up from a top-level
 * entry keyed by the server's /broker/xml URL. As a result, every Guid-scoped property reads as
 * null or its default, and drops writes, until that mapping exists. Setting Guid records the
 * mapping and moves data stored under any previous guid. Certificate trust uses a shared top-level
 * trustedServers list, and secondary server authorities are kept in a list nested under the
 * primary server's authority. The remaining auto-properties live only in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

using Foundation;
using Horizon.Client.Platforms.Macos.Contracts;
using Horizon.Client.Platforms.Macos.Extensions;
using Horizon.Client.SDK;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;

namespace Horizon.Client.Platforms.Macos.Preferences
{
    public class ServerPreference : IServerPreference
    {
        /// <summary>
        /// Name of the nested list entry that holds secondary server authorities under the primary
        /// server's top-level dictionary.
        /// </summary>
        internal const string SecondaryServersKey = "secondaryServers";

        private Uri uri;
        private string guid;
        private IUserDefaults userDefaults;
        /// <summary>
        /// Cache for the IsValidCertificate getter; it is filled on the first read.
        /// </summary>
        private bool? isValidCertificate = null;
        /// <summary>
        /// Kept only in memory; the setter ignores one value.
        /// </summary>
        private HorizonProtocol? appPreferredProtocol = null;

        private IUserDefaults UserDefaults => userDefaults;

        public ServerPreference(Uri uri, IUserDefaults userDefaults)
        {
            this.uri = uri;
            this.userDefaults = userDefaults;
        }

        public Uri Uri { get => uri; set => uri = value; }

        public string Description { get; set; }

        /// <summary>
        /// Stored under the username key inside this server's Guid dictionary. While Guid is null
        /// or empty, reads return null and writes do nothing, because every path element must be
        /// non-empty.
        /// </summary>
        public string LastUsername { get => UserDefaults.GetString("username", Guid); set => UserDefaults.SetString(value, "username", Guid); }

        public string LastDomain { get => UserDefaults.GetString("domain", Guid); set => UserDefaults.SetString(value, "domain", Guid); }

        public string LastRSAUser { get => UserDefaults.GetString("passcode_username", Guid); set => UserDefaults.SetString(value, "passcode_username", Guid); }

        /// <summary>
        /// This and the following auto-properties are held only in this object and are never
        /// written to the store.
        /// </summary>
        public string LastAnonymousUser { get; set; }

        public bool LastAzureActiveDirectoryLogin { get; set; }

        public bool LastLoginAsCurrentUser { get; set; }

        public SecureString LastRefreshToken { get; set; }

        public bool AutoSignOutWhenDisconnecting { get; set; }

        public HorizonProtocol? AppPreferredProtocol
        {
            get => appPreferredProtocol;
            set {
                if (value == HorizonProtocol.PCoIP)
                {
                    // The HorizonProtocol.PCoIP/Blast are a 2-bit mask now for ClientCore Library support
                    // However, Mac still supports only Blast protocol
                    // For forward compatibility check return and not change the preferred value on an PCoIP launch item
                    return;
                }

                appPreferredProtocol = value;
            }
        }

        /// <summary>
        /// Always reports true, and any assigned value is discarded.
        /// </summary>
        public bool AnonymousPrompt { get => true; set { } }

        /// <summary>
        /// Exposed as the time the next reminder is due: the stored Unix-seconds time of the last
        /// reminder plus seven days.
        /// </summary>
        public DateTime PluginUpdateDelayToTime
        {
            get
            {
                // A missing entry counts as 0, and 0 makes the getter return the current UTC time.
                long timestamp = (long)(UserDefaults.GetInteger("PluginsTimeOfLastReminder", Guid) ?? 0);
                if (timestamp == 0)
                {
                    return DateTime.UtcNow;
                }

                // Example: a stored 1,000,000 seconds is the epoch plus about 11.6 days, so the
                // result is that moment plus 7 more days.
                var lastRemindTime = DateTime.UnixEpoch.AddSeconds(timestamp);
                return lastRemindTime.AddDays(7);
            }

            set
            {
                if (value == DateTime.UtcNow)
                {
                    UserDefaults.SetInteger(0, "PluginsTimeOfLastReminder");
                }

                DateTime timestamp = value.AddDays(-7); //return the moment that last remind interval is met
                // The setter stores the value minus seven days as seconds since the Unix epoch,
                // under the Guid, so it is the inverse of the getter. The long cast drops
                // fractional seconds.
                TimeSpan span = timestamp - DateTime.UnixEpoch;
                UserDefaults.SetInteger((long)span.TotalSeconds, "PluginsTimeOfLastReminder", Guid);
            }
        }

        public bool InstallShortcutPrompt { get; set; }

        /// <summary>
        /// Shares the kAllowSubfolders key with AllowExternalPublishWithSubfolders, so setting
        /// either property changes what both read.
        /// </summary>
        public bool InstallShortcutEnabled
        {
            get => UserDefaults.GetBool("kAllowSubfolders", Guid) ?? false;

            set => UserDefaults.SetBool(value, "kAllowSubfolders", Guid);
        }

        /// <summary>
        /// The getter checks the shared trustedServers list by host and port once, then serves
        /// later reads from the cached field.
        /// </summary>
        public bool IsValidCertificate
        {
            get
            {
                isValidCertificate ??= IsTrustedServer();
                return isValidCertificate.Value;
            }

            set
            {
                // The trusted list is top-level rather than under the Guid, and it holds URLs
                // rewritten to the /broker/xml path, the same form GetLegacyServerUrl produces.
                var trustedServers = UserDefaults.GetListString("trustedServers");
                var uriString = new UriBuilder(Uri)
                {
                    Path = "/broker/xml"
                }.Uri.OriginalString;

                if (value)
                {
                    // An exact string already in the list is not added again, so repeated trusting
                    // leaves one entry.
                    if (!trustedServers.Contains(uriString))
                    {
                        trustedServers.Add(uriString);
                    }
                }
                else
                {
                    // List.Remove deletes only the first exact string match.
                    trustedServers.Remove(uriString);
                }

                // The whole list is written back on every set, even when nothing changed.
                UserDefaults.SetListString(trustedServers, "trustedServers");
            }
        }

        public bool IsLoginAsCurrentUser { get; set; }

        public bool IsLocalIMEEnabled { get; set; }

        public bool IsFileRedirEnabled
        {
            // This setting and IsAppScalingEnabled default to true when the key is absent, while
            // the other Guid-scoped booleans here default to false.
            get => UserDefaults.GetBool("kAllowFileAssociation", Guid) ?? true;
            set => UserDefaults.SetBool(value, "kAllowFileAssociation", Guid);
        }

        public bool IsAppScalingEnabled
        {
            get => UserDefaults.GetBool("applicationAllowDisplayScaling", Guid) ?? true;
            set => UserDefaults.SetBool(value, "applicationAllowDisplayScaling", Guid);
        }

        public bool ShadowSessionFitToViewer { get; set; } = false;

        public string WorkspaceOneHost
        {
            get => UserDefaults.GetString("ws1HostNameInCache", Guid);
            set => UserDefaults.SetString(value, "ws1HostNameInCache", Guid);
        }

        public IEnumerable<ISessionPreference> Desktops { get; }

        public IEnumerable<ISessionPreference> Farms { get; }

        /// <summary>
        /// The getter resolves the Guid from the top-level entry keyed by the legacy server URL and
        /// caches it in the field. A null lookup result is not cached, so the next read tries
        /// again. Once a value is cached, later store changes are not seen.
        /// </summary>
        public string Guid
        {
            get => guid ?? (guid = UserDefaults.GetString(Uri.GetLegacyServerUrl()));
            set {
                guid = value;
                // A null or empty value is kept in the field but is never written to the store.
                if (string.IsNullOrEmpty(guid)) return;

                UpdateBrokerPreference(Uri.GetLegacyServerUrl(), value);
            }
        }

        public string CacheDir { get; set; }

        public ISessionPreference GetDesktop(string desktopId)
        {
            // Each call builds a new preference object bound to the Guid at that moment.
            return new DesktopPreference(desktopId, this.Guid, UserDefaults);
        }

        public ISessionPreference GetFarm(string farmId)
        {
            // As with GetDesktop, a new object is built on every call.
            return new FarmPreference(farmId, this.Guid, UserDefaults);
        }

        public HorizonShortcuts Shortcuts { get; set; }

        public HorizonAppExtensions FileRedirection { get; set; }

        public bool Hidden { get; set; }

        public bool SavePassword
        {
            get => UserDefaults.GetBool("kSavePasswd", Guid) ?? false;
            set => UserDefaults.SetBool(value, "kSavePasswd", Guid);
        }

        public bool AllowExternalPublish
        {
            get => UserDefaults.GetBool("kAllowExternalPublish", Guid) ?? false;
            set => UserDefaults.SetBool(value, "kAllowExternalPublish", Guid);
        }

        public bool AllowExternalPublishWithSubfolders
        {
            get => UserDefaults.GetBool("kAllowSubfolders", Guid) ?? false;
            set => UserDefaults.SetBool(value, "kAllowSubfolders", Guid);
        }

        public bool ApplicationUseFullResolution
        {
            get => UserDefaults.GetBool("applicationUseFullResolution", Guid) ?? false;
            set => UserDefaults.SetBool(value, "applicationUseFullResolution", Guid);
        }

        public bool IsOAuthPrivateMode
        {
            get => UserDefaults.GetBool("OAuthPrivateMode", Guid) ?? false;
            set => UserDefaults.SetBool(value, "OAuthPrivateMode", Guid);
        }

        /// <summary>
        /// Each stored secondary name is turned into a Uri with BuildHttpsUri and compared to the
        /// argument with IsSameHostAndPort.
        /// </summary>
        public bool IsSecondaryUri(Uri uri)
        {
            if (uri == null)
            {
                return false;
            }

            // A value of another type stored under the secondaries key counts as having no
            // secondaries.
            if (!(UserDefaults.GetObject(PrimaryAuthorityKey, SecondaryServersKey) is NSArray))
            {
                return false;
            }

            return UserDefaults.GetListString(PrimaryAuthorityKey, SecondaryServersKey)
                .Select(name => name.BuildHttpsUri())
                .Any(secondary => secondary.IsSameHostAndPort(uri));
        }

        public void SetSecondaryUri(Uri uri)
        {
            // The primary server itself, and servers already listed as secondaries, are not added,
            // so the list gains no second entry for the same host and port.
            if (uri == null || Uri.IsSameHostAndPort(uri) || IsSecondaryUri(uri))
            {
                return;
            }

            // An existing array is extended. Any other value stored under the key is replaced by a
            // new list.
            var secondaries = UserDefaults.GetObject(PrimaryAuthorityKey, SecondaryServersKey) is NSArray ? UserDefaults.GetListString(PrimaryAuthorityKey, SecondaryServersKey) : new List<string>();
            {
                secondaries.Add(uri.Authority.ToString());
                UserDefaults.SetListString(secondaries, PrimaryAuthorityKey, SecondaryServersKey);
            }
        }

        /// <summary>
        /// Top-level store key for this server's secondary list. Because it is the authority and
        /// not the Guid, the list does not depend on the Guid mapping.
        /// </summary>
        private string PrimaryAuthorityKey => Uri.Authority.ToString();

        private bool IsTrustedServer()
        {
            // Empty entries are skipped. A non-empty entry that is not an absolute URI string
            // makes the Uri constructor throw.
            foreach (var trustServer in UserDefaults.GetListString("trustedServers")
                                                    .Where(s => !string.IsNullOrEmpty(s)))
            {
                if (new Uri(trustServer).IsSameHostAndPort(this.Uri))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies the data stored under the previously mapped guid to the new guid, then records
        /// the new URL-to-guid mapping.
        /// </summary>
        private void UpdateBrokerPreference(string serverUrl, string newGuid)
        {
            var oldGuid = UserDefaults.GetString(serverUrl);
            // When the guid is unchanged there is nothing to move or rewrite.
            if (string.Equals(newGuid, oldGuid))
            {
                return;
            }

            if (!string.IsNullOrEmpty(oldGuid))
            {
                // migrate broker preferences
                var dataOld = UserDefaults.GetObject(oldGuid);
                // The old entry is copied to the new key before it is removed, so the data is held
                // under one of the two keys at every step.
                if (dataOld != null)
                {
                    UserDefaults.SetObject(dataOld, newGuid);
                    UserDefaults.Remove(oldGuid);
                }

                // migrate legacy server preferences
                var hostNamesKeyOld = $"{oldGuid}-hostNames";
                // Example: changing from guid g1 to g2 moves the top-level g1-hostNames entry to
                // g2-hostNames.
                var hostNamesData = UserDefaults.GetObject(hostNamesKeyOld);
                if (hostNamesData != null)
                {
                    var hostNamesKeyNew = $"{newGuid}-hostNames";
                    UserDefaults.SetObject(hostNamesData, hostNamesKeyNew);
                    UserDefaults.Remove(hostNamesKeyOld);
                }
            }

            // The URL-to-guid mapping is written for a first guid too.
            UserDefaults.SetString(newGuid, serverUrl);
        }
    }
}
