namespace Horizon.Client.SDK;

/// <summary>
/// A client version offered by the update service.
/// </summary>
public class HorizonClientVersion
{
    public string Version { get; init; } = string.Empty;

    public string MarketVersion { get; init; } = string.Empty;

    public string BuildNumber { get; init; } = string.Empty;

    public string WhatIsNew { get; init; } = string.Empty;

    /// <summary>
    /// Same form as the platform's product build: "{Version}-{BuildNumber}".
    /// </summary>
    public string GetFormattedVersion() => $"{Version}-{BuildNumber}";

    /// <summary>
    /// Compares with a formatted version: dotted parts, then the build number, each numerically.
    /// Anything is newer than a missing or unreadable version.
    /// </summary>
    public int CompareTo(string? formattedVersion)
    {
        var dash = formattedVersion?.LastIndexOf('-') ?? -1;
        if (dash < 0 || !System.Version.TryParse(formattedVersion![..dash], out var other)
            || !long.TryParse(formattedVersion[(dash + 1)..], out var otherBuild))
        {
            return 1;
        }
        if (!System.Version.TryParse(Version, out var mine) || !long.TryParse(BuildNumber, out var myBuild))
        {
            return -1;
        }
        var result = mine.CompareTo(other);
        return result != 0 ? result : myBuild.CompareTo(otherBuild);
    }
}
