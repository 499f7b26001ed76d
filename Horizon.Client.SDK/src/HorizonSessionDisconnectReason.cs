namespace Horizon.Client.SDK;

/// <summary>
/// Why a session disconnected: the engine's message; the reason code is read from the session.
/// </summary>
public class HorizonSessionDisconnectReason
{
    public enum Code
    {
        None = 0,
        SessionOperation = 1,
        WsnmMultiplexingSessionEstablished = 2,
        RDPDisconnectedBecauseStolen = 3,
    }

    public string? Error { get; init; }
}
