/*
 * Supplies the command-line metadata for ParametricOption properties. The key is the property
 * name, and the value holds the option's long name, its help description and an optional short
 * name. CommandLineBinder asks GetOption for each property that has CLIAttribute. It turns the
 * long name into "--", "-" and "/" spellings, and adds "-" plus the short name when one is given.
 * Properties with no entry get no command-line option.
 */
using Horizon.Client.Parametrics.Options;
using System.CommandLine.Parsing;

namespace Horizon.Client.Parametrics.Resolvers;

/// <summary>
/// Holds only static state and one static lookup method.
/// </summary>
internal sealed class CommandLineMapping
{
    /// <summary>
    /// Keys use nameof, so renaming a ParametricOption property renames its key with it. Every
    /// entry here gives null as the short name, so each option gets only the three spellings made
    /// from its long name. Example: "serverURL" becomes "--serverURL", "-serverURL" and
    /// "/serverURL", and the second item is the text shown in help. Because canonicalization
    /// ignores case, the mixed-case long names here set the exact spelling the parser receives. An
    /// entry may have an empty description, as the uninstall entry does. The option is still
    /// created, because the binder only rejects an empty long name.
    /// </summary>
    private static Dictionary<string, (string, string, string)> mapping = new Dictionary<string, (string, string, string)>
        {
            { nameof(ParametricOption.About), ("about", "Show about dialog", null) },
            { nameof(ParametricOption.AppName), ("appName", "Application to autostart", null) },
            { nameof(ParametricOption.AppProtocol), ("appProtocol", "Remote application display protocol to use (if available)", null) },
            { nameof(ParametricOption.AppSessionReconnectionBehavior), ("appSessionReconnectionBehavior", "Specifies the desired behavior for reconnecting disconnected application sessions (always, never, or ask)", null) },
            { nameof(ParametricOption.AllSessionsDisconnectedBehavior), ("allSessionsDisconnectedBehavior", "Specifies the client behavior when all sessions are disconnected (quit, logoff, or keep)", null) },
            { nameof(ParametricOption.Args), ("args", "Command line parameters for remote application", null) },
            { nameof(ParametricOption.AzureActiveDirectoryLogin), ("azureActiveDirectoryLogin", "Login with Azure Active Directory authentication (true or false)", null) },
            { nameof(ParametricOption.ConnectUsbOnStartup), ("connectUSBOnStartup", "Connect all USB devices to a desktop or remote application when it is launched (true or false)", null) },
            { nameof(ParametricOption.ConnectUsbOnInsert), ("connectUSBOnInsert", "Connect a USB device to the foreground desktop or remote application when the device is plugged in (true or false)", null) },
            { nameof(ParametricOption.DesktopName), ("desktopName", "Desktop to autostart", null) },
            { nameof(ParametricOption.DesktopLayout), ("desktopLayout", "Specify desktop screen size (e.g. fullscreen, multimonitor, windowLarge, windowSmall, or 800x600)", null) },
            { nameof(ParametricOption.IsFullScreen), ("fullscreen", "Is desktop screen size fullscreen ", null) },
            { nameof(ParametricOption.AllMonitors), ("allmonitors", "Enable full screen mode accross all monitors.", null) },
            { nameof(ParametricOption.DesktopProtocol), ("desktopProtocol", "Desktop display protocol to use (if available)", null) },
            { nameof(ParametricOption.DomainName), ("domainName", "Domain for server login", null) },
            { nameof(ParametricOption.File), ("file", "File with additional command line parameters", null) },
            { nameof(ParametricOption.HideClientAfterLaunchSession), ("hideClientAfterLaunchSession", "Hide the client window after launching a remote session (true or false)", null) },
            { nameof(ParametricOption.InstallShortcutsThenQuit), ("installShortcutsThenQuit", "Silently connect to broker, download shortcuts, then quit. Command requires authentication credentials, for example, -loginAsCurrentUser true.", null) },
            { nameof(ParametricOption.LanguageId), ("languageId", "LCID of language to use (if available), e.g. 0x409 for English", null) },
            { nameof(ParametricOption.LaunchMinimized), ("launchMinimized", "Launch client software in minimized mode", null) },
            { nameof(ParametricOption.ListMonitors), ("listMonitors", "List present monitors' list, the index and rectangle pairs", null) },
            { nameof(ParametricOption.LockUserName), ("lockUserName", "Lock the provided user name for server login", null) },
            { nameof(ParametricOption.LockServer), ("lockServer", "Lock the server URL field.", null) },
            { nameof(ParametricOption.LoginAsCurrentUser), ("loginAsCurrentUser", "Log in as current user (true or false)", null) },
            { nameof(ParametricOption.MachineName), ("machineName", "Machine name to be used for launching desktop or remote application", null) },
            { nameof(ParametricOption.Monitors), ("monitors", "Specify monitors' indexes for multimonitor desktopLayout type (e.g. \"1, 2\"). It will be skipped if desktopLayout is not specified as multimonitor", null) },
            { nameof(ParametricOption.NoRenvivanAddins), ("noRenvivanAddins", "Prevents loading of Renvivan-specific virtual channels", null) },
            { nameof(ParametricOption.NoMenubar), ("nomenubar", "Hide window decorations (title bar) - only effective on Linux", null) },
            { nameof(ParametricOption.NonInteractive), ("nonInteractive", "Suppress error message boxes for fully scripted startup", null) },
            { nameof(ParametricOption.OAuthCode), ("oauthCode", "OAuth authorization code for Imprivata SSO", null) },
            { nameof(ParametricOption.Password), ("password", "Password for server login", null) },
            { nameof(ParametricOption.PrintEnvironmentInfo), ("printEnvironmentInfo", "Prints information about the system", null) },
            { nameof(ParametricOption.RedirectUrl), ("redirectUrl", "Redirect URL for OAuth authentication", null) },
            { nameof(ParametricOption.RefreshToken), ("refreshToken", "Specifies the refresh token for OAuth authentication", null) },
            { nameof(ParametricOption.SamlArtifact), ("samlArtifact", "Specifies the SAML artifact for SAML authentication", null) },
            { nameof(ParametricOption.ServerURL), ("serverURL", "URL for the View Connection Server", null) },
            { nameof(ParametricOption.Shutdown), ("shutdown", "Shutdown all desktops and relevant UI components", null) },
            { nameof(ParametricOption.ShadowSessionName), ("shadowSessionName", "Set the shadow session name to launch.", null) },
            { nameof(ParametricOption.SingleAutoConnect), ("singleAutoConnect", "Automatically connect if only one launch item is entitled", null) },
            { nameof(ParametricOption.SmartCardPIN), ("smartCardPIN", "PIN for smart card login", null) },
            { nameof(ParametricOption.Standalone), ("standalone", "Support it for backwards compatibility, and the default behavior is standalone now", null) },
            { nameof(ParametricOption.SupportText), ("supportText", "Support information file for the client", null) },
            { nameof(ParametricOption.Unattended), ("unattended", "Start in unattended mode. Connects to the entitled desktop without user interaction", null) },
            { nameof(ParametricOption.UnauthenticatedAccessAccount), ("unauthenticatedAccessAccount", "Specifies the account that will be used by the Horizon client to log in anonymously to the server using the Unauthenticated Access feature", null) },
            { nameof(ParametricOption.UnauthenticatedAccessEnabled), ("unauthenticatedAccessEnabled", "Specifies whether the Horizon client should attempt to log in anonymously to the server using the Unauthenticated Access feature (true or false)", null) },
            { nameof(ParametricOption.Uninstall), ("uninstall", "", null) },
            { nameof(ParametricOption.UseExisting), ("useExisting", "If the user is already connected to the server specified, connection is added to that instance of the Horizon Client", null) },
            { nameof(ParametricOption.URL), ("url", "URL to open in the remote desktop or remote application", null) },
            { nameof(ParametricOption.UsernameHint), ("usernameHint", "Username hint for smart card login", null) },
            { nameof(ParametricOption.UserName), ("userName", "User name for server login", null) },
        };


    /// <summary>
    /// Looks up a property name with the dictionary's default comparer, which is case-sensitive.
    /// Example: GetOption("File") returns ("file", "File with additional command line parameters",
    /// null), while GetOption("file") returns null. A null result tells the binder to skip that
    /// property.
    /// </summary>
    public static (string, string, string)? GetOption(string key)
    {
        // If mapping were null, the ?? false branch would make every lookup return null instead of
        // throwing.
        return (mapping?.TryGetValue(key, out var value) ?? false) ? value : null;
    }
}
