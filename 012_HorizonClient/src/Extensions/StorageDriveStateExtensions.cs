using Horizon.Client.Assets;
using Horizon.Client.SDK;

namespace Horizon.Client.Extensions;

public static class StorageDriveStateExtensions
{
    /// <summary>
    /// Returns null for states without a message, including SHARED and AVAILABLE.
    /// </summary>
    public static string? GetDescription(this HorizonStorageDriveState state) => state switch
    {
        HorizonStorageDriveState.REDIRECTION_STATE_SHARING => Resources.StorageDriveState_Sharing,
        HorizonStorageDriveState.REDIRECTION_STATE_UNSHARING => Resources.StorageDriveState_Unsharing,
        HorizonStorageDriveState.REDIRECTION_STATE_USED_BY_ANOTHER_SESSION => Resources.StorageDriveState_UsedByAnotherSession,
        HorizonStorageDriveState.REDIRECTION_STATE_USED_BY_ANOTHER_PROCESS => Resources.StorageDriveState_UsedByAnotherProcess,
        HorizonStorageDriveState.REDIRECTION_STATE_USED_BY_FOLDER_REDIRECTION => Resources.StorageDriveState_UsedByFolderRedirection,
        HorizonStorageDriveState.REDIRECTION_STATE_UNSUPPORTED_REDIRECTION => Resources.StorageDriveState_Unsupported,
        HorizonStorageDriveState.REDIRECTION_STATE_ACCESS_DENIED => Resources.StorageDriveState_AccessDenied,
        _ => null
    };

    /// <summary>
    /// Transitional states count as connected, so an unsharing drive still reports connected until
    /// it settles.
    /// </summary>
    public static bool IsConnected(this HorizonStorageDriveState state) => state is
        HorizonStorageDriveState.REDIRECTION_STATE_SHARED or
        HorizonStorageDriveState.REDIRECTION_STATE_SHARING or
        HorizonStorageDriveState.REDIRECTION_STATE_UNSHARING;

    /// <summary>
    /// Available adds AVAILABLE to the connected states.
    /// </summary>
    public static bool IsAvailable(this HorizonStorageDriveState state) => state is
        HorizonStorageDriveState.REDIRECTION_STATE_SHARED or
        HorizonStorageDriveState.REDIRECTION_STATE_AVAILABLE or
        HorizonStorageDriveState.REDIRECTION_STATE_SHARING or
        HorizonStorageDriveState.REDIRECTION_STATE_UNSHARING;

    /// <summary>
    /// Pending covers only the two transitional states, a subset of both checks above.
    /// </summary>
    public static bool IsPending(this HorizonStorageDriveState state) => state is
        HorizonStorageDriveState.REDIRECTION_STATE_SHARING or
        HorizonStorageDriveState.REDIRECTION_STATE_UNSHARING;

    public static string? GetDescription(this HorizonStorageDriveRedirectionState state) => state switch
    {
        HorizonStorageDriveRedirectionState.INITIALIZING => Resources.StorageDriveSessionState_Initializing,
        HorizonStorageDriveRedirectionState.NOT_AVAILABLE => Resources.StorageDriveSessionState_NotAvailable,
        HorizonStorageDriveRedirectionState.DISABLED => Resources.StorageDriveSessionState_Disabled,
        _ => null
    };
}
