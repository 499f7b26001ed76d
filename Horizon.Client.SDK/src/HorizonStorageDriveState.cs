using System.ComponentModel.DataAnnotations;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// Storage drive state.
    /// </summary>
    public enum HorizonStorageDriveState
    {
        /// <summary>
        /// Storage drive is unshared.
        /// </summary>
        [Display(Name = "StorageDriveState.Unshared")]
        Unshared,
        /// <summary>
        /// Storage drive is shared.
        /// </summary>
        [Display(Name = "StorageDriveState.Shared")]
        Shared,
        /// <summary>
        /// Storage drive is sharing.
        /// </summary>
        [Display(Name = "StorageDriveState.Sharing")]
        Sharing,
        /// <summary>
        /// Storage drive is unsharing.
        /// </summary>
        [Display(Name = "StorageDriveState.Unsharing")]
        Unsharing,
        /// <summary>
        /// Storage drive is used by other session.
        /// </summary>
        [Display(Name = "StorageDriveState.UsedByAnotherSession")]
        UsedByAnotherSession,
        /// <summary>
        /// Storage drive is used by other process.
        /// </summary>
        [Display(Name = "StorageDriveState.UsedByAnotherProcess")]
        UsedByAnotherProcess,
        /// <summary>
        /// Storage drive is used by folder redirection.
        /// </summary>
        [Display(Name = "StorageDriveState.UsedByFolderRedirection")]
        UsedByFolderRedirection,
        /// <summary>
        /// Storage drive is unsupported.
        /// </summary>
        [Display(Name = "StorageDriveState.Unsupported")]
        Unsupported,
        /// <summary>
        /// Storage drive unsupported because access denied(e.g, not a share drive or user has no permission).
        /// </summary>
        [Display(Name = "StorageDriveState.AccessDenied")]
        AccessDenied,
    }
}
