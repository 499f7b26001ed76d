/*
 * Backs the kiosk connecting page. On navigation it takes the server, shows the client and
 * registers a hook on ServerGeneralErrorEvent that reports errors for this server to the server
 * service as a failed connection. The hook's token is disposed when the page is left.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace EvteTo.Horizon.Client.UI.ViewModels
{
   public class KioskConnectingViewModel : BindableBase, INavigationAware
   {
      private readonly IApplication app;
      private readonly IEventAggregator eventAggregator;
      private readonly IServerService serverService;

      private IServer server;
      private IEventHookToken generalErrorToken;

      public KioskConnectingViewModel(IApplication app,
                                    IEventAggregator eventAggregator,
                                    IServerService serverService)
      {
         this.app = app;
         this.eventAggregator = eventAggregator;
         this.serverService = serverService;
      } 

      public bool IsNavigationTarget(NavigationContext navigationContext)
      {
         return true;
      }

      public void OnNavigatedFrom(NavigationContext navigationContext)
      {
         generalErrorToken.Dispose();
      }

      public void OnNavigatedTo(NavigationContext navigationContext)
      {
         server = navigationContext.Parameters.GetValue<IServer>("server");

         eventAggregator.GetEvent<ClientShowEvent>().Publish();

         generalErrorToken = eventAggregator.GetEvent<ServerGeneralErrorEvent>().RegisterHook(args =>
         {
            // Returning false leaves errors for other servers to other hooks; true marks this one
            // as handled.
            if (server != args.Server)
            {
               return false;
            }

            // The error message is passed on as the reason the connection failed.
            serverService.ConnectionFailed(server, args.Message);
            return true;
         });
      }
   }
}
