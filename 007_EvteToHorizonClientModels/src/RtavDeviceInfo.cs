using System;
using System.Collections.Generic;
using System.Linq;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.Models.Contracts;

namespace EvteTo.Horizon.Client.Models
{
    public class RtavDeviceInfo : IRtavDeviceInfo
    {
        public RtavDeviceInfo() { }

        /// <summary>
        /// Leaves MicrophoneOption at the enum's default value.
        /// </summary>
        public RtavDeviceInfo(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public RtavDeviceInfo(string id, string name, RtavMicrophoneOption option)
        {
            Id = id;
            Name = name;
            MicrophoneOption = option;
        }

        public RtavDeviceInfo(IHorizonRtavDeviceInfo devInfo)
        {
            Id = devInfo.Id;
            Name = devInfo.Name;
            // Devices built from the SDK always start with the Private microphone option.
            MicrophoneOption = RtavMicrophoneOption.Private;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public RtavMicrophoneOption MicrophoneOption { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class RunningApplication : IRunningApplication
    {
        /// <summary>
        /// Properties read through to this object on every access, not a snapshot.
        /// </summary>
        private IHorizonRunningApplication runningApp;

        public string Name => runningApp.Name;

        public string Icon => runningApp.Icon;

        public string Status => runningApp.Status;

        public string ApplicationId => runningApp.ApplicationId;

        /// <summary>
        /// A new list per read; a null SDK list yields an empty list, never null.
        /// </summary>
        public IReadOnlyList<uint> AppWindowIds => runningApp.AppWindowIds?.ToList() ?? new List<uint>();

        public RunningApplication(IHorizonRunningApplication runnningApp)
        {
            this.runningApp = runnningApp;
        }
    }
}
