/*
 * Handles the user's choice after a launch where a desktop's existing remote protocol matters. It
 * keeps the entitlement name, the protocol already in use and the server. Connect relaunches the
 * desktop with that existing protocol, logout-and-reconnect hands the name to the server to log
 * off and reconnect, and cancel stops pending entitlement actions and the launch. The dialog is
 * reached through a lazily created attachable behavior.
 */
using ModernWpf.Controls;
using Prism.Commands;
using Prism.Mvvm;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Controls.Extensions;

namespace EvteTo.Horizon.Client.UI.ViewModels
{
    public class SwitchProtocolViewModel : BindableBase
    {
        private IServer server;
        private string entitlement;
        private RemoteProtocol? existingProtocol;
        private DelegateCommand connectCommand;
        private DelegateCommand logoutAndReconnectCommand;
        private DelegateCommand cancelCommand;

        private AttachableBehavior<ModernWpf.Controls.ContentDialog> switchProtocolDialog;

        /// <summary>
        /// Created on first access and cached, so every binding gets the same behavior instance.
        /// </summary>
        public IAttachableBehavior SwitchProtocolDialog => switchProtocolDialog ?? (switchProtocolDialog = new AttachableBehavior<ModernWpf.Controls.ContentDialog>());

        public SwitchProtocolViewModel(string entitlement, RemoteProtocol? existingProtocol, IServer server)
        {
            this.entitlement = entitlement;
            this.existingProtocol = existingProtocol;
            this.server = server;
        }

        public DelegateCommand ConnectCommand => connectCommand ?? (connectCommand = new DelegateCommand(() =>
        {
            // Does nothing when no existing protocol was recorded or the looked-up entitlement is
            // not a desktop.
            if (existingProtocol != null)
            {
                // This local shadows the field holding the entitlement name.
                var entitlement = server.LookupEntitlement(this.entitlement);
                if (entitlement.IsDesktop)
                {
                    // Swallow cancelLaunch
                    server.CancelLaunchItemConnect(false);

                    // Launch with original protocol
                    entitlement.Protocol = existingProtocol.Value;
                    // The pending connect is cancelled with false, and the protocol is
                    // overwritten, before the relaunch.
                    server.Launch(entitlement);
                }
            }
        }));

        public DelegateCommand LogoutAndReconnectCommand => logoutAndReconnectCommand ?? (logoutAndReconnectCommand = new DelegateCommand(() =>
        {
            server.LogoffDesktopAndReconnect(entitlement);
        }));

        public DelegateCommand CancelCommand => cancelCommand ?? (cancelCommand = new DelegateCommand(() =>
        {
            server?.CancelEntitlementActions();
            // Passes true, unlike the false used on the connect path, and skips both calls when no
            // server is set.
            server?.CancelLaunchItemConnect(true);
        }));
    }
}
