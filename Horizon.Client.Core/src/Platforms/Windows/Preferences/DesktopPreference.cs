/*
 * Per-desktop settings kept in a RecentDesktop XML element: simple values are attributes on it,
 * while monitor, display-size and remembered window geometry sit on LastMonitor, LastDisplaySize
 * and RememberedDisplaySize children reached through RequireElement. The element passed in is held
 * by reference, so each setter changes the caller's tree at once and nothing is cached here. USB
 * device lists go through UsbAutoConnectPreference with a read, change, write-back cycle. Full
 * resolution and multi-session members throw NotSupportedException, and CustomizedRemoteResolution
 * is held only in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Preferences;
using Horizon.Client.SDK;

namespace Horizon.Client.Platforms.Windows.Preferences;

public class DesktopPreference : ISessionPreference
{
    public const string ElementName = "RecentDesktop";

    /// <summary>
    /// A null element starts a fresh RecentDesktop element that is not attached to any document.
    /// </summary>
    public DesktopPreference(XElement preference) => Preference = preference ?? new XElement(ElementName);

    public DesktopPreference(string id)
        : this((XElement)null)
    {
        // The id lives in the desktopID attribute, which Id reads back.
        Preference.SetAttributeValue("desktopID", id);
    }

    public XElement Preference { get; private set; }
    public string Id => Preference?.GetAttributeValue<string>("desktopID");
    public bool AutoConnectUsbOnStartup
    {
        get => Preference.GetAttributeValue<bool>("connectUSBOnStartup");
        set => Preference.SetAttributeValue("connectUSBOnStartup", value);
    }
    public bool AutoConnectUsbOnInsert
    {
        get => Preference.GetAttributeValue<bool>("connectUSBOnInsert");
        set => Preference.SetAttributeValue("connectUSBOnInsert", value);
    }
    public bool AllowDisplayScaling
    {
        // Passes true as the fallback for a missing attribute, unlike the flags above.
        get => Preference.GetAttributeValue<bool>("scaledModeEnabled", true);
        set => Preference.SetAttributeValue("scaledModeEnabled", value);
    }
    public bool IsFullResolution { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public bool IsLocalIMEEnabled
    {
        get => Preference.GetAttributeValue<bool>("localIMEEnable");
        set => Preference.SetAttributeValue("localIMEEnable", value);
    }
    public int ResolutionWidth
    {
        get => Preference.GetAttributeValue<int>("resolutionWidth");
        set => Preference.SetAttributeValue("resolutionWidth", value);
    }
    public int ResolutionHeight
    {
        get => Preference.GetAttributeValue<int>("resolutionHeight");
        set => Preference.SetAttributeValue("resolutionHeight", value);
    }
    /// <summary>
    /// Plain auto-property: not written to the element, so the value is lost with this object.
    /// </summary>
    public int CustomizedRemoteResolution { get; set; }
    public int RemoteSystemDPI
    {
        get => Preference.GetAttributeValue<int>("remoteSystemDPI");
        set => Preference.SetAttributeValue("remoteSystemDPI", value);
    }
    public int AutoSyncToggleKeysMode
    {
        get => Preference.GetAttributeValue<int>("autoSyncToggleKeysMode");
        set => Preference.SetAttributeValue("autoSyncToggleKeysMode", value);
    }
    public int LastMonitorIndex
    {
        // Stored on the LastMonitor child; int.MaxValue is the fallback when no index has been
        // saved.
        get => LastMonitor.GetAttributeValue<int>("monitorIndex", int.MaxValue);
        set => LastMonitor.SetAttributeValue("monitorIndex", value);
    }
    public HorizonProtocol? Protocol
    {
        get
        {
            // The enum's default value counts as unset and reads as null.
            if (Preference.GetAttributeValue<HorizonProtocol>("protocol") is var value and not default(HorizonProtocol))
                return value;
            return null;
        }
        set
        {
            // Setting Unknown, which reads back as unset, is ignored and leaves the stored protocol
            // as it was. A null value goes through to SetAttributeValue.
            if (value == HorizonProtocol.Unknown)
                return;

            Preference.SetAttributeValue("protocol", value);
        }
    }
    
    /// <summary>
    /// LastMonitor, RememberedDisplaySize and LastDisplaySize are looked up again on each access
    /// rather than held in fields.
    /// </summary>
    private XElement LastMonitor => Preference.RequireElement("LastMonitor");

    private XElement RememberedDisplaySize => Preference.RequireElement("RememberedDisplaySize");

    private XElement LastDisplaySize => Preference.RequireElement("LastDisplaySize");

    public HorizonDesktopLayout DesktopLayout
    {
        // DesktopLayout and the custom width and height share LastDisplaySize, apart from the
        // remembered layout and window geometry on RememberedDisplaySize.
        get => LastDisplaySize.GetAttributeValue<HorizonDesktopLayout>("displaySize");
        set => LastDisplaySize.SetAttributeValue("displaySize", value);
    }
    public int CustomWidth
    {
        get => LastDisplaySize.GetAttributeValue<int>("width");
        set => LastDisplaySize.SetAttributeValue("width", value);
    }

    public int CustomHeight
    {
        get => LastDisplaySize.GetAttributeValue<int>("height");
        set => LastDisplaySize.SetAttributeValue("height", value);
    }

    public bool RememberDesktopLayoutEnabled
    {
        // Like AllowDisplayScaling, falls back to true.
        get => Preference.GetAttributeValue<bool>("rememberDesktopLayoutEnabled", true);
        set => Preference.SetAttributeValue("rememberDesktopLayoutEnabled", value);
    }

    public HorizonDesktopLayout LastDesktopLayout
    {
        // Falls back to Maximized when no remembered layout is stored.
        get => RememberedDisplaySize.GetAttributeValue<HorizonDesktopLayout>("lastDisplaySize", HorizonDesktopLayout.Maximized);
        set => RememberedDisplaySize.SetAttributeValue("lastDisplaySize", value);
    }

    public int LastWindowedWidth
    {
        get => RememberedDisplaySize.GetAttributeValue<int>("lastWindowedWidth");
        set => RememberedDisplaySize.SetAttributeValue("lastWindowedWidth", value);
    }

    public int LastWindowedHeight
    {
        get => RememberedDisplaySize.GetAttributeValue<int>("lastWindowedHeight");
        set => RememberedDisplaySize.SetAttributeValue("lastWindowedHeight", value);
    }

    public int LastWindowedLeft
    {
        get => RememberedDisplaySize.GetAttributeValue<int>("lastWindowedLeft");
        set => RememberedDisplaySize.SetAttributeValue("lastWindowedLeft", value);
    }

    public int LastWindowedTop
    {
        get => RememberedDisplaySize.GetAttributeValue<int>("lastWindowedTop");
        set => RememberedDisplaySize.SetAttributeValue("lastWindowedTop", value);
    }

    public List<int> SelectedMonitors
    {
        // Builds a new list on every read, so editing the returned list changes nothing; assign a
        // list to store it.
        get => LastDisplaySize.RequireElement("SelectedMonitors").Elements("Monitor").Select(e => e.GetAttributeValue<int>("index")).ToList();
        set
        {
            var monitorsEl = LastDisplaySize.RequireElement("SelectedMonitors");
            // Old Monitor children are removed before the new ones are added, so the stored list
            // is replaced rather than merged; order and duplicates in the value are kept as given.
            monitorsEl.Elements("Monitor")?.Remove();
            foreach (var index in value.OrEmpty())
            {
                monitorsEl.Add(new XElement("Monitor", new XAttribute("index", index)));
            }
        }
    }


    /// <summary>
    /// The startup and insert lists are kept under separate names passed to
    /// UsbAutoConnectPreference, so the two sets are independent.
    /// </summary>
    public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnStartup
    {
        get => UsbAutoConnectPreference.GetUsbAutoConnectDeviceList(Preference, "ConnectUSBDevicesOnStartup");
        set => UsbAutoConnectPreference.SetUsbAutoConnectDeviceList(Preference,  "ConnectUSBDevicesOnStartup", value);
    }

    /// <summary>
    /// Falls back to FullscreenDisplayMode.All when no mode is stored.
    /// </summary>
    public FullscreenDisplayMode DisplayMode { get => Preference.GetAttributeValue("fullscreenDisplayMode", FullscreenDisplayMode.All); set => Preference.SetAttributeValue("fullscreenDisplayMode", value); }

    /// <summary>
    /// Reads the set, adds the (vid, pid) pair and writes the whole set back through the setter so
    /// the XML is updated; Tuple compares by value, so adding (1, 2) twice keeps one entry.
    /// </summary>
    public void AddAutoConnectUsbDeviceOnStartup(int vid, int pid)
    {
        var listNew = AutoConnectUsbDevicesOnStartup;
        listNew.Add(new(vid, pid));
        AutoConnectUsbDevicesOnStartup = listNew;
    }

    /// <summary>
    /// Removing a pair that is not present leaves the set unchanged before it is written back.
    /// </summary>
    public void RemoveAutoConnectUsbDeviceOnStartup(int vid, int pid)
    {
        var listNew = AutoConnectUsbDevicesOnStartup;
        listNew.Remove(new(vid, pid));
        AutoConnectUsbDevicesOnStartup = listNew;
    }

    /// <summary>
    /// Assigns null and leaves what that stores to UsbAutoConnectPreference.
    /// </summary>
    public void ClearAutoConnectUsbDeviceOnStartup()
    {
        AutoConnectUsbDevicesOnStartup = null;
    }

    public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnInsert
    {
        get => UsbAutoConnectPreference.GetUsbAutoConnectDeviceList(Preference, "ConnectUSBDevicesOnInsert");
        set => UsbAutoConnectPreference.SetUsbAutoConnectDeviceList(Preference,  "ConnectUSBDevicesOnInsert", value);
    }

    /// <summary>
    /// Same read, change, write-back cycle as the startup list, on the insert list.
    /// </summary>
    public void AddAutoConnectUsbDeviceOnInsert(int vid, int pid)
    {
        var listNew = AutoConnectUsbDevicesOnInsert;
        listNew.Add(new(vid, pid));
        AutoConnectUsbDevicesOnInsert = listNew;
    }

    public void RemoveAutoConnectUsbDeviceOnInsert(int vid, int pid)
    {
        var listNew = AutoConnectUsbDevicesOnInsert;
        listNew.Remove(new(vid, pid));
        AutoConnectUsbDevicesOnInsert = listNew;
    }

    public void ClearAutoConnectUsbDeviceOnInsert()
    {
        AutoConnectUsbDevicesOnInsert = null;
    }

    /// <summary>
    /// Multi-session flags are not kept per desktop; FarmPreference stores them per application.
    /// </summary>
    public bool? GetMultiSessionEnabled(string id)
    {
        throw new System.NotSupportedException();
    }

    public void SetMultiSessionEnabled(string id, bool enabled)
    {
        throw new System.NotSupportedException();
    }
}
