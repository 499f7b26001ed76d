/*
 * One launched session, which may be a desktop, an application or a collaboration. Its lifecycle
 * is signalled by the Connecting, Loading, Connected, Disconnected and Emptied events, and
 * Disconnected carries a reason. DisconnectedReason exposes a HorizonSessionDisconnectReason.Code.
 * Connect takes a width and height, Reset and Restart sit beside CanReset and CanRestart, and
 * RemoteContext gives the display controls.
 */
namespace Horizon.Client.SDK;

public interface IHorizonSession : IHorizonObject
{
    event HorizonEventHandler Connecting;

    event HorizonEventHandler Loading;

    event HorizonEventHandler Connected;

    event HorizonEventHandler<HorizonSessionDisconnectReason> Disconnected;

    event HorizonEventHandler Emptied;

    HorizonProtocol Protocol { get; }

    bool CanRestart { get; }

    bool CanReset { get; }

    bool IsActivated { get; }

    bool IsApplication { get; }

    bool IsDesktop { get; }

    bool IsCollaboration { get; }

    string OriginId { get; }

    string Id { get; }

    string Name { get; }

    int LogoffAfterDisconnectMins { get; }

    bool IsForeverSession { get; }

    bool IsMultiLaunchMode { get; }

    bool InPrelaunchMode { get; }

    IHorizonRemoteContext RemoteContext { get; }

    HorizonSessionDisconnectReason.Code DisconnectedReason { get; }

    bool Connect(int width, int height);

    void Disconnect();

    void Logoff();

    void Reset();

    void Restart();

    void SetActivated(bool activated);
}
