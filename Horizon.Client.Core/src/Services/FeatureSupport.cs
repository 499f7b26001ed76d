/*
 * Treats a feature as usable only when it is in the fixed set this platform supports and group
 * policy has not disabled it. Policy can therefore turn features off but never add features
 * outside that set.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Microsoft.Extensions.Logging;

using Horizon.Client.Contracts;

namespace Horizon.Client.Services;

public class FeatureSupport : IFeatureSupport
{
    private readonly IGroupPolicies groupPolicies;
    private readonly ILogger logger;
    private readonly HashSet<Features> featuresSupportedOnPlatform;

    public FeatureSupport(IGroupPolicies groupPolicies, ILoggerFactory loggerFactory)
    {
        this.groupPolicies = groupPolicies;
        logger = loggerFactory.CreateLogger<FeatureSupport>();
        featuresSupportedOnPlatform =
        [
            Features.Geolocation,
            Features.Teams,
            Features.DriveSharing
        ];
    }

    public bool IsFeatureSupported(Features feature)
    {
        return featuresSupportedOnPlatform.Contains(feature) &&
            !groupPolicies.IsFeatureDisabled(feature);
    }
}
