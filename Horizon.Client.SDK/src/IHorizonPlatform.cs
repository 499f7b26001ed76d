namespace Horizon.Client.SDK;

/// <summary>
/// Read-only version details and identity of the local client machine.
/// </summary>
public interface IHorizonPlatform
{
    string ProductVersion { get; }

    string BuildNumber { get; }

    string ProductBuild { get; }

    string MarketVersion { get; }

    string CopyrightYears { get; }

    string Domain { get; }

    string HostName { get; }

    string IpAddress { get; }

    string MacAddress { get; }
}
