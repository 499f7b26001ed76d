/*
 * Prints each monitor's one-based number and bounds to the console when ListMonitors is explicitly
 * true, and returns true only in that case.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;
using Horizon.Client.Extensions;
using Horizon.Client.Models;
using Horizon.Client.Parametrics.Options;
using Microsoft.Extensions.Logging;
using System;
using Horizon.Client.Events;
using Horizon.Client.SDK;

namespace Horizon.Client.Parametrics.Handlers
{
    internal class ListMonitorsHandler : IParametricHandler
    {
        private readonly IDeviceDisplay deviceDisplay;

        public ListMonitorsHandler(IDeviceDisplay deviceDisplay)
        {
            this.deviceDisplay = deviceDisplay;
        }

        public bool Handle(ParametricRequest request, ParametricOption options)
        {
            if (options.ListMonitors != true)
            {
                return false;
            }

            foreach (var monitor in deviceDisplay.AllMonitors.OrEmpty())
            {
                // Index is zero-based, so a monitor at Index 0 with bounds 0, 0, 1920, 1080 prints
                // as "1: (0, 0, 1920, 1080)".
                System.Console.WriteLine(
                    $"{monitor.Index + 1}: " +
                    $"({monitor.Bounds.Left}, {monitor.Bounds.Top}, {monitor.Bounds.Right}, {monitor.Bounds.Bottom})");
            }

            return true;
        }
    }
}
