/*
 * Declares the values saved for one server: last sign-in names, login mode flags, protocol,
 * shortcut, redirection and display settings, and per-desktop and per-farm ISessionPreference
 * entries. Most members have a getter and a setter; Uri, Desktops and Farms are read-only, and
 * GetDesktop and GetFarm find a single entry by id.
 */
using System;
using System.Collections.Generic;
using System.Security;

using Horizon.Client.SDK;

namespace Horizon.Client.Contracts
{
    /// <summary>
    /// ServerPreference is to save and retrieve server specific info or settings.
    /// </summary>
    public interface IServerPreference
    {
        Uri Uri { get; }

        string Description { get; set; }

        string LastUsername { get; set; }

        string LastDomain { get; set; }

        string LastRSAUser { get; set; }

        string LastAnonymousUser { get; set; }

        bool LastAzureActiveDirectoryLogin { get; set; }

        bool LastLoginAsCurrentUser { get; set; }

        /// <summary>
        /// Kept as SecureString, unlike the plain-string last user names above.
        /// </summary>
        SecureString LastRefreshToken { get; set; }

        bool AutoSignOutWhenDisconnecting { get; set; }

        HorizonProtocol? AppPreferredProtocol { get; set; }

        bool AnonymousPrompt { get; set; }

        DateTime PluginUpdateDelayToTime { get; set; }
        bool InstallShortcutPrompt { get; set; }

        bool InstallShortcutEnabled { get; set; }

        bool IsValidCertificate { get; set; }

        bool IsLoginAsCurrentUser { get; set; }

        bool IsLocalIMEEnabled { get; set; }

        bool IsFileRedirEnabled { get; set; }

        bool IsAppScalingEnabled { get; set; }

        bool ShadowSessionFitToViewer { get; set; }

        string WorkspaceOneHost { get; set; }

        IEnumerable<ISessionPreference> Desktops { get; }

        IEnumerable<ISessionPreference> Farms { get; }

        string Guid { get; set; }

        string CacheDir { get; set; }

        ISessionPreference GetDesktop(string desktopId);

        ISessionPreference GetFarm(string farmId);

        HorizonAppExtensions FileRedirection { get; set; }

        bool Hidden { get; set; }
        bool SavePassword { get; set; }

        bool AllowExternalPublish { get; set; }

        bool AllowExternalPublishWithSubfolders { get; set; }

        bool ApplicationUseFullResolution { get; set; }

        bool IsOAuthPrivateMode { get; set; }

        /// <summary>
        /// A second Uri is recorded through SetSecondaryUri and tested through IsSecondaryUri,
        /// apart from the read-only Uri.
        /// </summary>
        bool IsSecondaryUri(Uri uri);
        void SetSecondaryUri(Uri uri);
    }
}
