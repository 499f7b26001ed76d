namespace Horizon.Client.Platforms.Windows.Services.Jumplist;

/// <summary>
/// The items the user removed from the jump list since it was last applied.
/// </summary>
public class JumpItemsRemovedEventArgs(IList<JumpItem>? removedItems) : EventArgs
{
    public IList<JumpItem>? RemovedItems { get; } = removedItems;
}
