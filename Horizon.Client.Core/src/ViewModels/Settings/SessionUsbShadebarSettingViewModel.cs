/*
 * Drives the USB section of the in-session shade bar for one session that is passed in at
 * construction. It repeats the toggle, enabled-flag and status-text logic of the settings page and
 * adds a visibility rule. The device list starts empty and is rebuilt only when
 * LoadingDevicesCommand runs OnActivated. That call disposes the old device views, creates fresh
 * ones from the remote context and refreshes the bound properties. Toggle setters write both the
 * live remote context and the persisted preference.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Horizon.Client.Contracts;
using System.Collections.ObjectModel;
using System.Linq;
using Horizon.Client.Extensions;
using Prism.Commands;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels.Settings
{
    public partial class SessionUsbShadebarSettingViewModel :
        ViewModelBase, ISessionUsbShadebarSettingViewModel
    {
        #region Properties
        private readonly IGroupPolicies groupPolicies;

        protected readonly ISessionViewFactory sessionViewFactory;

        /// <summary>
        /// Cached by LoadingDevicesCommand so the UI binds to the same command instance on every
        /// read.
        /// </summary>
        private ICommand loadingDeviceCommand;

        [ObservableProperty]
        private ISessionView sessionView;

        [ObservableProperty]
        private ISession session;

        /// <summary>
        /// Its category name carries the instance hash code, so log lines from separate instances
        /// can be told apart.
        /// </summary>
        private readonly ILogger logger;
        protected ISessionPreference Preference
            => Session?.Preference;

        protected Horizon.Client.SDK.IHorizonRemoteContext RemoteContext
            => Session?.RemoteContext;

        /// <summary>
        /// Shown only when USB redirection is installed, policy does not hide the device menu, and
        /// the session is neither an application nor a collaboration session. An unset policy
        /// counts as not installed and not hidden.
        /// </summary>
        public virtual bool UsbDevicesVisible
            => groupPolicies.UsbRedirInstalled.GetValueOrDefault()
            && !groupPolicies.HideConnectUsbDeviceInDesktopToolbarMenu.GetValueOrDefault()
            && !Session.IsApplication
            && !Session.IsCollaboration;

        private readonly ObservableCollection<IUsbDeviceSettingView> usbDevices = [];

        public ObservableCollection<IUsbDeviceSettingView> UsbDevices
            => usbDevices;

        #region AutoConnectUsbOnStartup
        public virtual bool AutoConnectUsbOnStartup
        {
            get => (RemoteContext?.AutoConnectUsbOnStartup).GetValueOrDefault();
            set
            {
                // Read before writing, because the getter reads the remote context and a later
                // read would already equal value.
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
                    // Reached only on a real change with the custom-list feature allowed. Each
                    // device view takes the new flag before the remote context gets the
                    // preference's startup device list.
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
                return !state.HasValue;
            }
        }
        #endregion

        #region AutoConnectUsbOnInsert
        public virtual bool AutoConnectUsbOnInsert
        {
            get
            {
                return (RemoteContext?.AutoConnectUsbOnInsert).GetValueOrDefault();
            }
            set
            {
                // Same order as the startup setter: snapshot, live state, preference, change
                // notification, then device sync.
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
        #endregion

        #region UsbSessionStateText
        public string UsbSessionStateText
        {
            get
            {
                // With redirection Ready but no devices listed, the shade bar's own no-devices
                // text is shown; any other state uses the enum description.
                return RemoteContext.UsbRedirectionState switch
                {
                    Horizon.Client.SDK.HorizonUsbRedirectionState.Ready
                        when !UsbDevices.Any() => Horizon.Client.Assets.Resources.UsbSessionState_NoDevicesShadebar,
                    _ => RemoteContext.UsbRedirectionState.GetDescription()
                };
            }
        }

        public virtual bool AutoConnectUsbOnInsertEnabled
        {
            get
            {
                var state = groupPolicies.AutoConnectUsbOnInsert;
                // Any policy value locks the toggle; only an unset policy lets the user change it.
                return !state.HasValue;
            }
        }
        #endregion

        public void OnActivated()
        {
            // Each call rebuilds the list from scratch, so previous views that implement
            // IDisposable are disposed before being dropped.
            foreach (var device in UsbDevices)
            {
                (device as System.IDisposable)?.Dispose();
            }
            UsbDevices.Clear();

            foreach (var device in RemoteContext.EnumerateUsbDevices())
            {
                var usbView = sessionViewFactory.CreateUsbDeviceSettingView(device, Session);

                UsbDevices.Add(usbView);
            }

            // Marks the session activated whenever it auto-connects devices on insert, and logs
            // the call with the session id.
            if (Session?.AutoConnectUsbOnInsert == true)
            {
                logger.For("OnActivated").Info("OnActivated -> SetActivated(true) session={SessionId}", Session.Id);

                Session.SetActivated(true);
            }
            // UsbDevices keeps the same collection instance, so raising its name only makes
            // bindings re-read it. The toggles and status text are raised because they depend on
            // the rebuilt list and the remote context.
            RaisePropertyChanged(nameof(UsbDevices));
            RaisePropertyChanged(nameof(AutoConnectUsbOnStartup));
            RaisePropertyChanged(nameof(AutoConnectUsbOnInsert));
            RaisePropertyChanged(nameof(UsbSessionStateText));
        }

        #endregion

        #region Constructor
        public SessionUsbShadebarSettingViewModel(
            ISession session, 
            IGroupPolicies groupPolicies, 
            ISessionViewFactory sessionViewFactory,
            ILoggerFactory loggerFactory)
            
        {
            // Sets the backing field directly, so no change notification is raised during
            // construction.
            this.session = session;
            this.groupPolicies = groupPolicies;
            this.sessionViewFactory = sessionViewFactory;
            logger = loggerFactory.CreateLogger($"{nameof(SessionUsbShadebarSettingViewModel)}:{GetHashCode()}");
        }
        #endregion

        public ICommand LoadingDevicesCommand
            => loadingDeviceCommand ??= new DelegateCommand(OnActivated);
    }
}
