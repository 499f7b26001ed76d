/*
 * Checks that PreferredMicrophone reads back through its option. Null reads back as the same
 * all-microphones device instance, the default device reads back as itself, and a Preferred device
 * reads back by its Id.
 */
using Horizon.Client.Models.Services;
using Horizon.Client.SDK;
using Xunit;

namespace Horizon.Client.Tests;

public class RtavServiceTests
{
    [Fact]
    public void MicrophoneChoiceReadsBackByItsOption()
    {
        var rtav = new RtavService(Fake<IHorizonClient>.Create());

        rtav.PreferredMicrophone = null;
        Assert.Same(rtav.AllMicrophoneDevice, rtav.PreferredMicrophone);

        rtav.PreferredMicrophone = rtav.DefaultMicrophoneDevice;
        Assert.Same(rtav.DefaultMicrophoneDevice, rtav.PreferredMicrophone);

        rtav.PreferredMicrophone = new HorizonRtavDeviceInfo("usb-mic", "USB microphone") { Option = HorizonRtavDeviceOption.Preferred };
        Assert.Equal("usb-mic", rtav.PreferredMicrophone.Id);
    }
}
