/*
 * Describes a device by a settable string identifier and display name.
 */
namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonRtavDeviceInfo
    {
        string Id { get; set; }
        string Name { get; set; }
    }
}
