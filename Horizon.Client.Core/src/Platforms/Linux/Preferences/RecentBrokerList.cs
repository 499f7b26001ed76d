/*
 * A list of recent broker hosts, stored in one file and handled by PreferenceListFile.
 */
using Horizon.Client.Preferences;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Platforms.Linux.Preferences
{
    public class RecentBrokerList : PreferenceListFile
    {
        public RecentBrokerList(string brokerListPath, ILoggerFactory loggerFactory)
            : base(brokerListPath, loggerFactory)
        {
        }
    }
}
