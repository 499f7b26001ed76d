/*
 * Binds one USB device to a connect toggle and two auto-connect options, at startup and on insert.
 * Each option starts from the group policy value if one is set, else from a global preference
 * flag, else from whether the device's Vid and Pid pair is in the preference's per-device list.
 * Changing an option edits that list and, unless policy disables the custom-list feature, sends
 * the list to the session's remote context. The device's Connected and Disconnected events drive
 * the pending and connected flags.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Microsoft.Extensions.Logging;
using Prism.DryIoc;
using Prism.Mvvm;

namespace Horizon.Client.ViewModels.Settings;

public class UsbDeviceSettingViewModel : BindableBase, IUsbDeviceSettingView
{
    private readonly IGroupPolicies groupPolicies;
    private readonly ILogger logger;
    private readonly ISessionPreference preference;
    private readonly IHorizonUsbDevice horizonUsbDevice;
    private readonly ISession session;
    /// <summary>
    /// Null when no session is supplied, in which case the per-device lists are stored in the
    /// preference but not sent anywhere.
    /// </summary>
    private IHorizonRemoteContext remoteContext;

    private bool disposed;
    private bool autoConnectUsbOnInsert;
    private bool autoConnectUsbOnStartup;
    private bool isPending;
    private bool isConnected;

    public string Name
    {
        get { return horizonUsbDevice.Name; }
    }

    public string UsbStateText
    {
        get { return horizonUsbDevice.State.GetDescription(); }
    }

    public bool IsAvailable
    {
        get
        {
            return horizonUsbDevice.State.IsAvailable();
        }
    }

    public bool IsEnabled
    {
        get
        {
            return horizonUsbDevice.State.IsAvailable() &&
                   !isPending;
        }
    }

    private ISessionPreference Preference
    {
        get
        {
            return preference;
        }
    }

    public bool AutoConnectUsbOnStartup
    {
        get { return autoConnectUsbOnStartup; }
        // The constructor also assigns through this setter, so the preference list is edited and
        // sent once during construction.
        set
        {
            SetProperty(ref autoConnectUsbOnStartup, value);
            UpdateAutoConnectOnStartup(value);
        }
    }

    /// <summary>
    /// Example: a policy value of false gives false even if the preference flag is on. With no
    /// policy and the flag on, the result is true. Otherwise it is true only if a stored tuple
    /// matches both this device's Vid and Pid.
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

        return Preference.AutoConnectUsbDevicesOnStartup.Any(t => t.Item1 == horizonUsbDevice.Vid && t.Item2 == horizonUsbDevice.Pid);
    }

    private void UpdateAutoConnectOnStartup(bool enabled)
    {
        // When the global flag is on, the device already counts as enabled, so enabling removes
        // its list entry instead of adding one; the list then holds only the devices the flag does
        // not cover.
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

        // The preference is edited even when the feature is disabled; only sending the list to the
        // remote context is skipped.
        if (!groupPolicies.IsFeatureDisabled(Features.UsbAutoConnectCustomList))
        {
            remoteContext?.SetAutoConnectUsbDevicesOnStartup(Preference.AutoConnectUsbDevicesOnStartup);
        }
        // Raised even when SetProperty saw no change, for example when the constructor assigns
        // false to a field that is already false.
        RaisePropertyChanged(nameof(AutoConnectUsbOnStartup));
    }

    public bool AutoConnectUsbOnStartupEnabled
    {
        get
        {
            // The option is editable only when no policy value fixes it.
            return groupPolicies.AutoConnectUsbOnStartup == null;
        }
    }

    public bool AutoConnectUsbOnInsert
    {
        get { return autoConnectUsbOnInsert; }
        set
        {
            SetProperty(ref autoConnectUsbOnInsert, value);
            UpdateAutoConnectOnInsert(value);
        }
    }

    /// <summary>
    /// Same precedence as the startup option, using the insert policy, the insert flag and the
    /// insert list.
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

        return Preference.AutoConnectUsbDevicesOnInsert.Any(t => t.Item1 == horizonUsbDevice.Vid && t.Item2 == horizonUsbDevice.Pid);
    }

    /// <summary>
    /// Mirrors UpdateAutoConnectOnStartup for the insert list: it adds or removes the device, sends
    /// the list unless the feature is disabled, and notifies.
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

        if (!groupPolicies.IsFeatureDisabled(Features.UsbAutoConnectCustomList))
        {
            remoteContext?.SetAutoConnectUsbDevicesOnInsert(Preference.AutoConnectUsbDevicesOnInsert);
        }
        RaisePropertyChanged(nameof(AutoConnectUsbOnInsert));
    }

    public bool AutoConnectUsbOnInsertEnabled
    {
        get
        {
            return groupPolicies.AutoConnectUsbOnInsert == null;
        }
    }

    public bool IsConnected
    {
        get { return isConnected; }
        // Only a request is made here: isConnected changes when a Connected or Disconnected event
        // reaches OnConnectionStateChanged, and until then the toggle is disabled as pending.
        set
        {
            isPending = true;
            if (value)
            {
                logger.LogDebug($"Connect to usb device {horizonUsbDevice.Name}");
                horizonUsbDevice.Connect();
            }
            else
            {
                logger.LogDebug($"Disconnect to usb device {horizonUsbDevice.Name}");
                horizonUsbDevice.Disconnect();
            }
            RaisePropertyChanged(nameof(IsEnabled));
        }
    }

    public UsbDeviceSettingViewModel(IHorizonUsbDevice horizonUsbDevice,
        ISessionPreference preference,
        ISession? session,
        IGroupPolicies groupPolicies,
        ILogger logger)
    {
        this.horizonUsbDevice = horizonUsbDevice;
        this.preference = preference;
        this.groupPolicies = groupPolicies;
        this.logger = logger;
        this.session = session;
        // Captured once, so sending the lists always targets the remote context the session had at
        // construction.
        this.remoteContext = session?.RemoteContext;
        isPending = horizonUsbDevice.State.IsPending();
        isConnected = horizonUsbDevice.State.IsConnected();
        this.horizonUsbDevice.Connected += () =>
        {
            OnConnectionStateChanged(true);
        };

        this.horizonUsbDevice.Disconnected += () =>
        {
            OnConnectionStateChanged(false);
        };

        // These run after the remote context is stored, so the initial list edits can be sent to
        // the session.
        AutoConnectUsbOnStartup = EvaluateAutoConnectUsbOnStartup();
        AutoConnectUsbOnInsert = EvaluateAutoConnectOnInsert();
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
        Dispose(true);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Repeated calls return here, so the device is disposed at most once.
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            (horizonUsbDevice as IDisposable)?.Dispose();
        }

        disposed = true;
    }
}
