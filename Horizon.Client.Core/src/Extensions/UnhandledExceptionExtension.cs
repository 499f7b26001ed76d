/*
 * Logs an exception through an optional logger. A Prism ContainerResolutionException, whether it
 * is the exception itself or its direct inner exception, becomes one entry per failing type from
 * GetErrors; any other exception is logged once. With no logger nothing is written.
 */
using Microsoft.Extensions.Logging;

using Prism.Ioc;

namespace Horizon.Client.Extensions;

public static class UnhandledExceptionExtension
{
    public static void LogUnhandledException(this Exception exception, ILogger? logger = default)
    {
        if (exception is ContainerResolutionException containerResolutionException)
        {
            foreach (var (type, ex) in containerResolutionException.GetErrors())
            {
                logger?.For().Exception(ex, $"ContainerResolutionException with: {type.FullName}:");
            }
        }
        else if (exception.InnerException is ContainerResolutionException innerContainerResolutionException)
        {
            // Only one level of nesting is inspected; a container error nested deeper is logged as
            // a plain exception.
            foreach (var (type, ex) in innerContainerResolutionException.GetErrors())
            {
                logger?.For().Exception(ex, $"ContainerResolutionException with: {type.FullName}:");
            }
        }
        else
        {
            //Unhandled Exception
            logger?.For().Exception(exception, "Unhandled Exception:");
        }
    }
}
