using Horizon.Client.Contracts;
using System;

namespace Horizon.Client.Models
{
    /// <summary>
    /// Used to store information on the tag property of a device item when the user selects/unselects the item.
    /// </summary>
    public class DeviceSelectionTag
    {
        /// <summary>
        /// All three start as empty strings rather than null.
        /// </summary>
        public string Type { get; set; } = string.Empty;

        public string DeviceId { get; set; } = string.Empty;

        public string DeviceName { get; set; } = string.Empty;
    }
}
