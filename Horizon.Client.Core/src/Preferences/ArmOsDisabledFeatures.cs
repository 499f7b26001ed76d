/*
 * Supplies an IArmOsDisabledFeatures where every flag returns default, which for bool? is null, so
 * no listed feature is reported as either disabled or enabled.
 */
using Horizon.Client.Contracts;

namespace Horizon.Client.Preferences;

public class ArmOsDisabledFeatures : IArmOsDisabledFeatures
{
    public bool? DisabledBlastCodec => default;

    public bool? DisabledBlastH264YUV444 => default;

    public bool? DisabledBlastHEVCYUV444 => default;

    public bool? DisabledBlastAv1 => default;

    public bool? DisabledMicrosoftTeams => default;

    public bool? DisabledRTAVMultipleAudioOut => default;

    public bool? DisabledSelectivePrintersRedirection => default;
}
