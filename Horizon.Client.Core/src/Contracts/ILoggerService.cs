using System;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Contracts
{
   /// <summary>
   /// Interface of logger service.
   /// </summary>
   public interface ILoggerService : ILoggerFactory, IDisposable
   {
      /// <summary>
      /// Gets the log file.
      /// </summary>
      string LogFile { get; }

      /// <summary>
      /// Gets the directory of log file.
      /// </summary>
      string LogDir { get; }

      /// <summary>
      /// Gets the logger.
      /// </summary>
      ILogger Logger { get; }

      /// <summary>
      /// Gets the logging level configuration.
      /// </summary>
      LogLevel LogLevel { get; }

      /// <summary>
      /// Gets a boolean value that producing the verbose format message.
      /// </summary>
      Boolean VerbeAll { get; }

      /// <summary>
      /// The maximum number of logging files in debug mode.
      /// </summary>
      Int32 MaxDebugLogs { get; }

      /// <summary>
      /// Logs the exception to error log.
      /// </summary>
      /// <param name="e">The exception.</param>
      /// <param name="source">The function name that log the exception.</param>
      void LogException(Exception e, String source);
   }
}
