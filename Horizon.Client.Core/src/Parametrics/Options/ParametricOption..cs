/*
 * Holds each option the client accepts from the command line or a launch URI as a nullable
 * property, so null means the option was not supplied. Attributes on each property drive the
 * mapping. CLI marks command-line options, URI gives the query key and an optional converter for
 * the raw text, and Option flags credentials and sensitive data. Handlers read the populated
 * instance, testing flags with != true or ?? false. The debug dump reflects over the public
 * properties and looks each one up by property name, so renaming a property changes that lookup.
 * ClearSensitiveData nulls the secret values held on the instance.
 */
using System.Collections.Generic;
using System.CommandLine;
using Horizon.Client.Contracts;
using System;
using Horizon.Client.Parametrics.Resolvers;
using Horizon.Client.Parametrics.Options;

namespace Horizon.Client.Parametrics.Options;

/// <summary>
/// Represents parametric-related options from command line arguments.
/// </summary>
public class ParametricOption
{
    /// <summary>
    /// AppManagementHandler rejects a null or empty value, or one BuildHttpsUri cannot build, when
    /// InstallShortcutsThenQuit is set.
    /// </summary>
    [CLI]
    [URI("serverURL")]
    public string? ServerURL { get; set; }

    [CLI]
    [URI("userName")]
    public string? UserName { get; set; }

    /// <summary>
    /// Nulled by ClearSensitiveData.
    /// </summary>
    [CLI]
    [Option(IsCredential = true)]
    public string? Password { get; set; }

    [CLI]
    [URI("domainName")]
    public string? DomainName { get; set; }

    [CLI]
    public string? CertSerialNumber { get; set; }

    /// <summary>
    /// A non-null PIN, even an empty one, counts as logon details for InstallShortcutsThenQuit. It
    /// is nulled by ClearSensitiveData.
    /// </summary>
    [CLI]
    [Option(IsCredential = true)]
    public string? SmartCardPIN { get; set; }

    [CLI]
    public string? UsernameHint { get; set; }

    /// <summary>
    /// AppName, DesktopName and ShadowSessionName are dumped as view.defaultLaunchItem rather than
    /// under their own keys.
    /// </summary>
    [CLI]
    [URI("appName")]
    public string? AppName { get; set; }

    [CLI]
    [URI("appProtocol")]
    public string? AppProtocol { get; set; }

    [CLI]
    [URI("protocol")]
    public string? Protocol { get; set; }

    [CLI]
    [URI("desktopName")]
    public string? DesktopName { get; set; }

    [CLI]
    public bool? DisableTLSv13 { get; set; }

    [CLI]
    public string? SslProtocolString { get; set; }

    [CLI]
    [URI("desktopProtocol")]
    public string? DesktopProtocol { get; set; }

    [CLI]
    [URI("desktopLayout")]
    public string? DesktopLayout { get; set; }

    [CLI]
    public bool? IsFullScreen { get; set; }

    [CLI]
    public bool? SkipCRLRevocationCheck { get; set; }

    [CLI]
    public bool? EnableMMR { get; set; }

    [CLI]
    public string? Monitors { get; set; }

    [CLI]
    public int? LanguageId { get; set; }

    [CLI]
    public bool? NonInteractive { get; set; }

    /// <summary>
    /// The Converter selects how the query text becomes the nullable bool.
    /// </summary>
    [CLI]
    [URI("unattended", Converter = UriQueryConverters.Boolean)]
    public bool? Unattended { get; set; }

    [CLI]
    [URI("launchMinimized", Converter = UriQueryConverters.Boolean)]
    public bool? LaunchMinimized { get; set; }

    [CLI]
    public bool? PrintEnvironmentInfo { get; set; }

    [CLI]
    public string? CipherString { get; set; }

    [CLI]
    public string? CipherSuites { get; set; }

    /// <summary>
    /// AboutHandler acts only when this is true.
    /// </summary>
    [CLI(IsHidden = true)]
    public bool? About { get; set; }

    /// <summary>
    /// When true, the dump handler prints the options and ends the process.
    /// </summary>
    [CLI(IsHidden = true)]
    public bool? DebugDumpOptions { get; set; }

    [CLI]
    public bool? Shutdown { get; set; }

    /// <summary>
    /// Triggers validation and the app-management service registration in AppManagementHandler.
    /// </summary>
    [CLI]
    public bool? InstallShortcutsThenQuit { get; set; }

    [CLI]
    public bool? LockUserName { get; set; }

    /// <summary>
    /// In the dump this appears only inverted, as view.allowDefaultBroker.
    /// </summary>
    [CLI]
    public bool? LockServer { get; set; }

    [CLI]
    public bool? ListMonitors { get; set; }

    [CLI]
    public string? File { get; set; }

    [CLI]
    public bool? AllMonitors { get; set; }

    [CLI]
    [URI("connectUSBOnStartup", Converter = UriQueryConverters.Boolean)]
    public bool? ConnectUsbOnStartup { get; set; }

    [CLI]
    [URI("connectUSBOnInsert", Converter = UriQueryConverters.Boolean)]
    public bool? ConnectUsbOnInsert { get; set; }

    [CLI]
    public bool? NoRenvivanAddins { get; set; }

    [CLI]
    public string? SupportText { get; set; }

    [CLI]
    public bool? Standalone { get; set; }

    [CLI]
    public bool? AzureActiveDirectoryLogin { get; set; }

    /// <summary>
    /// A group-policy LogInAsCurrentUser value overrides this one.
    /// </summary>
    [CLI]
    public bool? LoginAsCurrentUser { get; set; }

    [CLI]
    public bool? IsOnce { get; set; }

    [CLI]
    public string? MachineName { get; set; }

    [CLI]
    public bool? NoMenubar { get; set; }

    [CLI]
    public bool? SingleAutoConnect { get; set; }

    [CLI]
    public bool? Save { get; set; }

    [CLI]
    public bool? HideClientAfterLaunchSession { get; set; }

    [CLI]
    [URI("useExisting", Converter = UriQueryConverters.Boolean)]
    public bool? UseExisting { get; set; }

    [CLI(IsHidden = true)]
    public bool? Uninstall { get; set; }

    [CLI]
    [URI("args")]
    public string? Args { get; set; }

    [CLI]
    public string? AppSessionReconnectionBehavior { get; set; }

    [CLI]
    public string? AllSessionsDisconnectedBehavior { get; set; }

    [CLI]
    [URI("unauthenticatedAccessEnabled", Converter = UriQueryConverters.Boolean)]
    public bool? UnauthenticatedAccessEnabled { get; set; }

    [CLI]
    [URI("unauthenticatedAccessAccount")]
    public string? UnauthenticatedAccessAccount { get; set; }

    /// <summary>
    /// Any non-null artifact satisfies the logon-details check for InstallShortcutsThenQuit.
    /// </summary>
    [CLI]
    [URI("samlArt")]
    [Option(IsSensitiveData = true)]
    public string? SamlArtifact { get; set; }

    [CLI(IsHidden = true)]
    [URI("oauthCode")]
    [Option(IsSensitiveData = true)]
    public string? OAuthCode { get; set; }

    [CLI(IsHidden = true)]
    [URI("redirectUrl")]
    public string? RedirectUrl { get; set; }

    [CLI(IsHidden = true)]
    [Option(IsSensitiveData = true)]
    public string? RefreshToken { get; set; }

    /// <summary>
    /// Carries only a URI mapping, with no CLI attribute.
    /// </summary>
    [URI("action")]
    public string? Action { get; set; }

    [URI("horizonId")]
    public string? HorizonId { get; set; }

    [CLI]
    [URI("tokenUserName")]
    public string? TokenUserName { get; set; }

    [CLI]
    [Option(IsCredential = true)]
    public string? Passcode { get; set; }

    [URI("suppressClientWindow", Converter = UriQueryConverters.Boolean)]
    public bool? SuppressClientWindow { get; set; }

    /// <summary>
    /// The StringArray converter fills a list, the only collection-typed option here.
    /// </summary>
    [URI("filePath", Converter = UriQueryConverters.StringArray)]
    public List<string>? FilePaths { get; set; }

    [CLI]
    [URI("url")]
    public string? URL { get; set; }

    /// <summary>
    /// In the dump this overrides DesktopName and AppName as the launch item.
    /// </summary>
    [CLI(IsHidden = true)]
    public string? ShadowSessionName { get; set; }

    [URI("isCollabSession", Converter = UriQueryConverters.Boolean)]
    public bool? IsCollabSession { get; set; }

    [URI("mid")]
    public string? Mid { get; set; }

    [URI("spID")]
    public string? spID { get; set; }

    [URI("vIDMURL")]
    public string? vIDMURL { get; set; }

    [URI("sessionGUID")]
    public string? SessionGUID { get; set; }

    [URI("ticket")]
    public string? Ticket { get; set; }

    [URI("titanVersion")]
    public string? TitanVersion { get; set; }

    [URI("titanBroker")]
    public string? TitanBroker { get; set; }

    [URI("displayName")]
    public string? DisplayName { get; set; }

    [URI("ota")]
    [Option(IsSensitiveData = true)]
    public string? Ota { get; set; }

    [URI("launchContext")]
    [Option(IsSensitiveData = true)]
    public string? LaunchContext { get; set; }

    /// <summary>
    /// Nulls Password, SmartCardPIN and the five properties marked IsSensitiveData, and leaves all
    /// other values as they are.
    /// </summary>
    public void ClearSensitiveData()
    {
        Password = null;
        SmartCardPIN = null;
        SamlArtifact = null;
        OAuthCode = null;
        RefreshToken = null;
        Ota = null;
        LaunchContext = null;
    }
    
}
