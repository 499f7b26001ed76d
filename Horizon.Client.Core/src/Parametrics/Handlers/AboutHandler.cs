/*
 * Acts on the About option only when it is explicitly true. During startup it logs and forwards
 * the raw arguments to the already running instance through IProcessIdentity.SendMessage.
 * Otherwise it publishes AboutViewNavigationEvent through the Prism event aggregator so that this
 * process shows the view. It returns true whenever it acted.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Parametrics.Options;
using Microsoft.Extensions.Logging;
using Prism.Events;

namespace Horizon.Client.Parametrics.Handlers;

/// <summary>
/// Shows the About view based on the parametric options.
/// </summary>
/// <remarks>
/// Constructs a new AboutHandler with its dependencies.
/// </remarks>
internal class AboutHandler(
    IEventAggregator eventAggregator,
    IProcessIdentity processIdentity,
    ILoggerFactory loggerFactory) : IParametricHandler
{
    /// <inheritdoc/>
    public bool Handle(ParametricRequest request, ParametricOption options)
    {
        // Null and false both decline the request with false.
        if (options.About != true)
            return false;

        var logger = loggerFactory.GetLogger<AboutHandler>();

        if (request.IsStartup)
        {
            logger.For().Info("Forwarding the About request to the already running client.");
            processIdentity.SendMessage(request.Args, new ServerConnection(), true);
        }
        else
        {
            logger.For().Info("The About view is requested by another client instance. Going to navigate to AboutView");
            eventAggregator.GetEvent<AboutViewNavigationEvent>()
                .Publish();
        }

        return true;
    }
}
