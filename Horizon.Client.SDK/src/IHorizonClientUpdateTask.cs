using System;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// The client deployment task information.
    /// </summary>
    public interface IHorizonClientUpdateTask
    {
        /// <summary>
        /// Gets the current client deployment action.
        /// </summary>
        HorizonAutoUpdateAction Action { get; }

        /// <summary>
        /// Gets the client deployment progress.
        /// </summary>
        int Progress { get; }
    }

}
