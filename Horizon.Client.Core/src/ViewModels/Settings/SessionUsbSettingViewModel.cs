using CommunityToolkit.Mvvm.ComponentModel;
using Horizon.Client.Contracts;
using Prism.Regions;
using System.Linq;
using Horizon.Client.Extensions;
using CommunityToolkit.Mvvm.Input;
using System;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels.Settings
{
    public partial class SessionUsbSettingViewModel : SessionUsbBaseViewModel,
        INavigationAware, Prism.IActiveAware
    {
        #region Properties
        [ObservableProperty]
        private string runningAppNames;

        [ObservableProperty]
        private int sessionNumber;

        private readonly ILogger logger;
        #endregion

        #region Constructor
        public SessionUsbSettingViewModel(
            IServiceContainer container, 
            IGroupPolicies groupPolicies, 
            ISessionViewFactory sessionViewFactory,
            ILoggerFactory loggerFactory) : base(container, groupPolicies, sessionViewFactory)
        {
            // The hash code in the category tells apart log lines from separate instances.
            logger = loggerFactory.CreateLogger($"{nameof(SessionUsbSettingViewModel)}:{GetHashCode()}");
        }
        #endregion

        #region Methods

        public bool HasUsbDevices => UsbDevices?.Any() == true;

        private string GetRunningAppsName()
        {
            // Desktop sessions have no app list; application sessions get names joined by commas
            // with a trailing period, e.g. "Mail,Calc.".
            if (!Session.IsDesktop)
            {
                var name = string.Join(",", SessionView.RunningApps.Select(app => app.Name));
                return $"{name}.";
            }

            return null;
        }

        [RelayCommand]
        public void NotifyAutoConnectUsbOnStartup(bool isChecked)
        {
            // UI is 2 way bind so when we have 2 parameter command then 
            // on bind we have issue with communitytoolkit library
            // so i just move it as parameter of command

            // Workaround for a logical problem in the UI (NO USB <=> WITH USB Devices). it seems related to the font bit.
            if (!isChecked)
            {
                // Only unchecking is forwarded; a checked value is left to the two-way binding.
                AutoConnectUsbOnStartup = false;
                RaisePropertyChanged(nameof(AutoConnectUsbOnStartup));
            }
        }

        [RelayCommand]
        public void NotifyAutoConnectUsbOnInsert(bool isChecked)
        {
            // UI is 2 way bind so when we have 2 parameter command then 
            // on bind we have issue with communitytoolkit library
            // so i just move it as parameter of command

            // Workaround for a logical problem in the UI (NO USB <=> WITH USB Devices). it seems related to the font bit.
            if (!isChecked)
            {
                AutoConnectUsbOnInsert = false;
                RaisePropertyChanged(nameof(AutoConnectUsbOnInsert));
            }
        }
        #endregion

        #region NavigationAware
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Requires a SessionView parameter; Session, number and app names are all taken from
            // it, so their order matters.
            SessionView = navigationContext.Parameters.GetValue<ISessionView>(nameof(SessionView));
            Session = SessionView.Session;
            SessionNumber = SessionView.SessionNumber;
            RunningAppNames = GetRunningAppsName();

            #region USB 
            // CLEAN
            foreach (var device in UsbDevices)
            {
                (device as IDisposable)?.Dispose();
            }
            UsbDevices.Clear();

            // LOAD
            // CHANGE: using IHorizonUsbDevice instead of IUsbDeviceSettingView
            //         because keeping it might lead to crash.
            foreach (var device in RemoteContext.EnumerateUsbDevices())
            {
                // Views are rebuilt from the devices enumerated now, not kept across navigations.
                var usbView = sessionViewFactory.CreateUsbDeviceSettingView(device, Session);
                
                UsbDevices.Add(usbView);
            }

            if (Session?.AutoConnectUsbOnInsert == true)
            {
                // Requires Session to be non-null; the log is written only when insert
                // auto-connect is on.
                logger.For("OnNavigatedTo").Info("OnNavigatedTo -> SetActivated(true) session={SessionId}", Session.Id);
                // CHANGE: We cannot determine if the session is really activated or not
                //         So as usual setting the activation is very important and we need to do it on the activated 
                //         so when session get focused we wont miss it
                Session.SetActivated(true);
            }

            // These getters read the remote context, so they are raised by hand after the session
            // changes.
            RaisePropertyChanged(nameof(AutoConnectUsbOnStartup));
            RaisePropertyChanged(nameof(AutoConnectUsbOnInsert));
            RaisePropertyChanged(nameof(UsbSessionStateText));
            RaisePropertyChanged(nameof(HasUsbDevices));
            #endregion
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // CLEAN
            foreach (var device in UsbDevices)
            {
                (device as IDisposable)?.Dispose();
            }
            // Device views are disposed here as well, so leaving the page releases them.
            UsbDevices?.Clear();
            
            // CLEAN
            SessionView = null;
            Session = null;
            // Reset to defaults so a later page never shows data of the previous session.
            RunningAppNames = string.Empty;
            SessionNumber = 0;
        }
        #endregion

        #region IActiveAware
        /// <summary>
        /// Settable with no change event raised; IsActiveChanged is never invoked here.
        /// </summary>
        public bool IsActive { get; set; }
        public event EventHandler IsActiveChanged;
        #endregion
    }
}
