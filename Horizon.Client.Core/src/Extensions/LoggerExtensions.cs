/*
 * Binds an ILogger to the caller's member name and line number through caller-info attributes,
 * then writes at each level with a fixed product prefix. Each write pushes MemberName and
 * LineNumber onto Serilog's ambient LogContext for that one call only. A Serilog pipeline that
 * reads the log context can then attach them to the event.
 */
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using Serilog.Context;

namespace Horizon.Client.Extensions;

public static class LoggerExtensions
{
    /// <summary>
    /// Call it as logger.For().Info(...). The defaults capture the call site's member and line, so
    /// leave both arguments out.
    /// </summary>
    public static LogContext For(this ILogger @this, [CallerMemberName] string? memberName = null,
        [CallerLineNumber] int lineNumber = 0)
    {
        return new LogContext(@this, memberName, lineNumber);
    }

    public static void LogForContext(this LogContext logContext, Action<ILogger>? func)
    {
        // Both properties are removed when the using blocks end, so they do not carry over into
        // later events on the same flow.
        using (Serilog.Context.LogContext.PushProperty("MemberName", logContext.MemberName))
        using (Serilog.Context.LogContext.PushProperty("LineNumber", logContext.LineNumber))
        {
            func?.Invoke(logContext.Logger);
        }
    }

    public static void Fatal(this LogContext logContext, string message, params object[] args)
    {
        // The prefix is prepended to the template, so placeholders in message still bind to args
        // in order.
        logContext.LogForContext(logger => logger?.LogCritical("[Horizon Client Next] " + message, args));
    }

    public static void Error(this LogContext logContext, string message, params object[] args)
    {
        logContext.LogForContext(logger => logger?.LogError("[Horizon Client Next] " + message, args));
    }

    public static void Warn(this LogContext logContext, string message, params object[] args)
    {
        logContext.LogForContext(logger => logger?.LogWarning("[Horizon Client Next] " + message, args));
    }

    public static void Info(this LogContext logContext, string message, params object[] args)
    {
        logContext.LogForContext(logger => logger?.LogInformation("[Horizon Client Next] " + message, args));
    }

    public static void Debug(this LogContext logContext, string message, params object[] args)
    {
        logContext.LogForContext(logger => logger?.LogDebug("[Horizon Client Next] " + message, args));
    }

    public static void Trace(this LogContext logContext, string message, params object[] args)
    {
        logContext.LogForContext(logger => logger?.LogTrace("[Horizon Client Next] " + message, args));
    }

    public static void Exception(this LogContext logContext, Exception exception, string message, params object[] args)
    {
        // The exception goes to the logger's exception overload rather than into the message
        // template.
        logContext.LogForContext(logger => logger?.LogError(exception, "[Horizon Client Next] " + message, args));
    }
}
