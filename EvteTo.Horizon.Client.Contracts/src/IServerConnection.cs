namespace EvteTo.Horizon.Client.Contracts;

public interface IServerConnection
{
  /// <summary>
  /// Marks whether the connection details came from a URI rather than from the user or saved
  /// settings.
  /// </summary>
  bool IsFromURI { get; set; }
  Uri ServerAddress { get; set; }
  Uri PrimaryServer { get; set; }
  /// <summary>
  /// API Member Attributed: To indicate that this is an identifier that is independent of the current user. (This should be a GUID. However, we can't generate GUIDs on all platforms.) The value may be enforced on a device basis.
  /// </summary>
  string Mid { get; set; }
  string UserName { get; set; }
  string DomainName { get; set; }
  string HorizonId { get; set; }
  bool Unattended { get; set; }
  string UnauthenticatedAccessAccount { get; set; }
  string RsaUserName { get; set; }
  string ToString();
}
