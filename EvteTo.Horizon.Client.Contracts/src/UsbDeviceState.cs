/*
 * State of one USB device, read through IUsbDevice.State, with Display names in the
 * UsbDeviceState.Member pattern. Values 0 to 6 line up with StorageDriveState. Value 7 here marks
 * a device used by storage drive redirection, where StorageDriveState has Unsupported.
 */
namespace EvteTo.Horizon.Client.Contracts;

using System.ComponentModel.DataAnnotations;

public enum UsbDeviceState
{
  [Display(Name = nameof(UsbDeviceState) + "." + nameof(Unshared))]
  Unshared = 0,
  [Display(Name = nameof(UsbDeviceState) + "." + nameof(Shared))]
  Shared = 1,
  [Display(Name = nameof(UsbDeviceState) + "." + nameof(Sharing))]
  Sharing = 2,
  [Display(Name = nameof(UsbDeviceState) + "." + nameof(Unsharing))]
  Unsharing = 3,
  [Display(Name = nameof(UsbDeviceState) + "." + nameof(UsedByAnotherSession))]
  UsedByAnotherSession = 4,
  [Display(Name = nameof(UsbDeviceState) + "." + nameof(UsedByAnotherProcess))]
  UsedByAnotherProcess = 5,
  [Display(Name = nameof(UsbDeviceState) + "." + nameof(UsedByFolderRedirection))]
  UsedByFolderRedirection = 6,
  [Display(Name = nameof(UsbDeviceState) + "." + nameof(UsedByStorageDriveRedirection))]
  UsedByStorageDriveRedirection = 7
}
