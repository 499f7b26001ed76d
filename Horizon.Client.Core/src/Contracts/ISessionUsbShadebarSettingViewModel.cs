/*
 * View-model for a session's USB settings: device rows, visibility, two auto-connect toggles each
 * with an Enabled flag, a state text and a loading command.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Horizon.Client.Contracts
{
    public interface ISessionUsbShadebarSettingViewModel
    {
        ObservableCollection<IUsbDeviceSettingView> UsbDevices { get; }

        bool UsbDevicesVisible { get; }

        bool AutoConnectUsbOnStartup { get; set; }

        bool AutoConnectUsbOnStartupEnabled { get; }

        bool AutoConnectUsbOnInsert { get; set; }

        bool AutoConnectUsbOnInsertEnabled { get; }

        string UsbSessionStateText { get; }
        ICommand LoadingDevicesCommand { get; }
    }
}
