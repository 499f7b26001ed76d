/*
 * Presents one USB device in the settings view. It mirrors the device's state for binding, starts
 * connects and disconnects, and keeps two auto-connect switches, on startup and on insert, in step
 * with the session preferences. Each switch reads a group policy first, then a global preference,
 * then a per-device list keyed by Vid and Pid. Writing a switch updates that list and recomputes
 * the localized description. Connection results arrive through the device's Connected and
 * Disconnected events, which clear the pending flag that disables the control.
 */
using System;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Mvvm;
using System.Linq;
using EvteTo.Horizon.Client.UI.Contracts;

namespace EvteTo.Horizon.Client.UI.ViewModels.Settings;

public class UsbDeviceViewModel : BindableBase, IUsbDeviceView
{
    private readonly IStringLocalizer                   localizer;
    private readonly IGroupPolicies                     groupPolicies;
    private readonly ILogger logger;
    private readonly ISessionPreference                     preference;
    private readonly IUsbDevice                         usbDevice;
    /// <summary>
    /// Set from a connect or disconnect request until the device raises Connected or Disconnected;
    /// while it is set, IsEnabled reads false.
    /// </summary>
    private          bool                               isPending;
    private          bool                               isConnected;
    private          bool                               disposed;
    private          string                             autoConnectDesc;
    private          bool                               autoConnectUsbOnInsert;
    private          bool                               autoConnectUsbOnStartup;
    public string Name => usbDevice.Name;
    public string UsbStateText => usbDevice.State.GetDescription(localizer);
    public bool IsAvailable => usbDevice.State.IsAvailable();
    public bool IsEnabled   => usbDevice.State.IsAvailable() && !isPending;
    private ISessionPreference Preference => preference;

    public string AutoConnectDesc
    {
        get => autoConnectDesc;
        private set => SetProperty(ref autoConnectDesc, value);
    }

    /// <summary>
    /// Hidden when USB support is turned off by policy or when neither switch is on.
    /// </summary>
    public bool ShouldHideDesc
    {
        get =>
                groupPolicies.IsFeatureDisabled(Features.UsbSupport)
                || (!AutoConnectUsbOnStartup && !AutoConnectUsbOnInsert);
    }

    public bool AutoConnectUsbOnStartup
    {
        get => autoConnectUsbOnStartup;
        set
        {
            // SetProperty stores the value and notifies first; the preference write and
            // description update follow, and that update raises the property a second time.
            SetProperty(ref autoConnectUsbOnStartup, value);
            UpdateAutoConnectOnStartup(value);
        }
    }

    /// <summary>
    /// A policy value, when set, overrides everything. Otherwise the global preference turns the
    /// switch on for every device. Failing that, this device must appear in the per-device list;
    /// e.g. Vid 0x1234 with Pid 0x5678 is on only if a pair holding both values is listed.
    /// </summary>
    private bool EvaluateAutoConnectUsbOnStartup()
    {
        if (groupPolicies.AutoConnectUsbOnStartup != null)
        {
            return groupPolicies.AutoConnectUsbOnStartup.Value;
        }
        if (Preference.AutoConnectUsbOnStartup)
        {
            return true;
        }

        return Preference.AutoConnectUsbDevicesOnStartup.Any(t => t.Item1 == usbDevice.Vid && t.Item2 == usbDevice.Pid);
    }

    /// <summary>
    /// When the global preference is already on, enabling removes this device's entry instead of
    /// adding one, because the evaluation already returns true through the global flag. Disabling
    /// removes the entry, and the global flag itself is never changed here.
    /// </summary>
    public void UpdateAutoConnectOnStartup(bool enabled)
    {
        if (enabled)
        {
            if (Preference.AutoConnectUsbOnStartup)
            {
                Preference.RemoveAutoConnectUsbDeviceOnStartup(usbDevice.Vid, usbDevice.Pid);
            }
            else
            {
                Preference.AddAutoConnectUsbDeviceOnStartup(usbDevice.Vid, usbDevice.Pid);
            }
        }
        else
        {
            Preference.RemoveAutoConnectUsbDeviceOnStartup(usbDevice.Vid, usbDevice.Pid);
        }

        RaisePropertyChanged(nameof(AutoConnectUsbOnStartup));
        AutoConnectDesc = EvaluatesAutoConnectDesc();
    }

    /// <summary>
    /// The switch is editable only when no policy fixes its value.
    /// </summary>
    public bool AutoConnectUsbOnStartupEnabled
    {
        get => groupPolicies.AutoConnectUsbOnStartup == null;
    }

    public bool AutoConnectUsbOnInsert
    {
        get => autoConnectUsbOnInsert;
        set
        {
            SetProperty(ref autoConnectUsbOnInsert, value);
            UpdateAutoConnectOnInsert(value);
        }
    }

    /// <summary>
    /// Same order as the startup check: policy, then global preference, then the per-device insert
    /// list.
    /// </summary>
    private bool EvaluateAutoConnectOnInsert()
    {
        if (groupPolicies.AutoConnectUsbOnInsert != null)
        {
            return groupPolicies.AutoConnectUsbOnInsert.Value;
        }
        if (Preference.AutoConnectUsbOnInsert)
        {
            return true;
        }

        return Preference.AutoConnectUsbDevicesOnInsert.Any(t => t.Item1 == usbDevice.Vid && t.Item2 == usbDevice.Pid);
    }

    /// <summary>
    /// Mirrors UpdateAutoConnectOnStartup, using the insert flag and the insert list.
    /// </summary>
    private void UpdateAutoConnectOnInsert(bool enabled)
    {
        if (enabled)
        {
            if (Preference.AutoConnectUsbOnInsert)
            {
                Preference.RemoveAutoConnectUsbDeviceOnInsert(usbDevice.Vid, usbDevice.Pid);
            }
            else
            {
                Preference.AddAutoConnectUsbDeviceOnInsert(usbDevice.Vid, usbDevice.Pid);
            }
        }
        else
        {
            Preference.RemoveAutoConnectUsbDeviceOnInsert(usbDevice.Vid, usbDevice.Pid);
        }

        RaisePropertyChanged(nameof(AutoConnectUsbOnInsert));
        AutoConnectDesc = EvaluatesAutoConnectDesc();
    }

    public bool AutoConnectUsbOnInsertEnabled
    {
        get => groupPolicies.AutoConnectUsbOnInsert == null;
    }

    /// <summary>
    /// Hides the settings button when USB support is disabled or when both switches are fixed by
    /// policy.
    /// </summary>
    public bool ShouldHideSettingButton
    {
        get =>
                groupPolicies.IsFeatureDisabled(Features.UsbSupport)
                || (!AutoConnectUsbOnStartupEnabled && !AutoConnectUsbOnInsertEnabled);
    }

    public bool IsConnected
    {
        get => isConnected;
        set
        {
            // isConnected is not set here; it changes only when the device raises Connected or
            // Disconnected, which also clears isPending, and until then IsEnabled reads false.
            isPending = true;
            if (value)
            {
                logger.LogDebug($"Connect to usb device {usbDevice.Name}");
                usbDevice.Connect();
            }
            else
            {
                logger.LogDebug($"Disconnect to usb device {usbDevice.Name}");
                usbDevice.Disconnect();
            }

            RaisePropertyChanged(nameof(IsEnabled));
        }
    }

    /// <summary>
    /// Returns an empty string when neither switch is on. Otherwise one phrase is picked and passed
    /// as the argument of the UsbDevice.AutoConnect format; e.g. with both switches on, the
    /// WhenStartupAndInserted phrase is wrapped in that format.
    /// </summary>
    private string EvaluatesAutoConnectDesc()
    {
        var desc = "";
        if (AutoConnectUsbOnStartup && AutoConnectUsbOnInsert)
        {
            desc = (string)localizer["UsbDevice.AutoConnect.WhenStartupAndInserted"];
        }
        else if (AutoConnectUsbOnStartup)
        {
            desc = (string)localizer["UsbDevice.AutoConnect.WhenStartup"];
        }
        else if (AutoConnectUsbOnInsert)
        {
            desc = (string)localizer["UsbDevice.AutoConnect.WhenInserted"];
        }
        return string.IsNullOrEmpty(desc) ? desc : (string)localizer["UsbDevice.AutoConnect", desc];
    }

    public UsbDeviceViewModel(IUsbDevice usbDevice, ISessionPreference preference, IGroupPolicies groupPolicies, IStringLocalizer localizer, ILogger logger)
    {
        this.usbDevice = usbDevice;
        this.preference = preference;
        this.groupPolicies = groupPolicies;
        this.logger = logger;
        this.localizer = localizer;
        this.isPending = usbDevice.State.IsPending();
        this.isConnected = usbDevice.State.IsConnected();
        // After construction, connection results reach this view model only through these two
        // events.
        this.usbDevice.Connected += (s, e) => OnConnectionStateChanged(true);
        this.usbDevice.Disconnected += (s, e) => OnConnectionStateChanged(false);
        // Backing fields are set directly, not through the properties, so construction reads the
        // preferences without writing them. The description is computed last because it reads both
        // switches.
        autoConnectUsbOnStartup = EvaluateAutoConnectUsbOnStartup();
        autoConnectUsbOnInsert = EvaluateAutoConnectOnInsert();
        AutoConnectDesc = EvaluatesAutoConnectDesc();
    }

    private void OnConnectionStateChanged(bool connected)
    {
        isPending = false;
        isConnected = connected;
        RaisePropertyChanged(nameof(IsConnected));
        RaisePropertyChanged(nameof(IsEnabled));
    }

    public void Dispose()
    {
        Dispose(disposing: true);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Repeat calls do nothing; the device is disposed only when it implements IDisposable.
        if (disposed) return;
        if (disposing)
        {
            (usbDevice as IDisposable)?.Dispose();
        }
        disposed = true;
    }
}
