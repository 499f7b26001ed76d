/*
 * Helpers over Horizon entitlements that gather protocols across entitlements, choose a preferred
 * protocol, report multi-launch rules and find an auto-connect desktop. Auto-connect state is kept
 * on the IServer and keyed by the entitlement's Id, so these helpers only forward to it.
 */
using Horizon.Client.Contracts;
using Horizon.Client.SDK;

namespace Horizon.Client.Extensions;

public static class EntitlementExtensions
{
    public static IEnumerable<HorizonProtocol> GetSupportedProtocols(
        this IEnumerable<IHorizonEntitlement> entitlements)
    {
        // The set keeps each protocol once even when several entitlements support it; a null
        // sequence yields an empty set.
        var protocols = new HashSet<HorizonProtocol>();

        foreach (var entitlement in entitlements.OrEmpty())
        {
            foreach (var protocol in entitlement.SupportedProtocols)
                protocols.Add(protocol);
        }

        return protocols;
    }

    public static void SetProtocol(this IHorizonEntitlement @this, params HorizonProtocol?[] protocols)
    {
        var supportedProtocols = @this.SupportedProtocols.OrEmpty();

        foreach (var protocol in protocols)
        {
            // The first requested protocol that is known and supported wins. Nulls and unsupported
            // values are skipped, so argument order is priority order.
            if (protocol is not null
                && protocol is not HorizonProtocol.Unknown
                && protocol is not HorizonProtocol.Unknown
                && supportedProtocols.Contains((HorizonProtocol)protocol))
            {
                @this.PreferredProtocol = (HorizonProtocol)protocol;
                return;
            }
        }

        // An unknown default falls back to Blast, which is then used only if the entitlement
        // supports it.
        var defaultProtocol = @this.DefaultProtocol is HorizonProtocol.Unknown or HorizonProtocol.Unknown
            ? HorizonProtocol.Blast
            : @this.DefaultProtocol;
        if (supportedProtocols.Contains(defaultProtocol))
        {
            @this.PreferredProtocol = defaultProtocol;
            return;
        }

        // Last resort is the first known protocol in the supported list; if there is none,
        // PreferredProtocol is left unchanged.
        foreach (var protocol in supportedProtocols)
        {
            if (protocol is not HorizonProtocol.Unknown and not HorizonProtocol.Unknown)
            {
                @this.PreferredProtocol = protocol;
                return;
            }
        }
    }

    public static bool CanMultiLaunch(this IHorizonEntitlement @this) =>
        @this.IsApplication && @this.AppMultiSessionMode != HorizonAppMultiSessionMode.Disabled;

    /// <summary>
    /// Only DefaultOff and DefaultOn let the user toggle multi-launch; other non-disabled modes
    /// allow multi-launch in CanMultiLaunch but do not allow a change.
    /// </summary>
    public static bool IsMultiLaunchChangeAllowed(this IHorizonEntitlement @this) =>
        @this.IsApplication && (@this.AppMultiSessionMode == HorizonAppMultiSessionMode.DefaultOff ||
                                @this.AppMultiSessionMode ==
                                HorizonAppMultiSessionMode.DefaultOn);

    public static bool IsAutoConnect(this IHorizonEntitlement @this, IServer server) =>
        server.IsAutoConnectTo(@this.Id);

    public static void SetAutoConnect(this IHorizonEntitlement @this, IServer server, bool autoConnect) =>
        server.SetAutoConnect(@this.Id, autoConnect);

    public static IHorizonEntitlement? GetPreferenceAutoConnectDesktop(this IServer server)
    {
        // A parametric entitlement takes precedence, so the default desktop name is ignored
        // whenever one is given.
        if (server?.Preference is null || String.IsNullOrEmpty(server.Preference.DefaultDesktopName) ||
            !String.IsNullOrEmpty(server.ParametricPreference?.Entitlement))
        {
            return null;
        }

        var entitlement = server.LookupEntitlement(server.Preference.DefaultDesktopName);
        // A name that resolves to something other than a desktop is rejected.
        if (entitlement is null || !entitlement.IsDesktop)
        {
            return null;
        }

        return entitlement;
    }
}
