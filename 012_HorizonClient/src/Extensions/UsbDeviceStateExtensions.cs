using Horizon.Client.Assets;
using Horizon.Client.SDK;

namespace Horizon.Client.Extensions
{
    /// <summary>
    /// Maps USB device and redirection states to user-facing text and to the state groups the UI
    /// checks.
    /// </summary>
    public static class UsbDeviceStateExtensions
    {
        /// <summary>
        /// Returns null for states without a description, including connected and available, so
        /// callers must handle null.
        /// </summary>
        public static string? GetDescription(this HorizonUsbDeviceState state)
        {
            return state switch
            {
                HorizonUsbDeviceState.HUSB_STATE_SHARING => Resources.UsbDeviceState_Sharing,
                HorizonUsbDeviceState.HUSB_STATE_UNSHARING => Resources.UsbDeviceState_Unsharing,
                HorizonUsbDeviceState.HUSB_STATE_USED_BY_ANOTHER_SESSION => Resources.UsbDeviceState_UsedByAnotherSession,
                HorizonUsbDeviceState.HUSB_STATE_USED_BY_ANOTHER_PROCESS => Resources.UsbDeviceState_UsedByAnotherProcess,
                HorizonUsbDeviceState.HUSB_STATE_USED_BY_FOLDER_REDIRECTION => Resources.UsbDeviceState_UsedByFolderRedirection,
                HorizonUsbDeviceState.HUSB_STATE_USED_BY_STORAGE_DRIVE_REDIRECTION => Resources.UsbDeviceState_UsedByStorageDriveRedirection,
                _ => null,
            };
        }

        /// <summary>
        /// Sharing and unsharing count as connected while the transition is in progress.
        /// </summary>
        public static bool IsConnected(this HorizonUsbDeviceState state)
        {
            return state switch
            {
                HorizonUsbDeviceState.HUSB_STATE_CONNECTED
                or HorizonUsbDeviceState.HUSB_STATE_SHARING
                or HorizonUsbDeviceState.HUSB_STATE_UNSHARING => true,

                _ => false
            };
        }

        /// <summary>
        /// Every connected state is also available; this is a superset of IsConnected.
        /// </summary>
        public static bool IsAvailable(this HorizonUsbDeviceState state)
        {
            return state switch
            {
                HorizonUsbDeviceState.HUSB_STATE_AVAILABLE
                or HorizonUsbDeviceState.HUSB_STATE_CONNECTED
                or HorizonUsbDeviceState.HUSB_STATE_SHARING
                or HorizonUsbDeviceState.HUSB_STATE_UNSHARING => true,

                _ => false
            };
        }

        /// <summary>
        /// Pending is exactly the two transition states.
        /// </summary>
        public static bool IsPending(this HorizonUsbDeviceState state)
        {
            return state switch
            {
                HorizonUsbDeviceState.HUSB_STATE_SHARING
                or HorizonUsbDeviceState.HUSB_STATE_UNSHARING => true,

                _ => false
            };
        }

        /// <summary>
        /// Returns null for redirection states other than the three listed.
        /// </summary>
        public static string? GetDescription(this HorizonUsbRedirectionState state)
        {
            return state switch
            {
                HorizonUsbRedirectionState.HORIZON_USB_REDIRECTION_STATE_INITIALIZING => Resources.UsbSessionState_Initializing,
                HorizonUsbRedirectionState.HORIZON_USB_REDIRECTION_STATE_NOT_AVAILABLE => Resources.UsbSessionState_NotAvailable,
                HorizonUsbRedirectionState.HORIZON_USB_REDIRECTION_STATE_DISABLED => Resources.UsbSessionState_Disabled,
                _ => null,
            };
        }
    }
}
