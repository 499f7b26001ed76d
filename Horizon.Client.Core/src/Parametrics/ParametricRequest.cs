/*
 * Decides at construction whether a launch is a URI launch or a command-line launch, and keeps the
 * arguments and the startup flag alongside that result.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;

namespace Horizon.Client.Parametrics
{
    internal class ParametricRequest
    {
        private const string processName = "horizon-client";
        private const string schemeName = "horizon-client://";
        private const string legacyProcessName = "evteto-view";
        private const string legacySchemeName = "evteto-view://";

        public string[] Args { get; private init; }
        public bool IsStartup { get; private init; }
        public ParametricType ParametricType { get; private init; }

        public ParametricRequest(string[] args, bool isStartup)
        {
            Args = args;
            IsStartup = isStartup;
            ParametricType = IsURILaunch(args) ? ParametricType.URI : ParametricType.CLI;
        }

        private static bool IsURILaunch(string[] args)
        {
            string? uri = null;
            if (
                   (args.Length == 2 && (args[0].CompareNoCase(legacyProcessName) == 0 || args[0].CompareNoCase(legacyProcessName + ".exe") == 0
                    || args[0].CompareNoCase(processName) == 0 || args[0].CompareNoCase(processName + ".exe") == 0)))
            {
                uri = args[1];
            }
            else if (args.Length == 1)
            {
                uri = args[0];
            }

            return uri?.StartsWith(schemeName, StringComparison.OrdinalIgnoreCase) == true ||
                   uri?.StartsWith(legacySchemeName, StringComparison.OrdinalIgnoreCase) == true;
        }
    }
}
