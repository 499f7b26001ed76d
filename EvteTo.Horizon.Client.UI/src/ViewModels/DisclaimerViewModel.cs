/*
 * Backs the disclaimer step of authentication. Prism navigation passes an IAuthenticationScreen
 * under the "screen" parameter, and every bound property reads from that stored screen. The server
 * URL, hide flag, trust state and disclaimer text all come from it. OnNavigatedTo stores the
 * screen and then raises change notifications so the view rereads those values. Accept publishes
 * ServerConnectingEvent and then continues authentication, while Cancel asks the server to cancel
 * the login and says whether this is a re-authentication.
 */
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.UI.ViewModels
{
   public class DisclaimerViewModel : BindableBase, INavigationAware
   {
      private readonly IRegionManager regionManager;
      private readonly IEventAggregator eventAggregator;

      public string ServerUrl => screen?.Server.Uri.ToString();

      public bool IsHideServerInfo => screen?.Server?.IsHideServerInfo ?? false;

      /// <summary>
      /// Before any screen arrives, the trust state reads as Ok rather than an error state.
      /// </summary>
      public CertificateState ServerTrustState => screen?.Server.ServerTrustState ?? CertificateState.Ok;

      public string DisclaimerText => screen?.GetValue<string>("@disclaimer");

      private DelegateCommand cancelCommand;
      public DelegateCommand CancelCommand => cancelCommand ?? (cancelCommand = new DelegateCommand(
         () =>
         {
            screen.Server.CancelLogin(screen.IsReAuthentication);
         }));

      private DelegateCommand acceptCommand;
      public DelegateCommand AcceptCommand => acceptCommand ?? (acceptCommand = new DelegateCommand(Accept));

      private IAuthenticationScreen screen;

      private void Accept()
      {
         if (screen != null)
         {
            // Subscribers hear about the connecting server before the authentication step moves
            // on.
            eventAggregator.GetEvent<ServerConnectingEvent>().Publish(screen.Server);
            screen.Server.ContinueAuthentication();
         }
      }

      #region INavigationAware Methods
      public bool IsNavigationTarget(NavigationContext navigationContext)
      {
         // Prism reuses this view only when the incoming screen is named "Disclaimer". A missing
         // parameter gives a null Name, so the result is false.
         if (navigationContext.Parameters.GetValue<IAuthenticationScreen>("screen")?.Name == "Disclaimer")
         {
            return true;
         }
         else
         {
            return false;
         }
      }

      public void OnNavigatedFrom(NavigationContext navigationContext)
      {
      }

      public void OnNavigatedTo(NavigationContext navigationContext)
      {
         // The properties are computed from this field, so without the notifications that follow,
         // bindings would keep the previous screen's values.
         screen = navigationContext.Parameters.GetValue<IAuthenticationScreen>("screen");
         RaisePropertyChanged(nameof(ServerUrl));
         RaisePropertyChanged(nameof(IsHideServerInfo));
         RaisePropertyChanged(nameof(ServerTrustState));
         RaisePropertyChanged(nameof(DisclaimerText));
      }
      #endregion

      public DisclaimerViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
      {
         this.regionManager = regionManager;
         this.eventAggregator = eventAggregator;
      }
   }
}
