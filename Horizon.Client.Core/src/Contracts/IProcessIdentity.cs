namespace Horizon.Client.Contracts;

/// <summary>
/// Every member has a default body, so an empty implementation compiles and does nothing. Sending
/// then always reports failure and Start always reports success.
/// </summary>
public interface IProcessIdentity
{
  /// <summary>
  /// Broadcast a message to all
  /// </summary>
  /// <param name="args">Arguments</param>
  void BroadcastMessage(string[] args)
  {

  }

  /// <summary>
  /// Send a message to a specified 'UUID self-pipe name'.
  /// </summary>
  /// <param name="args">Arguments</param>
  /// <param name="newConn">Specified server connection</param>
  /// <param name="affinity">Process affinity</param>
  /// <returns>True if succeed else otherwise.</returns>
  bool SendMessage(string[] args, ServerConnection newConn, bool affinity)
  {
    // The default reports that nothing was delivered, so a caller relying on it must handle the
    // message itself.
    return false;
  }

  /// <summary>
  /// The default reports a successful start even though no messaging channel is opened.
  /// </summary>
  bool Start() {
    return true;
  }

  /// <summary>
  /// Stop Process Identity service.
  /// </summary>
  void Stop()
  {

  }

  /// <summary>
  /// Update server connection.
  /// </summary>
  void UpdateServerConnection(IServer server)
  {

  }
}
