using System.CommandLine;
using Microsoft.Extensions.Logging;
using System.Reflection;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric;

/// <summary>
/// Options for Horizon Client application. Share for Command Line and URI Schemes.
/// </summary>
/// <remarks>
/// Need to add when new commandline option needed.
/// Its commandline prefix will add automatically by spaces and parentheses.
/// e.g. "serverURL" -> "-serverURL" if it isn't Uri Scheme
///      "serverURL" -> "-serverURL, --serverURL" if it's commandline option 
///      "serverURL" -> "serverURL" if it's Uri Scheme
///      "profiler path" -> "-profilerpath" if it isn't Uri Scheme
///      "profiler path" -> "-profilerpath, --profilerpath" if it's commandline option 
///      "smartcard (s)" -> "-smartcard, -s" if it isn't Uri Scheme
///      "smartcard (s)" -> "-smartcard, -s, --smartcard" if it's commandline option 
/// </remarks>
///  The reference client is implemented with Qt. Qt provide `Arguments Parser` which developing is based on Qt style.
/// It's arguments basing on QCommandLineOption.
public class Options
{

    /// <summary>
    /// Specifies the LCID of the language to use for the user interface.
    /// </summary>
    [CliOption("languageId", Description = "LCID of language to use (if available), e.g. 0x409 for English")]
    public int? LanguageId { get; set; }

    /// <summary>
    /// A hidden feature, to suppress warning popup window if an error occurs, using for scripted based installs of EvteTo Horizon Client.
    /// </summary>
    [CliOption("nonInteractive", Description = "Suppress error message boxes for fully scripted startup")]
    public bool? NonInteractive { get; set; }

    /// <summary>
    /// Start in unattended mode. Connects to the entitled desktop without user interaction.
    /// </summary>
    /// <remarks>
    /// are not mutually exclusive with -args and -unattended.
    /// </remarks>
    [CliOption("unattended", Description = "Start in unattended mode. Connects to the entitled desktop without user interaction")]
    [UriOption("unattended", Description = "Start in unattended mode. Connects to the entitled desktop without user interaction")]
    public bool? Unattended { get; set; }

    /// <summary>
    /// Launch client software in minimized mode.
    /// </summary>
    [CliOption("launchMinimized", Description = "Launch client software in minimized mode")]
    public bool? LaunchMinimized { get; set; }

    /// <summary>
    /// Prints information about the system environment to be used for debugging purpose.
    /// </summary>
    [CliOption("printEnvironmentInfo", Description = "Prints information about the system")]
    public bool? PrintEnvironmentInfo { get; set; }

    /// <summary>
    /// Shutdown all desktop sessions and relevant UI components.
    /// </summary>
    [CliOption("shutdown", Description = "Shutdown all desktops and relevant UI components")]
    public bool? Shutdown { get; set; }

    /// <summary>
    /// Silently connect to broker, download shortcuts then quit. Command needs to authentication (e.g. -userName, -password, -domainName) to get shortcuts and avoid user interaction.
    /// </summary>
    [CliOption("installShortcutsThenQuit", Description = "Silently connect to broker, download shortcuts, then quit. Command requires authentication credentials, for example, -loginAsCurrentUser true.")]
    public bool? InstallShortcutsThenQuit { get; set; }

    /// <summary>
    /// Specifies the URL of the Horizon 7 server to which you want to connect. (such as 127.0.0.1 or 127.0.0.1:6000)
    /// </summary>
    [CliOption("serverURL", Description = "URL for the View Connection Server")]
    [UriOption("serverURL", Description = "URL for the View Connection Server")]
    public string? ServerURL { get; set; }

    /// <summary>
    /// Specifies the Active Directory user name.
    /// </summary>
    [CliOption("userName", Description = "User name for server login")]
    [UriOption("userName", Description = "User name for server login")]
    public string? UserName { get; set; }

    /// <summary>
    /// Lock the provided user name.
    /// </summary>
    [CliOption("lockUserName", Description = "Lock the provided user name for server login")]
    public bool? LockUserName { get; set; }

    /// <summary>
    /// Specifies the password of the Active Directory user.
    /// </summary>
    [CliOption("password", Description = "Password for server login", IsCredential = true)]
    public string? Password { get; set; }

    /// <summary>
    /// Specifies the domain associated with the user account.
    /// </summary>
    [CliOption("domainName", Description = "Domain for server login")]
    [UriOption("domainName", Description = "Domain for server login")]
    public string? DomainName { get; set; }

    /// <summary>
    /// Specifies the PIN for the user's smart card certificate.
    /// </summary>
    [CliOption("smartCardPIN", Description = "PIN for smart card login", IsCredential = true)]
    public string? SmartCardPIN { get; set; }

    /// <summary>
    /// Specifies the username hint for smart card login, used when a single smart card certificate is matched to multiple accounts.
    /// </summary>
    [CliOption("usernameHint", Description = "Username hint for smart card login")]
    public string? UsernameHint { get; set; }

    /// <summary>
    /// Specifies the display name of the desktop to which you want to connect.
    /// </summary>
    [CliOption("desktopName", Description = "Desktop to autostart")]
    [UriOption("desktopName", Description = "Desktop to autostart")]
    public string? DesktopName { get; set; }

    /// <summary>
    /// Specifies the display protocol for the desktop to which you want to connect.
    /// </summary>
    [CliOption("desktopProtocol", Description = "Desktop display protocol to use (if available)")]
    [UriOption("desktopProtocol", Description = "Desktop display protocol to use (if available)")]
    public string? DesktopProtocol { get; set; }

    /// <summary>
    /// Specifies the screen resolution for the desktop.
    /// </summary>
    /// <remarks>
    /// fullscreen: Add -desktopLayout "fullscreen" to start the client in full-screen mode.
    /// Use only this option or the -desktopLayout option.
    /// 
    /// multimonitor: if connecting to an RDS desktop or published desktop that has a display protocol of PCoIP,
    /// use this option to specify that the client span multiple monitors.
    /// If specified, add indices for the monitors in the -monitors option. Use only this option or the
    /// -desktopLayout option If you call both this and fullscreen on a multimonitor configuration,
    /// the connection prefers the multimonitor spanning mode over fullscreen mode.
    /// The client applies this parameter only when connecting to an RDS desktop or published desktop
    /// that has a display protocol of PCoIP. 
    /// 
    /// Use the settings windowLarge, windowSmall, or a value in the format 800x600 to specify a particular
    /// screen size. There is a registry setting that lets you provide custom window sizes. You can use the
    /// custom cofigure setting (standardScreenResolutions) to specify the list of the available window
    /// sizes. In this list, windowLarge is used as the default value. To specify windowSmall, you must insert
    /// the corresponding window size in the custom window size list.
    ///
    /// Typically, manually adding window sizes is appropriate for Local Mode desktops only.
    /// </remarks>
    [CliOption("desktopLayout", Description = "Specify desktop screen size (e.g. fullscreen, multimonitor, windowLarge, windowSmall, or 800x600)")]
    [UriOption("desktopLayout", Description = "Specify desktop screen size (e.g. fullscreen, multimonitor, windowLarge, windowSmall, or 800x600)")]
    public string? DesktopLayout { get; set; }

    /// <summary>
    /// Specifies the indexes of monitors for multi-monitor display.
    /// </summary>
    [CliOption("monitors", Description = "Specify monitors' indexes for multimonitor desktopLayout type (e.g. \"1, 2\"). It will be skipped if desktopLayout is not specified as multimonitor")]
    public string? Monitors { get; set; }

    /// <summary>
    /// List present monitors' list, the index and rectangle pairs.
    /// </summary>
    [CliOption("listMonitors", Description = "List present monitors' list, the index and rectangle pairs")]
    public bool? ListMonitors { get; set; }

    /// <summary>
    /// Specifies the full path to a file that contains command line options.
    /// </summary>
    [CliOption("file", Description = "File with additional command line parameters")]
    public string? File { get; set; }

    /// <summary>
    /// Specifies whether to connect all USB devices on startup.
    /// </summary>
    [CliOption("connectUSBOnStartup", Description = "Connect all USB devices to a desktop or remote application when it is launched (true or false)")]
    [UriOption("connectUSBOnStartup", Description = "Connect all USB devices to a desktop or remote application when it is launched (true or false)")]
    public bool? ConnectUsbOnStartup { get; set; }

    /// <summary>
    /// Specifies whether to connect USB devices to the foreground desktop or applications.
    /// </summary>
    [CliOption("connectUSBOnInsert", Description = "Connect a USB device to the foreground desktop or remote application when the device is plugged in (true or false)")]
    [UriOption("connectUSBOnInsert", Description = "Connect a USB device to the foreground desktop or remote application when the device is plugged in (true or false)")]
    public bool? ConnectUsbOnInsert { get; set; }

    /// <summary>
    /// Prevent loading of Horizon-specific virtual channels.
    /// </summary>
    [CliOption("noHorizonAddins", Description = "Prevents loading of Horizon-specific virtual channels")]
    public bool? NoHorizonAddins { get; set; }

    /// <summary>
    /// Specifies the manner in which client will be supporting.
    /// </summary>
    [CliOption("supportText", Description = "Support information file for the client")]
    public string? SupportText { get; set; }

    /// <summary>
    /// Support for backwards compatibility. As our feature default is standalone now, so the option is not useful.
    /// </summary>
    [CliOption("standalone", Description = "Support it for backwards compatibility, and the default behavior is standalone now")]
    public bool? Standalone { get; set; }

    /// <summary>
    /// When SAML authentication is configured, specifies whether the user is logging in with Entra (formerly Azure AD) account credentials.
    /// This applies to Horizon 7 version 7.12 and later, not Horizon Cloud or Horizon Universal Console.
    /// Default is false.
    /// </summary>
    [CliOption("azureActiveDirectoryLogin", Description = "Login with Entra authentication (true or false)")]
    public bool? EntraAuthLogin { get; set; }

    /// <summary>
    /// Indicates when launch item doesn't need to specific authentication is current user or not.
    /// </summary>
    [CliOption("loginAsCurrentUser", Description = "Log in as current user (true or false)")]
    public bool? LoginAsCurrentUser { get; set; }

    /// <summary>
    /// Specifies the display name of the RDS application to which you want to connect.
    /// This option is supported only for connections to the Horizon 7 server: Horizon 7 version 7.7 and later.
    /// </summary>
    [CliOption("appName", Description = "Application to autostart")]
    [UriOption("appName", Description = "Application to autostart")]
    public string? AppName { get; set; }

    /// <summary>
    /// Specifies the machine name of a client system from which you are restarting the desktop or remote application.
    /// </summary>
    [CliOption("machineName", Description = "Machine name to be used for launching desktop or remote application")]
    public string? MachineName { get; set; }

    /// <summary>
    /// Specifies the display protocol for a remote application
    /// </summary>
    /// <remarks>
    ///You can specify one of the following options: Blast (H.264 or Blast Extreme), PCoIP, or RDP. If the display protocol is not available, a different protocol is used. PCoIP and RDP require the use of the -appName option.
    ///To use the Blast protocol, HTML Access must be installed on the client system on which you run the URI. HTML Access is available on the following platforms only.
    ///Windows 7, 32-bit and 64-bit
    ///Windows 8, 32-bit and 64-bit
    ///Windows 8.1, 32-bit and 64-bit
    ///Windows 10, 32-bit and 64-bit
    ///Windows Server 2008 R2 (with desktop experience enabled), 64-bit
    ///Windows Server 2012 R2, 64-bit
    ///Windows Server 2016 (with desktop experience enabled), 64-bit
    ///This option is supported only for connections to Horizon 7 version 7.7 and later servers.
    /// </remarks>
    [CliOption("appProtocol", Description = "Remote application display protocol to use (if available)")]
    [UriOption("appProtocol", Description = "Remote application display protocol to use (if available)")]
    public string? AppProtocol { get; set; }

    /// <summary>
    /// Specifies whether the client should automatically connect to the specified entitled application (true or false).
    /// </summary>
    [CliOption("singleAutoConnect", Description = "Automatically connect if only one launch item is entitled")]
    public bool? SingleAutoConnect { get; set; }

    /// <summary>
    /// Specifies whether to hide the client window after launching the remote app session (true or false).
    /// </summary>
    [CliOption("hideClientAfterLaunchSession", Description = "Hide the client window after launching a remote session (true or false)")]
    public bool? HideClientAfterLaunchSession { get; set; }

    /// <summary>
    /// Applicable to two-instance mode only, If the user is already connected to the server specified in the URI, the connection specified in the URI is added to that instance of the Horizon Client.
    /// </summary>
    [CliOption("useExisting", Description = "If the user is already connected to the server specified, connection is added to that instance of the Horizon Client")]
    [UriOption("useExisting", Description = "If the user is already connected to the server specified, connection is added to that instance of the Horizon Client")]
    public bool? UseExisting { get; set; }

    /// <summary>
    /// uninstall command for modern package
    /// </summary>
    [CliOption("uninstall", IsHidden = true)]
    public bool? Uninstall { get; set; }

    /// <summary>
    /// Specifies the command line arguments for a remote application.
    /// </summary>
    [CliOption("args", Description = "Command line parameters for remote application")]
    [UriOption("args", Description = "Specifies the commandline arguments that can be included while launching the app.")]
    public string? Args { get; set; }

    /// <summary>
    /// only support CLI parametric.
    /// launch URI with argument "appSessionReconnectionBehavior=X",X represents UI setting of reconnection behavior for app session
    /// 1 for always 2 for never 3 for ask
    /// </summary>
    [CliOption("appSessionReconnectionBehavior", Description = "Specifies the desired behavior for reconnecting disconnected application sessions (always, never, or ask)")]
    public string? AppSessionReconnectionBehavior { get; set; }

    /// <summary>
    /// Specifies whether the Horizon client should attempt to log in anonymously
    /// to the server using the Unauthenticated Access feature. http://your host
    /// name/?unauthenticatedAccessEnabled=(true|false)
    /// </summary>
    [CliOption("unauthenticatedAccessEnabled", Description = "Specifies whether the Horizon client should attempt to log in anonymously to the server using the Unauthenticated Access feature (true or false)")]
    [UriOption("unauthenticatedAccessEnabled", Description = "Specifies whether the Horizon client should attempt to log in anonymously to the server using the Unauthenticated Access feature (true or false)")]
    public bool? UnauthenticatedAccessEnabled { get; set; }

    /// <summary>
    /// Specifies the account that will be used by the Horizon client to log in
    /// anonymously to the server using the Unauthenticated Access feature.
    /// http://[your host name]/?unauthenticatedAccessAccount=[your
    /// account name]
    /// </summary>
    [CliOption("unauthenticatedAccessAccount", Description = "Specifies the account that will be used by the Horizon client to log in anonymously to the server using the Unauthenticated Access feature")]
    [UriOption("unauthenticatedAccessAccount", Description = "Specifies the account that will be used by the Horizon client to log in anonymously to the server using the Unauthenticated Access feature")]
    public string? UnauthenticatedAccessAccount { get; set; }

    /// <summary>
    /// Carrier artifact data about SAML authentication, using for Imprivata integration.
    /// </summary>
    [CliOption("samlArtifact", Description = "Specifies the SAML artifact for SAML authentication", IsHidden = true, IsSensitiveData = true)]
    [UriOption("samlArtifact", Description = "Specifies the SAML artifact for SAML authentication", IsSensitiveData = true)]
    public string? SamlArtifact { get; set; }

    /// <summary>
    /// OAuth authorization code for Imprivata SSO
    /// </summary>
    [CliOption("oauthCode", Description = "OAuth authorization code for Imprivata SSO", IsHidden = true, IsSensitiveData = true)]
    [UriOption("oauthCode", Description = "OAuth authorization code for Imprivata SSO", IsSensitiveData = true)]
    public string? OAuthCode { get; set; }

    /// <summary>
    /// Redirect URL for OAuth authentication
    /// </summary>
    [CliOption("redirectUrl", Description = "Redirect URL for OAuth authentication", IsHidden = true)]
    [UriOption("redirectUrl", Description = "Redirect URL for OAuth authentication")]
    public string? RedirectUrl { get; set; }

    /// <summary>
    /// Specifies the action to take on the specified desktop.
    /// </summary>
    /// <remarks>
    /// browse：Displays the applications and desktops that the current user can use.
    /// start-session: Starts a desktop session.
    /// reset: Resets the specified desktop. This action is equivalent to pressing the power button on a physical computer.
    /// restart: Restarts the specified desktop. In Windows, this action is equivalent to choosing Start > Restart.
    /// logoff：Logs the current user off the desktop operating system, if the server configuration allows it.
    /// </remarks>
    [UriOption("action", Description = "Specifies the action to take on the specified desktop. (browse, start-session, reset, restart, logoff)")]
    public string? Action { get; set; }

    /// <summary>
    /// Used to distinguish if the coming URL and current connecting session are for the same user or not.
    /// </summary>
    [UriOption("horizonId", Description = "Used to distinguish if the coming URL and current connecting session are for the same user or not.")]
    public string? HorizonId { get; set; }

    /// <summary>
    /// Specifies the RSA or RADIUS user name.
    /// </summary>
    [UriOption("tokenUserName", Description = "Specifies RSA or RADIUS user name. Use this query only if the RSA or RADIUS user name is different from the Active Directory user name.")]
    public string? TokenUserName { get; set; }

    /// <summary>
    /// Specifies whether show client main window
    /// </summary>
    [UriOption("suppressClientWindow", Description = "Specifies whether show client main window. Will show main window if set to false.")]
    public bool? SuppressClientWindow { get; set; }

    /// <summary>
    /// Specifies a path to a file or directory on the local system to upload at application launch.
    /// If the local and remote platforms differ, the path must conform to the conventions of the remote platform.
    /// This parameter is available starting with Horizon 7.13. However, any clients, agents, and servers earlier than 7.13 running instead of a 7.13 or newer client, agent, or server cause the parameter to fail silently.
    /// <br/>
    /// Multiple paths may be specified by repeating the filePaths property with a different value for each path.
    /// </summary>
    [UriOption("filePaths", Description = "Specifies the path to the file on the local system that you want to open with the remote application.")]
    public List<string>? FilePaths { get; set; }

    /// <summary>
    /// Specifies URL address for URL content redirection
    /// </summary>
    [UriOption("url", Description = "Used for URL content redirection.")]
    public string? URL { get; set; }

    /// <summary>
    /// Specifies whether it’s collaborative session or not..
    /// </summary>
    [UriOption("isCollabSession", Description = "Specifies whether it is a collaborative session.")]
    public bool? IsCollabSession { get; set; }

    /// <summary>
    /// Used to manage the map to the real broker session. It maps https://<F5_IP_Addr>/portal/info/rda/brokersession the value of mid.
    /// The value of mid is a UUID generated by F5 server for different launching(different brokers). When sending RDA API requests
    /// with the real broker session URL, client replaces the mapping mid in the query with the real broker session id.
    /// </summary>
    [UriOption("mid", Description = "Specifies a UUID generated by F5 server for different launching(different brokers) and is used to manage the map to the real broker session.")]
    public string? Mid { get; set; }

    /// <summary>
    /// Specifies POD UUID sent by Workspace ONE(WS1) when WS1 launches Client via URI.
    /// A POD is a service provided by WS1 that manages a set of brokers. Named as POD to follow WS1's terms.
    /// </summary>
    [UriOption("spID", Description = "Specifies POD UUID sent by Workspace ONE(WS1) when WS1 launches Client via URI.")]
    public string? spID { get; set; }

    /// <summary>
    /// Specifies URL of vIDM sent by Workspace ONE.
    /// </summary>
    [UriOption("vIDMURL", Description = "Specifies the URL of vIDM sent by Workspace ONE.")]
    public string? vIDMURL { get; set; }

    /// <summary>
    /// Specifies session GUID which is sent from Agent
    /// </summary>
    [UriOption("sessionGUID", Description = "Specifies the session GUID which is sent from Agent.")]
    public string? SessionGUID { get; set; }

    /// <summary>
    /// A random guid generated by Desktop Manager and related with the Session information when trigger launching it via Titan launch.
    /// </summary>
    [UriOption("ticket", Description = "A random guid generated by Desktop Manager and associated with the Session.")]
    public string? Ticket { get; set; }

    /// <summary>
    /// It's use to specify which titan version should use to connect, 1.0.0 and 2.0.0 were supported.
    /// </summary>
    [UriOption("titanVersion", Description = "Specifies the version for Titan.")]
    public string? TitanVersion { get; set; }

    /// <summary>
    /// It's use to specify which titan broker should connect.
    /// </summary>
    [UriOption("titanBroker", Description = "Specifies the broker for Titan.")]
    public string? TitanBroker { get; set; }

    /// <summary>
    /// It's use to specify refresh token for authentication.
    /// </summary>
    [CliOption("refreshToken", Description = "Specifies the refresh token for OAuth authentication", IsHidden = true, IsSensitiveData = true)]
    public string? RefreshToken { get; set; }

    /// <summary>
    /// It's use to specify display name of the entitlement.
    /// </summary>
    [UriOption("displayName", Description = "Specifies the entitlement name for Titan.")]
    public string? DisplayName { get; set; }

    /// <summary>
    /// It's use to specify ota for authentication.
    /// </summary>
    [UriOption("ota", Description = "Specifies the ota for Titan authentication", IsSensitiveData = true)]
    public string? Ota { get; set; }

    /// <summary>
    /// It's use to specify the launch context for Titan launch.
    /// </summary>
    [UriOption("launchContext", Description = "Specifies the launchContext for Titan launch", IsSensitiveData = true)]
    public string? LaunchContext { get; set; }

    /// <summary>
    /// Writes every option that has a value to the log, one line per option, with the source named
    /// first. Properties are found by reflection, so an option added to the class is logged without
    /// further change here. Only properties that carry an option attribute are logged; a property
    /// without one is skipped even when set.
    /// </summary>
    public void PrintOptions(ILogger logger, ParametricType parametricType)
    {
        // The source is logged before any option, so a log with this line and nothing after it
        // means no option was set.
        logger.For().Info("The options from {parametricType}:", parametricType);
        // GetProperties with no flags returns only public instance properties, so a private or
        // static member is never logged.
        var properties = typeof(Options).GetProperties();
        foreach (var property in properties)
        {
            // CanRead is checked before GetValue because a write-only property would throw there.
            if (property.CanRead)
            {
                var value = property.GetValue(this);
                // Null means the option was not given, so an unset option never shows up in the
                // log.
                if (value != null)
                {
                    // Collection options such as FilePaths are treated apart from single values so
                    // that an empty list is skipped like an unset option. A string is also
                    // IEnumerable, so it passes through this branch as well and is treated as a
                    // sequence of characters.
                    var enumerable = value as System.Collections.IEnumerable;
                    var items = enumerable?.Cast<object>();
                    // A null items value means a plain value such as a bool or int, which is
                    // always logged. A sequence is logged only when it holds at least one element,
                    // so an empty string or an empty list prints nothing.
                    if (items == null || items.Any())
                    {
                        // The attribute is read through the OptionAttribute base, so CliOption and
                        // UriOption count alike. When both are present only the first one found is
                        // used for the IsCredential and IsSensitiveData checks, so both attributes
                        // on a property must carry the same flags. For example, SamlArtifact has
                        // IsHidden on its CliOption only, but IsSensitiveData on both.
                        var optionAttribute = property.GetCustomAttributes<OptionAttribute>(true).FirstOrDefault();
                        if (optionAttribute != null)
                        {
                            // IsCredential is checked first and wins over IsSensitiveData, so a
                            // credential is never partly shown, not even masked.
                            if (optionAttribute.IsCredential)
                            {
                                // Only the property name is written, and the value is replaced by
                                // a fixed mask. This way neither the content nor the length of a
                                // password or PIN reaches the log.
                                logger.For().Info("{OptionName} = ****", property.Name);
                            }
                            else if (optionAttribute.IsSensitiveData)
                            {
                                // The value is read again here and converted with ToString, and
                                // MaskMiddle is applied to the result. This lets part of the value
                                // be matched in logs while the rest stays hidden. The
                                // null-forgiving operators rest on the null check above.
                                logger.For().Info("{OptionName} = {SensitiveData}", property.Name, property.GetValue(this)!.ToString()!.MaskMiddle());
                            }
                            else
                            {
                                // A collection value is passed as is, so how it looks in the log
                                // depends on how the logging provider formats a list.
                                logger.For().Info("{OptionName} = {Value}", property.Name, property.GetValue(this));
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clear sensitive information for security. Please make sure you don't need it anyway before invoking this method.
    /// </summary>
    public void ClearSensitiveData()
    {
        // The properties cleared here are Password and SmartCardPIN, which are marked
        // IsCredential, and SamlArtifact, OAuthCode, RefreshToken, LaunchContext and Ota, which
        // are marked IsSensitiveData. A newly flagged option must be added to this list by hand,
        // because the flags alone do not clear anything. Any caller that still needs these values
        // must read them before this call. After it they read as null, the same as if they had
        // never been given.
        Password = null;
        SmartCardPIN = null;
        SamlArtifact = null;
        OAuthCode = null;
        RefreshToken = null;
        LaunchContext = null;
        Ota = null;
    }
}
