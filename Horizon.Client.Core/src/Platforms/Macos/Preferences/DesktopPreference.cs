/*
 * Stores per-desktop session settings in IUserDefaults. Each persisted property reads and writes
 * one fixed key, scoped by the broker id and desktop id given to the constructor. The class keeps
 * no copy of its own, so every get calls userDefaults again. An unset value reads as false or 0,
 * except AllowDisplayScaling, which reads as true. IsLocalIMEEnabled, AutoSyncToggleKeysMode and
 * LastMonitorIndex live only on the instance. The USB auto-connect sets go through
 * UsbAutoConnectPreference, and their Add, Remove and Clear helpers each read the whole set,
 * change it and write it back.
 */
using System;
using System.Collections.Generic;
using Foundation;
using Horizon.Client.Contracts;
using Horizon.Client.Platforms.Macos.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;

namespace Horizon.Client.Platforms.Macos.Preferences
{
   public class DesktopPreference : ISessionPreference
   {
      /// <summary>
      /// The pair of brokerId and id scopes every key below, so two instances built with the same
      /// pair read and write the same stored values.
      /// </summary>
      public DesktopPreference(string id, string brokerId, IUserDefaults userDefaults)
      {
         this.id = id;
         this.brokerId = brokerId;
         this.userDefaults = userDefaults;
      }

      public string Id => id;

      public bool AutoConnectUsbOnStartup
      {
         // GetBool yields a nullable value, so a key that was never written reads as false.
         get => userDefaults.GetBool("remoteDesktopUSBAutoconnectOnStartup", brokerId, Id).GetValueOrDefault();
         set => userDefaults.SetBool(value, "remoteDesktopUSBAutoconnectOnStartup", brokerId, Id);
      }

      public bool AutoConnectUsbOnInsert
      {
         get => userDefaults.GetBool("remoteDesktopUSBAutoconnectOnInsert", brokerId, Id).GetValueOrDefault();
         set => userDefaults.SetBool(value, "remoteDesktopUSBAutoconnectOnInsert", brokerId, Id);
      }

      public bool IsFullResolution
      {
         get => userDefaults.GetBool("desktopIsHighResolution", brokerId, Id).GetValueOrDefault(); // false
         set => userDefaults.SetBool(value, "desktopIsHighResolution", brokerId, Id);
      }

      public bool AllowDisplayScaling
      {
         // This is the only bool here whose unset value is true, so scaling is allowed until the
         // user turns it off.
         get => userDefaults.GetBool("desktopAllowScaling", brokerId, Id).GetValueOrDefault(true);
         set => userDefaults.SetBool(value, "desktopAllowScaling", brokerId, Id);
      }

      public bool IsLocalIMEEnabled { get; set; } // this is only useful on desktop, and it doesn't need to be stored

      public int CustomizedRemoteResolution
      {
         // A missing key reads as 0 and the result goes through an explicit int cast; the other
         // integer properties below follow the same pattern.
         get => (int)userDefaults.GetInteger("customizedRemoteResolution", brokerId, Id).GetValueOrDefault();
         set => userDefaults.SetInteger(value, "customizedRemoteResolution", brokerId, Id);
      }

      public int ResolutionWidth
      {
         get => (int)userDefaults.GetInteger("resolutionWidth", brokerId, Id).GetValueOrDefault();
         set => userDefaults.SetInteger(value, "resolutionWidth", brokerId, Id);
      }

      public int ResolutionHeight
      {
         get => (int)userDefaults.GetInteger("resolutionHeight", brokerId, Id).GetValueOrDefault();
         set => userDefaults.SetInteger(value, "resolutionHeight", brokerId, Id);
      }

      public int RemoteSystemDPI
      {
         // The property name and its stored key differ, so search by the key
         // "customizedRemoteScalingSize" when tracing where this value is written.
         get => (int)userDefaults.GetInteger("customizedRemoteScalingSize", brokerId, Id).GetValueOrDefault();
         set => userDefaults.SetInteger(value, "customizedRemoteScalingSize", brokerId, Id);
      }

      /// <summary>
      /// This is not persisted to user preference, it is just a runtime value depends on whether toggle keys is set or not.
      /// It is here because core need to expose the value to Protocol layer via interface.
      /// For horizon-client-macos, it is not needed, therefore it is here as an empty implementation.
      /// </summary>
      public int AutoSyncToggleKeysMode { get; set; }

      /// <summary>
      /// This is held in memory only and starts at 0 on every new instance.
      /// </summary>
      public int LastMonitorIndex { get; set; }

      public HorizonProtocol? Protocol
      {
         // The null-conditional call makes Protocol null when no string is stored, and
         // ParseProtocol is then skipped.
         get => userDefaults.GetString("preferredProtocol", brokerId, Id)?.ParseProtocol();
         set
         {
            // Only HorizonProtocol.UDP is written, stored as the string "BLAST". Any other value,
            // including null, leaves the stored string as it was.
            switch (value)
            {
               case HorizonProtocol.UDP:
                  userDefaults.SetString("BLAST", "preferredProtocol", brokerId, Id);
                  break;
            }
         }
      }

      public HorizonDesktopLayout DesktopLayout
      {
         // For MCS server we don't disable fullscreen when user switch to use custom size.
         // We persist the displaySize to userDefaults, that means whenever we want to launch the app,
         // the last saved DesktopLayout will pre-populated, user won't see custom size if the DesktopLayout set to
         // fullscreen.
         get => (HorizonDesktopLayout)userDefaults.GetInteger("displaySize", brokerId, Id).GetValueOrDefault();
         // The enum is stored as its int value, and a missing key reads back as the member with
         // value 0. Renumbering the enum would change the meaning of values already stored.
         set => userDefaults.SetInteger((int)value, "displaySize", brokerId, Id);
      }

      public int CustomWidth
      {
         get => (int)userDefaults.GetInteger("customWidth", brokerId, Id).GetValueOrDefault();
         set => userDefaults.SetInteger(value, "customWidth", brokerId, Id);
      }

      public int CustomHeight
      {
         get => (int)userDefaults.GetInteger("customHeight", brokerId, Id).GetValueOrDefault();
         set => userDefaults.SetInteger(value, "customHeight", brokerId, Id);
      }

      public bool RememberDesktopLayoutEnabled
      {
         get => userDefaults.GetBool("rememberDesktopLayoutEnabled", brokerId, Id).GetValueOrDefault();
         set => userDefaults.SetBool(value, "rememberDesktopLayoutEnabled", brokerId, Id);
      }

      public HorizonDesktopLayout LastDesktopLayout
      {
         // This uses its own key, "lastDisplaySize", with the same int encoding, so it is kept
         // apart from DesktopLayout's "displaySize".
         get => (HorizonDesktopLayout)userDefaults.GetInteger("lastDisplaySize", brokerId, Id).GetValueOrDefault();
         set => userDefaults.SetInteger((int)value, "lastDisplaySize", brokerId, Id);
      }

      public int LastWindowedWidth
      {
         get => (int)userDefaults.GetInteger("lastWindowedWidth", brokerId, Id).GetValueOrDefault();
         set => userDefaults.SetInteger(value, "lastWindowedWidth", brokerId, Id);
      }

      public int LastWindowedHeight
      {
         get => (int)userDefaults.GetInteger("lastWindowedHeight", brokerId, Id).GetValueOrDefault();
         set => userDefaults.SetInteger(value, "lastWindowedHeight", brokerId, Id);
      }

      public int LastWindowedLeft
      {
         get => (int)userDefaults.GetInteger("lastWindowedLeft", brokerId, Id).GetValueOrDefault();
         set => userDefaults.SetInteger(value, "lastWindowedLeft", brokerId, Id);
      }

      public int LastWindowedTop
      {
         get => (int)userDefaults.GetInteger("lastWindowedTop", brokerId, Id).GetValueOrDefault();
         set => userDefaults.SetInteger(value, "lastWindowedTop", brokerId, Id);
      }

      /// <summary>
      /// This property is write-only; nothing in this class reads the stored monitor list back.
      /// </summary>
      public List<int> SelectedMonitors
      {
         set
         {
            // A null or empty list deletes the key instead of storing an empty array.
            if (value == null || value.Count == 0)
            {
               userDefaults.Remove("desktopSelectedMonitors", brokerId, Id);
               return;
            }

            // The ints are boxed as NSNumber inside an NSMutableArray so SetObject can store them
            // as a property-list array. Order and duplicates are kept as given.
            var selectedMonitors = new NSMutableArray();
            foreach (var monitor in value)
            {
               selectedMonitors.Add(NSNumber.FromInt32(monitor));
            }

            userDefaults.SetObject(selectedMonitors, "desktopSelectedMonitors", brokerId, Id);
         }
      }

      public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnStartup
      {
         // Each entry is a (vid, pid) pair, as built by the Add and Remove helpers below.
         get => UsbAutoConnectPreference.GetUsbAutoConnectDeviceList(
            userDefaults, "remoteUSBAutoconnectSelectedOnStartupKey", brokerId, Id);
         set => UsbAutoConnectPreference.SetUsbAutoConnectDeviceList(
            userDefaults, value, "remoteUSBAutoconnectSelectedOnStartupKey", brokerId, Id);
      }

      public FullscreenDisplayMode DisplayMode
      {
         // This uses the same int-per-enum encoding as DesktopLayout, so an unset key reads as the
         // member with value 0.
         get => (FullscreenDisplayMode)userDefaults.GetInteger("fullscreenDisplayMode", brokerId, Id).GetValueOrDefault();
         set => userDefaults.SetInteger((int)value, "fullscreenDisplayMode", brokerId, Id);
      }

      public void AddAutoConnectUsbDeviceOnStartup(int vid, int pid)
      {
         // Read, change, then write the whole set. Tuple compares by value, so adding vid 1, pid 2
         // twice leaves a single entry.
         var usbDeviceList = AutoConnectUsbDevicesOnStartup;
         usbDeviceList.Add(new Tuple<int, int>(vid, pid));
         AutoConnectUsbDevicesOnStartup = usbDeviceList;
      }

      public void RemoveAutoConnectUsbDeviceOnStartup(int vid, int pid)
      {
         // A fresh Tuple matches a stored one with the same pair. Removing an absent pair still
         // writes the unchanged set back.
         var usbDeviceList = AutoConnectUsbDevicesOnStartup;
         usbDeviceList.Remove(new Tuple<int, int>(vid, pid));
         AutoConnectUsbDevicesOnStartup = usbDeviceList;
      }

      /// <summary>
      /// Clearing passes null to the setter instead of an empty set.
      /// </summary>
      public void ClearAutoConnectUsbDeviceOnStartup() => AutoConnectUsbDevicesOnStartup = null;

      public HashSet<Tuple<int, int>> AutoConnectUsbDevicesOnInsert
      {
         get => UsbAutoConnectPreference.GetUsbAutoConnectDeviceList(
            userDefaults, "remoteUSBAutoconnectSelectedOnInsertKey", brokerId, Id);
         set => UsbAutoConnectPreference.SetUsbAutoConnectDeviceList(
            userDefaults, value, "remoteUSBAutoconnectSelectedOnInsertKey", brokerId, Id);
      }

      public void AddAutoConnectUsbDeviceOnInsert(int vid, int pid)
      {
         // This is the same read-change-write round trip as the startup variant, applied to the
         // on-insert key.
         var usbDeviceList = AutoConnectUsbDevicesOnInsert;
         usbDeviceList.Add(new Tuple<int, int>(vid, pid));
         AutoConnectUsbDevicesOnInsert = usbDeviceList;
      }

      public void RemoveAutoConnectUsbDeviceOnInsert(int vid, int pid)
      {
         var usbDeviceList = AutoConnectUsbDevicesOnInsert;
         usbDeviceList.Remove(new Tuple<int, int>(vid, pid));
         AutoConnectUsbDevicesOnInsert = usbDeviceList;
      }

      /// <summary>
      /// Like the startup variant, this clears by passing null to the setter.
      /// </summary>
      public void ClearAutoConnectUsbDeviceOnInsert() => AutoConnectUsbDevicesOnInsert = null;

      private IUserDefaults userDefaults;
      /// <summary>
      /// This value is exposed as Id and, together with brokerId, scopes every key.
      /// </summary>
      private string id;
      private string brokerId;
   }
}
