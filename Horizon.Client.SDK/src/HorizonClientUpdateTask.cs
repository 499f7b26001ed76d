/*
 * Immutable step-and-percent pair that the updater passes to UpdateProgress subscribers.
 */
namespace Horizon.Client.SDK;

internal class HorizonClientUpdateTask(HorizonAutoUpdateAction action, int progress) : IHorizonClientUpdateTask
{
    public HorizonAutoUpdateAction Action { get; } = action;

    public int Progress { get; } = progress;
}
