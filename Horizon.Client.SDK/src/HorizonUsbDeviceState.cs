using System.ComponentModel.DataAnnotations;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// USB device state.
    /// </summary>
    public enum HorizonUsbDeviceState
    {
        /// <summary>
        /// Device is unshared.
        /// </summary>
        Unshared = 0,
        /// <summary>
        /// Device is shared.
        /// </summary>
        Shared,
        /// <summary>
        /// Device is sharing.
        /// </summary>
        Sharing,
        /// <summary>
        /// Device is unsharing.
        /// </summary>
        Unsharing,
        /// <summary>
        /// Device is used by another session.
        /// </summary>
        UsedByAnotherSession,
        /// <summary>
        /// Device is used by another process.
        /// </summary>
        UsedByAnotherProcess,
        /// <summary>
        /// Device is used by folder redirection.
        /// </summary>
        UsedByFolderRedirection,
        /// <summary>
        /// Device is used by storage drive redirection.
        /// </summary>
        UsedByStorageDriveRedirection
    }

}
