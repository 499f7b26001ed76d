using Horizon.Client.Assets;
using System.Text;

namespace Horizon.Client.Extensions
{
    /// <summary>
    /// Extension helpers that turn user-typed server names into absolute URIs and compare or
    /// reshape them.
    /// </summary>
    public static class UriExtensions
    {
        /// <summary>
        /// Returns null for null or empty input, for strings UriBuilder rejects, and for any string
        /// holding non-ASCII characters.
        /// </summary>
        public static Uri? BuildUri(this string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            // True only when every character encodes to one UTF-8 byte, so any non-ASCII character
            // makes the whole name rejected.
            static bool isValidUriString(string name) =>
                Encoding.UTF8.GetByteCount(name) == name.Length;

            if (!name.Contains(Uri.SchemeDelimiter))
            {
                name = Uri.UriSchemeHttps + Uri.SchemeDelimiter + name;
            }

            try
            {
                // UriBuilder throws on malformed input, and the catch below turns that into null.
                var url = new UriBuilder(name).Uri;
                // The ASCII check runs on the name with its scheme added, so the prefix itself
                // never affects the result.
                return isValidUriString(name) ? url : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Validate and build HTTPS URI from the string. Return null if the url is invalid.
        /// </summary>
        public static Uri? BuildHttpsUri(this string name)
        {
            // Null input short-circuits to null through the conditional call.
            var uri = name?.BuildUri();
            if (uri == null)
            {
                return null;
            }
            // An http address is rebuilt from its authority alone, so the scheme becomes https and
            // any path or query is dropped.
            if (Uri.UriSchemeHttp.Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
            {
                return uri.Authority.BuildUri();
            }
            if (Uri.UriSchemeHttps.Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
            {
                return uri;
            }
            // Any scheme other than http or https yields null.
            return null;
        }

        /// <summary>
        /// Build the preferred Horizon View URI scheme from existing URI and the input arguments
        /// </summary>
        public static string? BuildViewUri(this Uri url, string? userName = null, string? entitlementId = null, string? query = null)
        {
            // The host and port are kept and the scheme is replaced, while the user name,
            // entitlement and query come from the arguments.
            const string defaultScheme = "horizon-client";
            try
            {
                return new UriBuilder
                {
                    Scheme = defaultScheme,
                    Host = url.Host,
                    Port = url.IsDefaultPort ? -1 : url.Port,
                    UserName = userName,
                    Path = entitlementId,
                    Query = query
                }.ToString();
            }
            catch
            {
                // Invalid parts make UriBuilder throw, and the caller gets null instead.
                return null;
            }
        }

        /// <summary>
        /// This is a prefix test on the text only; a null string gives false.
        /// </summary>
        public static bool IsSecureUrl(this string? url) =>
            url?.StartsWith(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase) ?? false;

        #region Open and navigation

        /// <summary>
        /// Open the URI in browser or default application
        /// </summary>
        /// <param name="uri">The URI to navigate to.</param>
        /// <param name="unescape">Whether unescape the URI before navigation. Default to true.</param>
        public static void Open(this Uri uri, bool unescape = true)
        {
            StringExtensions.OpenUri(uri.ToString(), unescape: unescape);
        }
        #endregion

        /// <summary>
        /// Parse user info from URI if it has and differs from unescaped user info.
        /// Refer to https://mcmap.net/q/14833840/-userinfo-from-uri-does-not-parse-at-symbol
        /// for the reason of implementation.
        /// </summary>
        public static string CanonicalizeUserInfo(this string uri, out string? userInfo)
        {
            // With no scheme delimiter the input comes back unchanged and userInfo stays null.
            userInfo = null;
            var matches = uri.Split(Uri.SchemeDelimiter);
            if (matches.Length < 2)
            {
                return uri;
            }
            var scheme = matches[0];
            // Parts after the first delimiter are rejoined, so a later "://" inside the path
            // survives the split.
            matches = string.Join(Uri.SchemeDelimiter, matches[1..]).Split('/');
            // Special case that username or userinfo begin with '/'
            if (matches.Length < 2)
            {
                // When there is no '/', the whole remainder is userinfo plus host.
                matches = matches[0].Split('@');
                // Only the last '@' separates the host, so a user name may itself contain '@'.
                userInfo = string.Join('@', matches[..^1]);
                return scheme + Uri.SchemeDelimiter + matches[^1];
            }
            var path = string.Join('/', matches[1..]);
            // The '@' split is applied only to the part before the first '/', so an '@' in the
            // path stays in the path.
            matches = matches[0].Split('@');
            // If there is no '@', userInfo becomes an empty string rather than null.
            userInfo = string.Join('@', matches[..^1]);
            return $"{scheme}{Uri.SchemeDelimiter}{matches[^1]}/{path}";
        }

        #region AppendPath for Uri
        /// <remarks>
        /// Uri.Combine from second path attribute starts with a path separator
        /// may erase the origin relative path and append the second path from root.
        /// </remarks>
        public static void AppendPath(this UriBuilder uriBuilder, string relativePath)
        {
            // Exactly one '/' is placed between the two parts; for example path "/api" plus "/v1"
            // gives "/api/v1".
            var rootPath = uriBuilder.Path.EndsWith("/")
                ? uriBuilder.Path
                : uriBuilder.Path + "/";
            // Only one leading slash is stripped, so "//x" still produces a double slash.
            var path = (relativePath.StartsWith("/"))
                ? relativePath[1..]
                : relativePath;
            uriBuilder.Path = rootPath + path;
        }

        /// <summary>
        /// Returns the authority component for the current URI object.  The Authority will include
        /// the scheme and port, if they are specified.  If a scheme or port are not present, then
        /// the resulting Authority property will consist of just the Host.
        /// </summary>
        public static Uri? Authority(this Uri? uri)
        {
            // This keeps the scheme, host and port and drops the path, query and fragment.
            return uri == null
                ? null
                : new UriBuilder(uri.GetLeftPart(UriPartial.Authority)).Uri;
        }

        /// <summary>
        /// Determines whether the two URIs point to the same host and port.
        /// </summary>
        /// <param name="uri1">The first URI to compare.</param>
        /// <param name="uri2">The second URI to compare.</param>
        /// <returns>True if both URIs have the same host and port, ignoring case; Otherwise, false.</returns>
        public static bool IsSameHostAndPort(this Uri uri1, Uri uri2)
        {
            // Host and port are compared case-insensitively; the scheme and path are ignored.
            return Uri.Compare(uri1, uri2, UriComponents.Host | UriComponents.Port, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Determines if a URL string targets a different server than the current one.
        /// </summary>
        /// <param name="urlString">The URL string to check.</param>
        /// <param name="currentServerUri">The URI of the current server.</param>
        /// <returns>True if the URL string targets a different server (different host and/or port); Otherwise, false.</returns>
        public static bool TargetsDifferentServer(this string urlString, Uri? currentServerUri)
        {
            // A null current server or an unparsable or relative URL counts as not different.
            if (currentServerUri == null ||
                !Uri.TryCreate(urlString, UriKind.Absolute, out var targetUri))
            {
                return false;
            }

            // The target's authority is reparsed as HTTPS, so a scheme difference alone never
            // counts as a different server.
            var targetAuthority = targetUri.Authority.BuildHttpsUri();
            // If the authority cannot be rebuilt, the result is false.
            return targetAuthority != null && !targetAuthority.IsSameHostAndPort(currentServerUri);
        }
        #endregion
    }
}
