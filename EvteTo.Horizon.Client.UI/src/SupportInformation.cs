/*
 * Supplies optional support text read from a file whose path is set from outside. The text is
 * loaded through the injected file service on first request and cached. The getter returns null
 * when the path is unset or empty, the file is absent, or the read fails, and it logs each case.
 */
using System;
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.UI
{
    public class SupportInformation : ISupportInformation
    {
        private readonly ILogger logger;

        private readonly IFileService fileService;

        /// <summary>
        /// Cached file contents. This stays null until a read succeeds, and a failed read leaves it
        /// null, so the next get tries the read again.
        /// </summary>
        private string? supportText;

        public string? SupportTextFile
        {
            private get;
            set;
        }

        public string? SupportText
        {
            get
            {
                // This check runs on every get, before the cache is consulted. A missing file
                // therefore yields null even after the text has been cached.
                if (string.IsNullOrEmpty(SupportTextFile) || !fileService.FileExists(SupportTextFile))
                {
                    logger.LogDebug("supportText file '{file}' is absent or does not exist.", SupportTextFile);
                    return null;
                }

                if (supportText == null)
                {
                    try
                    {
                        supportText = fileService.ReadAllText(SupportTextFile);
                    }
                    catch (Exception exception)
                    {
                        logger.LogError(exception, "Error in reading '{file}'.", SupportTextFile);
                        return null;
                    }
                }

                return supportText;
            }
        }

        public SupportInformation(ILogger logger, IFileService fileService)
        {
            this.logger = logger;
            this.fileService = fileService;
        }
    }
}
