/*
 * Prints the client's environment details to the console and returns NoError when
 * PrintEnvironmentInfo is set; otherwise returns null without output.
 */
using Microsoft.Extensions.Logging;
using System;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    internal class PrintEnvironmentInfoHandler : ParametricHandler<ParametricPreference>
    {
        private IClientService clientService;
        private ILogger logger;

        public PrintEnvironmentInfoHandler(IClientService clientService, ILogger logger)
        {
            this.clientService = clientService;
            this.logger = logger;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            if (options.PrintEnvironmentInfo != true)
            {
                return null;
            }

            var macAddress = clientService.MacAddress;
            if (!string.IsNullOrWhiteSpace(macAddress))
            {
                // The MAC address is logged in its original form before it is reformatted for
                // display.
                logger.LogDebug("Client MAC address:'" + macAddress + "'");
                // Dashes become colons, so "AA-BB-CC" is printed as "AA:BB:CC"; a blank or null
                // address is printed unchanged.
                macAddress = macAddress.Replace('-', ':');
            }

            Console.WriteLine("Environment Information:");
            // The platform type is a fixed string, not detected.
            Console.WriteLine("Type:\t\t" + "Windows");
            Console.WriteLine("IP Address:\t" + clientService.IpAddress);
            Console.WriteLine("MAC Address:\t" + macAddress);
            Console.WriteLine("Machine Name:\t" + clientService.HostName);
            Console.WriteLine("Machine Domain:\t" + clientService.Domain);

            return ExitCode.NoError;
        }
    }
}
