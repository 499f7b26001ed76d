/*
 * Wraps one RecentDesktop XML element and exposes each per-desktop setting as a typed property
 * that reads or writes an attribute on it, so the element is the only state and any change shows
 * up for whoever holds Preference. Plain settings sit on the root element, while monitor and
 * window-size settings live on the LastMonitor, LastDisplaySize and RememberedDisplaySize
 * children, reached through RequireElement on each access. Getters pass a fallback for a missing
 * attribute, so a fresh element reads as defaults. USB device lists go through
 * UsbAutoConnectPreference, and the add and remove helpers read the whole set, change it and hand
 * it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using System.Xml.Linq;

namespace Horizon.Client.Platforms.Linux.Preferences
{
    public class DesktopPreference : ISessionPreference
    {
        /// <summary>
        /// Matches the name of the element the constructors build when none is passed in.
        /// </summary>
        public const string ElementName = "RecentDesktop";

        /// <summary>
        /// A null element is replaced by a new, parentless RecentDesktop element, so Preference is
        /// set once construction ends and the properties below can call into it without a null
        /// check.
        /// </summary>
        public DesktopPreference(XElement recentDesktop)
        {
            Preference = recentDesktop ?? new XElement("RecentDesktop");
        }

        /// <summary>
        /// Chains with a null element, so it always starts from a fresh RecentDesktop and then
        /// writes desktopID; with a null desktopId, XElement.SetAttributeValue writes no attribute
        /// and Id reads back null.
        /// </summary>
        public DesktopPreference(string desktopId) : this((XElement)null)
        {
            Preference.SetAttributeValue("desktopID", desktopId);
        }

        public XElement Preference { get; private set; }
        public string Id { get { return Preference?.GetAttributeValue<string>("desktopID", null); } }

        public bool AutoConnectUsbOnStartup
        {
            get { return Preference.GetAttributeValue<bool>("connectUSBOnStartup", false); }
            set { Preference.SetAttributeValue("connectUSBOnStartup", value); }
        }
        public bool AutoConnectUsbOnInsert
        {
            get { return Preference.GetAttributeValue<bool>("connectUSBOnInsert", false); }
            set { Preference.SetAttributeValue("connectUSBOnInsert", value); }
        }
        public bool AllowDisplayScaling
        {
            // Stored inverted: the attribute records whether scaling is off, so a missing
            // attribute means false and this property reads true; setting true writes
            // isDPIScalingDisabled as "false".
            get { return !Preference.GetAttributeValue<bool>("isDPIScalingDisabled", false); }
            set { Preference.SetAttributeValue("isDPIScalingDisabled", !value); }
        }
        public bool IsFullResolution { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsLocalIMEEnabled
        {
            get { return Preference.GetAttributeValue<bool>("localIMEEnable", false); }
            set { Preference.SetAttributeValue("localIMEEnable", value); }
        }
        public int ResolutionWidth
        {
            get { return Preference.GetAttributeValue<int>("resolutionWidth", 0); }
            set { Preference.SetAttributeValue("resolutionWidth", value); }
        }
        public int ResolutionHeight
        {
            get { return Preference.GetAttributeValue<int>("resolutionHeight", 0); }
            set { Preference.SetAttributeValue("resolutionHeight", value); }
        }
        /// <summary>
        /// Unlike its neighbours, this value lives only on the object and is not written to
        /// Preference, so it is not carried by the XML element.
        /// </summary>
        public int CustomizedRemoteResolution { get; set; }
        public int RemoteSystemDPI
        {
            get { return Preference.GetAttributeValue<int>("remoteSystemDPI", 0); }
            set { Preference.SetAttributeValue("remoteSystemDPI", value); }
        }
        public int AutoSyncToggleKeysMode
        {
            get { return Preference.GetAttributeValue<int>("syncKeyboardLEDStatus", 0); }
            set { Preference.SetAttributeValue("syncKeyboardLEDStatus", value); }
        }
        public int LastMonitorIndex
        {
            // Reads from the LastMonitor child, with int.MaxValue as the fallback when
            // monitorIndex is absent.
            get { return LastMonitor.GetAttributeValue<int>("monitorIndex", int.MaxValue); }
            set { LastMonitor.SetAttributeValue("monitorIndex", value); }
        }
        public HorizonProtocol? Protocol
        {
            get
            {
                // A missing attribute passes null to Enum.TryParse, which fails and yields null; a
                // member name written by the setter parses back to that member.
                return Enum.TryParse(typeof(HorizonProtocol),
                    Preference.GetAttributeValue<string>("protocol", null),
                    out object value) ? (HorizonProtocol)value : null;
            }
            set
            {
                // Unknown is ignored and leaves any earlier value in place; null is not equal to
                // Unknown, so it reaches SetAttributeValue, which removes the protocol attribute.
                if (value == HorizonProtocol.Unknown)
                    return;

                Preference.SetAttributeValue("protocol", value);
            }
        }

        /// <summary>
        /// These three children are looked up through RequireElement each time a property below
        /// uses them, not cached.
        /// </summary>
        private XElement LastMonitor => Preference.RequireElement("LastMonitor");
        private XElement RememberedDisplaySize => Preference.RequireElement("RememberedDisplaySize");
        private XElement LastDisplaySize => Preference.RequireElement("LastDisplaySize");

        public HorizonDesktopLayout DesktopLayout
        {
            // The current layout lives on LastDisplaySize and falls back to MultiMonitor; the
            // remembered layout further down is a separate attribute on a different child, so the
            // two can differ.
            get { return LastDisplaySize.GetAttributeValue("displaySize", HorizonDesktopLayout.MultiMonitor); }
            set { LastDisplaySize.SetAttributeValue("displaySize", value); }
        }
        public int CustomWidth
        {
            get { return LastDisplaySize.GetAttributeValue<int>("width", 0); }
            set { LastDisplaySize.SetAttributeValue("width", value); }
        }
        public int CustomHeight
        {
            get { return LastDisplaySize.GetAttributeValue<int>("height", 0); }
            set { LastDisplaySize.SetAttributeValue("height", value); }
        }

        public bool RememberDesktopLayoutEnabled
        {
            // Unlike the other flags this one falls back to true, so an element without the
            // attribute reads as enabled.
            get { return Preference.GetAttributeValue<bool>("rememberDesktopLayoutEnabled", true); }
            set { Preference.SetAttributeValue("rememberDesktopLayoutEnabled", value); }
        }
        public HorizonDesktopLayout LastDesktopLayout
        {
            get { return RememberedDisplaySize.GetAttributeValue("lastDisplaySize", HorizonDesktopLayout.MultiMonitor); }
            set { RememberedDisplaySize.SetAttributeValue("lastDisplaySize", value); }
        }
        public int LastWindowedWidth
        {
            get { return RememberedDisplaySize.GetAttributeValue<int>("lastWindowedWidth", 0); }
            set { RememberedDisplaySize.SetAttributeValue("lastWindowedWidth", value); }
        }
        public int LastWindowedHeight
        {
            get { return RememberedDisplaySize.GetAttributeValue<int>("lastWindowedHeight", 0); }
            set { RememberedDisplaySize.SetAttributeValue("lastWindowedHeight", value); }
        }
        public int LastWindowedLeft
        {
            get { return RememberedDisplaySize.GetAttributeValue<int>("lastWindowedLeft", 0); }
            set { RememberedDisplaySize.SetAttributeValue("lastWindowedLeft", value); }
        }
        public int LastWindowedTop
        {
            get { return RememberedDisplaySize.GetAttributeValue<int>("lastWindowedTop", 0); }
            set { RememberedDisplaySize.SetAttributeValue("lastWindowedTop", value); }
        }

        public List<int> SelectedMonitors
        {
            get
            {
                // Returns monitor indexes in document order; a Monitor child without an index
                // attribute reads as 0.
                return LastDisplaySize.RequireElement("SelectedMonitors")
                    .Elements("Monitor")
                    .Select(e => e.GetAttributeValue<int>("index", 0)).ToList();
            }
            set
            {
                // Replaces rather than merges: every existing Monitor child is removed first, then
                // one is appended per index in the given order, so [0, 2] leaves exactly two
                // children with index 0 and 2.
                var monitorElement = LastDisplaySize.RequireElement("SelectedMonitors");
                var monitorList = monitorElement.Elements("Monitor");

                monitorList?.Remove();

                foreach (var monitor in value.OrEmpty())
                {
                    monitorElement.Add(new XElement("Monitor", new XAttribute("index", monitor)));
                }
            }
        }

        public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnStartup
        {
            // The startup device list is kept under the key ConnectUSBDevicesOnStartup via
            // UsbAutoConnectPreference; each pair holds a vid and a pid, in the order the Add and
            // Remove helpers build them.
            get { return Horizon.Client.Preferences.UsbAutoConnectPreference.GetUsbAutoConnectDeviceList(Preference, "ConnectUSBDevicesOnStartup"); }
            set { Horizon.Client.Preferences.UsbAutoConnectPreference.SetUsbAutoConnectDeviceList(Preference, "ConnectUSBDevicesOnStartup", value); }
        }
        public FullscreenDisplayMode DisplayMode
        {
            // Falls back to FullscreenDisplayMode.All when the attribute is missing.
            get { return Preference.GetAttributeValue<FullscreenDisplayMode>("fullscreenDisplayMode", FullscreenDisplayMode.All); }
            set { Preference.SetAttributeValue("fullscreenDisplayMode", value); }
        }

        public void AddAutoConnectUsbDeviceOnStartup(int vid, int pid)
        {
            // Read, change, write back: the set is taken from the XML, updated, and passed back to
            // the setter so Preference holds the new list. Tuple compares by value, so adding
            // (1234, 5678) twice leaves one entry.
            var hashset = AutoConnectUsbDevicesOnStartup;
            hashset.Add(new Tuple<int, int>(vid, pid));
            AutoConnectUsbDevicesOnStartup = hashset;
        }

        public void RemoveAutoConnectUsbDeviceOnStartup(int vid, int pid)
        {
            var hashset = AutoConnectUsbDevicesOnStartup;
            // Removing a pair that is not in the set leaves it unchanged, but the set is still
            // written back.
            hashset.Remove(new Tuple<int, int>(vid, pid));
            AutoConnectUsbDevicesOnStartup = hashset;
        }

        public void ClearAutoConnectUsbDeviceOnStartup()
        {
            // Passes null to the setter; what a null list becomes in the XML is decided by
            // SetUsbAutoConnectDeviceList.
            AutoConnectUsbDevicesOnStartup = null;
        }

        public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnInsert
        {
            // Same scheme as the startup list but under the key ConnectUSBDevicesOnInsert, so the
            // two lists are independent.
            get { return Horizon.Client.Preferences.UsbAutoConnectPreference.GetUsbAutoConnectDeviceList(Preference, "ConnectUSBDevicesOnInsert"); }
            set { Horizon.Client.Preferences.UsbAutoConnectPreference.SetUsbAutoConnectDeviceList(Preference, "ConnectUSBDevicesOnInsert", value); }
        }

        public void AddAutoConnectUsbDeviceOnInsert(int vid, int pid)
        {
            // Same read-change-write cycle as AddAutoConnectUsbDeviceOnStartup, applied to the
            // insert list.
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
            throw new NotImplementedException();
        }

        public void SetMultiSessionEnabled(string appId, bool value)
        {
            throw new NotImplementedException();
        }
    }
}
