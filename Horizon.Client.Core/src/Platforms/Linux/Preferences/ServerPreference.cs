/*
 * Wraps one RecentServer XML element so that most server settings read and write its attributes
 * directly, with no separate copy to keep in sync. Desktop and farm entries are child elements
 * exposed through fresh DesktopPreference and FarmPreference wrappers, and shadow-session options
 * live on a ShadowSettings child. Several auto-properties are held only on the object and never
 * reach the element. Building from an existing element derives Uri from the stored host and port,
 * and the Uri setter then writes them back.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml.Linq;

namespace Horizon.Client.Platforms.Linux.Preferences
{
    public class ServerPreference : IServerPreference
    {
        public string Description { get; set; }
        public XElement Preference { get; private set; }
        private XElement ShadowSession => Preference.RequireElement("ShadowSettings");

        public ServerPreference(XElement preference)
        {
            // Create a new blank element if one wasn't provided.
            Preference = preference ?? new XElement("RecentServer");
            // Only an existing element gets a Uri from its attributes: Host falls back to an empty
            // string and Port to 443 when they are absent. If building the Uri throws, the
            // exception leaves the constructor, and ServersPreference.EnsureServerExists catches
            // it.
            if(preference != null)
                this.Uri = new UriBuilder(Uri.UriSchemeHttps, Host, Port).Uri;
        }

        /// <summary>
        /// The cast picks the XElement overload, since a bare null would match both constructors;
        /// the blank element then receives serverName and serverPort from the Uri setter.
        /// </summary>
        public ServerPreference(Uri uri) : this((XElement)null) { this.Uri = uri; }

        /* 
         * Properties for which we need to manage our own storage of backing data.
         */
        private Uri uri;
        public Uri Uri 
        { 
            get => uri;
            set
            {
                uri = value;
                Preference.SetAttributeValue("serverName", uri.Host);
                Preference.SetAttributeValue("serverPort", uri.IsDefaultPort ? (int?)null : uri.Port);
            }
        }
        public string Host => Preference.GetAttributeValue("serverName", "");
        /// <summary>
        /// Defaults to 443 when serverPort is missing, matching the HTTPS default port that the Uri
        /// setter leaves out.
        /// </summary>
        public int Port => Preference.GetAttributeValue("serverPort", 443);

        /* 
         * Properties which are mapped directly to attributes on the backing XML element.
         */
#nullable enable
        public string? LastUsername
        {
            get => Preference.GetAttributeValue<string>("mruUsername");
            set => Preference.SetAttributeValue("mruUsername", value);
        }
        public string? LastDomain
        {
            get => Preference.GetAttributeValue<string>("mruDomain");
            set => Preference.SetAttributeValue("mruDomain", value);
        }
        public string? LastRSAUser
        {
            get => Preference.GetAttributeValue<string>("mruRSAUsername");
            set => Preference.SetAttributeValue("mruRSAUsername", value);
        }

        public string? LastAnonymousUser
        {
            get => Preference.GetAttributeValue<string>("lastAnonymousUserAccount");
            set => Preference.SetAttributeValue("lastAnonymousUserAccount", value);
        }

        /// <summary>
        /// This and the other auto-properties in the class live only on this object; a new wrapper
        /// over the same element starts with their defaults.
        /// </summary>
        public bool LastAzureActiveDirectoryLogin { get; set; }
#nullable disable
        /// <summary>
        /// Shares the lastLogInAsCurrentUser attribute with IsLoginAsCurrentUser, so a write
        /// through either is seen by both.
        /// </summary>
        public bool LastLoginAsCurrentUser
        {
            get => Preference.GetAttributeValue("lastLogInAsCurrentUser", false);
            set => Preference.SetAttributeValue("lastLogInAsCurrentUser", value);
        }

        /// <summary>
        /// No token is kept: reads yield null, and any write, whatever its value, removes the
        /// lastRefreshToken attribute, because setting null on an XElement attribute deletes it.
        /// </summary>
        public SecureString LastRefreshToken
        {
            get => null;
            set => Preference.SetAttributeValue("lastRefreshToken", null);
        }

        public bool AutoSignOutWhenDisconnecting
        {
            get => Preference.GetAttributeValue("autoSignOutWhenDisconnecting", false);
            set => Preference.SetAttributeValue("autoSignOutWhenDisconnecting", value);
        }

        /// <summary>
        /// The interface member forwards to the public property, so writes through
        /// IServerPreference follow the same PCoIP rule.
        /// </summary>
        HorizonProtocol? IServerPreference.AppPreferredProtocol { get => AppPreferredProtocol; set => AppPreferredProtocol = value; }
        public HorizonProtocol? AppPreferredProtocol
        {
            // A missing attribute passes null to Enum.TryParse, which fails, so the result is null
            // rather than a default protocol.
            get => Enum.TryParse(typeof(HorizonProtocol), Preference.GetAttributeValue<string>("appPreferredProtocol"), out object v)
                ? (HorizonProtocol?)v
                : null;
            set
            {
                // PCoIP is not supported for apps, so setting it leaves whatever was stored before.
                // Setting null removes the attribute.
                if (value == HorizonProtocol.PCoIP) return;
                else Preference.SetAttributeValue("appPreferredProtocol", value);
            }
        }

        /// <summary>
        /// Stored inverted: setting true writes suppressAnonymousAuth as false, and a missing
        /// attribute reads as prompting.
        /// </summary>
        public bool AnonymousPrompt
        {
            get => !Preference.GetAttributeValue<bool>("suppressAnonymousAuth", false);
            set => Preference.SetAttributeValue("suppressAnonymousAuth", !value);
        }

        public DateTime PluginUpdateDelayToTime { get; set; }

        public bool InstallShortcutPrompt
        {
            get => Preference.GetAttributeValue<bool>("needShowSyncShortcutsWarning", true);
            set => Preference.SetAttributeValue("needShowSyncShortcutsWarning", value);
        }

        public bool InstallShortcutEnabled
        {
            get => Preference.GetAttributeValue<bool>("isSyncShortcutsEnabled", false);
            set => Preference.SetAttributeValue("isSyncShortcutsEnabled", value);
        }

        public bool IsValidCertificate
        {
            get => Preference.GetAttributeValue("hasValidCert", false);
            set => Preference.SetAttributeValue("hasValidCert", value);
        }

        public bool IsLoginAsCurrentUser
        {
            get => Preference.GetAttributeValue("lastLogInAsCurrentUser", false);
            set => Preference.SetAttributeValue("lastLogInAsCurrentUser", value);
        }

        public bool IsLocalIMEEnabled
        {
            get => Preference.GetAttributeValue("localIMEEnable", false);
            set => Preference.SetAttributeValue("localIMEEnable", value);
        }

        public bool IsFileRedirEnabled
        {
            get => Preference.GetAttributeValue("fileRedirectionIsEnabled", true);
            set => Preference.SetAttributeValue("fileRedirectionIsEnabled", value);
        }

        public bool IsAppScalingEnabled
        {
            // Treated as preferences because it's per-farm and we don't have information on what apps
            // belong to what.
            get;
            set;
        }

        public string WorkspaceOneHost
        {
            get => Preference.GetAttributeValue<string>("workspaceOneHostname");
            set => Preference.SetAttributeValue("workspaceOneHostname", value);
        }

        // Also stored in WebclientPreference but we need to know it ahead of time
        public string Guid
        {
            get => Preference.GetAttributeValue<string>("serverGuid");
            set => Preference.SetAttributeValue("serverGuid", value);
        }

        public string CacheDir
        {
            get => Preference.GetAttributeValue<string>("serverCacheDir");
            set => Preference.SetAttributeValue("serverCacheDir", value);
        }

        public bool ShadowSessionFitToViewer
        {
            // The ShadowSettings child is fetched through RequireElement on each access;
            // FitToViewer reads as true when the attribute is absent.
            get => ShadowSession.GetAttributeValue("FitToViewer", true);
            set => ShadowSession.SetAttributeValue("FitToViewer", value);
        }

        public bool SavePassword { get; set; }

        /// <summary>
        /// Indicates whether the VDI's folder sharing can be exposed to 3rd party apps (i.e. applications which are not launched from the VM VDI)
        ///   or only within the VDI applications.
        /// Used with the "TP" feature, but we don't implement it on Linux.
        /// </summary>
        public bool AllowExternalPublish
        {
            get => Preference.GetAttributeValue<bool>("AllowExternalPublish", false);
            set => Preference.SetAttributeValue("AllowExternalPublish", value);
        }

        public bool AllowExternalPublishWithSubfolders { get; set; }

        /// <summary>
        /// Used in the MacOS AppDelegate for retina display scaling, always false on linux AFAIK
        /// </summary>
        public bool ApplicationUseFullResolution { get; set; }

        public bool IsOAuthPrivateMode { get; set; }

        /// <summary>
        /// Each enumeration creates new wrappers over the RecentDesktop children, so changes made
        /// through them edit this element's tree directly.
        /// </summary>
        public IEnumerable<ISessionPreference> Desktops
            => Preference.Elements("RecentDesktop").Select(d => new DesktopPreference(d));
        /// <summary>
        /// Finds the RecentDesktop child whose desktopID equals id through RequireElement; GetFarm
        /// does the same with RecentFarm and farmId.
        /// </summary>
        public ISessionPreference GetDesktop(string id) 
            => new DesktopPreference(Preference.RequireElement("RecentDesktop", "desktopID", id));
        public IEnumerable<ISessionPreference> Farms
            => Preference.Elements("RecentFarm").Select(f => new FarmPreference(f));
        public ISessionPreference GetFarm(string id)
            => new FarmPreference(Preference.RequireElement("RecentFarm", "farmId", id));

        // The beta client doesn't support secondary Uris.
        public bool IsSecondaryUri(Uri uri) => false;
        public void SetSecondaryUri(Uri uri) { }

        public HorizonShortcuts Shortcuts { get; set; }

        public HorizonAppExtensions FileRedirection { get; set; }

        /// <summary>
        /// Hidden servers stay in the XML but are left out of ServersPreference.Servers.
        /// </summary>
        public bool Hidden 
        { 
            get => Preference.GetAttributeValue("serverHidden", false);
            set => Preference.SetAttributeValue("serverHidden", value);
        }
    }
}
