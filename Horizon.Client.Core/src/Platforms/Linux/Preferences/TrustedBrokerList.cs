/*
 * Adds nothing to PreferenceListFile; it passes the file name and logger factory straight to the
 * base.
 */
using Horizon.Client.Preferences;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Platforms.Linux.Preferences
{
    public class TrustedBrokerList : PreferenceListFile
    {
        public TrustedBrokerList(string fileName, ILoggerFactory loggerFactory) : base(fileName, loggerFactory)
        {
        }
    }
}
