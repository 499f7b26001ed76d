/*
 * A local drive that can be redirected. Connect and Disconnect return bool, while State and the
 * Connected and Disconnected events report changes.
 */
namespace Horizon.Client.SDK;

public interface IHorizonStorageDrive : IHorizonObject
{
    event HorizonEventHandler Disconnected;

    event HorizonEventHandler Connected;

    string Name { get; }

    string Description { get; }

    HorizonStorageDriveState State { get; }

    bool Connect();

    bool Disconnect();
}
