/*
 * Starts support data collection by running a batch script shipped in the DCT folder under the
 * application base directory, through the launcher service.
 */
using System;
using System.IO;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
 
namespace Horizon.Client.Platforms.Windows.Services
{
	public class SupportDataService : ISupportDataService
	{
		private INotificationService notificationService;
		private readonly ILauncherService launcherService;
		private readonly ILogger logger;

		public SupportDataService(INotificationService notificationService,
								  ILogger logger,
								  ILauncherService launcherService)
		{
			this.logger = logger;
			this.launcherService = launcherService;
			this.notificationService = notificationService;
		}

        public void CollectLogs()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "DCT", "support.bat");
            // When the script is absent nothing is launched and only an error is logged, so
            // callers get no exception or return value to check.
            if (File.Exists(path))
            {
                launcherService.Launch(path);
            }
            else
            {
				logger.LogError("Support data collection script not found at {Path}", path);
            }
        }
    }
}
