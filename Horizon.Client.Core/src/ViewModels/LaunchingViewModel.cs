/*
 * Shows launch progress for one entitlement. OnNavigatedTo reads the "server" and "launchItem"
 * parameters and picks Title and Message by the kind of entitlement. The constructor subscribes on
 * the UI thread to retry and session-loading events, which later rewrite Message. CancelCommand
 * cancels the launch on the stored server, and OnNavigatedFrom clears the fields and texts.
 */
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.SDK;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace Horizon.Client.ViewModels
{
    public class LaunchingViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IClientApplicationStartupMode startupMode;

        private DelegateCommand? cancelCommand;
        private IServer? server;
        private IHorizonEntitlement? launchItem;
        private string? title;
        private string? message;
        /// <summary>
        /// False tells the Prism region to remove this view when it is navigated away from.
        /// </summary>
        public bool KeepAlive => false;

        /// <summary>
        /// Cancel is hidden when the client started unattended.
        /// </summary>
        public bool IsCancelButtonVisible => startupMode.Unattended == false;
        /// <summary>
        /// Created once on first access; server! assumes the page has been navigated to.
        /// </summary>
        public DelegateCommand CancelCommand => cancelCommand ??= new DelegateCommand(() =>
        {
            server?.CancelEntitlementActions();
            server!.CancelLaunchItemConnect(canExitClient: true);
        });

        public string? Title
        {
            get { return title; }
            private set { SetProperty(ref title, value); }
        }
        public string? Message
        {
            get { return message; }
            private set { SetProperty(ref message, value); }
        }
        public LaunchingViewModel(IEventAggregator eventAggregator, IClientApplicationStartupMode startupMode)
        {
            this.eventAggregator = eventAggregator;
            this.startupMode = startupMode;
            eventAggregator.GetEvent<EntitlementLaunchRetryEvent>().Subscribe(OnEntitlementLaunchRetry, ThreadOption.UIThread);
            // Ignores the event payload, so any session-loading event replaces Message whatever
            // server it belongs to.
            eventAggregator.GetEvent<SessionLoadingEvent>().Subscribe(session => { Message = Horizon.Client.Assets.Resources.GettingAppUp_Text; }, ThreadOption.UIThread);
        }

        private void OnEntitlementLaunchRetry(EntitlementLaunchRetryEventArgs arg)
        {
            // Requires both the same server instance and the same entitlement Id before replacing
            // the message.
            if (ReferenceEquals(server, arg.Server) && launchItem!.Id == arg.EntitlementId)
            {
                var type = launchItem.IsDesktop ? Horizon.Client.Assets.Resources.DesktopSession_Text : Horizon.Client.Assets.Resources.AppSession_Text;
                Message = string.Format(Horizon.Client.Assets.Resources.ConnectionRetryMessage_Format, type);
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            server = null;
            launchItem = null;
            // Reset so stale texts are not shown the next time the page appears.
            Title = string.Empty;
            Message = string.Empty;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            server = navigationContext.Parameters.GetValue<IServer>("server");
            launchItem = navigationContext.Parameters.GetValue<IHorizonEntitlement>("launchItem");
            // Checked in order desktop, application, application session, so the first match wins.
            // An entitlement that is none of these only sets Message to the connecting text and
            // leaves Title as it was.
            if (launchItem!.IsDesktop)
            {
                Title = Horizon.Client.Assets.Resources.LaunchingDesktop_Text;
                Message = Horizon.Client.Assets.Resources.LaunchingDesktop_Text;
            }
            else if (launchItem.IsApplication)
            {
                Title = Horizon.Client.Assets.Resources.LaunchingApp_Text;
                Message = Horizon.Client.Assets.Resources.LaunchingApp_Text;
            }
            else if (launchItem.IsApplicationSession)
            {
                Title = Horizon.Client.Assets.Resources.LaunchingAppSessions_Text;
                Message = Horizon.Client.Assets.Resources.LaunchingAppSessions_Text;
            }
            else
            {
                Message = Horizon.Client.Assets.Resources.Connecting_Text;
            }
        }
    }
}
