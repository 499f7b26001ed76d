/*
 * One USB device row in session settings: name, state text, availability and enabled flags, and
 * writable connect and auto-connect toggles.
 */
namespace Horizon.Client.Contracts
{
    public interface IUsbDeviceSettingView
    {
        string Name { get; }

        bool IsAvailable { get; }

        bool IsEnabled { get; }

        bool IsConnected { get; set; }

        string UsbStateText { get; }

        bool AutoConnectUsbOnStartup {get; set;}

        bool AutoConnectUsbOnInsert { get; set; }
    }
}
