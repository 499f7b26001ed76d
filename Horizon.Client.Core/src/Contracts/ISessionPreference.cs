using System;
using System.Collections.Generic;

using Avalonia.Controls;

using Horizon.Client.SDK;
using Horizon.Client.UI;

namespace Horizon.Client.Contracts
{
    /// <summary>
    /// preference version 2, specific for a session, similar to ISession to
    /// ISessionPreference
    /// </summary>
    public interface ISessionPreference
    {
        string Id { get; }
        bool AutoConnectUsbOnStartup { get; set; }
        bool AutoConnectUsbOnInsert { get; set; }
        bool AllowDisplayScaling { get; set; }
        bool IsFullResolution { get; set; }
        /// <summary>
        /// Indicates whether local ime is enabled or not.
        /// </summary>
        bool IsLocalIMEEnabled { get; set; }

        /// <summary>
        /// width in pixel (diaplayscaling is off) (per monitor)
        /// </summary>
        int ResolutionWidth { get; set; }
        int ResolutionHeight { get; set; }

        // the remote system dpi for current selected resolution only
        // should be capped by min/max dpi
        int RemoteSystemDPI { get; set; }

        // Automatic Sync of Toggle Keys to Remote Session Mode:
        // 0 Never;
        // 1 Always;
        // 2 Use when Application is Running in Fullscreen Mode (Default)
        int AutoSyncToggleKeysMode { get; set; }

        // Last monitor index where the client window was displayed
        int LastMonitorIndex { get; set; }

        /// <summary>
        /// it is pcoip or blast
        /// </summary>
        HorizonProtocol? Protocol { get; set; }

        HorizonDesktopLayout DesktopLayout { get; set; }

        /// <summary>
        /// If user's launch layout is custom, save width here
        /// </summary>
        int CustomWidth { get; set; }
        /// If user's launch layout is custom, save height here
        int CustomHeight { get; set; }

        /// <summary>
        /// If customized remote resolution is enabled, save the width here
        /// </summary>
        int CustomizedRemoteResolution { get; set; }

        bool RememberDesktopLayoutEnabled { get; set; }

        HorizonDesktopLayout LastDesktopLayout { get; set; }
        int LastWindowedWidth { get; set; }
        int LastWindowedHeight { get; set; }
        int LastWindowedLeft { get; set; }
        int LastWindowedTop { get; set; }

        List<int> SelectedMonitors { get; set; }

        /// <summary>
        /// USB auto-connect lists are read-only sets; change them through the Add, Remove and Clear
        /// methods so the preference stays consistent.
        /// </summary>
        HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnStartup { get;  }
        FullscreenDisplayMode DisplayMode { get; set; }

        void AddAutoConnectUsbDeviceOnStartup(int vid, int pid);
        void RemoveAutoConnectUsbDeviceOnStartup(int vid, int pid);
        void ClearAutoConnectUsbDeviceOnStartup();

        void AddAutoConnectUsbDeviceOnInsert(int vid, int pid);
        void RemoveAutoConnectUsbDeviceOnInsert(int vid, int pid);
        void ClearAutoConnectUsbDeviceOnInsert();

        HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnInsert {  get; }

        /// <summary>
        /// Null means no per-id choice is stored, as distinct from false.
        /// </summary>
        bool? GetMultiSessionEnabled(string id);
        void SetMultiSessionEnabled(string id, bool enabled);
    }
}
