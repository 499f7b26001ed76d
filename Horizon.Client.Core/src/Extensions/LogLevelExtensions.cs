/*
 * Converts log levels in both directions between the SDK's HorizonLogLevel and
 * Microsoft.Extensions.Logging's LogLevel.
 */
using Horizon.Client.SDK;

using Microsoft.Extensions.Logging;

namespace Horizon.Client.Extensions;

public static class LogLevelExtensions
{
    /// <summary>
    /// Verb and Trace both map to Trace, so a round trip through ToHorizonLogLevel turns Verb into
    /// Trace. Any value not listed falls back to Information.
    /// </summary>
    public static LogLevel ToLogLevel(this HorizonLogLevel loglevel) => loglevel switch
    {
        HorizonLogLevel.Verb or HorizonLogLevel.Trace => LogLevel.Trace,
        HorizonLogLevel.Debug => LogLevel.Debug,
        HorizonLogLevel.Info => LogLevel.Information,
        HorizonLogLevel.Warn => LogLevel.Warning,
        HorizonLogLevel.Error => LogLevel.Error,
        HorizonLogLevel.Fatal => LogLevel.Critical,
        _ => LogLevel.Information,
    };

    /// <summary>
    /// LogLevel.None and any other value not listed fall back to Info. They are not mapped to a
    /// level that turns logging off.
    /// </summary>
    public static HorizonLogLevel ToHorizonLogLevel(this LogLevel logLevel) => logLevel switch
    {
        LogLevel.Trace => HorizonLogLevel.Trace,
        LogLevel.Debug => HorizonLogLevel.Debug,
        LogLevel.Information => HorizonLogLevel.Info,
        LogLevel.Warning => HorizonLogLevel.Warn,
        LogLevel.Error => HorizonLogLevel.Error,
        LogLevel.Critical => HorizonLogLevel.Fatal,
        _ => HorizonLogLevel.Info,
    };
}
