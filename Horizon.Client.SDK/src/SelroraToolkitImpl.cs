namespace Horizon.Client.SDK
{
    public enum DispatcherOperationStatus
    {
        Pending,
        Aborted,
        Completed,
        Executing
    }

    /// <summary>
    /// Describes horizon client type
    /// </summary>
    public enum ClientType
    {
        Unknown,

        /// <summary>
        /// The legacy horizon client
        /// </summary>
        HorizonLegacyClient,

        /// <summary>
        /// The universal horizon client
        /// </summary>
        HorizonAvaloniaClient,
    }
}
