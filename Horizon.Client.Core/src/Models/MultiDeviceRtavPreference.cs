using System.Collections.Generic;
using System.Linq;
using Horizon.Client.Contracts;

namespace Horizon.Client.Models
{
    /// <summary>
    /// Represents user preferences for multi-device RTAV settings.
    /// Storage class used to materialize RTAV preferences before connection establishment.
    /// </summary>
    public class MultiDeviceRtavPreference
    {
        /// <summary>
        /// Gets or sets whether the user wants to remember their device selections.
        /// </summary>
        public bool RememberPreference { get; set; }

        /// <summary>
        /// Gets or sets the list of selected audio devices.
        /// </summary>
        public List<SelectedDeviceInfo> SelectedAudioDevices { get; set; } = new List<SelectedDeviceInfo>();

        /// <summary>
        /// Gets or sets the list of selected microphone devices.
        /// </summary>
        public List<SelectedDeviceInfo> SelectedMicrophoneDevices { get; set; } = new List<SelectedDeviceInfo>();

        /// <summary>
        /// Gets or sets the list of selected webcam devices.
        /// </summary>
        public List<SelectedDeviceInfo> SelectedWebcamDevices { get; set; } = new List<SelectedDeviceInfo>();

        /// <summary>
        /// Gets whether any microphone or webcam devices are currently selected in this preference.
        /// </summary>
        public bool HasDevicesSelected()
        {
            // Audio devices are not counted, so only microphone or webcam selections make this
            // true. A null list counts as empty.
            return (SelectedMicrophoneDevices?.Any() ?? false) ||
                   (SelectedWebcamDevices?.Any() ?? false);
        }

        /// <summary>
        /// Clears all selected devices.
        /// </summary>
        public void ClearSelections()
        {
            // Null lists are skipped and stay null. RememberPreference is also reset, so a cleared
            // preference is not kept as remembered.
            SelectedAudioDevices?.Clear();
            SelectedMicrophoneDevices?.Clear();
            SelectedWebcamDevices?.Clear();
            RememberPreference = false;
        }
    }
}
