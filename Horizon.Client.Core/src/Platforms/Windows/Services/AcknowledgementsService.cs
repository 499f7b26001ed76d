/*
 * Opens the bundled open-source license text from the application's base directory with the
 * shell's default handler for the file. A missing file or a failed launch is only logged.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Windows.Contracts;
using Horizon.Client.UI;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Events;
using System;
using System.Diagnostics;
using System.IO;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Horizon.Client.Platforms.Windows.Services
{
    public class AcknowledgementsService : IAcknowledgementsService
    {
        private readonly ILogger logger;

        public AcknowledgementsService(IApplication app,
            IGroupPolicies groupPolicies,
            IEventAggregator eventAggregator,
            IPreference preference,
            IJumpListItemProvider preferenceWithJumpList,
            ILoggerFactory loggerFactory,
            IStringLocalizer localizer)
        {
            logger = loggerFactory.GetLogger<AcknowledgementsService>();
        }

        public void LoadAcknowledgements()
        {
            logger.For().Trace("Open file 'open_source_licenses.txt'");
            // BaseDirectory is the application's base directory, not the working directory, so the
            // lookup does not depend on where the process was started.
            string _currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string ackFile = System.IO.Path.Combine(_currentDirectory, "open_source_licenses.txt");
            try
            {
                if (!string.IsNullOrWhiteSpace(ackFile) && File.Exists(ackFile))
                {
                    // UseShellExecute = true has Windows open the text file with its associated
                    // program. Without it, Process.Start would try to run the .txt file as an
                    // executable.
                    Process.Start(new ProcessStartInfo()
                    {
                        FileName = ackFile,
                        UseShellExecute = true
                    });
                }
                else
                {
                    logger.For().Error("The file 'open_source_licenses.txt' was not found in the current directory.", ackFile);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the existence check or the launch, such as no associated program,
                // ends here, so the caller never sees an exception.
                logger.For().Error("Error: " + ex.Message);
            }
        }
    }
}
