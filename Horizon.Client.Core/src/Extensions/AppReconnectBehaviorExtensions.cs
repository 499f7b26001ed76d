/*
 * Reads the application reconnect behavior from text and works out its effective value from three
 * layers of settings: group policy overrides the parametric preference, which overrides the local
 * preference.
 */
using Horizon.Client.Contracts;

namespace Horizon.Client.Extensions;

public static class AppReconnectBehaviorExtensions
{
    public static ApplicationReconnectBehavior? ParseApplicationReconnectBehavior(this string? @this)
    {
        if (string.IsNullOrWhiteSpace(@this))
            return null;

        // Matching ignores case; blank or unknown text gives null so the caller can fall through
        // to another layer.
        if (Enum.TryParse<ApplicationReconnectBehavior>(@this, true, out var result))
            return result;

        return null;
    }

    /// <summary>
    ///     preference(local preference &lt; parametric preference &lt; group policies).
    /// </summary>
    public static ApplicationReconnectBehavior CalculateAppReconnectBehavior(
        this IPreference preference,
        IGroupPolicies? groupPolicies,
        IParametricPreference? parametricPreference)
    {
        // The first non-null layer wins. For example, if group policy is null and the parametric
        // preference sets a value, that value is used whatever the local preference says.
        return
            groupPolicies?.AppReconnectBehavior ??
            parametricPreference?.AppReconnectBehavior ??
            preference.AppReconnectBehavior;
    }

    /// <summary>
    /// A non-null policy value always wins in CalculateAppReconnectBehavior, so callers can treat
    /// the setting as fixed.
    /// </summary>
    public static bool IsAppReconnectBehaviorLocked(this IGroupPolicies? groupPolicies) =>
        groupPolicies?.AppReconnectBehavior is not null;
}
