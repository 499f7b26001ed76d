/*
 * Turns a launch URI into Options and runs it through the URI pipeline. Resolve parses the first
 * argument as a Uri. ParseOptions takes the user name from its user info, the server from its
 * authority, the desktop or app name from its path, and other settings from recognised query keys.
 * When the redirect-to-connected-agent policy is on and the URI carries a url value, a name and
 * server read from a recent-session file replace the URI's. The finished Options go into the
 * ParametricPreference through SetOptions, and the pipeline's exit code is stored on it.
 */
using System;
using System.CommandLine;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric
{
    /// <summary>
    /// Resolves the Horizon URL scheme.
    /// </summary>
    class UriResolver : IParametricResolver
    {
        private readonly IApplication app;
        private readonly IClientService clientService;
        private readonly IEventAggregator eventAggregator;
        private readonly IServerService serverService;
        private readonly IProcessIdentity processIdentity;
        private readonly IGroupPolicies groupPolicies;
        private readonly Microsoft.Extensions.Localization.IStringLocalizer localizer;
        private readonly IPreference preference;
        private readonly ILogger logger;
        private readonly IParametricPipeline parametricPipeline;

        /// <summary>
        /// These build the recent-session file path under the ApplicationData special folder; the
        /// two keys are the line prefixes read from that file.
        /// </summary>
        private const string AppDataFolder = "Renvivan";
        private const string ClientFolder = "Renvivan Horizon Client";
        private const string RecentSessionFile = "RecentSession.txt";
        private const string DesktopNameKey = "DesktopName";
        private const string ServerUrlKey = "ServerURL";

        public UriResolver(IApplication app, IClientService clientService, IEventAggregator eventAggregator, IServerService serverService,
                                        IProcessIdentity processIdentity, Microsoft.Extensions.Localization.IStringLocalizer localizer,
                                        ILogger logger, IParametricPipeline parametricPipeline)
        {
            this.app = app;
            this.clientService = clientService;
            this.eventAggregator = eventAggregator;
            this.serverService = serverService;
            this.processIdentity = processIdentity;
            // Policies and preference are taken from app at construction, so app must be non-null.
            this.groupPolicies = app.Policies;
            this.preference = app.Preference;
            this.localizer = localizer;
            this.logger = logger;
            this.parametricPipeline = parametricPipeline;
        }

        /// <summary>
        /// args must hold at least one element, and only args[0] is used. If the URI fails to
        /// parse, result gets BadParameters and the method returns before SetOptions, so its
        /// Options stay unset and the pipeline never runs.
        /// </summary>
        public void Resolve(string[] args, ParametricPreference result)
        {
            result.ParametricType = ParametricType.RunStartupURI;

            // CanonicalizeUserInfo returns the user info separately through userInfo, which
            // ParseOptions uses as the user name. RelativeOrAbsolute lets TryCreate accept strings
            // that are not absolute URIs.
            if (!Uri.TryCreate(args[0].CanonicalizeUserInfo(out var userInfo), UriKind.RelativeOrAbsolute, out Uri url))
            {
                result.ExitCode = ExitCode.BadParameters;
                logger.For().Error("Option parsing failed for uri {args}", args);
                return;
            }

            var options = ParseOptions(url, userInfo);
            // Both conditions are needed: the policy must allow redirection and the URI must carry
            // a url value; otherwise the URI's own names and server stand.
            if (IsURLRedirToConnectedAgentEnabled() && !string.IsNullOrEmpty(options.URL))
            {
                try
                {
                    // Despite its name, this is the full file path: the application data folder,
                    // then two folder names, then the file name.
                    var tempDir = System.IO.Path.Combine(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppDataFolder, ClientFolder), RecentSessionFile);

                    if (File.Exists(tempDir))
                    {
                        var lines = File.ReadAllLines(tempDir);
                        string desktopName = null;
                        string serverUrl = null;

                        // The prefix match ignores case, and later matching lines overwrite
                        // earlier ones. For example, "desktopname:  Pool A " has its first 12
                        // characters (key plus colon) cut, and Trim then gives "Pool A".
                        foreach (var line in lines)
                        {
                            if (line.StartsWith($"{DesktopNameKey}:", StringComparison.OrdinalIgnoreCase))
                            {
                                desktopName = line.Substring(DesktopNameKey.Length + 1).Trim();
                            }
                            else if (line.StartsWith($"{ServerUrlKey}:", StringComparison.OrdinalIgnoreCase))
                            {
                                serverUrl = line.Substring(ServerUrlKey.Length + 1).Trim();
                            }
                        }

                        // An empty or missing value leaves the URI's value in place. A found name
                        // replaces both DesktopName and AppName, keeping them equal as
                        // ParseOptions does.
                        if (!string.IsNullOrEmpty(desktopName))
                        {
                            options.DesktopName = desktopName;
                            options.AppName = desktopName;
                            logger.LogDebug($"Set options.DesktopName: {options.DesktopName}, options.AppName: {options.AppName} from {RecentSessionFile}");
                        }

                        if (!string.IsNullOrEmpty(serverUrl))
                        {
                            options.ServerURL = serverUrl;
                            logger.LogDebug("Set options.ServerURL: " + options.ServerURL + " from RecentSession.txt");
                        }
                    }
                    else
                    {
                        logger.LogDebug("RecentSession.txt not found at " + tempDir);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure reading or parsing the file is logged, and Resolve continues
                    // with the options parsed from the URI.
                    logger.LogError(ex, message: "Failed to read RecentSession.txt");
                }
            }

            result.ParametricType = ParametricType.RunStartupURI;
            // SetOptions runs before the pipeline so the handlers see the secret values as
            // SecureString properties.
            result.SetOptions(options);
            result.ExitCode = parametricPipeline.Invoke(result);
        }

        private Options ParseOptions(Uri uri, string userInfo)
        {
            // An empty user info becomes null, so UserName reads as not given. Authority supplies
            // the host plus any explicit port as the server.
            var options = new Options() {
                UserName = string.IsNullOrEmpty(userInfo) ? null : userInfo,
                ServerURL = uri.Authority,
            };

            var resourceName = uri.LocalPath;
            // LocalPath is unescaped and starts with '/', which is dropped. For example, the path
            // /My%20Desk gives "My Desk", while a bare "/" gives an empty name and leaves both
            // names unset.
            var name = resourceName.Substring(1, resourceName.Length - 1);
            if (!string.IsNullOrWhiteSpace(name))
            {
                options.DesktopName = name;
                options.AppName = options.DesktopName;
            }

            if (!string.IsNullOrEmpty(uri.Query))
            {
                var query = uri.Query;
                // Query includes the leading '?', which is cut before parsing. ParseQuery decodes
                // the values and groups repeated keys into one StringValues, so the (string) casts
                // below join repeats with commas; for example, action=a&action=b gives "a,b".
                var parameters = QueryHelpers.ParseQuery(query.Substring(1, query.Length - 1));
                foreach (var parameter in parameters)
                {
                    // Values for these five keys are logged through MaskMiddle(4); every other
                    // key's value is logged as given.
                    if (parameter.Key.CompareNoCase("SAMLart") == 0 ||
                        parameter.Key.CompareNoCase("ota") == 0 ||
                        parameter.Key.CompareNoCase("oauthCode") == 0 ||
                        parameter.Key.CompareNoCase("launchContext") == 0 ||
                        parameter.Key.CompareNoCase("ticket") == 0)
                    {
                        logger.LogDebug("UriResolver.Resolve query: " + parameter.Key + " = " + parameter.Value.ToString().MaskMiddle(4));
                    }
                    else
                    {
                        logger.LogDebug($"UriResolver.Resolve query: {parameter.Key} = {parameter.Value}");
                    }

                    // Key matching ignores case, and keys not listed are only logged. Values stay
                    // as raw strings here; ParametricPreference parses the protocol and layout
                    // strings later.
                    if (parameter.Key.CompareNoCase("action") == 0)
                    {
                        options.Action = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("domainName") == 0)
                    {
                        options.DomainName = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("desktopProtocol") == 0)
                    {
                        options.DesktopProtocol = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("appProtocol") == 0)
                    {
                        options.AppProtocol = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("horizonId") == 0)
                    {
                        options.HorizonId = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("tokenUserName") == 0)
                    {
                        options.TokenUserName = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("connectUSBOnInsert") == 0)
                    {
                        // Flag values go through ToBoolen on the value's text.
                        options.ConnectUsbOnInsert = parameter.Value.ToString().ToBoolen();
                    }
                    else if (parameter.Key.CompareNoCase("connectUSBOnStartup") == 0)
                    {
                        options.ConnectUsbOnStartup = parameter.Value.ToString().ToBoolen();
                    }
                    else if (parameter.Key.CompareNoCase("suppressClientWindow") == 0)
                    {
                        options.SuppressClientWindow = parameter.Value.ToString().ToBoolen();
                    }
                    else if (parameter.Key.CompareNoCase("desktopLayout") == 0)
                    {
                        options.DesktopLayout = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("SAMLart") == 0)
                    {
                        options.SamlArtifact = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("oauthCode") == 0)
                    {
                        options.OAuthCode = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("redirectUrl") == 0)
                    {
                        options.RedirectUrl = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("unattended") == 0)
                    {
                        options.Unattended = parameter.Value.ToString().ToBoolen();
                    }
                    else if (parameter.Key.CompareNoCase("launchMinimized") == 0)
                    {
                        options.LaunchMinimized = parameter.Value.ToString().ToBoolen();
                    }
                    else if (parameter.Key.CompareNoCase("filePath") == 0)
                    {
                        // Unlike the other keys, each value of a repeated filePath becomes its own
                        // list entry, with blanks dropped. Each entry is unescaped once more after
                        // ParseQuery's own decoding, so %2520 becomes %20 and then a space.
                        options.FilePaths = parameter.Value
                                        .Where(v => !string.IsNullOrWhiteSpace(v))
                                        .Select(v => Uri.UnescapeDataString(v)).ToList();
                    }
                    else if (parameter.Key.CompareNoCase("url") == 0)
                    {
                        options.URL = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("args") == 0)
                    {
                        options.Args = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("useExisting") == 0)
                    {
                        options.UseExisting = parameter.Value.ToString().ToBoolen();
                    }
                    else if (parameter.Key.CompareNoCase("isCollabSession") == 0)
                    {
                        options.IsCollabSession = parameter.Value.ToString().ToBoolen();
                    }
                    else if (parameter.Key.CompareNoCase("unauthenticatedAccessEnabled") == 0)
                    {
                        options.UnauthenticatedAccessEnabled = parameter.Value.ToString().ToBoolen();
                    }
                    else if (parameter.Key.CompareNoCase("unauthenticatedAccessAccount") == 0)
                    {
                        options.UnauthenticatedAccessAccount = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("mid") == 0)
                    {
                        options.Mid = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("spID") == 0)
                    {
                        options.spID = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("vIDMURL") == 0)
                    {
                        options.vIDMURL = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("sessionGUID") == 0)
                    {
                        options.SessionGUID = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("ticket") == 0)
                    {
                        options.Ticket = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("displayName") == 0)
                    {
                        options.DisplayName = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("titan") == 0)
                    {
                        options.TitanVersion = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("ota") == 0)
                    {
                        options.Ota = (string)parameter.Value;
                    }
                    else if (parameter.Key.CompareNoCase("launchContext") == 0)
                    {
                        options.LaunchContext = (string)parameter.Value;
                    }
                }
            }

            // This is logged before SetOptions, while the secret strings are still in Options.
            options.PrintOptions(logger, ParametricType.RunStartupURI);

            // PCoIP values only get a warning here and stay in Options; ParametricPreference's
            // protocol getters are what turn them into null.
            var _desktopProtocol = options.DesktopProtocol?.ValueToRemoteProtocol();
            if (_desktopProtocol == RemoteProtocol.PCoIP)
            {
                logger.For().Warn("PCoIP protocol specified via URI DesktopProtocol is not supported and will be discarded.");
            }
            var _appProtocol = options.AppProtocol?.ValueToRemoteProtocol();
            if (_appProtocol == RemoteProtocol.PCoIP)
            {
                logger.For().Warn("PCoIP protocol specified via URI AppProtocol is not supported and will be discarded.");
            }

            return options;
        }

        /// <summary>
        /// Returns false when there are no group policies or the setting is unset.
        /// </summary>
        public bool IsURLRedirToConnectedAgentEnabled()
        {
            return groupPolicies?.UrlRedirToConnectedAgent ?? false;
        }
    }
}
