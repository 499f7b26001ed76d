using System.Text.RegularExpressions;

namespace Horizon.Client.Extensions
{
    public static class UserAccountExtensions
    {
        /// <summary>
        /// IsValidUsername rejects names starting with either prefix in any case, while
        /// IsValidKioskUsername accepts them under its own rules.
        /// </summary>
        private const string ClientAuthMacPrefix = "CM-";
        private const string ClientAuthCustomPrefix = "Custom-";

        public static bool IsUserPrincipalName(this string? userAccount)
        {
            if (string.IsNullOrEmpty(userAccount))
                return false;

            var match = Regex.Match(userAccount, @"^([\w][\w-.#!\$\\]*)@([\w][a-zA-Z0-9-.]*)$");
            return match.Success;
        }

        public static bool IsSAMAccountName(this string? userAccount)
        {
            if (string.IsNullOrEmpty(userAccount))
                return false;

            // Group 1 is the domain of 1 to 62 characters, not starting with a dot; group 2 is the
            // user after one backslash, as in "CORP\jo".
            var match = Regex.Match(userAccount, @"^([^\.\/*?:|<>\\""][^\/*?:|<>\\""]{0,61})\\([\w][\w-.#!\$]*)$");
            return match.Success;
        }

        public static bool IsValidDomain(this string? domain)
        {
            if (string.IsNullOrEmpty(domain))
                return false;

            // Requires 3 to 63 characters: "ab" fails and "a.b" passes, and the last character
            // cannot be a dot or hyphen.
            var match = Regex.Match(domain, @"^[a-zA-Z0-9-][a-zA-Z0-9-.]{1,61}[a-zA-Z0-9]$");
            return match.Success;
        }

        public static bool IsValidUsername(this string? username)
        {
            if (string.IsNullOrEmpty(username) || username.Length > 64 ||
                username.StartsWith(ClientAuthCustomPrefix, StringComparison.OrdinalIgnoreCase) ||
                username.StartsWith(ClientAuthMacPrefix, StringComparison.OrdinalIgnoreCase))
                return false;

            // Any character below 0x20 or any of the listed punctuation marks invalidates the
            // name, so "a:b" fails.
            return !username.Any(c =>
                c < 0x20 || // Control characters
                "\"/\\[]:;|=,+*?<>".Contains(c));
        }

        public static bool IsValidKioskUsername(this string? username)
        {
            if (string.IsNullOrEmpty(username) || username.Length > 64)
                return false;

            // Matches "CM-" in any case followed by six two-digit hex pairs, each separator an
            // underscore or colon, as in "cm-00:1a:2b:3c:4d:5e".
            var match = Regex.Match(username, @"^([cC][mM])-((([0-9a-fA-F]{2}[_:])){5})([0-9a-fA-F]{2})$");
            if (match.Success)
                return true;

            if (username.StartsWith(ClientAuthCustomPrefix, StringComparison.CurrentCultureIgnoreCase))
                return true;

            return false;
        }

        /// <summary>
        /// For a SAM account name, parse the domain and username parts into separate out parameters.
        /// If not SAM account name param values are not changed.
        /// </summary>
        public static void NormalizeUser(this string? user, string? domain, out string? userNorm, out string? domainNorm)
        {
            if (string.IsNullOrEmpty(user))
            {
                userNorm = user;
                domainNorm = domain;
                return;
            }

            // UPN is tested first, and the passed domain is dropped because the UPN already
            // carries one.
            if (user.IsUserPrincipalName())
            {
                userNorm = user;
                domainNorm = null;
                return;
            }

            if (user.IsSAMAccountName())
            {
                // This parse cannot fail, since it uses the same pattern IsSAMAccountName has just
                // matched.
                _ = user.ParseSAMAccountName(out userNorm, out domainNorm);
                return;
            }

            // Return original set of values if not UPN or SAM user
            userNorm = user;
            domainNorm = domain;
        }

        public static bool ParseSAMAccountName(this string? userAccount, out string? samUsername, out string? domain)
        {
            samUsername = null;
            domain = null;

            if (string.IsNullOrEmpty(userAccount))
                return false;

            var match = Regex.Match(userAccount, @"^([^\.\/*?:|<>\\""][^\/*?:|<>\\""]{0,61})\\([\w][\w-.#!\$]*)$");
            if (match.Success)
            {
                domain = match.Groups[1].Value;
                samUsername = match.Groups[2].Value;
                return true;
            }

            return false;
        }

        public static bool ContainsDomain(this string? userAccount)
        {
            if (userAccount.IsSAMAccountName() || userAccount.IsUserPrincipalName())
                return true;

            return false;
        }

        /// <summary>
        /// Convert the MAC address to the MAC type user account name.
        /// </summary>
        public static string? ToKioskUserAccount(this string? macAddress)
        {
            if (string.IsNullOrEmpty(macAddress))
                return null;

            // Hyphens become colons, so "00-1A-2B-3C-4D-5E" yields "CM-00:1A:2B:3C:4D:5E", a form
            // the kiosk check accepts.
            return $"{ClientAuthMacPrefix}{macAddress.Replace('-', ':')}";
        }
    }
}
