/*
 * State of one drive, read through IStorageDrive.State, with Display names in the
 * StorageDriveState.Member pattern. Values 0 to 6 match UsbDeviceState member for member. Value 7
 * differs: it is Unsupported here but UsedByStorageDriveRedirection in UsbDeviceState.
 * AccessDenied at 8 has no USB counterpart.
 */
namespace EvteTo.Horizon.Client.Contracts;

using System.ComponentModel.DataAnnotations;

public enum StorageDriveState
{
  [Display(Name = nameof(StorageDriveState) + "." + nameof(Unshared))]
  Unshared = 0,
  [Display(Name = nameof(StorageDriveState) + "." + nameof(Shared))]
  Shared = 1,
  [Display(Name = nameof(StorageDriveState) + "." + nameof(Sharing))]
  Sharing = 2,
  [Display(Name = nameof(StorageDriveState) + "." + nameof(Unsharing))]
  Unsharing = 3,
  [Display(Name = nameof(StorageDriveState) + "." + nameof(UsedByAnotherSession))]
  UsedByAnotherSession = 4,
  [Display(Name = nameof(StorageDriveState) + "." + nameof(UsedByAnotherProcess))]
  UsedByAnotherProcess = 5,
  [Display(Name = nameof(StorageDriveState) + "." + nameof(UsedByFolderRedirection))]
  UsedByFolderRedirection = 6,
  [Display(Name = nameof(StorageDriveState) + "." + nameof(Unsupported))]
  Unsupported = 7,
  [Display(Name = nameof(StorageDriveState) + "." + nameof(AccessDenied))]
  AccessDenied = 8
}
