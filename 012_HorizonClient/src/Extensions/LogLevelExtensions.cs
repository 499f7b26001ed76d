using Horizon.Client.SDK;

using Microsoft.Extensions.Logging;

namespace Horizon.Client.Extensions;

public static class LogLevelExtensions
{
    /// <summary>
    /// LOGLEVEL_ALL folds into Trace, and any unlisted value falls back to Information rather than
    /// throwing.
    /// </summary>
    public static LogLevel ToLogLevel(this HorizonLogLevel loglevel) => loglevel switch
    {
        HorizonLogLevel.LOGLEVEL_ALL or HorizonLogLevel.LOGLEVEL_TRACE => LogLevel.Trace,
        HorizonLogLevel.LOGLEVEL_DEBUG => LogLevel.Debug,
        HorizonLogLevel.LOGLEVEL_INFO => LogLevel.Information,
        HorizonLogLevel.LOGLEVEL_WARNING => LogLevel.Warning,
        HorizonLogLevel.LOGLEVEL_ERROR => LogLevel.Error,
        HorizonLogLevel.LOGLEVEL_CRITICAL => LogLevel.Critical,
        _ => LogLevel.Information,
    };

    /// <summary>
    /// LogLevel.None and any other unlisted value map to LOGLEVEL_INFO, so the mapping does not
    /// round-trip for those.
    /// </summary>
    public static HorizonLogLevel ToHorizonLogLevel(this LogLevel logLevel) => logLevel switch
    {
        LogLevel.Trace => HorizonLogLevel.LOGLEVEL_TRACE,
        LogLevel.Debug => HorizonLogLevel.LOGLEVEL_DEBUG,
        LogLevel.Information => HorizonLogLevel.LOGLEVEL_INFO,
        LogLevel.Warning => HorizonLogLevel.LOGLEVEL_WARNING,
        LogLevel.Error => HorizonLogLevel.LOGLEVEL_ERROR,
        LogLevel.Critical => HorizonLogLevel.LOGLEVEL_CRITICAL,
        _ => HorizonLogLevel.LOGLEVEL_INFO,
    };
}
