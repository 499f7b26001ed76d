/*
 * Payload of WebrtcSharingPermRequested, with a settable Permission and read-only Silent and
 * RequireReconnect flags.
 */
namespace Horizon.Client.SDK;

public interface IHorizonWebrtcSharing : IHorizonObject
{
    HorizonSharingPermission Permission { get; set; }

    bool Silent { get; }

    bool RequireReconnect { get; }
}
