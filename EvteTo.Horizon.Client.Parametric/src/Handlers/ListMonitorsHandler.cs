/*
 * When ListMonitors is set, prints one line per monitor with its bounds and returns NoError;
 * otherwise returns null.
 */
using System;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    internal class ListMonitorsHandler : ParametricHandler<ParametricPreference>
    {
        private IMonitorService monitorService;

        public ListMonitorsHandler(IMonitorService monitorService)
        {
            this.monitorService = monitorService;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            if (options.ListMonitors != true)
            {
                return null;
            }

            var monitors = monitorService.AllMonitors;
            foreach (var monitor in monitors)
            {
                // Indexes are shown one-based, so a monitor with Index 0 and bounds 0,0,1920,1080
                // prints as "1: (0, 0, 1920, 1080)".
                Console.WriteLine($"{monitor.Index + 1}: " +
                    $"({monitor.Bounds.Left}, {monitor.Bounds.Top}, {monitor.Bounds.Right}, {monitor.Bounds.Bottom})");
            }

            return ExitCode.NoError;
        }
    }
}
