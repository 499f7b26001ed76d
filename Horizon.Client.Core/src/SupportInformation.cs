/*
 * Supplies support text that is read lazily from a file whose path is set through the write-only
 * SupportTextFile property. After the first successful read the text is cached.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using System;

namespace Horizon.Client
{

    public class SupportInformation : ISupportInformation
    {
        private ILogger logger;
        private string supportText;

        public string SupportTextFile { private get; set; }

        public string SupportText
        {
            // The path and existence checks run on every access, before the cache is consulted, so
            // a file deleted after caching makes this return null again.
            get
            {
                // No text and/or absent or no file available?
                if (string.IsNullOrEmpty(this.SupportTextFile) || !FileSystem.Current.FileExists(this.SupportTextFile))
                {
                    this.logger.LogDebug($"supportText file '{this.SupportTextFile}' is absent or does not exist.");
                    return null;
                }

                // A failed read is logged and leaves the cache null, so this access returns null
                // and the next access tries the file again.
                if (this.supportText == null)
                {
                    try
                    {
                        this.supportText = FileSystem.Current.ReadAllText(this.SupportTextFile);
                    }
                    catch (Exception exception)
                    {
                        this.logger.For().Exception(exception, $"Error in reading '{this.SupportTextFile}'.");
                    }
                }

                return this.supportText;
            }
        }

        public SupportInformation(ILogger logger)
        {
            this.logger = logger;
        }
    }

}
