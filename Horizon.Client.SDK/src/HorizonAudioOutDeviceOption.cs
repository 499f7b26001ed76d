namespace Horizon.Client.SDK
{
    /// <summary>
    /// Describes the options for the audio-out device.
    /// </summary>
    public enum HorizonAudioOutDeviceOption
    {
        /// <summary>
        /// Sets to the default audio-out device.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Sets all the audio-out devices on this machine.
        /// </summary>
        All,

        /// <summary>
        /// Sets to the custom audio-out devices.
        /// </summary>
        Custom,
    }
}
