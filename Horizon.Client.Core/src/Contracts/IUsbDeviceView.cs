/*
 * One USB device's display state, like IUsbDeviceSettingView but without a state text.
 */
namespace Horizon.Client.Contracts
{
    public interface IUsbDeviceView
    {
        string Name { get; }

        bool IsAvailable { get; }

        bool IsEnabled { get; }

        bool IsConnected { get; set; }

        bool AutoConnectUsbOnStartup { get; set; }

        bool AutoConnectUsbOnInsert { get; set; }
    }
}
