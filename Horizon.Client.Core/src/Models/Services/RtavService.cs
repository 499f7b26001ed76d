/*
 * Exposes the client's real-time audio-video webcam and microphone settings, turning the client's
 * stored microphone option plus preferred device into one device object that can also stand for
 * the "all" or "default" choice. The setters hand the client a new device built from only the
 * given Id and Name, never the caller's object. The constructor builds four fixed placeholder
 * devices with localized names, which the microphone getter returns and the setter recognizes by
 * their Option.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DynamicData;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using System.Collections.Generic;
using System.Linq;

namespace Horizon.Client.Models.Services;

public class RtavService : IRtavService
{
    private readonly HorizonRtavDeviceInfo allMicrophone;
    private readonly HorizonRtavDeviceInfo defaultMicrophone;
    private readonly HorizonRtavDeviceInfo noInstalledMicrophone;
    private readonly HorizonRtavDeviceInfo noInstalledWebcam;

    private readonly IHorizonClient client;

    /// <summary>
    /// Each read builds a new list from the client's current enumeration, so edits to the returned
    /// list never reach the client.
    /// </summary>
    public IList<HorizonRtavDeviceInfo> WebcamList => client.RtavWebcamList.ToList();
    public IList<HorizonRtavDeviceInfo> MicrophoneList => client.RtavMicrophoneList.ToList();

    public HorizonRtavDeviceInfo PreferredWebcam
    {
        get => client.RtavPreferredWebcam;
        set
        {
            if (value == null)
            {
                client.RtavPreferredWebcam = null;
            }
            else
            {
                // Only Id and Name are carried over; any Option set on the given object is
                // dropped.
                client.RtavPreferredWebcam = new HorizonRtavDeviceInfo(value.Id, value.Name);
            }
        }
    }

    public HorizonRtavDeviceInfo AllMicrophoneDevice => allMicrophone;
    public HorizonRtavDeviceInfo DefaultMicrophoneDevice => defaultMicrophone;
    public HorizonRtavDeviceInfo NoInstalledWebcamDevice => noInstalledWebcam;
    public HorizonRtavDeviceInfo NoInstalledMicrophoneDevice => noInstalledMicrophone;

    public HorizonRtavDeviceInfo PreferredMicrophone
    {
        get
        {
            var option = client.RtavMicrophoneOption;
            // The option takes priority over the stored device: with All or Default set, the fixed
            // placeholder is returned even if a preferred microphone is still stored.
            if (option == HorizonRtavDeviceOption.All)
            {
                return AllMicrophoneDevice;
            }
            else if (option == HorizonRtavDeviceOption.Default)
            {
                return DefaultMicrophoneDevice;
            }
            else
            {
                return client.RtavPreferredMicrophone;
            }
        }
        set
        {
            // Null resets the choice to All and clears the stored device.
            if (value == null)
            {
                client.RtavPreferredMicrophone = null;
                client.RtavMicrophoneOption = HorizonRtavDeviceOption.All;
                return;
            }

            // The option is written first, so a non-Preferred value such as the All placeholder
            // also clears any stored device.
            client.RtavMicrophoneOption = value.Option;
            if (value.Option != HorizonRtavDeviceOption.Preferred)
            {
                client.RtavPreferredMicrophone = null;
            }
            else
            {
                // A Preferred value with no Id leaves no stored device while the option stays
                // Preferred.
                if (string.IsNullOrEmpty(value.Id))
                {
                    client.RtavPreferredMicrophone = null;
                }
                else
                {
                    client.RtavPreferredMicrophone = new HorizonRtavDeviceInfo(value.Id, value.Name);
                }
            }
        }
    }

    public RtavService(IHorizonClient client)
    {
        this.client = client;

        allMicrophone = new HorizonRtavDeviceInfo("All", Resources.AudioOutDeviceAll_Text) { Option = HorizonRtavDeviceOption.All };
        defaultMicrophone = new HorizonRtavDeviceInfo("default", Resources.AudioOutDeviceDefault_Text) { Option = HorizonRtavDeviceOption.Default };

        // These placeholders have a null Id and only a formatted label, for when no device is
        // installed.
        noInstalledMicrophone = new HorizonRtavDeviceInfo(null, string.Format(Resources.RtavNoInstalledDevice_Format, Resources.RtavMicrophoneStr_Text));
        noInstalledWebcam = new HorizonRtavDeviceInfo(null, string.Format(Resources.RtavNoInstalledDevice_Format, Resources.RtavWebcamStr_Text));
    }
}
