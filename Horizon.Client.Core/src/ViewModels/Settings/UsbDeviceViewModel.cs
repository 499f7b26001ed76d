/*
 * Presents one redirectable USB device as a settings row, turning the device state into text and
 * enable flags and offering connect, disconnect and two auto-connect choices. Each auto-connect
 * choice is computed once at construction from group policy first, then a global preference, then
 * a stored per-device Vid/Pid list. Later toggles write back to the stored lists through the
 * Update methods, which also refresh ShouldHideDesc and the description text. A connect or
 * disconnect request marks the row pending until the device's Connected or Disconnected event
 * records the result, and disposing the row disposes the wrapped device.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace Horizon.Client.ViewModels.Settings;

public class UsbDeviceViewModel : Prism.Mvvm.BindableBase, IUsbDeviceView
{
    private readonly IGroupPolicies groupPolicies;
    private readonly ILogger logger;
    private readonly ISessionPreference preference;
    private readonly IHorizonUsbDevice horizonUsbDevice;

    /// <summary>
    /// True from a connect or disconnect request until the device raises Connected or Disconnected;
    /// while it is true IsEnabled is false, so the toggle can't be flipped again mid-change.
    /// </summary>
    private bool isPending;
    /// <summary>
    /// Holds the device's last reported state; only the constructor and OnConnectionStateChanged
    /// write it, while the IsConnected setter only sends the request.
    /// </summary>
    private bool isConnected;
    private bool disposed;

    private string autoConnectDesc;
    private bool autoConnectUsbOnInsert;
    private bool autoConnectUsbOnStartup;

    public string Name => horizonUsbDevice.Name;

    public string UsbStateText => horizonUsbDevice.State.GetDescription();

    public bool IsAvailable => horizonUsbDevice.State.IsAvailable();

    public bool IsEnabled => horizonUsbDevice.State.IsAvailable() && !isPending;

    private ISessionPreference Preference => preference;

    public string AutoConnectDesc
    {
        get => autoConnectDesc;
        private set => SetProperty(ref autoConnectDesc, value);
    }

    /// <summary>
    /// True when policy disables the custom-list feature or both options are off for this device;
    /// for example, startup off and insert off hides the text even if the feature is allowed.
    /// </summary>
    public bool ShouldHideDesc => groupPolicies.IsFeatureDisabled(Features.UsbAutoConnectCustomList) || (!AutoConnectUsbOnStartup && !AutoConnectUsbOnInsert);


    public bool AutoConnectUsbOnStartup
    {
        get => autoConnectUsbOnStartup;
        set
        {
            // SetProperty stores the new value first, so the description rebuilt inside
            // UpdateAutoConnectOnStartup already sees it.
            SetProperty(ref autoConnectUsbOnStartup, value);
            UpdateAutoConnectOnStartup(value);
        }
    }

    /// <summary>
    /// Precedence: a policy value wins over any preference; without one, the global startup switch
    /// turns every device on; otherwise the device is on only if a stored pair matches both its Vid
    /// and Pid.
    /// </summary>
    private bool EvaluateAutoConnectUsbOnStartup()
    {
        if (groupPolicies.AutoConnectUsbOnStartup.HasValue)
        {
            return groupPolicies.AutoConnectUsbOnStartup.Value;
        }
        if (Preference.AutoConnectUsbOnStartup)
        {
            return true;
        }
        return Preference.AutoConnectUsbDevicesOnStartup.Any((t) => t.Item1 == horizonUsbDevice.Vid && t.Item2 == horizonUsbDevice.Pid);
    }

    /// <summary>
    /// With the toggle on and the global startup switch also on, the device's list entry is
    /// removed; with the toggle on and the global switch off, it is added; with the toggle off, it
    /// is removed.
    /// </summary>
    public void UpdateAutoConnectOnStartup(bool enabled)
    {
        if (enabled)
        {
            if (Preference.AutoConnectUsbOnStartup)
            {
                Preference.RemoveAutoConnectUsbDeviceOnStartup(horizonUsbDevice.Vid, horizonUsbDevice.Pid);
            }
            else
            {
                Preference.AddAutoConnectUsbDeviceOnStartup(horizonUsbDevice.Vid, horizonUsbDevice.Pid);
            }
        }
        else
        {
            Preference.RemoveAutoConnectUsbDeviceOnStartup(horizonUsbDevice.Vid, horizonUsbDevice.Pid);
        }

        // Raised again so bindings on the toggle and on ShouldHideDesc refresh together after the
        // stored preference changes.
        RaisePropertyChanged(nameof(AutoConnectUsbOnStartup));
        RaisePropertyChanged(nameof(ShouldHideDesc));

        this.AutoConnectDesc = EvaluatesAutoConnectDesc();
    }

    /// <summary>
    /// The user can change the startup toggle only when group policy sets no value for it.
    /// </summary>
    public bool AutoConnectUsbOnStartupEnabled => !groupPolicies.AutoConnectUsbOnStartup.HasValue;

    public bool AutoConnectUsbOnInsert
    {
        get => autoConnectUsbOnInsert;
        set
        {
            this.SetProperty(ref autoConnectUsbOnInsert, value);
            this.UpdateAutoConnectOnInsert(value);
        }
    }

    /// <summary>
    /// Same precedence as the startup evaluation, using the insert policy, the global insert switch
    /// and the stored insert list.
    /// </summary>
    private bool EvaluateAutoConnectOnInsert()
    {
        if (groupPolicies.AutoConnectUsbOnInsert.HasValue)
        {
            return groupPolicies.AutoConnectUsbOnInsert.Value;
        }
        if (Preference.AutoConnectUsbOnInsert)
        {
            return true;
        }
        return Preference.AutoConnectUsbDevicesOnInsert.Any((t) => t.Item1 == horizonUsbDevice.Vid && t.Item2 == horizonUsbDevice.Pid);
    }

    /// <summary>
    /// Applies the same add or remove rule as UpdateAutoConnectOnStartup, but to the stored insert
    /// list.
    /// </summary>
    private void UpdateAutoConnectOnInsert(bool enabled)
    {
        if (enabled)
        {
            if (Preference.AutoConnectUsbOnInsert)
            {
                Preference.RemoveAutoConnectUsbDeviceOnInsert(horizonUsbDevice.Vid, horizonUsbDevice.Pid);
            }
            else
            {
                Preference.AddAutoConnectUsbDeviceOnInsert(horizonUsbDevice.Vid, horizonUsbDevice.Pid);
            }
        }
        else
        {
            Preference.RemoveAutoConnectUsbDeviceOnInsert(horizonUsbDevice.Vid, horizonUsbDevice.Pid);
        }

        RaisePropertyChanged(nameof(AutoConnectUsbOnInsert));
        RaisePropertyChanged(nameof(ShouldHideDesc));

        this.AutoConnectDesc = EvaluatesAutoConnectDesc();
    }

    public bool AutoConnectUsbOnInsertEnabled => !groupPolicies.AutoConnectUsbOnInsert.HasValue;

    /// <summary>
    /// Hides the button when policy disables the custom-list feature or when policy fixes both
    /// toggles, leaving nothing the user can change.
    /// </summary>
    public bool ShouldHideSettingButton => groupPolicies.IsFeatureDisabled(Features.UsbAutoConnectCustomList) || (!AutoConnectUsbOnStartupEnabled && !AutoConnectUsbOnInsertEnabled);


    public bool IsConnected
    {
        get => isConnected;
        set
        {
            // Set before the call so the IsEnabled notification below disables the row; the device
            // event later clears it.
            isPending = true;
            if (value)
            {
                logger.LogDebug("Connect to usb device " + horizonUsbDevice.Name);
                horizonUsbDevice.Connect();
            }
            else
            {
                logger.LogDebug("Disconnect to usb device " + horizonUsbDevice.Name);
                horizonUsbDevice.Disconnect();
            }
            // IsConnected is not raised here; its value changes only when the device event reaches
            // OnConnectionStateChanged.
            RaisePropertyChanged(nameof(IsEnabled));
        }
    }

    /// <summary>
    /// Picks a phrase from the two current toggles and places it into the UsbDevice_AutoConnect
    /// format; for example, startup on and insert off gives that format filled with
    /// UsbDevice_AutoConnect_WhenStartup, while both off returns the empty string without
    /// formatting.
    /// </summary>
    private string EvaluatesAutoConnectDesc()
    {
        string desc = "";
        if (AutoConnectUsbOnStartup && AutoConnectUsbOnInsert)
        {
            desc = Assets.Resources.UsbDevice_AutoConnect_WhenStartupAndInserted;
        }
        else if (AutoConnectUsbOnStartup)
        {
            desc = Assets.Resources.UsbDevice_AutoConnect_WhenStartup;
        }
        else if (AutoConnectUsbOnInsert)
        {
            desc = Assets.Resources.UsbDevice_AutoConnect_WhenInserted;
        }
        if (!string.IsNullOrEmpty(desc))
        {
            return string.Format(Assets.Resources.UsbDevice_AutoConnect, desc);
        }
        return desc;
    }

    public UsbDeviceViewModel(IHorizonUsbDevice horizonUsbDevice, ISessionPreference preference, IGroupPolicies groupPolicies, ILogger logger)
    {
        this.horizonUsbDevice = horizonUsbDevice;
        this.preference = preference;
        this.groupPolicies = groupPolicies;
        this.logger = logger;

        // Copied from the device so a row built while a change is in progress starts disabled.
        isPending = horizonUsbDevice.State.IsPending();
        isConnected = horizonUsbDevice.State.IsConnected();

        this.horizonUsbDevice.Connected += () => this.OnConnectionStateChanged(true);
        this.horizonUsbDevice.Disconnected += () => this.OnConnectionStateChanged(false);

        // The fields are set directly, so building the row writes no stored preference.
        autoConnectUsbOnStartup = EvaluateAutoConnectUsbOnStartup();
        autoConnectUsbOnInsert = EvaluateAutoConnectOnInsert();
        AutoConnectDesc = EvaluatesAutoConnectDesc();
    }

    /// <summary>
    /// Runs on the device events: clears pending, records the new state and raises both properties
    /// so the toggle and its enabled state refresh.
    /// </summary>
    private void OnConnectionStateChanged(bool connected)
    {
        isPending = false;
        isConnected = connected;
        RaisePropertyChanged(nameof(IsConnected));
        RaisePropertyChanged(nameof(IsEnabled));
    }

    public void Dispose()
    {
        Dispose(true);
    }

    /// <summary>
    /// The disposed flag turns repeated calls into no-ops; the wrapped device is disposed only on
    /// the disposing path, which the public Dispose takes.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposed) return;

        if (disposing)
        {
            horizonUsbDevice?.Dispose();
        }

        disposed = true;
    }
}
