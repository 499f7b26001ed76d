/*
 * Packages a server with an entitlement action and preferences; Invoke performs it.
 */
namespace EvteTo.Horizon.Client.Contracts;

public interface IServerAction
{
  IServer Server { get; }
  IEntitlementAction EntitlementAction { get; }
  IParametricPreference ParametricPreference { get; }
  bool Invoke();
}
