/*
 * Turns a native network quality state into the managed enum by casting its numeric QualityState
 * value.
 */
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK
{
    public class HorizonNetworkQualityState : IHorizonNetworkQualityState
    {
        public HorizonNetworkQuality QualityState { get; }

        public HorizonNetworkQualityState(HzNetworkQualityState state)
        {
            QualityState = (HorizonNetworkQuality)state.QualityState;
        }
    }
}
