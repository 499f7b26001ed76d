/*
 * Shows a server's login disclaimer during authentication and lets the user accept or cancel it.
 * Prism navigation supplies the server and authentication objects in OnNavigatedTo. The read-only
 * properties are derived from those objects, and the two commands pass the user's choice back to
 * the server. Both references are dropped when the user navigates away.
 */
using System;
using Horizon.Client.Contracts;
using Horizon.Client.Remote.Services;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;

namespace Horizon.Client.ViewModels.Authentications
{
	public class DisclaimerViewModel : ViewModelBase, INavigationAware
	{
		readonly IRegionManager regionManager;
		readonly IEventAggregator eventAggregator;

		public DisclaimerViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
		{
			this.regionManager = regionManager;
			this.eventAggregator = eventAggregator;
		}

		DelegateCommand cancelCommand;
		DelegateCommand acceptCommand;
		IServer server;
		IHorizonAuthentication authentication;

		/// <summary>
		/// These are computed from the navigation state, so they change only when the fields change
		/// and must be raised by hand.
		/// </summary>
		public Uri ServerUrl => server?.Uri;
		public bool IsHideServerInfo => server?.IsHideServerInfo ?? false;
		public HorizonCertificateState ServerTrustState => server?.ServerTrustState ?? HorizonCertificateState.Unknown;
		public string DisclaimerText => authentication?.Disclaimer;

		public DelegateCommand CancelCommand => cancelCommand ?? (
			cancelCommand = new DelegateCommand(() =>
			{
				// Passes a nullable flag, which is null when there is no authentication object.
				server?.CancelLogin(authentication?.IsReAuthentication);
			})
		);
		public DelegateCommand AcceptCommand => acceptCommand ?? (
			acceptCommand = new DelegateCommand(Accept)
		);
		void Accept()
		{
			server?.ContinueAuthentication();
		}

		/// <summary>
		/// Returning true lets Prism reuse this instance for any navigation to the view.
		/// </summary>
		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			return true;
		}

		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
			server = null;
			authentication = null;
		}

		public void OnNavigatedTo(NavigationContext navigationContext)
		{
			server = navigationContext.Parameters.GetValue<IServer>("Server");
			authentication = navigationContext.Parameters.GetValue<IHorizonAuthentication>("Authentication");

			// Needed because the bound properties have no setters of their own to raise these
			// notifications.
			RaisePropertyChanged(nameof(ServerUrl));
			RaisePropertyChanged(nameof(IsHideServerInfo));
			RaisePropertyChanged(nameof(ServerTrustState));
			RaisePropertyChanged(nameof(DisclaimerText));
		}
	}
}
