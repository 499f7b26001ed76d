namespace EvteTo.Horizon.Client.Contracts;

using System.ComponentModel.DataAnnotations;

/// <summary>
/// Represents session state for USB redirection.
/// </summary>
public enum UsbSessionState
{
  /// <summary>
  /// Initializing. Feature is not ready for USB redirection.
  /// </summary>
  [Display(Name = nameof(UsbSessionState) + "." + nameof(Initializing))]
  Initializing = 0,

  /// <summary>
  /// Ready for USB redirection.
  /// </summary>
  [Display(Name = nameof(UsbSessionState) + "." + nameof(Ready))]
  Ready = 1,

  /// <summary>
  /// USB redirection is not available due to no virtual channel available.
  /// </summary>
  [Display(Name = nameof(UsbSessionState) + "." + nameof(NotAvailable))]
  NotAvailable = 2,

  /// <summary>
  /// USB redirection disabled.
  /// </summary>
  [Display(Name = nameof(UsbSessionState) + "." + nameof(Disabled))]
  Disabled = 3
}
