using System.Text.RegularExpressions;

namespace Horizon.Client.Extensions;

/// <summary>
/// Extension methods for CLI (Command Line Interface) parsing and option canonicalization.
/// </summary>
public static class CliExtensions
{
    /// <summary>
    /// Canonicalizes an option by replacing its prefix ("-", "--" or "/") and name with the formal option name.
    /// </summary>
    /// <param name="option">The option string to canonicalize (e.g., "-username", "/username").</param>
    /// <param name="formalOption">The formal option name to replace with (e.g., "--username").</param>
    /// <returns>The option string with the matched prefix and name replaced by the formal option name.</returns>
    public static string CanonicalizeOption(this string option, string formalOption)
    {
        // formalOption is inserted into the pattern unescaped, and the match is anchored only at
        // the start, so "-usernameX" becomes "--usernameX".
        var regex = new Regex($"^(-{{1,2}}|/){formalOption.TrimStart('-')}", RegexOptions.IgnoreCase);
        return regex.Replace(option, formalOption);
    }
}
