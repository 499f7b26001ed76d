/*
 * Per-session readiness of drive sharing, numbered 0 to 3, with Display names in the
 * StorageDriveSessionState.Member pattern. UsbSessionState has the same four members and values.
 */
namespace EvteTo.Horizon.Client.Contracts;

using System.ComponentModel.DataAnnotations;

public enum StorageDriveSessionState
{
  [Display(Name = nameof(StorageDriveSessionState) + "." + nameof(Initializing))]
  Initializing = 0,
  [Display(Name = nameof(StorageDriveSessionState) + "." + nameof(Ready))]
  Ready = 1,
  [Display(Name = nameof(StorageDriveSessionState) + "." + nameof(NotAvailable))]
  NotAvailable = 2,
  [Display(Name = nameof(StorageDriveSessionState) + "." + nameof(Disabled))]
  Disabled = 3
}
