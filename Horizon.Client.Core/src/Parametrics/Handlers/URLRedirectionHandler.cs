using Horizon.Client.Extensions;
using Horizon.Client.Parametrics.Options;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Parametrics.Handlers;

/// <summary>
/// NOTE: This is required only if URL parameter is explicitly specified, as it bypasses all CLI request processing!
/// </summary>
internal class UrlRedirectionHandler : IParametricHandler
{
    private readonly ILogger logger;

    public UrlRedirectionHandler(ILoggerFactory loggerFactory)
    {
        this.logger = loggerFactory.GetLogger<UrlRedirectionHandler>();
    }

    /// <summary>
    /// Only logs the requested URL; always returns false so processing continues.
    /// </summary>
    public bool Handle(ParametricRequest request, ParametricOption options)
    {
        if (String.IsNullOrWhiteSpace(options.URL))
        {
            return false;
        }

        logger.For().Info("URL redirection requested with URL: {URL}", options.URL);

        return false;
    }
}
