/*
 * Turns the URI in the request's first argument into a ParametricOption and passes it to a short
 * handler chain. The URI authority becomes ServerURL, the decoded user info becomes UserName, and
 * the path becomes both DesktopName and AppName. Query parameters are matched, case-insensitively,
 * to ParametricOption properties that carry URIAttribute; each value is converted, logged with
 * masking, and set through reflection. The query map is built once per instance and cached. When
 * group policy enables URL redirection to the connected agent and a URL option is present, the
 * desktop and server from the recent session file override the values taken from the URI.
 */
using System.Net;
using System.Reflection;
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;
using Horizon.Client.Extensions;
using Horizon.Client.Parametrics.Handlers;
using Horizon.Client.Parametrics.Options;
using Horizon.Client.Platforms.Windows.Helpers;
using Microsoft.Extensions.Logging;
using Prism.Ioc;

namespace Horizon.Client.Parametrics.Resolvers;

// The pattern for URI scheme is <scheme name>://[<User>:<Pass>@]<host>[:<Port>][<url-path>]];
//                            => <scheme name>://                       [<url-path>]?<cli-option-name>=<value>

internal record UriQuery(
    string name,
    System.Reflection.PropertyInfo propertyInfo,
    UriQueryConverters converter,
    bool isCredential,   // the option value is a credential and should be masked when printed
    bool isSensitiveInfo // the option value is sensitive and should be masked when printed
);

internal class UriResolver(IContainerExtension container, ILoggerFactory loggerFactory, IGroupPolicies groupPolicies) : IParametricResolver
{
    private readonly ILogger logger = loggerFactory.GetLogger<UriResolver>();
    private readonly IGroupPolicies groupPolicies = groupPolicies;
    private IEnumerable<IParametricHandler>? handlers;

    // Defines URI query => UriQuery dictionaries.
    private Dictionary<string, UriQuery>? queries;

    /// <summary>
    /// All the work runs inside Task.Run, so a ParametricException surfaces when the returned task
    /// is awaited.
    /// </summary>
    public Task<bool> ResolveAsync(ParametricRequest request)
    {
        // Deserialize URI, lookup URI queries, and set opposite ParametricOption properties.
        return Task.Run(() =>
        {
            var options = new ParametricOption();

            // Args[0] is indexed directly, so the request must carry at least one argument. The
            // extracted user info is returned separately through username.
            if(!Uri.TryCreate(request.Args[0].CanonicalizeUserInfo(out string username), UriKind.RelativeOrAbsolute, out var uri))
                throw new ParametricException(ExitCode.InvalidURIFormat, "Invalid Uri format.", null);

            options.ServerURL = uri.Authority;
            logger.For().Info("{key} = {value}", "serverURL", options.ServerURL);

            // UrlDecode turns "%40" into "@" and "+" into a space; an empty result leaves UserName
            // null.
            string? uriUserName = WebUtility.UrlDecode(username);
            options.UserName = string.IsNullOrEmpty(uriUserName) ? null : uriUserName;
            if (options.UserName is not null)
                logger.For().Info("{key} = {value}", "username", options.UserName);

            // "/<EntitlementName>"
            string? entitlement = uri.LocalPath.Substring(1, uri.LocalPath.Length - 1);
            if (!string.IsNullOrWhiteSpace(entitlement))
            {
                options.DesktopName = entitlement;
                options.AppName = entitlement;
            }
            if (options.DesktopName is not null)
                logger.For().Info("{key} = {value}", "entitlement", entitlement);

            ParseQueries(uri, options);

            logger.LogDebug($"Checking if URL redirection to connected agent is enabled: {IsURLRedirToConnectedAgentEnabled()}");
            // Runs only when the policy is on and a URL option has been set, typically by the
            // query string.
            if (IsURLRedirToConnectedAgentEnabled() && !string.IsNullOrEmpty(options.URL))
            {
                logger.LogDebug("URL redirection to connected agent is enabled. Attempting to read recent session file.");
                RecentSessionFileHelper.RecentSessionInfo? recentsession = null;
                try
                {
                    // A read failure is logged and then treated the same as a missing file.
                    recentsession = RecentSessionFileHelper.TryReadRecentSession();
                }
                catch (Exception exc)
                {
                    logger.LogError(exc, "Failed to read RecentSession.txt");
                }
                if (recentsession is not null)
                {
                    // Each recent-session field overrides the URI value only when it is non-empty.
                    if (!string.IsNullOrEmpty(recentsession.DesktopName))
                    {
                        options.DesktopName = recentsession.DesktopName;
                        options.AppName = recentsession.DesktopName;
                        logger.LogDebug($"Set options.DesktopName: {options.DesktopName}, options.AppName: {options.AppName} from RecentSession.txt");
                    }
                    if (!string.IsNullOrEmpty(recentsession.ServerUrl))
                    {
                        options.ServerURL = recentsession.ServerUrl;
                        logger.LogDebug($"Set options.ServerURL: {options.ServerURL} from RecentSession.txt");
                    }
                }
                else
                {
                    logger.LogDebug("RecentSession.txt not found or could not be parsed.");
                }
            }

            return Handle(request, options);
        });
    }

    private void ParseQueries(Uri uri, ParametricOption options)
    {
        // Enlist URI queries.
        queries ??= BuildQueries();

        if (!string.IsNullOrEmpty(uri.Query))
        {
            // See https://github.com/aspnet/AspNetCore/blob/master/src/Http/WebUtilities/src/QueryHelpers.cs
            var parsedQueries = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(uri.Query[1..]); // skip '?'

            foreach (var parsed in parsedQueries)
            {
                // The lookup ignores case because of the dictionary's comparer.
                if (queries.TryGetValue(parsed.Key, out var query))
                {
                    var queryValue = UriQueryConvert.Convert(query.converter, parsed.Value);

                    // Do not print out the value if it contains credential or sensitive data.
                    if (query.isCredential)
                        logger.For().Info("{key} = ****{len}", parsed.Key, parsed.Value.ToString().Length);
                    else if (query.isSensitiveInfo)
                        logger.For().Info("{key} = {value}", parsed.Key, parsed.Value.ToString().MaskMiddle( 4,"****" ));
                    else
                        logger.For().Info("{key} = {value}", parsed.Key, queryValue ?? "(null)");

                    // The converted value must be assignable to the property's type, otherwise
                    // SetValue throws.
                    query.propertyInfo.SetValue(options, queryValue);
                }
                else
                {
                    // Unknown keys are logged and ignored, not rejected.
                    logger.For().Warn("{key} = {value}, Unknown query.", parsed.Key, parsed.Value);
                }
            }
        }
    }

    /// <summary>
    /// Scans public properties of ParametricOption. If two properties share a URIAttribute name,
    /// the later one overwrites the earlier, and a property without OptionAttribute is treated as
    /// neither credential nor sensitive.
    /// </summary>
    private Dictionary<string, UriQuery> BuildQueries()
    {
        var queries = new Dictionary<string, UriQuery>(StringComparer.OrdinalIgnoreCase);

        foreach (var propertyInfo in typeof(ParametricOption).GetProperties())
        {
            if (propertyInfo.GetCustomAttribute<URIAttribute>() is URIAttribute uriAttribute)
            {
                var optionAttribute = propertyInfo.GetCustomAttribute<OptionAttribute>();
                queries[uriAttribute.Name] = new UriQuery(uriAttribute.Name, propertyInfo, uriAttribute.Converter,
                    optionAttribute?.IsCredential == true,
                    optionAttribute?.IsSensitiveData == true);
            }
        }

        return queries;
    }

    public bool Handle(ParametricRequest request, ParametricOption options)
    {
        // Create handlers (if needed).
        handlers ??= CreateHandlers();

        // Stops at the first handler that returns true.
        return handlers.Any(h => h.Handle(request, options));
    }

    /// <summary>
    /// An iterator that is re-enumerated on every Handle call. Only five handlers apply to URI
    /// requests.
    /// </summary>
    private IEnumerable<IParametricHandler> CreateHandlers()
    {
        yield return container.Resolve<StartupModeHandler>();
        yield return container.Resolve<ServerUrlHandler>();
        yield return container.Resolve<KioskHandler>();
        yield return container.Resolve<UseExistingHandler>();
        yield return container.Resolve<EntitlementHandler>();
    }

    public bool IsURLRedirToConnectedAgentEnabled()
    {
        // Returns false when the policies object or its value is null.
        return groupPolicies != null ? groupPolicies.UrlRedirToConnectedAgent.GetValueOrDefault() : false;
    }
}
