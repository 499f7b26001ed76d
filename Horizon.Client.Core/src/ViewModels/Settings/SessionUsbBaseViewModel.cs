/*
 * Holds the USB settings shared by a session's settings page and the classes derived from it: two
 * auto-connect toggles, the list of per-device setting views and a status text. Each toggle reads
 * its live value from the session's remote context. Its setter writes both the remote context and
 * the persisted preference, then may push the new value to every device view. The Enabled flags
 * let the UI lock a toggle whenever a group policy fixes its value. Session must be set before a
 * setter or the status text is used, since they dereference the remote context and preference.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Horizon.Client.Contracts;
using System.Collections.ObjectModel;
using System.Linq;
using Horizon.Client.Extensions;
using CommunityToolkit.Mvvm.Input;
using Prism.Events;
using CommunityToolkit.Mvvm.Messaging;

namespace Horizon.Client.ViewModels.Settings
{
    /// <summary>
    /// Both <see cref="SessionUsbSettingViewModel">Settings / Connected server / Connected session / USB</see>
    /// and <see cref="SessionUsbShadebarSettingViewModel">USB in ShadeBar</see> are almost identical.
    /// Try not to duplicate code.
    /// </summary>
    public partial class SessionUsbBaseViewModel(
        IServiceContainer container,
        IGroupPolicies groupPolicies,
        ISessionViewFactory sessionViewFactory) : ViewModelBase
    {
        private readonly IGroupPolicies groupPolicies = groupPolicies;

        protected readonly ISessionViewFactory sessionViewFactory = sessionViewFactory;

        [ObservableProperty]
        private ISessionView sessionView;

        [ObservableProperty]
        private ISession session;

        protected ISessionPreference Preference
            => Session?.Preference;

        protected Horizon.Client.SDK.IHorizonRemoteContext RemoteContext
            => session?.RemoteContext;

        public IServiceContainer Container { get; private init; } = container;

        public virtual bool AutoConnectUsbOnStartup
        {
            // Falls back to false when no session or remote context is attached, so bindings can
            // read it before navigation.
            get => (RemoteContext?.AutoConnectUsbOnStartup).GetValueOrDefault();
            set
            {
                // Captured before the writes below. The getter reads the remote context, so
                // reading it afterwards would always equal value and the device sync would never
                // run.
                var wasChecked = AutoConnectUsbOnStartup;

                // update current state
                RemoteContext.AutoConnectUsbOnStartup = value;
                // update persistence
                Preference.AutoConnectUsbOnStartup = value;
                RaisePropertyChanged(nameof(AutoConnectUsbOnStartup));

                // NOTIFY USB SERVICE
                if (wasChecked != value
                    && !groupPolicies.IsFeatureDisabled(Horizon.Client.Contracts.Features.UsbAutoConnectCustomList))
                {
                    // Reached only when the value actually changed and policy does not disable the
                    // custom-list feature. Each device view gets the new flag, then the remote
                    // context receives the preference's per-device startup list.
                    foreach (var device in UsbDevices)
                    {
                        device.AutoConnectUsbOnStartup = value;
                    }

                    RemoteContext.SetAutoConnectUsbDevicesOnStartup(Preference.AutoConnectUsbDevicesOnStartup);
                }
            }
        }

        public virtual bool AutoConnectUsbOnStartupEnabled
        {
            get
            {
                var state = groupPolicies?.AutoConnectUsbOnStartup;
                // A policy value, whether true or false, locks the toggle; only an unset policy
                // lets the user change it.
                return !state.HasValue;
            }
        }

        public virtual bool AutoConnectUsbOnInsert
        {
            get => (RemoteContext?.AutoConnectUsbOnInsert).GetValueOrDefault();
            set
            {
                // Same flow as the startup toggle: snapshot the old value, write live state and
                // preference, notify, then sync the device views only on a real change.
                var wasChecked = AutoConnectUsbOnInsert;

                // update current state
                RemoteContext.AutoConnectUsbOnInsert = value;
                // update persistence
                Preference.AutoConnectUsbOnInsert = value;
                RaisePropertyChanged(nameof(AutoConnectUsbOnInsert));

                // NOTIFY USB SERVICE
                if (wasChecked != value
                    && !groupPolicies.IsFeatureDisabled(Horizon.Client.Contracts.Features.UsbAutoConnectCustomList))
                {
                    foreach (var device in UsbDevices)
                    {
                        device.AutoConnectUsbOnInsert = value;
                    }

                    RemoteContext.SetAutoConnectUsbDevicesOnInsert(Preference.AutoConnectUsbDevicesOnInsert);
                }
            }
        }

        public virtual bool AutoConnectUsbOnInsertEnabled
        {
            get
            {
                var state = groupPolicies.AutoConnectUsbOnInsert;
                return !state.HasValue;
            }
        }

        /// <summary>
        /// Filled and emptied by the derived settings page on navigation, which disposes the old
        /// views before clearing.
        /// </summary>
        public ObservableCollection<IUsbDeviceSettingView> UsbDevices { get; } = [];

        public string UsbSessionStateText
        {
            get
            {
                // Ready with an empty device list gets the dedicated no-devices text. Every other
                // state, and Ready with devices, shows the enum's description.
                return RemoteContext.UsbRedirectionState switch
                {
                    Horizon.Client.SDK.HorizonUsbRedirectionState.Ready
                        when !UsbDevices.Any() => Horizon.Client.Assets.Resources.UsbSessionState_NoDevices,
                    _ => RemoteContext.UsbRedirectionState.GetDescription()
                };
            }
        }
    }
}
