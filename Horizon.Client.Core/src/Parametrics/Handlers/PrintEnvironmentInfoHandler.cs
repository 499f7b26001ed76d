/*
 * Prints network, machine, user and time-zone details to the console when PrintEnvironmentInfo is
 * explicitly true, returning true in that case and false otherwise.
 */
using Horizon.Client.Essentials;
using Horizon.Client.Extensions;
using Horizon.Client.Parametrics.Options;
using Microsoft.Extensions.Logging;
using System;
using Horizon.Client.Events;
using Horizon.Client.SDK;

namespace Horizon.Client.Parametrics.Handlers
{
    internal class PrintEnvironmentInfoHandler : IParametricHandler
    {
        private readonly ILogger logger;

        public PrintEnvironmentInfoHandler(ILoggerFactory loggerFactory)
        {
            logger = loggerFactory.GetLogger<PrintEnvironmentInfoHandler>();
        }

        public bool Handle(ParametricRequest request, ParametricOption options)
        {
            if (options.PrintEnvironmentInfo != true)
            {
                return false;
            }

            // The raw MAC address goes to the debug log, then dashes become colons for display, so
            // "AA-BB" prints as "AA:BB"; a blank address is printed unchanged.
            var macAddress = HorizonPlatform.MacAddress;
            if (!string.IsNullOrWhiteSpace(macAddress))
            {
                logger.For().Debug("Client MAC address:'{macAddress}'", macAddress);
                macAddress = macAddress.Replace('-', ':');
            }

            System.Console.WriteLine("Environment Information:");
            // The Type line is always the fixed text Windows, whatever platform is running.
            System.Console.WriteLine("Type:\t\tWindows");
            System.Console.WriteLine("IP Address:\t" + HorizonPlatform.IpAddress);
            System.Console.WriteLine("MAC Address:\t" + macAddress);
            System.Console.WriteLine("Machine Name:\t" + HorizonPlatform.HostName);
            System.Console.WriteLine("Machine Domain:\t" + HorizonPlatform.Domain);
            System.Console.WriteLine("Logged on username:\t" + Environment.UserName);
            System.Console.WriteLine("Time Zone:\t" + TimeZoneInfo.Local.Id);
            return true;
        }
    }
}
