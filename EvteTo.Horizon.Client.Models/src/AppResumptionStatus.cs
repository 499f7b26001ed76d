namespace Horizon.Client.Models
{
    /// <summary>
    /// App Resumption status.
    /// </summary>
    public enum AppResumptionStatus
    {
        /// <summary>
        /// App does not satisfy.
        /// </summary>
        Init,

        /// <summary>
        /// App is to be resumed.
        /// </summary>
        ToDo,

        /// <summary>
        /// App resumption is ready to start resumption.
        /// </summary>
        Ready,

        /// <summary>
        /// App is already resumed (running).
        /// </summary>
        Done
    }
}
