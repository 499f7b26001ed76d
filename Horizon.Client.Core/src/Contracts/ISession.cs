/*
 * Declares one launched desktop, application or collaboration session: its link back to the owning
 * IServer and the SDK session, display and USB settings, and calls to connect, switch to,
 * minimize, disconnect, log off, reset or restart it.
 */
using System;
using System.Collections.Generic;

using Horizon.Client.SDK;

namespace Horizon.Client.Contracts
{
    /// <summary>
    /// Session is the facade to handle all the session specific tasks
    /// </summary>
    public interface ISession
    {
        IServer Server { get; }

        IHorizonSession HorizonSession { get; }

        IHorizonRemoteContext RemoteContext { get; }

        string Id { get; }

        string Name { get; }

        bool IsDesktop { get; }

        bool IsApplication { get; }

        bool IsCollaboration { get; }

        bool CanReset { get; }

        bool CanRestart { get; }

        void SwitchTo();

        void Minimize();

        HorizonProtocol Protocol { get; }
        ISessionPreference Preference { get; }

        /// <summary>
        /// Nullable, so the layout can be left unset for a launch.
        /// </summary>
        HorizonDesktopLayout? LaunchDesktopLayout { get; set; }

        IList<int> LaunchSelectedMonitors { get; set; }

        bool IsMeaningful { get; }

        bool InPrelaunchMode { get; }

        /// <summary>
        /// A count in minutes; the LogoffAfterDisconnectValue enum names -1 as Immediately, 0 as
        /// Never and 1 as MinMinutes.
        /// </summary>
        int LogoffAfterDisconnectMins { get; }

        bool IsForeverSession { get; }

        bool IsMultiLaunchMode { get; }

        bool IsActivated { get; }

        bool AutoConnectUsbOnStartup { get; set; }

        bool AutoConnectUsbOnInsert { get; set; }

        bool Connect(IPreference preference);

        void Disconnect();

        string GetJumpListIconWithPath();

        void SetActivated(bool activated);

        void Logoff();

        void Reset();

        void Restart();

        /// <summary>
        /// Devices are (vid, pid) Tuple&lt;int, int&gt; pairs in a HashSet; tuples compare by
        /// value, so a pair given twice is kept once.
        /// </summary>
        void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>> vidpidList);
        void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>> vidpidList);
    }
}
