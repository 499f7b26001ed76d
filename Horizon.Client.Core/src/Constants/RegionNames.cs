namespace Horizon.Client.Constants;

/// <summary>
/// Names of the regions the views declare.
/// </summary>
public static class RegionNames
{
    public const string MainRegion = "MainRegion";
}
