/*
 * Wraps one RecentFarm XML element and maps USB auto-connect settings and per-application
 * multi-session flags onto its attributes and child elements, with the element as the only state.
 * USB flags are attributes on the root, the device lists go through UsbAutoConnectPreference, and
 * multi-session flags sit on RecentApp children keyed by AppId. A few layout members return fixed
 * values instead of reading XML.
 */
using System;
using System.Collections.Generic;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using System.Xml.Linq;

namespace Horizon.Client.Platforms.Linux.Preferences
{
    public class FarmPreference : ISessionPreference
    {
        /// <summary>
        /// Matches the name of the element the constructors build when none is supplied.
        /// </summary>
        public const string ElementName = "RecentFarm";

        private XElement RecentApp => Preference.RequireElement("RecentApp");

        /// <summary>
        /// A null argument yields a new, parentless RecentFarm element, so Preference is set once
        /// construction ends.
        /// </summary>
        public FarmPreference(XElement recentFarm)
        {
            this.Preference = recentFarm ?? new XElement("RecentFarm");
        }
        /// <summary>
        /// Always starts from a fresh element and then writes farmId; a null farmId writes no
        /// attribute, so Id returns null.
        /// </summary>
        public FarmPreference(string farmId) : this((XElement)null)
        {
            this.Preference.SetAttributeValue("farmId", farmId);
        }

        public XElement Preference { get; private set; }
        /// <summary>
        /// The farm is keyed by farmId, spelled differently from desktopID on the desktop
        /// preference.
        /// </summary>
        public string Id { get { return this.Preference?.GetAttributeValue<string>("farmId", null); } }

        public bool AutoConnectUsbOnStartup
        {
            // A missing attribute reads as false; the setter writes the bool through
            // XElement.SetAttributeValue as "true" or "false".
            get { return Preference.GetAttributeValue<bool>("connectUSBOnStartup", false); }
            set { Preference.SetAttributeValue("connectUSBOnStartup", value); }
        }
        public bool AutoConnectUsbOnInsert
        {
            get { return Preference.GetAttributeValue<bool>("connectUSBOnInsert", false); }
            set { Preference.SetAttributeValue("connectUSBOnInsert", value); }
        }
        public bool IsFullResolution { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool AllowDisplayScaling { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsLocalIMEEnabled { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int ResolutionWidth { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int ResolutionHeight { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int CustomizedRemoteResolution { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int RemoteSystemDPI { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int AutoSyncToggleKeysMode { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        /// <summary>
        /// Returns a constant -1 instead of reading XML, whereas the desktop preference falls back
        /// to int.MaxValue when no monitor index is stored.
        /// </summary>
        public int LastMonitorIndex { get => -1; set => throw new NotImplementedException(); }
        public HorizonProtocol? Protocol { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        /// <summary>
        /// Always reports MultiMonitor, the same value the desktop preference uses for a missing
        /// layout.
        /// </summary>
        public HorizonDesktopLayout DesktopLayout { get => HorizonDesktopLayout.MultiMonitor; set => throw new NotImplementedException(); }
        public int CustomWidth { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int CustomHeight { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public bool RememberDesktopLayoutEnabled { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public HorizonDesktopLayout LastDesktopLayout { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int LastWindowedWidth { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int LastWindowedHeight { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int LastWindowedLeft { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int LastWindowedTop { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public List<int> SelectedMonitors { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnStartup
        {
            // Startup device list stored under the key ConnectUSBDevicesOnStartup through
            // UsbAutoConnectPreference, each entry a vid and pid pair.
            get { return Horizon.Client.Preferences.UsbAutoConnectPreference.GetUsbAutoConnectDeviceList(Preference, "ConnectUSBDevicesOnStartup"); }
            set { Horizon.Client.Preferences.UsbAutoConnectPreference.SetUsbAutoConnectDeviceList(Preference, "ConnectUSBDevicesOnStartup", value); }
        }
        public FullscreenDisplayMode DisplayMode { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public void AddAutoConnectUsbDeviceOnStartup(int vid, int pid)
        {
            // Reads the whole set, adds the pair and writes the set back; Tuple equality is by
            // value, so an existing (vid, pid) is not duplicated.
            var hashset = AutoConnectUsbDevicesOnStartup;
            hashset.Add(new Tuple<int, int>(vid, pid));
            AutoConnectUsbDevicesOnStartup = hashset;
        }

        public void RemoveAutoConnectUsbDeviceOnStartup(int vid, int pid)
        {
            // A pair that is not in the set leaves it as it was, and the set is still written
            // back.
            var hashset = AutoConnectUsbDevicesOnStartup;
            hashset.Remove(new Tuple<int, int>(vid, pid));
            AutoConnectUsbDevicesOnStartup = hashset;
        }

        public void ClearAutoConnectUsbDeviceOnStartup()
        {
            // Hands null to the setter, leaving the stored form of a cleared list to
            // SetUsbAutoConnectDeviceList.
            AutoConnectUsbDevicesOnStartup = null;
        }

        public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnInsert
        {
            // Kept apart from the startup list under its own key, ConnectUSBDevicesOnInsert.
            get { return Horizon.Client.Preferences.UsbAutoConnectPreference.GetUsbAutoConnectDeviceList(Preference, "ConnectUSBDevicesOnInsert"); }
            set { Horizon.Client.Preferences.UsbAutoConnectPreference.SetUsbAutoConnectDeviceList(Preference, "ConnectUSBDevicesOnInsert", value); }
        }

        public void AddAutoConnectUsbDeviceOnInsert(int vid, int pid)
        {
            var hashset = AutoConnectUsbDevicesOnInsert;
            hashset.Add(new Tuple<int, int>(vid, pid));
            AutoConnectUsbDevicesOnInsert = hashset;
        }

        public void RemoveAutoConnectUsbDeviceOnInsert(int vid, int pid)
        {
            var hashset = AutoConnectUsbDevicesOnInsert;
            hashset.Remove(new Tuple<int, int>(vid, pid));
            AutoConnectUsbDevicesOnInsert = hashset;
        }

        public void ClearAutoConnectUsbDeviceOnInsert()
        {
            AutoConnectUsbDevicesOnInsert = null;
        }

        public bool? GetMultiSessionEnabled(string appId)
        {
            // Three results: null when no RecentApp child has this AppId, otherwise that child's
            // multiSession flag, which reads false when the attribute is missing.
            var list = Preference.Elements("RecentApp");

            foreach (var item in list)
            {
                // String.Equals is ordinal and case-sensitive, and the first matching child wins
                // if several share an AppId.
                if (item.GetAttributeValue<String>("AppId", null).Equals(appId))
                {
                    return item.GetAttributeValue("multiSession", false);
                }
            }

            return null;
        }

        public void SetMultiSessionEnabled(string appId, bool value)
        {
            // RequireElement is asked for the RecentApp child whose AppId equals appId, and the
            // flag is written on that child, which is where GetMultiSessionEnabled looks for it.
            var app = Preference.RequireElement("RecentApp", "AppId", appId);
            app.SetAttributeValue("multiSession", value);
        }
    }
}
