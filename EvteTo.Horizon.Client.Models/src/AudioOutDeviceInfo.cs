/*
 * Holds an audio output device's Guid and Description, built either from plain strings or from an
 * SDK device record, with value equality on both fields.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models
{
    public class AudioOutDeviceInfo : IAudioOutDeviceInfo
    {
        public string Guid { get; }

        public string Description { get; }

        public AudioOutDeviceInfo(string guid, string description)
        {
            this.Guid = guid;
            this.Description = description;
        }

        public AudioOutDeviceInfo(EvteTo.Horizon.Client.SDK.IHorizonAudioOutDeviceInfo deviceInfo)
        {
            this.Guid = deviceInfo.Guid;
            this.Description = deviceInfo.Description;
        }

        /// <summary>
        /// Accepts any IAudioOutDeviceInfo implementation, so a device of another class compares
        /// equal when both Guid and Description match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is IAudioOutDeviceInfo))
            {
                return false;
            }

            var obj2 = obj as IAudioOutDeviceInfo;
            return (this.Guid == obj2.Guid) && (this.Description == obj2.Description);
        }

        /// <summary>
        /// XOR of the two string hashes, which stays consistent with Equals because equal objects
        /// share both strings.
        /// </summary>
        public override int GetHashCode()
        {
            return (Guid.GetHashCode() ^ Description.GetHashCode());
        }

        bool System.IEquatable<IAudioOutDeviceInfo>.Equals(IAudioOutDeviceInfo other)
        {
            return (this.Guid == other?.Guid) && (this.Description == other?.Description);
        }

        /// <summary>
        /// The string form is the Description alone.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
    }
}
