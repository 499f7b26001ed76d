/*
 * Exposes the client's audio output device list and selection settings. The device and preferred
 * lists are copied from the client on each read, while the preferred list and select option are
 * written straight through to the client. The default and all entries are new placeholder devices
 * built from marker ids and localized text.
 */
using System.Collections.Generic;
using System.Linq;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;

namespace Horizon.Client.Models.Services;

public class AudioOutService(IHorizonClient client) : IAudioOutService
{
    private readonly IHorizonClient client = client;

    public IList<HorizonAudioOutDeviceInfo> DeviceList => [..this.client.AudioOutDeviceList];

    public HorizonAudioOutDeviceInfo DefaultDevice => new("@@DefaultDevice@@", Resources.AudioOutDeviceDefault_Text);

    public HorizonAudioOutDeviceInfo AllDevice => new("@@AllDevice@@", Resources.AudioOutDeviceAll_Text);

    /// <summary>
    /// Null when the client's list is null; otherwise a new list, so adding or removing items does
    /// not reach the client until the list is assigned back.
    /// </summary>
    public IList<HorizonAudioOutDeviceInfo> PreferredDeviceList { get => this.client.AudioOutPreferredDeviceList?.ToList(); set => this.client.AudioOutPreferredDeviceList = value; }

    public HorizonAudioOutDeviceOption DeviceOption { get => this.client.AudioOutDeviceSelectOption; set => this.client.AudioOutDeviceSelectOption = value; }
}
