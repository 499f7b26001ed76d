/*
 * Pairs a server with an entitlement action and a preference; Invoke runs the request and returns
 * bool.
 */
namespace Horizon.Client.Contracts
{
    public interface IServerAction
    {
        IServer Server { get; }

        IEntitlementAction EntitlementAction { get; }

        IParametricPreference ParametricPreference { get; }

        bool Invoke();
    }
}
