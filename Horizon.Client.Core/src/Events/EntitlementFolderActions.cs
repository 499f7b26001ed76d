/*
 * Lists the entitlement folder operations that can be started and, separately, the Done results
 * for add, delete, rename, entitlement, color and favorite changes.
 */
namespace Horizon.Client.Events
{
    public enum EntitlementFolderActions
    {
        CreateFolder,
        CreateFolderFromFavorites,
        CreateSubfolder,
        EditFolder
    }

    public enum EntitlementFolderDoneActions
    {
        AddFolderDone,
        DeleteFolderDone,
        EditFolderNameDone,
        EditFolderEntitlementsDone,
        EditFolderColorTypeDone,
        SetFavoriteDone
    }
}
