/*
 * View model for the Blast codec, decoding and connection settings. Each setting reads its group
 * policy value first and uses the stored preference only when that policy is null. Setters write
 * nothing while a policy fixes the value; otherwise they update the preference and, for most
 * settings, the client, then raise change notifications. Client hardware flags limit the HEVC, HDR
 * and AV1 getters and their enabled flags. The ARM OS disabled-feature flags decide visibility,
 * and SoftwareDecodingOption maps a label to the two Blast/H.264 booleans.
 */
#nullable disable
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using ImTools;

namespace Horizon.Client.ViewModels.Settings;

public class BlastSettingViewModel : NavigationViewModelBase
{
    /// <summary>
    /// Ordered label-to-mode pairs built in the constructor; lookups match either by label text or
    /// by mode.
    /// </summary>
    private List<KeyValuePair<string, SoftwareDecoding>> SoftwareDecodingOptions;

    private readonly IPreference preference;

    private readonly IHorizonClient client;

    private readonly IGroupPolicies groupPolicies;

    private readonly IArmOsDisabledFeatures armOsDisabledFeatures;

    public IPreference Preference => preference;

    public string SoftwareDecodingOption
    {
        get
        {
            // Example: Blast codec on and H.264 off gives the BlastOnly label, and the reverse
            // gives H264Only. Every other combination, including both on, gives the BlastAndH264
            // label.
            if (BlastAllowBlastCodec && !BlastAllowH264)
                return SoftwareDecodingOptions.ToList().FindFirst(o => o.Value == SoftwareDecoding.BlastOnly).Key;

            if (!BlastAllowBlastCodec && BlastAllowH264)
                return SoftwareDecodingOptions.ToList().FindFirst(o => o.Value == SoftwareDecoding.H264Only).Key;

            return SoftwareDecodingOptions.ToList().FindFirst(o => o.Value == SoftwareDecoding.BlastAndH264).Key;
        }
        set
        {
            // The chosen label is mapped back to its mode; any mode other than BlastOnly or
            // H264Only takes the last branch and turns both codecs on.
            var key = SoftwareDecodingOptions.ToList().FindFirst(o => o.Key.Equals(value)).Value;

            if (key == SoftwareDecoding.BlastOnly)
            {
                // The codec being kept is switched on before the other is switched off, so the
                // pair never passes through an all-off state. If a policy pins either flag, that
                // assignment is dropped and the selected label may not stick.
                BlastAllowBlastCodec = true;
                BlastAllowH264 = false;
            }
            else if (key == SoftwareDecoding.H264Only)
            {
                BlastAllowH264 = true;
                BlastAllowBlastCodec = false;
            }
            else
            {
                BlastAllowH264 = true;
                BlastAllowBlastCodec = true;
            }

            // Each codec setter notifies only its own property, but the label depends on both, so
            // all three are raised here.
            RaisePropertyChanged(nameof(SoftwareDecodingOption));
            RaisePropertyChanged(nameof(BlastAllowH264));
            RaisePropertyChanged(nameof(BlastAllowBlastCodec));
        }
    }

    public ObservableCollection<string> SoftwareDecodingTexts { get; }

    public bool BlastAllowBlastCodec
    {
        get => groupPolicies.AllowClientBlastCodec ?? Preference.BlastAllowBlastCodec;
        set
        {
            // While a policy fixes the value, the assignment is dropped and no notification is
            // raised.
            if (groupPolicies.AllowClientBlastCodec == null)
            {
                Preference.BlastAllowBlastCodec = value;
                client.AllowClientBlastCodec = value;

                // Keeps at least one of Blast and H.264 on: turning Blast off while H.264 is off
                // turns H.264 back on. The nested set passes true, so it does not loop back here.
                if (!value && !BlastAllowH264)
                    BlastAllowH264 = true;

                RaisePropertyChanged(nameof(BlastAllowBlastCodec));
            }
        }
    }

    public bool IsBlastAllowBlastCodecVisible
    {
        get
        {
            // Shown when the feature set is absent or its flag is null or false; hidden only when
            // the flag is true.
            if (this.armOsDisabledFeatures == null) return true;
            if (this.armOsDisabledFeatures.DisabledBlastCodec == null || this.armOsDisabledFeatures.DisabledBlastCodec == false) return true;
            return false;
        }
    }

    public bool IsBlastAllowBlastCodecEnabled => true;

    public bool IsBlastH264YUV444Visible
    {
        get
        {
            if (this.armOsDisabledFeatures == null) return true;
            if (this.armOsDisabledFeatures.DisabledBlastH264YUV444 == null || this.armOsDisabledFeatures.DisabledBlastH264YUV444 == false) return true;
            return false;
        }
    }

    public bool IsBlastAllowHEVCYUV444Visible
    {
        get
        {
            if (this.armOsDisabledFeatures == null) return true;
            if (this.armOsDisabledFeatures.DisabledBlastHEVCYUV444 == null || this.armOsDisabledFeatures.DisabledBlastHEVCYUV444 == false) return true;
            return false;
        }
    }

    public bool BlastAllowH264
    {
        get => groupPolicies.AllowClientH264 ?? Preference.BlastAllowH264;
        set
        {
            if (groupPolicies.AllowClientH264 == null)
            {
                Preference.BlastAllowH264 = value;
                client.AllowClientH264 = value;

                // Same rule as the Blast setter: turning H.264 off while Blast is off switches
                // Blast back on.
                if (!value && !BlastAllowBlastCodec)
                    BlastAllowBlastCodec = true;

                RaisePropertyChanged(nameof(BlastAllowH264));
                // The YUV444 enabled flag depends on H.264, so it is raised here as well.
                RaisePropertyChanged(nameof(IsBlastAllowH264YUV444Enabled));
            }
        }
    }

    public bool IsBlastAllowH264Enabled => true;

    public bool BlastAllowH264YUV444
    {
        // A policy that disables H.264 forces this to false, whatever the YUV444 policy or
        // preference says.
        get => (groupPolicies.AllowClientH264 == false) ? false : (groupPolicies.AllowClientH264YUV444 ?? Preference.BlastAllowH264YUV444);
        set
        {
            if (groupPolicies.AllowClientH264YUV444 == null)
            {
                Preference.BlastAllowH264YUV444 = value;
                client.AllowClientH264YUV444 = value;

                RaisePropertyChanged(nameof(BlastAllowH264YUV444));
            }
        }
    }

    /// <summary>
    /// Uses the effective H.264 value, so either a policy or the preference turning H.264 off
    /// disables this option.
    /// </summary>
    public bool IsBlastAllowH264YUV444Enabled => BlastAllowH264 && groupPolicies.AllowClientH264YUV444 == null;

    public bool BlastAllowHEVC
    {
        // Reads false on hardware without HEVC support, even when the policy or preference is
        // true.
        get => client.HardwareSupportsHEVC && (groupPolicies.AllowClientHEVC ?? Preference.BlastAllowHEVC);
        set
        {
            if (groupPolicies.AllowClientHEVC == null)
            {
                Preference.BlastAllowHEVC = value;
                client.AllowClientHEVC = value;
                
                RaisePropertyChanged(nameof(BlastAllowHEVC));
                // Both dependent enabled flags read BlastAllowHEVC, so they must be refreshed
                // after it changes.
                RaisePropertyChanged(nameof(IsBlastAllowHEVCYUV444Enabled));
                RaisePropertyChanged(nameof(IsBlastAllowHDREnabled));
            }
        }
    }
    public bool IsBlastAllowHEVCEnabled => client.HardwareSupportsHEVC && groupPolicies.AllowClientHEVC == null;

    public bool BlastAllowHEVCYUV444
    {
        // Requires HEVC and HEVC YUV444 hardware support, and the HEVC policy not being false; a
        // null HEVC policy passes.
        get => (client.HardwareSupportsHEVC && client.HardwareSupportsHEVCYUV444) && (groupPolicies.AllowClientHEVC != false) && (groupPolicies.AllowClientHEVCYUV444 ?? Preference.BlastAllowHEVCYUV444);
        set
        {
            if (groupPolicies.AllowClientHEVCYUV444 == null)
            {
                Preference.BlastAllowHEVCYUV444 = value;
                client.AllowClientHEVCYUV444 = value;

                RaisePropertyChanged(nameof(BlastAllowHEVCYUV444));
            }
        }
    }

    /// <summary>
    /// Uses the effective HEVC value, which already includes the hardware check for HEVC.
    /// </summary>
    public bool IsBlastAllowHEVCYUV444Enabled => client.HardwareSupportsHEVCYUV444 && BlastAllowHEVC && groupPolicies.AllowClientHEVCYUV444 == null;

    public bool BlastAllowHDR
    {
        // Same gating as HEVC YUV444, but with the HDR hardware flag and the HDR policy.
        get => (client.HardwareSupportsHEVC && client.HardwareSupportsHEVCHDR) && groupPolicies.AllowClientHEVC != false && (groupPolicies.AllowClientHDR ?? Preference.BlastAllowHDR);
        set
        {
            if (groupPolicies.AllowClientHDR == null)
            {
                Preference.BlastAllowHDR = value;
                client.AllowClientHDR = value;

                RaisePropertyChanged(nameof(BlastAllowHDR));
            }
        }
    }

    public bool IsBlastAllowHDREnabled => client.HardwareSupportsHEVCHDR && BlastAllowHEVC && groupPolicies.AllowClientHDR == null;

    public bool IsBlastHDRDecodingVisible => true;

    public bool BlastAllowAV1
    {
        // Reads false on hardware without AV1 support, even when the policy or preference is true.
        get => client.HardwareSupportsAV1 && (groupPolicies.AllowClientAV1 ?? Preference.BlastAllowAV1);
        set
        {
            if (groupPolicies.AllowClientAV1 == null)
            {
                Preference.BlastAllowAV1 = value;
                client.AllowClientAV1 = value;

                RaisePropertyChanged(nameof(BlastAllowAV1));
            }
        }
    }

    public bool IsBlastAllowAV1Enabled => client.HardwareSupportsAV1 && groupPolicies.AllowClientAV1 == null;

    public bool IsBlastAV1DecodingVisible {
        get
        {
            if (this.armOsDisabledFeatures == null) return true;
            if (this.armOsDisabledFeatures.DisabledBlastAv1 == null || this.armOsDisabledFeatures.DisabledBlastAv1 == false) return true;
            return false;
        }
    }

    /// <summary>
    /// Lists the codecs this hardware cannot decode, for display.
    /// </summary>
    public string BlastDisableOptions
    {
        get
        {
            List<string> stringList = new List<string>();
            if (!client.HardwareSupportsHEVC)
                stringList.Add(Resources.BlastHEVC_Text);

            if (!client.HardwareSupportsAV1)
                stringList.Add(Resources.BlastAV1_Text);

            // Example: without HEVC but with AV1, the result is just the HEVC text; with neither,
            // the two texts are joined as "HEVC, AV1". With both supported, the result is null.
            return stringList?.Count == 0 ? null : string.Join(", ", stringList);
        }
    }

    public bool BlastThroughProxy
    {
        get => groupPolicies.BlastConnectThroughProxy ?? Preference.BlastThroughProxy;
        set
        {
            if (groupPolicies.BlastConnectThroughProxy == null)
            {
                Preference.BlastThroughProxy = value;
                // The client flag is named BlastAllowProxy, unlike the preference and the policy.
                client.BlastAllowProxy = value;

                RaisePropertyChanged(nameof(BlastThroughProxy));
            }
        }
    }

    public bool IsBlastThroughProxyEnabled => groupPolicies.BlastConnectThroughProxy == null;

    public bool BlastDisableNetworkStateDisplay
    {
        get => groupPolicies.DisableDisplayNetworkState ?? Preference.DisableDisplayNetworkState;
        set
        {
            if (groupPolicies.DisableDisplayNetworkState == null)
            {
                // Only the preference is updated here; no client property is set for this setting.
                Preference.DisableDisplayNetworkState = value;
                RaisePropertyChanged(nameof(BlastDisableNetworkStateDisplay));
            }
        }
    }

    public IGroupPolicies GroupPolicies => groupPolicies;

    public BlastSettingViewModel(IPreference preference, IGroupPolicies groupPolicies,
        IHorizonClient client, IArmOsDisabledFeatures armOsDisabledFeatures)
    {
        // Entry order here sets the order of SoftwareDecodingTexts shown to the user.
        this.SoftwareDecodingOptions = new List<KeyValuePair<string, SoftwareDecoding>>()
        {
            new KeyValuePair<string, SoftwareDecoding>(Resources.SoftwareDecoding_BlastAndH264, SoftwareDecoding.BlastAndH264),
            new KeyValuePair<string, SoftwareDecoding>(Resources.SoftwareDecoding_BlastOnly, SoftwareDecoding.BlastOnly),
            new KeyValuePair<string, SoftwareDecoding>(Resources.SoftwareDecoding_H264Only, SoftwareDecoding.H264Only)
        };
        this.SoftwareDecodingTexts = new ObservableCollection<string>();
        this.preference = preference;
        this.groupPolicies = groupPolicies;
        this.client = client;
        this.armOsDisabledFeatures = armOsDisabledFeatures;

        // Copies the labels in list order so that a text selected from the list matches a key in
        // SoftwareDecodingOptions.
        foreach(var key in SoftwareDecodingOptions)
            SoftwareDecodingTexts.Add(key.Key);
    }
}
