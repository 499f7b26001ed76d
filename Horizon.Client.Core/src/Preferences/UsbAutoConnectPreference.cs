/*
 * Reads and writes sets of USB vendor and product id pairs, stored as Device children with hex vid
 * and pid attributes under a named child of a preference element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Horizon.Client.Extensions;

namespace Horizon.Client.Preferences;

public static class UsbAutoConnectPreference
{
    public static HashSet<Tuple<int, int>> GetUsbAutoConnectDeviceList(this XElement preference, string node)
    {
        var devices = new HashSet<Tuple<int, int>>();

        foreach (var deviceElement in preference.RequireElement(node).Elements("Device"))
        {
            var vidString = deviceElement.GetAttributeValue<string>("vid");
            var pidString = deviceElement.GetAttributeValue<string>("pid");
            // Ids are parsed as hex, so vid "1A2B" gives 6699. A non-hex value throws
            // FormatException and ends the whole read, and equal pairs collapse into one entry in
            // the set.
            devices.Add(new Tuple<int, int>(Convert.ToInt32(vidString, 16), Convert.ToInt32(pidString, 16)));
        }

        return devices;
    }

    public static void SetUsbAutoConnectDeviceList(this XElement preference, string node, HashSet<Tuple<int, int>> devices)
    {
        var root = preference.RequireElement(node);
        // All existing Device children are removed first, so the stored list is replaced rather
        // than merged.
        root.Elements("Device")?.Remove();
        
        foreach (var device in devices.OrEmpty())
        {
            // ToString("X") writes uppercase hex without leading zeros, so "00ff" read earlier is
            // written back as "FF".
            root.Add(new XElement("Device",
                new XAttribute("vid", device.Item1.ToString("X")),
                new XAttribute("pid", device.Item2.ToString("X"))
            ));
        }
    }
}
