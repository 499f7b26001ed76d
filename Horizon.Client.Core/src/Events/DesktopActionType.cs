/*
 * Names the two desktop actions: Restart (0) and Reset (1).
 */
namespace Horizon.Client.Events
{
    public enum DesktopActionType
    {
        Restart,
        Reset
    }
}
