/*
 * Formats a TimeSpan as localized day, hour, minute and second parts joined by single spaces,
 * leaving out zero parts. For example, 1 day and 5 minutes yields only the day and minute texts.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

using Horizon.Client.Assets;

namespace Horizon.Client.Extensions;

public static class TimeSpanExtensions
{
    public static string ToLocalizedString(this TimeSpan timeSpan)
    {
        var parts = new List<string>();
        if (timeSpan.Days > 0)
        {
            parts.Add(string.Format(Resources.Days_Format, timeSpan.Days));
        }

        if (timeSpan.Hours > 0)
        {
            parts.Add(string.Format(Resources.Hours_Format, timeSpan.Hours));
        }

        if (timeSpan.Minutes > 0)
        {
            parts.Add(string.Format(Resources.Minutes_Format, timeSpan.Minutes));
        }

        if (timeSpan.Seconds > 0)
        {
            parts.Add(string.Format(Resources.Seconds_Format, timeSpan.Seconds));
        }

        // Milliseconds are ignored. A span under one second, or any negative span, yields an empty
        // string because each part must be positive.
        return string.Join(" ", parts);
    }
}
