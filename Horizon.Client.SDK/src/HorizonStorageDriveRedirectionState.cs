using System.ComponentModel.DataAnnotations;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// Storage drive redirection state.
    /// </summary>
    public enum HorizonStorageDriveRedirectionState
    {
        /// <summary>
        /// The session is initializing.
        /// </summary>
        [Display(Name = "StorageDriveSessionState.Initializing")]
        Initializing,
        /// <summary>
        /// Storage drive redirection is ready.
        /// </summary>
        [Display(Name = "StorageDriveSessionState.Ready")]
        Ready,
        /// <summary>
        /// Storage drive redirection is not available.
        /// </summary>
        [Display(Name = "StorageDriveSessionState.NotAvailable")]
        NotAvailable,
        /// <summary>
        /// Storage drive redirection is disabled.
        /// </summary>
        [Display(Name = "StorageDriveSessionState.Disabled")]
        Disabled
    }
}
