namespace Horizon.Client.SDK;

/// <summary>
/// Copies the native switch-protocol fields once at construction.
/// </summary>
public class HorizonSwitchProtocolInfo(HzSwitchProtocolInfo info)
{
    public string EntitlementId { get; } = info.launchItemId;

    public HorizonProtocol ExistingProtocol { get; } = info.existingProtocol;
}
