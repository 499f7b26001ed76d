/*
 * A storage drive whose Connect and Disconnect return bool, each with an event.
 */
namespace EvteTo.Horizon.Client.Contracts;

public interface IStorageDrive
{
  string Name { get; }
  string Description { get; }
  StorageDriveState State { get; }
  bool Connect();
  bool Disconnect();

  public event EventHandler Connected;
  public event EventHandler Disconnected;
}
