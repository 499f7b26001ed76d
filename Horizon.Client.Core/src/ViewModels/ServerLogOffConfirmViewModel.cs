/*
 * Picks a logoff confirmation message once, at construction, from the server's sessions. Sessions
 * to force off after disconnection take precedence, then any meaningful sessions, and otherwise
 * the plain message is used. Confirming calls Disconnect(false) on the server.
 */
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using System.Linq;
using System.Windows.Input;


namespace Horizon.Client.ViewModels
{
    /// <summary>
    /// The view model for server logoff confirmation which has different verbiage based on whether other sessions for that server are running.
    /// </summary>
    public class ServerLogOffConfirmViewModel : BindableBase
    {
        private readonly IServer server;

        public ServerLogOffConfirmViewModel(IServer server)
        {
            this.server = server;
            // The text is not recomputed if sessions change while the dialog is open.
            if (server.SessionsToForceLogoffAfterDisconnection.Any())
            {
                ServerLogOffConfirmText = Resources.ServerLogOffConfirmWithSessionToForceLogoff_Text;
            }
            else if (server.MeaningfulSessions.Any())
            {
                ServerLogOffConfirmText = Resources.ServerLogOffConfirmWithSessionConnected_Text;
            }
            else
            {
                ServerLogOffConfirmText = Resources.ServerLogOffConfirm_Text;
            }
        }

        private string? serverLogOffConfirmText;
        public string? ServerLogOffConfirmText
        {
            get { return serverLogOffConfirmText; }
            set { SetProperty(ref serverLogOffConfirmText, value); }
        }

        private DelegateCommand? logoffServer;
        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public ICommand LogOffServerConfirmed => logoffServer ??= new DelegateCommand(() =>
        {
            server?.Disconnect(false);
        });

    }
}
