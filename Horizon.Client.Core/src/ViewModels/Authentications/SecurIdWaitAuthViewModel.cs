/*
 * Handles the waiting step of SecurID sign-in. Navigation supplies the server and authentication
 * object, and the server's address, trust state and hide flag are exposed for display. The login
 * command asks that server to continue authentication, and leaving the view drops both references.
 */
using System;

using Prism.Events;
using Prism.Regions;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.Events;
using Microsoft.Extensions.Localization;
using Horizon.Client.Assets;
using Horizon.Client.SDK.Extensions;

namespace Horizon.Client.ViewModels.Authentications
{
    public partial class SecurIdWaitAuthViewModel : ViewModelBase, INavigationAware
    {
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;

        [NotifyPropertyChangedFor(nameof(ServerUrl))]
        [NotifyPropertyChangedFor(nameof(ServerTrustState))]
        [NotifyPropertyChangedFor(nameof(IsHideServerInfo))]
        [ObservableProperty]
        private IServer server;

        private IHorizonAuthentication authentication;

        public HorizonCertificateState ServerTrustState => Server?.ServerTrustState ?? HorizonCertificateState.Unknown;

        public Uri ServerUrl => Server?.Uri;

        public bool IsHideServerInfo => Server?.IsHideServerInfo ?? false;

        [RelayCommand]
        private void Login()
        {
            // Relies on OnNavigatedTo having set Server.
            Server.ContinueAuthentication();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // The same instance is reused for every navigation request.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Clearing Server raises notifications for the three derived properties, which then
            // fall back to null, Unknown and false.
            Server = null;
            authentication = null;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            Server = navigationContext.Parameters.GetValue<IServer>("Server");
            authentication = navigationContext.Parameters.GetValue<IHorizonAuthentication>("Authentication");
        }

        public SecurIdWaitAuthViewModel(
            IRegionManager regionManager, 
            IEventAggregator eventAggregator)
        {
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
        }
    }
}
