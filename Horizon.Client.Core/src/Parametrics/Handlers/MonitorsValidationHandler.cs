/*
 * Validates the Monitors option as a comma-separated list of positive integers, optionally wrapped
 * in brackets, throwing InvalidArguments on the first bad item; it leaves options unchanged and
 * returns false otherwise.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Models;
using Horizon.Client.Parametrics.Options;
using System;
using Horizon.Client.Events;
using Horizon.Client.SDK;

namespace Horizon.Client.Parametrics.Handlers
{
    internal class MonitorsValidationHandler : IParametricHandler
    {
        public bool Handle(ParametricRequest request, ParametricOption options)
        {
            if (string.IsNullOrEmpty(options.Monitors))
            {
                return false;
            }

            // "[1, 2]" splits into "1" and " 2", both valid after trimming; "[]" or "1,,2" leaves
            // an empty item that fails TryParse and throws, as does 0.
            var monitorValues = options.Monitors.Trim().Trim('[', ']').Split(",");

            foreach (var item in monitorValues)
            {
                var monitorValue = item.Trim();
                if (!int.TryParse(monitorValue, out var monitorNumber) || monitorNumber < 1)
                {
                    throw new ParametricException(
                        ExitCode.InvalidArguments,
                        $"Error: --monitors expects a positive integer.\nInvalid value for --monitors: {monitorValue}\nUse --monitors <positive-number>");
                }
            }

            return false;
        }
    }
}
