/*
 * Turns raw launch arguments into a ParametricRequest, logs which ParametricType was detected, and
 * passes the request to the resolver registered in the container under that type. The resolver's
 * boolean result is returned. Launch is a blocking wrapper that waits on LaunchAsync's result.
 */
using System;
using System.Threading.Tasks;

using Horizon.Client.Contracts;
using Horizon.Client.Extensions;

using Microsoft.Extensions.Logging;

using Prism.Ioc;

using Contract = Horizon.Client.Contracts;

namespace Horizon.Client.Parametrics
{
    public class ParametricLauncher(IContainerExtension container, ILoggerFactory loggerFactory) : IParametricLauncher
    {
        private readonly IContainerExtension container = container;
        private readonly ILogger logger = loggerFactory.GetLogger<ParametricLauncher>();

        public bool Launch(string[] args, bool isStartup)
            => LaunchAsync(args, isStartup).Result;

        public async Task<bool> LaunchAsync(string[] args, bool isStartup)
        {
            ParametricRequest request = new(args, isStartup);
            logger.For().Info("Launching by {ParametricType}", request.ParametricType);
            // The resolver is looked up from the container on every call by the type's name.
            // ConfigureAwait(false) lets the continuation run off the caller's context.
            return await ParametricRegistry.Resolve(container, request.ParametricType)
                                           .ResolveAsync(request)
                                           .ConfigureAwait(false);
        }
    }
}
