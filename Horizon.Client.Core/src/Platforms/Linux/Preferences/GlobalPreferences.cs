/*
 * Binds the Linux global preference file to PreferenceKeyValueListFile, passing the path and
 * logger factory straight to its constructor and adding nothing else.
 */
using Horizon.Client.Extensions;
using Horizon.Client.Preferences;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Platforms.Linux.Preferences
{
    public class GlobalPreferences : PreferenceKeyValueListFile
    {
        public GlobalPreferences(string filePath, ILoggerFactory loggerFactory) : base(filePath, loggerFactory)
        {
        }
    }
}
