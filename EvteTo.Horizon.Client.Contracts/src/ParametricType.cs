namespace EvteTo.Horizon.Client.Contracts;

/// <summary>
/// An enum for describing where parameters came from.
/// </summary>
public enum ParametricType
{
  /// <summary>
  /// The trust level depends on the source: User input is least trusted, API callers the most.
  /// </summary>
  User, // Parameters are originated from END USER which CAN/SHOULD BE ASSUMED invalid or unsafe.
  CLI,  // Parameters are originated from local machine/user account which SHOULD BE ASSUMED more trusted.
  URI,  // Parameters are originated from NETWORK and MIGHT BE UNTRUSTED.
  API,  // Parameters are originated from caller APIs and IT IS TRUSTED
}
