using Horizon.Client.UI;

namespace Horizon.Client.Services;

/// <summary>
/// The remote control of a session window; the contract has no members yet.
/// </summary>
public class RemoteControl : IRemoteControl
{
}
