using System.Reflection;
using Horizon.Client.Models.Services;
using Horizon.Client.SDK;
using Xunit;

namespace Horizon.Client.Tests;

public class RtavServiceTests
{
    [Fact]
    public void MicrophoneChoiceReadsBackByItsOption()
    {
        var rtav = new RtavService(PropertyStore.Create<IHorizonClient>());

        rtav.PreferredMicrophone = null;
        Assert.Same(rtav.AllMicrophoneDevice, rtav.PreferredMicrophone);

        rtav.PreferredMicrophone = rtav.DefaultMicrophoneDevice;
        Assert.Same(rtav.DefaultMicrophoneDevice, rtav.PreferredMicrophone);

        rtav.PreferredMicrophone = new HorizonRtavDeviceInfo("usb-mic", "USB microphone") { Option = HorizonRtavDeviceOption.Preferred };
        Assert.Equal("usb-mic", rtav.PreferredMicrophone.Id);
    }

    /// <summary>
    /// An interface whose properties keep what is set on them.
    /// </summary>
    public class PropertyStore : DispatchProxy
    {
        private readonly Dictionary<string, object?> values = new();

        public static T Create<T>() where T : class => Create<T, PropertyStore>();

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            var name = method!.Name;
            if (name.StartsWith("set_"))
            {
                values[name[4..]] = args![0];
                return null;
            }
            if (name.StartsWith("get_") && values.TryGetValue(name[4..], out var value))
            {
                return value;
            }
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }
}
