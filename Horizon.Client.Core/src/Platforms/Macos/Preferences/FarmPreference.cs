/*
 * Stores per-farm session preferences in macOS user defaults. Each value is keyed by a setting
 * name plus the broker id and farm id given at construction. The USB auto-connect flags and the
 * two USB device lists go straight through IUserDefaults on every access, so the object caches
 * nothing. Device-list edits read the list, change it, then write it back through the list
 * property, which leaves the list encoding to UsbAutoConnectPreference. Multi-session state is
 * keyed by an id the caller supplies rather than by the farm id.
 */
using System;
using System.Collections.Generic;
using Horizon.Client.Contracts;
using Horizon.Client.Platforms.Macos.Contracts;
using Horizon.Client.SDK;

namespace Horizon.Client.Platforms.Macos.Preferences
{
    public class FarmPreference : ISessionPreference
    {
        /// <summary>
        /// The store behind every persisted property here; all reads and writes go through it, with
        /// nothing held in fields.
        /// </summary>
        IUserDefaults userDefaults;

        /// <summary>
        /// id names the farm and brokerId the broker; together with a setting name they scope each
        /// stored value, so two farms under one broker keep separate settings.
        /// </summary>
        string id, brokerId;

        /// <summary>
        /// Keeps the three arguments as given; they are the object's only state.
        /// </summary>
        public FarmPreference(string id, string brokerId, IUserDefaults userDefaults)
        {
            this.id = id;
            this.brokerId = brokerId;
            this.userDefaults = userDefaults;
        }

        public string Id => id;

        public bool AutoConnectUsbOnStartup
        {
            // When nothing is stored the null-coalescing default turns the missing value into
            // false.
            get => userDefaults.GetBool("remoteAppUSBAutoconnectOnStartup", brokerId, Id) ?? default(bool);
            set => userDefaults.SetBool(value, "remoteAppUSBAutoconnectOnStartup", brokerId, Id);
        }

        public bool AutoConnectUsbOnInsert
        {
            get => userDefaults.GetBool("remoteAppUSBAutoconnectOnInsert", brokerId, Id) ?? default(bool);
            set => userDefaults.SetBool(value, "remoteAppUSBAutoconnectOnInsert", brokerId, Id);
        }

        public bool AllowDisplayScaling { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsFullResolution { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsLocalIMEEnabled { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int ResolutionWidth { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int ResolutionHeight { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int CustomizedRemoteResolution { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int RemoteSystemDPI { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int AutoSyncToggleKeysMode { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int LastMonitorIndex { get => -1; set => throw new NotImplementedException(); }
        public HorizonProtocol? Protocol { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public HorizonDesktopLayout DesktopLayout { get => default(HorizonDesktopLayout); set => throw new NotImplementedException(); }
        public int CustomWidth { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int CustomHeight { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool RememberDesktopLayoutEnabled { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public HorizonDesktopLayout LastDesktopLayout { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int LastWindowedWidth { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int LastWindowedHeight { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int LastWindowedLeft { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int LastWindowedTop { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public List<int> SelectedMonitors { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        /// <summary>
        /// The startup and insert lists use different keys, so a device listed in one is not
        /// implied in the other.
        /// </summary>
        public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnStartup
        {
            get => UsbAutoConnectPreference.GetUsbAutoConnectDeviceList(userDefaults,
                "remoteUSBAutoconnectSelectedOnStartupKey", brokerId, Id);
            set => UsbAutoConnectPreference.SetUsbAutoConnectDeviceList(userDefaults, value,
                "remoteUSBAutoconnectSelectedOnStartupKey", brokerId, Id);
        }

        public FullscreenDisplayMode DisplayMode { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public void AddAutoConnectUsbDeviceOnStartup(int vid, int pid)
        {
            // The set is written back through the setter at the end because only the setter passes
            // it to userDefaults; adding a pair already present leaves the set unchanged but still
            // rewrites it.
            var hashSet = AutoConnectUsbDevicesOnStartup;
            hashSet.Add(new Tuple<int, int>(vid, pid));
            AutoConnectUsbDevicesOnStartup = hashSet;
        }

        public void RemoveAutoConnectUsbDeviceOnStartup(int vid, int pid)
        {
            var hashSet = AutoConnectUsbDevicesOnStartup;
            // Tuple compares by its two items, so a freshly built Tuple of vid and pid removes an
            // equal stored pair; removing an absent pair changes nothing before the write-back.
            hashSet.Remove(new Tuple<int, int>(vid, pid));
            AutoConnectUsbDevicesOnStartup = hashSet;
        }

        /// <summary>
        /// Clearing passes null to the list setter and leaves UsbAutoConnectPreference to handle
        /// how a cleared list is stored.
        /// </summary>
        public void ClearAutoConnectUsbDeviceOnStartup() => AutoConnectUsbDevicesOnStartup = null;

        public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnInsert
        {
            get => UsbAutoConnectPreference.GetUsbAutoConnectDeviceList(userDefaults,
                "remoteUSBAutoconnectSelectedOnInsertKey", brokerId, Id);
            set => UsbAutoConnectPreference.SetUsbAutoConnectDeviceList(userDefaults,
                value, "remoteUSBAutoconnectSelectedOnInsertKey", brokerId, Id);
        }

        public void AddAutoConnectUsbDeviceOnInsert(int vid, int pid)
        {
            // Same read, change, write-back cycle as the startup variant, against the insert key.
            var hashSet = AutoConnectUsbDevicesOnInsert;
            hashSet.Add(new Tuple<int, int>(vid, pid));
            AutoConnectUsbDevicesOnInsert = hashSet;
        }

        public void RemoveAutoConnectUsbDeviceOnInsert(int vid, int pid)
        {
            var hashSet = AutoConnectUsbDevicesOnInsert;
            hashSet.Remove(new Tuple<int, int>(vid, pid));
            AutoConnectUsbDevicesOnInsert = hashSet;
        }

        public void ClearAutoConnectUsbDeviceOnInsert() => AutoConnectUsbDevicesOnInsert = null;

        /// <summary>
        /// Uses the id argument rather than this farm's Id, so one instance can read the flag for
        /// any id under the same broker; the nullable result is returned as it is, without the
        /// false default the USB flags apply.
        /// </summary>
        public bool? GetMultiSessionEnabled(string id)
        {
            return userDefaults.GetBool("kIsSupportedMultiLaunch", brokerId, id);
        }

        public void SetMultiSessionEnabled(string id, bool enabled)
        {
            // Writes under the caller's id paired with this instance's brokerId, matching the key
            // GetMultiSessionEnabled reads.
            userDefaults.SetBool(enabled, "kIsSupportedMultiLaunch", brokerId, id);
        }
    }
}
