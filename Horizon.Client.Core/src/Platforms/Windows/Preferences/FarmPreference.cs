/*
 * Per-farm settings on a RecentFarm XML element keyed by farmID, implementing the same session
 * interface as desktops but storing only the USB flags, the USB device lists and per-application
 * multi-session flags. Display and protocol members throw NotSupportedException, except that
 * LastMonitorIndex reads -1 and DesktopLayout reads Maximized as fixed values while their setters
 * still throw. Multi-session flags live on RecentApp children, one per AppId, which the getter
 * scans and the setter reaches through RequireElement.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Preferences;
using Horizon.Client.SDK;

namespace Horizon.Client.Platforms.Windows.Preferences;

public class FarmPreference : ISessionPreference
{
    public const string ElementName = "RecentFarm";

    private XElement RecentApp => Preference.RequireElement("RecentApp");

    /// <summary>
    /// A null element starts a fresh, detached RecentFarm element; otherwise the given one is
    /// edited in place.
    /// </summary>
    public FarmPreference(XElement preference) => Preference = preference ?? new XElement(ElementName);

    public FarmPreference(string id)
        : this((XElement)null)
    {
        // The id lives in the farmID attribute, which Id reads back.
        Preference.SetAttributeValue("farmID", id);
    }

    public XElement Preference { get; private set; }
    public string Id => Preference?.GetAttributeValue<string>("farmID");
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
    public bool IsFullResolution { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public bool AllowDisplayScaling { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public bool IsLocalIMEEnabled { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public int ResolutionWidth { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public int ResolutionHeight { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public int CustomizedRemoteResolution { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public int RemoteSystemDPI { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public int AutoSyncToggleKeysMode { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    /// <summary>
    /// Fixed -1 on read, unlike DesktopPreference, whose stored fallback is int.MaxValue.
    /// </summary>
    public int LastMonitorIndex { get => -1; set => throw new System.NotSupportedException(); }
    public HorizonProtocol? Protocol { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    /// <summary>
    /// Always reports Maximized; no layout is stored for farms.
    /// </summary>
    public HorizonDesktopLayout DesktopLayout { get => HorizonDesktopLayout.Maximized; set => throw new System.NotSupportedException(); }
    public int CustomWidth { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public int CustomHeight { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public bool RememberDesktopLayoutEnabled { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public HorizonDesktopLayout LastDesktopLayout { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public int LastWindowedWidth { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public int LastWindowedHeight { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public int LastWindowedLeft { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public int LastWindowedTop { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public List<int> SelectedMonitors { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnStartup
    {
        // The ! only silences the nullability warning; it does no runtime check.
        get => UsbAutoConnectPreference.GetUsbAutoConnectDeviceList(Preference!, "ConnectUSBDevicesOnStartup");
        set => UsbAutoConnectPreference.SetUsbAutoConnectDeviceList(Preference!,  "ConnectUSBDevicesOnStartup", value);
    }
    public FullscreenDisplayMode DisplayMode { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }

    /// <summary>
    /// Reads the set, adds the pair and writes the whole set back so the XML changes; an existing
    /// (vid, pid) pair is not duplicated because Tuple compares by value.
    /// </summary>
    public void AddAutoConnectUsbDeviceOnStartup(int vid, int pid)
    {
        var listNew = AutoConnectUsbDevicesOnStartup;
        listNew.Add(new(vid, pid));
        AutoConnectUsbDevicesOnStartup = listNew;
    }

    /// <summary>
    /// A pair not in the set leaves it unchanged before the write-back.
    /// </summary>
    public void RemoveAutoConnectUsbDeviceOnStartup(int vid, int pid)
    {
        var listNew = AutoConnectUsbDevicesOnStartup;
        listNew.Remove(new(vid, pid));
        AutoConnectUsbDevicesOnStartup = listNew;
    }

    /// <summary>
    /// Assigns null, leaving what that stores to UsbAutoConnectPreference.
    /// </summary>
    public void ClearAutoConnectUsbDeviceOnStartup()
    {
        AutoConnectUsbDevicesOnStartup = null;
    }

    public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnInsert
    {
        // Kept under a separate name from the startup list, so the two sets are independent.
        get => UsbAutoConnectPreference.GetUsbAutoConnectDeviceList(Preference, "ConnectUSBDevicesOnInsert");
        set => UsbAutoConnectPreference.SetUsbAutoConnectDeviceList(Preference,  "ConnectUSBDevicesOnInsert", value);
    }

    /// <summary>
    /// Same read, change, write-back cycle as the startup list.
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

    public bool? GetMultiSessionEnabled(string id)
    {
        // Scans RecentApp children in document order and returns the first one whose AppId
        // matches; null means no entry exists for that id, as opposed to a stored false.
        foreach (var el in Preference.Elements("RecentApp"))
        {
            var Id = el.GetAttributeValue<string>("AppId");
            // string.Equals is ordinal and case-sensitive, so an id differing only in case does
            // not match.
            if (Id.Equals(id))
            {
                return el.GetAttributeValue<bool>("multiSession");
            }
        }
        return null;
    }

    /// <summary>
    /// Writes through RequireElement using the same RecentApp element name and AppId attribute that
    /// GetMultiSessionEnabled scans.
    /// </summary>
    public void SetMultiSessionEnabled(string id, bool enabled) => Preference.RequireElement("RecentApp", "AppId", id).SetAttributeValue("multiSession", enabled);
}
