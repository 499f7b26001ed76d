/*
 * Wraps the XML preference elements for a recently used server, its secondary servers and its
 * shortcuts, and parses a colon-separated TLS cipher list. ServerPreference holds one element.
 * Each persisted property reads or writes an attribute on that element, or on a named child
 * element, at the moment it is called, so changes reach the XML tree at once. Only the uri field
 * and the plain auto-properties are kept on the object itself. Desktop, farm, shortcut and
 * secondary-server entries are child elements that are wrapped on demand and found by an id, path
 * or name attribute.
 */
using System;
using System.Xml.Linq;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;

namespace Horizon.Client.Platforms.Windows.Preferences;

/// <summary>
///   Contains methods for parsing and accessing preferences from the secondary launching server.
/// </summary>
class SecondaryServer {

	public const string ElementName = "SecondaryServer";

	/// <summary>
	/// Builds the Uri from the name attribute through BuildHttpsUri and Authority; IsSecondaryUri
	/// later compares these values by host and port only.
	/// </summary>
	public SecondaryServer(XElement element) {
		Uri = element.GetAttributeValue<string>("name")
			.BuildHttpsUri()
			.Authority();
	}

	public SecondaryServer(Uri uri) {
		Uri = uri;
	}

	/// <summary>
	/// A new element is built on each read, so adding it to a tree does not tie this object to that
	/// node.
	/// </summary>
	public XElement Preference => new XElement(ElementName, new XAttribute("name", Uri));

	public Uri Uri { get; private set; }
}

public class ServerPreference : IServerPreference {

	/// <summary>
	/// A null element starts a new empty RecentServer element and leaves Uri for the caller to set.
	/// Otherwise Uri is rebuilt as https from serverName and serverPort, with the port defaulting
	/// to 443.
	/// </summary>
	public ServerPreference(XElement preference) {
		Preference = preference ?? new XElement("RecentServer");

		if (preference is not null) {
			Uri = new UriBuilder(Uri.UriSchemeHttps, Host, Port).Uri;
		}
	}

	/// <summary>
	/// Uri is assigned after the chained constructor so that its setter writes serverName and
	/// serverPort into the new element.
	/// </summary>
	public ServerPreference(Uri uri)
		: this((XElement)null) {
		Uri = uri;
	}

	public string Description { get; set; }

	public XElement Preference { get; private set; }

	/// <summary>
	///   The last time users connected to a desktop for this server we assume the plugin is still valid.  This way,
	///   users won't get nagged about a server/plugin update mismatch.
	/// </summary>
	private XElement PluginUpdate {
		get => Preference.RequireElement("PluginUpdateSettings");
	}

	private XElement ShadowSession {
		get => Preference.RequireElement("ShadowSettings");
	}

	private XElement ShadowSessionUSB {
		get => Preference.RequireElement("ShadowUsbConnectBehavior");
	}

	public Uri Uri {
		get => uri;
		set {
			uri = value;
			Preference.SetAttributeValue("serverName", uri.Host);
			Preference.SetAttributeValue("serverPort", uri.IsDefaultPort ? (int?)null : uri.Port);
		}
	}

	private Uri uri;

	public string Host {
		get => Preference.GetAttributeValue<string>("serverName", "");
	}

	public int Port {
		get => Preference.GetAttributeValue("serverPort", 443);
	}

	public string LastUsername {
		get => Preference.GetAttributeValue<string>("mruUsername");
		set => Preference.SetAttributeValue("mruUsername", value);
	}

	public string LastDomain {
		get => Preference.GetAttributeValue<string>("mruDomain");
		set => Preference.SetAttributeValue("mruDomain", value);
	}

	public string LastRSAUser {
		get => Preference.GetAttributeValue<string>("mruRSAUsername");
		set => Preference.SetAttributeValue("mruRSAUsername", value);
	}

	public string LastAnonymousUser {
		get => Preference.GetAttributeValue<string>("lastAnonymousUserAccount");
		set => Preference.SetAttributeValue("lastAnonymousUserAccount", value);
	}

	public bool LastLoginAsCurrentUser {
		get => Preference.GetAttributeValue("lastLogInAsCurrentUser", false);
		set => Preference.SetAttributeValue("lastLogInAsCurrentUser", value);
	}

	public bool LastAzureActiveDirectoryLogin {
		get => Preference.GetAttributeValue("lastAzureActiveDirectoryLogin", false);
		set => Preference.SetAttributeValue("lastAzureActiveDirectoryLogin", value);
	}

	/// <summary>
	///   OAuth refresh token (2.13+)
	/// </summary>
	public System.Security.SecureString LastRefreshToken {
		get => null;
		set => Preference.SetAttributeValue("lastRefreshToken", (string)null);
	}

	public bool AutoSignOutWhenDisconnecting {
		get => Preference.GetAttributeValue("autoSignOutWhenDisconnecting", false);
		set => Preference.SetAttributeValue("autoSignOutWhenDisconnecting", value);
	}

	public HorizonProtocol? AppPreferredProtocol {
		get => Preference.GetAttributeValue<HorizonProtocol?>("appPreferredProtocol");
		set {
			if (value == HorizonProtocol.PCoIP) {
				// PCoIP is not supported for apps, so the value is not stored.
				return;
			}

			Preference.SetAttributeValue("appPreferredProtocol", value);
		}
	}

	/// <summary>
	///   Show the prompt that lets the user start an app session without credentials.
	/// </summary>
	public bool AnonymousPrompt {
		// Stored inverted as a suppress flag, so a missing attribute means the prompt is shown.
		get => !Preference.GetAttributeValue("suppressAnonymousAuth", false);
		set => Preference.SetAttributeValue("suppressAnonymousAuth", !value);
	}

	/// <summary>
	///   Time since last login to server, to decide if plugin_update_delay_days has been exceeded
	/// </summary>
	public DateTime PluginUpdateDelayToTime {
		// Stored as a UTC file time. A missing attribute defaults to the file time of the Unix
		// epoch, so the getter returns UnixEpoch. A value that cannot be converted also gives
		// UnixEpoch instead of an exception.
		get {
			try {
				return DateTime.FromFileTimeUtc(PluginUpdate.GetAttributeValue("delayToTime", DateTime.UnixEpoch.ToFileTimeUtc()));
			} catch (Exception) {
				return DateTime.UnixEpoch;
			}
		}
		set => PluginUpdate.SetAttributeValue("delayToTime", value.ToFileTimeUtc());
	}

	public bool InstallShortcutPrompt {
		get => Preference.GetAttributeValue("needShowSyncShortcutsWarning", true);
		set => Preference.SetAttributeValue("needShowSyncShortcutsWarning", value);
	}

	public bool InstallShortcutEnabled {
		get => Preference.GetAttributeValue<bool>("isSyncShortcutsEnabled");
		set => Preference.SetAttributeValue("isSyncShortcutsEnabled", value);
	}

	public bool IsValidCertificate {
		get => Preference.GetAttributeValue<bool>("hasValidCert");
		set => Preference.SetAttributeValue("hasValidCert", value);
	}

	public bool IsLoginAsCurrentUser {
		// Shares the lastLogInAsCurrentUser attribute with LastLoginAsCurrentUser, so the two
		// properties always read and write the same value.
		get => Preference.GetAttributeValue<bool>("lastLogInAsCurrentUser");
		set => Preference.SetAttributeValue("lastLogInAsCurrentUser", value);
	}

	public bool IsLocalIMEEnabled {
		get => Preference.GetAttributeValue<bool>("localIMEEnable");
		set => Preference.SetAttributeValue("localIMEEnable", value);
	}

	public bool IsFileRedirEnabled {
		// Unlike most flags here, file redirection and app scaling read as true when their
		// attribute is absent.
		get => Preference.GetAttributeValue<bool>("fileRedirectionIsEnabled", true);
		set => Preference.SetAttributeValue("fileRedirectionIsEnabled", value);
	}

	public bool IsAppScalingEnabled {
		get => Preference.GetAttributeValue<bool>("appScaledModeEnabled", true);
		set => Preference.SetAttributeValue("appScaledModeEnabled", value);
	}

	public string WorkspaceOneHost {
		get => Preference.GetAttributeValue<string>("workspaceOneHostname");
		set => Preference.SetAttributeValue("workspaceOneHostname", value);
	}


	public string Guid {
		get => Preference.GetAttributeValue<string>("serverGuid");
		set => Preference.SetAttributeValue("serverGuid", value);
	}

	public string CacheDir {
		get => Preference.GetAttributeValue<string>("serverCacheDir");
		set => Preference.SetAttributeValue("serverCacheDir", value);
	}

	public bool ShadowSessionFitToViewer {
		get => ShadowSession.GetAttributeValue<bool>("FitToViewer", true);
		set => ShadowSession.SetAttributeValue("FitToViewer", value);
	}

	/// <summary>
	/// The query is evaluated lazily, so each enumeration wraps the current RecentDesktop children
	/// and picks up elements added since the last one.
	/// </summary>
	public IEnumerable<ISessionPreference> Desktops {
		get => Preference
			.Elements("RecentDesktop")
			.Select(d => new DesktopPreference(d));
	}

	/// <summary>
	/// The entry is located through RequireElement by its desktopID attribute; GetFarm does the
	/// same with farmID.
	/// </summary>
	public ISessionPreference GetDesktop(string desktopId) {
		return new DesktopPreference(Preference.RequireElement("RecentDesktop", "desktopID", desktopId));
	}

	public IEnumerable<ISessionPreference> Farms {
		get => Preference
			.Elements("RecentFarm")
			.Select(f => new FarmPreference(f));
	}

	public ISessionPreference GetFarm(string farmId) {
		return new FarmPreference(Preference.RequireElement("RecentFarm", "farmID", farmId));
	}

	/// <summary>
	///   Return true if the URI is present in the group-level secondaryServerList attribute.
	/// </summary>
	/// <param name="uri"></param>
	/// <returns></returns>
	public bool IsSecondaryUri(Uri uri) {
		// Each stored entry is parsed back into a SecondaryServer and matched on host and port, so
		// the scheme and path of the argument do not matter.
		return SecondaryServerList
			.Elements(SecondaryServer.ElementName)
			.Select(sr => new SecondaryServer(sr))
			.Any(sr => sr.Uri.IsSameHostAndPort(uri));
	}

	/// <summary>
	///   Add the specified URI to the secondaryServerList attribute if it is not already present.
	/// </summary>
	/// <param name="uri"></param>
	public void SetSecondaryUri(Uri uri) {
		// Null and this server's own address are never recorded as secondaries, and the
		// IsSecondaryUri check keeps duplicate host and port pairs out of the list.
		if (uri == null || Uri.IsSameHostAndPort(uri)) {
			return;
		}

		if (!IsSecondaryUri(uri)) {
			SecondaryServerList.Add(new SecondaryServer(uri).Preference);
		}
	}

	XElement SecondaryServerList {
		get => Preference.RequireElement("SecondaryServerList");
	}

	private XElement shortcutsPref {
		get => Preference.RequireElement("ShortCuts");
	}

	public HorizonShortcuts Shortcuts {
		get {
			var shortcuts = new HorizonShortcuts();
			// Entries whose LaunchItemId is missing or empty are skipped.
			foreach (XElement element in shortcutsPref.Elements("ShortCut")) {
				IShortcutPreference shortcut = new ShortcutPreference(element);
				if (shortcut.LaunchItemID?.Length > 0) {
					shortcuts[shortcut.LaunchItemID] = shortcut.ShortcutPaths;
				}
			}

			return shortcuts;
		}
		set {
			// RemoveAll drops both the child elements and the attributes of ShortCuts before the
			// list is rewritten.
			shortcutsPref.RemoveAll();
			foreach (KeyValuePair<string, List<string>> kvp in value) {
				// Ids with no paths, and empty ids, are not written, which matches the getter
				// skipping entries without an id.
				if (kvp.Value.Count == 0 || kvp.Key.Length == 0) {
					continue;
				}

				// Gets the ShortCut element keyed by this LaunchItemId, then replaces its path
				// children with the given list.
				IShortcutPreference shortcut = new ShortcutPreference(shortcutsPref.RequireElement("ShortCut", "LaunchItemId", kvp.Key));
				shortcut.ShortcutPaths = kvp.Value;
			}
		}
	}

	public HorizonAppExtensions FileRedirection {
		get {
			FileRedirection ps = new FileRedirection(Preference.Element("FileRedirection"));
			return new HorizonAppExtensions();
		}
		set {
			FileRedirection ps = new FileRedirection(value);
			// Every existing FileRedirection child is removed before one is added, so the element
			// holds exactly one afterwards.
			Preference.Elements("FileRedirection")?.Remove();
			Preference.Add(ps.Preference);
		}
	}

	public bool Hidden {
		get => Preference.GetAttributeValue("serverHidden", false);
		set => Preference.SetAttributeValue("serverHidden", value);
	}

	public bool SavePassword { get; set; } // volatile

	public bool AllowExternalPublish {
		get => Preference.GetAttributeValue("AllowExternalPublish", false);
		set => Preference.SetAttributeValue("AllowExternalPublish", value);
	}

	public bool AllowExternalPublishWithSubfolders { get; set; } // volatile

	/// <summary>
	/// These plain auto-properties live only on this object and are not written to Preference, so
	/// they reset whenever a wrapper is rebuilt from the XML.
	/// </summary>
	public bool ApplicationUseFullResolution { get; set; }

	public bool IsOAuthPrivateMode { get; set; }
}

public class ShortcutPreference : IShortcutPreference {
	public XElement Preference { get; private set; }

	public string LaunchItemID {
		get => Preference?.GetAttributeValue<string>("LaunchItemId");
	}

	public List<string> ShortcutPaths {
		get {
			var arr = new List<string>();
			// One entry per ShortCutsPaths child, taken from its Path attribute in document order.
			foreach (XElement p in Preference.Elements("ShortCutsPaths")) {
				arr.Add(p.GetAttributeValue<string>("Path"));
			}

			return arr;
		}
		// RemoveNodes clears the children but keeps attributes, so LaunchItemId survives while the
		// paths are replaced.
		set {
			// remove all elements
			Preference.RemoveNodes();

			// add each ShortCutsPaths
			foreach (string path in value) {
				Preference.RequireElement("ShortCutsPaths", "Path", path);
			}
		}
	}

	public ShortcutPreference(XElement preference) {
		// A null element starts a new, detached ShortCut element.
		Preference = preference ?? new XElement("ShortCut");
	}

	public ShortcutPreference(string id)
		: this((XElement)null) {
		Preference.SetAttributeValue("LaunchItemId", id);
	}
} // ShortcutPreference

public static class SSLCipherListExtension {
	/// <summary>
	/// Splits the list on colons and matches tokens exactly, case-sensitively. SSLv2, SSLv3 and
	/// TLSv1 are dropped, TLSv1.1 and TLSv1.2 are dropped but set their flags, and other tokens are
	/// kept in order. A null or empty input returns false with a null cipherString. For example,
	/// "TLSv1.2:HIGH:SSLv3:!aNULL" sets tlsv1_2Enabled, leaves tlsv1_1Enabled false and gives
	/// "HIGH:!aNULL".
	/// </summary>
	public static bool ParseSSLCipherList(this string @this, out bool tlsv1_1Enabled, out bool tlsv1_2Enabled, out string cipherString) {
		tlsv1_1Enabled = false;
		tlsv1_2Enabled = false;

		if (string.IsNullOrEmpty(@this)) {
			cipherString = null;
			return false;
		}

		bool appendResult;
		var allowedStr = new System.Text.StringBuilder();

		foreach (string val in @this.Split(':')) {
			appendResult = true;
			if (val == "SSLv2") {
				appendResult = false;
			} else if (val == "SSLv3") {
				appendResult = false;
			} else if (val == "TLSv1") {
				appendResult = false;
			} else if (val == "TLSv1.1") {
				appendResult = false;
				tlsv1_1Enabled = true;
			} else if (val == "TLSv1.2") {
				appendResult = false;
				tlsv1_2Enabled = true;
			}

			if (appendResult) {
				allowedStr.Append(':');
				allowedStr.Append(val);
			}
		}

		// Each kept token is appended after a colon, so TrimStart removes the leading separator.
		// It also strips colons left by empty leading tokens, so ":HIGH" gives "HIGH".
		cipherString = allowedStr.ToString().TrimStart(':');

		return true;
	}
}
