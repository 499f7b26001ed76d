/*
 * Carries one HorizonNetworkQuality value, the payload of NetworkQualityUpdated.
 */
namespace Horizon.Client.SDK;

public interface IHorizonNetworkQualityState
{
    HorizonNetworkQuality QualityState { get; }
}
