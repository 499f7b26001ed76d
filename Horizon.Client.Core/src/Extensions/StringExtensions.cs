/*
 * Provides string helpers for ordinal comparison, first-match replacement, masking, command-line
 * splitting, boolean parsing, inserting line-break hints, and handing a string to the OS shell to
 * open or launch.
 */
#region

using System.Diagnostics;
using System.Text.RegularExpressions;

#endregion

namespace Horizon.Client.Extensions;

public static class StringExtensions
{
    #region Public Methods

    /// <summary>
    /// string.Compare orders null before any string, so a null receiver or argument does not throw.
    /// </summary>
    public static int CompareNoCase(this string @this, string that)
        => string.Compare(@this, that, StringComparison.OrdinalIgnoreCase);

    public static int Compare(this string @this, string that)
        => string.Compare(@this, that, StringComparison.Ordinal);

    /// <summary>
    /// Only the first ordinal match is replaced. For example, ("a-b-c", "-", "+") gives "a+b-c". An
    /// empty search matches at 0, so replace is prepended.
    /// </summary>
    public static string ReplaceFirst(this string @this, string search, string replace)
    {
        var pos = @this.IndexOf(search, StringComparison.Ordinal);
        if (pos < 0)
        {
            return @this;
        }

        return $"{@this[..pos]}{replace}{@this[(pos + search.Length)..]}";
    }

    //! MaskMiddle("ABCDEFG", 2, "***") -> "AB***FG"
    public static string MaskMiddle(this string @this, int lenToKeep, string padding)
    {
        // At exactly twice lenToKeep the whole string is kept around the padding. For example,
        // "ABCD" with 2 and "***" gives "AB***CD".
        if (@this.Length < (2 * lenToKeep))
        {
            return @this;
        }

        var head = @this[..lenToKeep];
        var tail = @this[^lenToKeep..];

        return $"{head}{padding}{tail}";
    }

    public static string[] ToArguments(this string cmdLine)
    {
        var parts = new List<string>();

        // A quoted run yields its inner text without the quotes, spaces included and possibly
        // empty. Otherwise a run of non-space, non-quote characters is taken. For example, a "b c"
        // d gives [a, b c, d].
        var spliter = new Regex(@"(?:""(?<quote>[^""]*)""|(?<unquote>[^""\s]+))", RegexOptions.IgnorePatternWhitespace);

        try
        {
            // "\r\n" is replaced before "\n" so each Windows line break becomes one space, not
            // two.
            foreach (Match match in spliter.Matches(cmdLine.Replace("\r\n", " ").Replace("\n", " ").Trim()))
            {
                if (match.Groups["quote"].Success)
                {
                    parts.Add(match.Groups["quote"].Value);
                }
                else if (match.Groups["unquote"].Success)
                {
                    parts.Add(match.Groups["unquote"].Value);
                }
            }
        }
        catch
        {
        }

        return [.. parts];
    }

    /// <summary>
    /// bool.TryParse accepts only "true" or "false" in any case, ignoring surrounding whitespace.
    /// Inputs such as "1" or "yes", and null, give null.
    /// </summary>
    public static bool? ToBoolean(this string @this)
        => bool.TryParse(@this, out var ret)
            ? ret
            : null;

    public static bool IsFavoriteView(this string @this)
        => "FavoriteView".CompareNoCase(@this) == 0;

    /// <summary>
    /// A zero-width space after each dot, hyphen and space gives text wrapping a break opportunity
    /// there. Null input yields null.
    /// </summary>
    public static string? ReplaceLineBreakingChars(this string @this)
        => @this?
            .Replace(".", $".{'\u200B'}")?
            .Replace("-", $"-{'\u200B'}")?
            .Replace(" ", $" {'\u200B'}");

    /// <summary>
    /// UseShellExecute passes the string to the shell's open action rather than running it as an
    /// executable path. Unescaping first turns sequences such as %20 into spaces.
    /// </summary>
    public static void OpenUri(this string @this, bool unescape = true)
        => Process.Start(new ProcessStartInfo(unescape ? Uri.UnescapeDataString(@this) : @this)
        {
            UseShellExecute = true,
            Verb = "open"
        });

    public static void LaunchApp(this string @this)
        => Process.Start(new ProcessStartInfo(@this) { UseShellExecute = true });

    #endregion Public Methods
}
