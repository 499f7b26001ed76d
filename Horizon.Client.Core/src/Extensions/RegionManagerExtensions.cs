/*
 * Wraps Prism region navigation with logging. Each request is logged, a failed result is logged as
 * fatal along with its error details, and a success is reported to the optional view observer. The
 * params overload packs key/value pairs into NavigationParameters and delegates to the main
 * overload.
 */
using Horizon.Client.Contracts;

using Microsoft.Extensions.Logging;

using Prism.Ioc;
using Prism.Regions;

namespace Horizon.Client.Extensions;

public static class RegionManagerExtensions
{
    public static void RequestNavigate(this IRegionManager regionManager, ILogger logger, IViewObserver? viewObserver, string regionName, string target, NavigationParameters? parameters = default)
    {
        logger.For().Info("Navigating to {View} on {Region}", target, regionName);
        try
        {
            // Prism calls back when navigation completes. On error the callback logs and returns,
            // so the observer hears only about successful changes.
            regionManager.RequestNavigate(regionName, target, result =>
            {
                if (result.Error != null)
                {
                    logger.For().Fatal("Failed to navigate to {View} on {RegionName}", target, regionName);

                    result.Error.LogUnhandledException(logger);

                    return;
                }

                viewObserver?.OnViewChanged(regionName, target);
            }, parameters);
        }
        catch (ContainerResolutionException ex)
        {
            // A container failure thrown synchronously by RequestNavigate is logged and then
            // rethrown to the caller.
            logger.For().Fatal("Failed to navigate to {View} on {RegionName}", target, regionName);

            ex.LogUnhandledException();

            throw;
        }
    }

    public static void RequestNavigate(this IRegionManager regionManager, ILogger logger, IViewObserver? viewObserver, string regionName, string target, params KeyValuePair<string, object>[] parameters)
    {
        NavigationParameters? navParameters = default;

        // With no pairs, null is passed instead of an empty NavigationParameters.
        if (parameters.Any())
        {
            navParameters = new NavigationParameters();
            navParameters.FromParameters(parameters);
        }

        regionManager.RequestNavigate(logger, viewObserver, regionName, target, navParameters);
    }
}
