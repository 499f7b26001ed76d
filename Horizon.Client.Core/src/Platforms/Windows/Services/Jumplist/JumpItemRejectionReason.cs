namespace Horizon.Client.Platforms.Windows.Services.Jumplist;

/// <summary>
/// Why the shell refused a jump item when the list was applied.
/// </summary>
public enum JumpItemRejectionReason
{
    InvalidItem = 1,
    NoRegisteredHandler = 2,
    RemovedByUser = 3,
}
