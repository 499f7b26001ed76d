/*
 * Passes each main-window view change, a region name and a target string, unchanged to
 * HzMainWindowViewObserver.OnMainWindowViewChanged in the SDK's native API layer.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK.NativeApi;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Platforms.Macos.Services
{
   public class ViewObserver : IViewObserver
   {
      public ViewObserver(ILoggerService loggerService) => logger = loggerService.GetLogger<ViewObserver>();

      public void OnViewChanged(string regionName, string target) => HzMainWindowViewObserver.OnMainWindowViewChanged(regionName, target);

      private readonly ILogger logger;
   }
}
