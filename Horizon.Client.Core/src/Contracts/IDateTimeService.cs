using System;

namespace Horizon.Client.Contracts
{
   /// <summary>
   /// Contains operations on date-time service.
   /// </summary>
   public interface IDateTimeService
   {
      /// <summary>
      /// Gets current date-time.
      /// </summary>
      DateTime Now { get; }
   }
}
