using System;
using System.Collections.Generic;
using System.Linq;
#if EVTETO_MODELS
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.Models.Contracts;
#endif

namespace Horizon.Client.SDK
{
    public class HorizonRtavDeviceInfo
    {
        public HorizonRtavDeviceInfo() { }

        /// <summary>
        /// Leaves Option at the enum's default value.
        /// </summary>
        public HorizonRtavDeviceInfo(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public HorizonRtavDeviceInfo(string id, string name, HorizonRtavDeviceOption option)
        {
            Id = id;
            Name = name;
            Option = option;
        }

#if EVTETO_MODELS
        public RtavDeviceInfo(IHorizonRtavDeviceInfo devInfo)
        {
            Id = devInfo.Id;
            Name = devInfo.Name;
            // Devices built from the SDK always start with the Private microphone option.
            MicrophoneOption = RtavMicrophoneOption.Private;
        }
#endif

        public string Id { get; private set; }

        public string Name { get; private set; }

        public HorizonRtavDeviceOption Option { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

#if EVTETO_MODELS
    // The other version's running-application model; the SDK builds only the device info above.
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
#endif
}
