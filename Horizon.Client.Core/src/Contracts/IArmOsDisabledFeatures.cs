/*
 * Interface of nullable feature switches whose default members all return null, so an implementer
 * overrides only the switches it sets and leaves the rest null.
 */
#pragma warning disable CS8603
namespace Horizon.Client.Contracts
{
    public interface IArmOsDisabledFeatures
    {
        bool? DisabledBlastCodec => null;
        bool? DisabledBlastH264YUV444 => null;
        bool? DisabledBlastHEVCYUV444 => null;
        bool? DisabledBlastAv1 => null;
        bool? DisabledMicrosoftTeams => null;
        bool? DisabledRTAVMultipleAudioOut => null;
        bool? DisabledSelectivePrintersRedirection => null;
    }
}
