/*
 * Creates a logger whose category is the simple type name of T, without its namespace.
 */
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Extensions;

public static class LoggerFactoryExtension
{
    public static ILogger GetLogger<T>(this ILoggerFactory loggerFactory)
    {
        return loggerFactory.CreateLogger(typeof(T).Name);
    }
}
