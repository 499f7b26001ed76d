/*
 * Exposes a single command that confirms sign-out by disconnecting the injected server. The
 * command object is created on first access and then reused.
 */
using Horizon.Client.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using System.Windows.Input;

namespace Horizon.Client.ViewModels
{
    public class SignoutConfirmViewModel : BindableBase
    {
        private readonly IServer server;
        private DelegateCommand? signOutAccount;

        public SignoutConfirmViewModel(IServer server)
        {
            this.server = server;
        }

        public ICommand SignOutAccountConfirmed => signOutAccount ??= new DelegateCommand(() =>
        {
            // true means disconnect the server, that will not do log-out
            server?.Disconnect(true);
        });
    }
}
