/*
 * Extension methods on IUserDefaults that read and write a USB auto-connect device list stored
 * under key, brokerId and launchItemId. Each device is kept as a dictionary whose vid and pid
 * entries are uppercase hexadecimal strings. The list is read back as a set of (vendor id, product
 * id) integer tuples.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Foundation;
using Horizon.Client.Platforms.Macos.Contracts;
using Horizon.Client.Platforms.Macos.Extensions;
using Horizon.Client.Extensions;

namespace Horizon.Client.Platforms.Macos.Preferences
{
    public static class UsbAutoConnectPreference
    {
        public static HashSet<Tuple<int, int>> GetUsbAutoConnectDeviceList(this IUserDefaults userDefaults, string key, string brokerId, string launchItemId)
        {
            var deviceList = new HashSet<Tuple<int, int>>();
            var obj = userDefaults.GetObject(key, brokerId, launchItemId);
            // When nothing is stored, or the stored value is not an array, the result is an empty
            // set.
            if (obj == null || !(obj is NSArray))
            {
                return deviceList;
            }

            foreach (var objElement in ((NSArray)obj).ToList())
            {
                // Parsing stops at the first element that is not a dictionary, returning only the
                // devices read before it.
                if (!(objElement is NSDictionary))
                {
                    return deviceList;
                }

                var device = NSMutableDictionary.FromDictionary((NSDictionary)objElement);
                // An element that lacks vid or pid also ends parsing early with the devices
                // collected so far.
                if (!device.ContainsKey(new NSString("vid")) || !device.ContainsKey(new NSString("pid")))
                {
                    return deviceList;
                }

                var vid = device.ValueForKey(new NSString("vid"))?.ToString();
                var pid = device.ValueForKey(new NSString("pid"))?.ToString();
                if (!string.IsNullOrEmpty(vid) && !string.IsNullOrEmpty(pid))
                {
                    // Both values are parsed in base 16, so vid "46D" gives 1133, and a string
                    // that is not valid hex makes Convert.ToInt32 throw. Tuples compare by value,
                    // so duplicate pairs collapse to one set entry.
                    deviceList.Add(new Tuple<int, int>(Convert.ToInt32(vid, 16), Convert.ToInt32(pid, 16)));
                }
            }

            return deviceList;
        }

        public static void SetUsbAutoConnectDeviceList(this IUserDefaults userDefaults, HashSet<Tuple<int, int>> devices, string key, string brokerId, string launchItemId)
        {
            var deviceList = new NSMutableArray();
            foreach (var device in devices.OrEmpty())
            {
                var tuple = new NSMutableDictionary();
                // ToString("X") writes uppercase hex with no prefix, so 1133 becomes "46D", which
                // matches the base-16 parse in the getter.
                tuple["vid"] = new NSString(device.Item1.ToString("X"));
                tuple["pid"] = new NSString(device.Item2.ToString("X"));
                deviceList.Add(tuple);
            }

            // A null or empty set removes the stored entry instead of saving an empty array.
            if (devices == null || devices.Count == 0)
            {
                userDefaults.Remove(key, brokerId, launchItemId);
                return;
            }

            userDefaults.SetObject(deviceList, key, brokerId, launchItemId);
        }
    }
}
