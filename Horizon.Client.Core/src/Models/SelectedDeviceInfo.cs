using Horizon.Client.Contracts;

namespace Horizon.Client.Models
{
    /// <summary>
    /// Represents information about a selected device for RTAV multi-device scenarios.
    /// </summary>
    public class SelectedDeviceInfo
    {
        /// <summary>
        /// Gets or sets the unique identifier of the device.
        /// </summary>
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the display name of the device.
        /// </summary>
        public string Name { get; set; } = string.Empty;
    }
}
