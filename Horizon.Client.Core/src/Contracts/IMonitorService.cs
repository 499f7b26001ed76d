/*
 * Describes display monitors through IMonitor, using Avalonia Rect for bounds and working area,
 * and a service that lists the monitors, raises DisplayChanged, and checks lists of monitor
 * indexes.
 */
using System;
using System.Collections.Generic;
using Avalonia;

namespace Horizon.Client.Contracts
{
   public interface IMonitor
   {
      int Index { get; }

      Rect WorkingArea  { get; }

      bool IsPrimary { get; }

      string DeviceName { get; }

      Rect Bounds { get; }

      int BitsPerPixel { get; }

      uint Dpi { get; }

      double Scaling { get; }
   }

   public interface IMonitorService
   {
      IMonitor Primary { get; }

      IMonitor[] AllMonitors { get; }

      Rect VirtualScreen { get; }

      event EventHandler DisplayChanged;

      IMonitor At(int index);

      IMonitor AtOrPrimary(int index);

      /// <summary>
      /// IsValidateMonitors answers with a bool and explains the answer through the out message,
      /// while ValidateMonitors returns a list instead.
      /// </summary>
      bool IsValidateMonitors(IList<int> monitors, out string message);

      IList<int> ValidateMonitors(IList<int> monitors);
   }
}
