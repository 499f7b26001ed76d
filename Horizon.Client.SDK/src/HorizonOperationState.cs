/*
 * Mutable holder for an operation's progress value and its state: in progress, completed,
 * cancelled or failed.
 */
namespace Horizon.Client.SDK
{
    public class HorizonOperationState
    {
        public enum States
        {
            InProgress,
            Completed,
            Cancelled,
            Failed
        }

        public int Progress { get; set; }

        public States State { get; set; }
    }
}
