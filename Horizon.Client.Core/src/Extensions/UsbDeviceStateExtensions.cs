/*
 * Maps SDK USB device and redirection states to localized description strings, and classifies
 * device states with three boolean predicates. The predicates nest: every state IsPending accepts
 * is also accepted by IsConnected, and every state IsConnected accepts is also accepted by
 * IsAvailable. Any state without a listed case yields null or false.
 */
using Horizon.Client.Assets;
using Horizon.Client.SDK;

namespace Horizon.Client.Extensions
{
    public static class UsbDeviceStateExtensions
    {
        /// <summary>
        /// Only transitional or in-use states get text; Shared, Unshared and any other value return
        /// null, so callers must handle a missing description.
        /// </summary>
        public static string? GetDescription(this HorizonUsbDeviceState state)
        {
            return state switch
            {
                HorizonUsbDeviceState.Sharing => Resources.UsbDeviceState_Sharing,
                HorizonUsbDeviceState.Unsharing => Resources.UsbDeviceState_Unsharing,
                HorizonUsbDeviceState.UsedByAnotherSession => Resources.UsbDeviceState_UsedByAnotherSession,
                HorizonUsbDeviceState.UsedByAnotherProcess => Resources.UsbDeviceState_UsedByAnotherProcess,
                HorizonUsbDeviceState.UsedByFolderRedirection => Resources.UsbDeviceState_UsedByFolderRedirection,
                HorizonUsbDeviceState.UsedByStorageDriveRedirection => Resources.UsbDeviceState_UsedByStorageDriveRedirection,
                _ => null,
            };
        }

        /// <summary>
        /// Shared counts as connected, as do both transitional states; Unshared does not.
        /// </summary>
        public static bool IsConnected(this HorizonUsbDeviceState state)
        {
            return state switch
            {
                HorizonUsbDeviceState.Shared
                or HorizonUsbDeviceState.Sharing
                or HorizonUsbDeviceState.Unsharing => true,

                _ => false
            };
        }

        /// <summary>
        /// Adds Unshared to the connected set; in-use states such as UsedByAnotherSession count as
        /// unavailable.
        /// </summary>
        public static bool IsAvailable(this HorizonUsbDeviceState state)
        {
            return state switch
            {
                HorizonUsbDeviceState.Unshared
                or HorizonUsbDeviceState.Shared
                or HorizonUsbDeviceState.Sharing
                or HorizonUsbDeviceState.Unsharing => true,

                _ => false
            };
        }

        public static bool IsPending(this HorizonUsbDeviceState state)
        {
            return state switch
            {
                HorizonUsbDeviceState.Sharing
                or HorizonUsbDeviceState.Unsharing => true,

                _ => false
            };
        }

        /// <summary>
        /// Returns text only for Initializing, NotAvailable and Disabled; every other redirection
        /// state yields null.
        /// </summary>
        public static string? GetDescription(this HorizonUsbRedirectionState state)
        {
            return state switch
            {
                HorizonUsbRedirectionState.Initializing => Resources.UsbSessionState_Initializing,
                HorizonUsbRedirectionState.NotAvailable => Resources.UsbSessionState_NotAvailable,
                HorizonUsbRedirectionState.Disabled => Resources.UsbSessionState_Disabled,
                _ => null,
            };
        }
    }
}
