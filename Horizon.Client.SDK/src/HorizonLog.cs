/*
 * Sends SDK log messages and native client logging to one handler. Setup stores the handler and
 * registers it with the native side. Before Setup and after Teardown, Log returns before
 * formatting, so messages are dropped.
 */
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

internal static class HorizonLog
{
    private static HorizonLogHandler? LogHandler = null;

    private static readonly HorizonLogHandler NoOpHandler = delegate { };

    public static void Setup(HorizonLogLevel minLevel, int maxDebugLogs, HorizonLogHandler logHandler)
    {
        LogHandler = logHandler;
        HzClient.SetupLog(minLevel, maxDebugLogs, logHandler);
    }

    public static void Teardown()
    {
        LogHandler = null;
        // The native side gets a do-nothing delegate at Fatal level with zero debug logs, rather
        // than null.
        HzClient.SetupLog(HorizonLogLevel.Fatal, 0, NoOpHandler);
    }

    internal static void Log(HorizonLogLevel level, string format, params object[] args)
    {
        if (LogHandler is null)
        {
            return;
        }

        // Messages are tagged "cs-sdk" and built with string.Format, so the placeholders in format
        // must match args.
        LogHandler("cs-sdk", level, string.Format(format, args));
    }

    internal static void Trace(string format, params object[] args)
    {
        Log(HorizonLogLevel.Trace, format, args);
    }

    internal static void Debug(string format, params object[] args)
    {
        Log(HorizonLogLevel.Debug, format, args);
    }

    internal static void Info(string format, params object[] args)
    {
        Log(HorizonLogLevel.Info, format, args);
    }

    internal static void Warn(string format, params object[] args)
    {
        Log(HorizonLogLevel.Warn, format, args);
    }

    internal static void Error(string format, params object[] args)
    {
        Log(HorizonLogLevel.Error, format, args);
    }
}
