/*
 * Backs a login step where the user types a SecurID next tokencode, held as a SecureString, for a
 * server passed in through Prism navigation. OnNavigatedTo takes the server and authentication
 * from the navigation parameters and shows the authentication's header. Login hands the token to
 * the server and Cancel asks the server to cancel the login. Both commands then wipe and drop the
 * token, and OnNavigatedFrom clears the server, authentication and header, so nothing carries over
 * to the next visit.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Prism.Events;
using Prism.Regions;
using System;
using System.Security;

namespace Horizon.Client.ViewModels.Authentications
{
    public partial class SecurIdNextTokencodeAuthViewModel : ViewModelBase, INavigationAware
    {
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;

        private IHorizonAuthentication authentication;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ServerUrl))]
        [NotifyPropertyChangedFor(nameof(ServerTrustState))]
        private IServer server;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
        private SecureString nextToken;

        [ObservableProperty]
        private string authHeader;

        [ObservableProperty]
        private IAntiKeyLoggerService antiKeyLoggerService;

        public Uri ServerUrl => Server?.Uri;

        /// <summary>
        /// Reads the backing field and is not among the Server notifications above, so
        /// OnNavigatedTo raises its change by hand.
        /// </summary>
        public bool IsHideServerInfo => server?.IsHideServerInfo ?? false;

        public HorizonCertificateState ServerTrustState => Server?.ServerTrustState ?? HorizonCertificateState.Unknown;

        [RelayCommand]
        public void Cancel()
        {
            // Clear wipes the secure characters before the reference is dropped; the null
            // assignment then disables Login through the change notification.
            NextToken?.Clear();
            NextToken = null;
            Server.CancelLogin(authentication?.IsReAuthentication);
        }

        public bool CanLogin()
        {
            // A null token makes the comparison null, which counts as false, so Login stays
            // disabled until at least one character is entered.
            return NextToken?.Length > 0;
        }

        [RelayCommand(CanExecute = nameof(CanLogin))]
        private void Login()
        {
            if (authentication is not null && Server is not null)
            {
                Server.SubmitSecurIdNextTokencode(NextToken);
            }
            NextToken?.Clear();
            NextToken = null;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            Server = null;
            authentication = null;
            AuthHeader = string.Empty;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            Server = navigationContext.Parameters.GetValue<IServer>("Server");
            authentication = navigationContext.Parameters.GetValue<IHorizonAuthentication>("Authentication");
            NextToken = null;
            // Dereferences the authentication directly, so navigation here must pass an
            // "Authentication" parameter or this line throws.
            AuthHeader = authentication.AuthHeader;
            RaisePropertyChanged(nameof(AuthHeader));
            RaisePropertyChanged(nameof(IsHideServerInfo));
            RaisePropertyChanged(nameof(ServerTrustState));
        }

        public SecurIdNextTokencodeAuthViewModel(
            IEventAggregator eventAggregator,
            IRegionManager regionManager,
            IAntiKeyLoggerService antiKeyLoggerService)
        {
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.antiKeyLoggerService = antiKeyLoggerService;
        }
    }
}
