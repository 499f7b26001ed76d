/*
 * Maps storage-drive states and redirection states to localized descriptions, and classifies drive
 * states as connected, available or pending.
 */
using Horizon.Client.Assets;
using Horizon.Client.SDK;

namespace Horizon.Client.Extensions;

public static class StorageDriveStateExtensions
{
    /// <summary>
    /// Shared, Unshared and any other unlisted state have no text and give null, so callers must
    /// handle a null description.
    /// </summary>
    public static string? GetDescription(this HorizonStorageDriveState state) => state switch
    {
        HorizonStorageDriveState.Sharing => Resources.StorageDriveState_Sharing,
        HorizonStorageDriveState.Unsharing => Resources.StorageDriveState_Unsharing,
        HorizonStorageDriveState.UsedByAnotherSession => Resources.StorageDriveState_UsedByAnotherSession,
        HorizonStorageDriveState.UsedByAnotherProcess => Resources.StorageDriveState_UsedByAnotherProcess,
        HorizonStorageDriveState.UsedByFolderRedirection => Resources.StorageDriveState_UsedByFolderRedirection,
        HorizonStorageDriveState.Unsupported => Resources.StorageDriveState_Unsupported,
        HorizonStorageDriveState.AccessDenied => Resources.StorageDriveState_AccessDenied,
        _ => null
    };

    /// <summary>
    /// Shared and both transitional states count as connected; Unshared does not.
    /// </summary>
    public static bool IsConnected(this HorizonStorageDriveState state) => state is
        HorizonStorageDriveState.Shared or
        HorizonStorageDriveState.Sharing or
        HorizonStorageDriveState.Unsharing;

    /// <summary>
    /// Available means exactly Shared, Unshared or one of the two transitions. Every reason-bearing
    /// state other than the transitions, such as AccessDenied or UsedByAnotherSession, is
    /// unavailable.
    /// </summary>
    public static bool IsAvailable(this HorizonStorageDriveState state) => state is
        HorizonStorageDriveState.Shared or
        HorizonStorageDriveState.Unshared or
        HorizonStorageDriveState.Sharing or
        HorizonStorageDriveState.Unsharing;

    /// <summary>
    /// Pending is exactly the transitional pair, which is a subset of both IsConnected and
    /// IsAvailable.
    /// </summary>
    public static bool IsPending(this HorizonStorageDriveState state) => state is
        HorizonStorageDriveState.Sharing or
        HorizonStorageDriveState.Unsharing;

    /// <summary>
    /// Only Initializing, NotAvailable and Disabled have text; every other redirection state gives
    /// null.
    /// </summary>
    public static string? GetDescription(this HorizonStorageDriveRedirectionState state) => state switch
    {
        HorizonStorageDriveRedirectionState.Initializing => Resources.StorageDriveSessionState_Initializing,
        HorizonStorageDriveRedirectionState.NotAvailable => Resources.StorageDriveSessionState_NotAvailable,
        HorizonStorageDriveRedirectionState.Disabled => Resources.StorageDriveSessionState_Disabled,
        _ => null
    };
}
