namespace Horizon.Client.Platforms.Windows.Services.Jumplist;

/// <summary>
/// The items the last Apply could not add, each with its reason at the same index.
/// </summary>
public class JumpItemsRejectedEventArgs(IList<JumpItem>? rejectedItems, IList<JumpItemRejectionReason>? rejectionReasons) : EventArgs
{
    public IList<JumpItem>? RejectedItems { get; } = rejectedItems;

    public IList<JumpItemRejectionReason>? RejectionReasons { get; } = rejectionReasons;
}
