/*
 * Drives the dialog offered when a launch needs a protocol switch. The server, entitlement and
 * existing protocol are read from the "Data" parameter when the dialog opens. The user can
 * relaunch the desktop with its existing protocol, log the desktop off and reconnect, or cancel
 * pending actions. Each choice closes the dialog.
 */
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using IDialogParameters = Prism.Services.Dialogs.IDialogParameters;

namespace Horizon.Client.ViewModels
{
    /// <summary>
    /// ViewModel for the protocol switch dialog.
    /// </summary>
    public partial class SwitchProtocolViewModel : ViewModelBase, IDialogAware
    {
        private IServer? server;
        private string? entitlementId;
        private HorizonProtocol? existingProtocol;

        public event Action<DialogResult>? RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed(DialogResult result)
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            var data = parameters.GetValue<SwitchProtocolEventArgs>("Data");
            server = data.Server;
            entitlementId = data.EntitlementId;
            existingProtocol = data.ExistingProtocol;
        }

        private void CloseContentDialog()
        {
            RequestClose?.Invoke(DialogResult.None);
        }

        [RelayCommand]
        private void ReConnect()
        {
            // A relaunch happens only when an existing protocol was supplied and the entitlement
            // is a desktop. The dialog closes in every case.
            if (existingProtocol.HasValue)
            {
                var desktop = server.LookupEntitlement(entitlementId);
                if (desktop.IsDesktop)
                {
                    // The pending launch is cancelled before the protocol is reset and the desktop
                    // is launched again.
                    server.CancelLaunchItemConnect(false);
                    desktop.SetProtocol(existingProtocol);
                    server.Launch(desktop);
                }
            }
            CloseContentDialog();
        }

        [RelayCommand]
        private void LogoutAndReconnect()
        {
            server.LogoffDesktopAndReconnect(entitlementId);
            CloseContentDialog();
        }

        [RelayCommand]
        private void Cancel()
        {
            // Cancel passes true to CancelLaunchItemConnect, while ReConnect passes false.
            server?.CancelEntitlementActions();
            server?.CancelLaunchItemConnect(true);
            CloseContentDialog();
        }
    }
}
