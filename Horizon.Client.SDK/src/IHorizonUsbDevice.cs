/*
 * A USB device identified by Id, Vid and Pid. Connect names no session while ConnectTo targets a
 * given IHorizonSession. State and the Connected and Disconnected events track changes.
 */
namespace Horizon.Client.SDK;

public interface IHorizonUsbDevice : IHorizonObject
{
    event HorizonEventHandler Disconnected;

    event HorizonEventHandler Connected;

    HorizonUsbDeviceState State { get; }

    ulong Id { get; }

    int Pid { get; }

    int Vid { get; }

    string Name { get; }

    bool Connect();

    bool ConnectTo(IHorizonSession session);

    bool Disconnect();
}
