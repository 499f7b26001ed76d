/*
 * Resource-manager-based localizer factory built with newly created default localization options
 * instead of injected options, plus the given logger factory.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Horizon.Client.Contracts;

namespace Horizon.Client.Services;

public class StringLocalizerFactory : ResourceManagerStringLocalizerFactory
{
    public StringLocalizerFactory(ILoggerFactory loggerFactory) : base(Options.Create(new LocalizationOptions()), loggerFactory)
    {
    }
}
