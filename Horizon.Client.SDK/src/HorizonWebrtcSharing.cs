using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

/// <summary>
/// A sharing answer for the engine; the permission is kept here and passed on as it is set.
/// </summary>
public class HorizonWebrtcSharing : HorizonObject, IHorizonWebrtcSharing
{
    private HorizonSharingPermission permission = HorizonSharingPermission.None;

    public HorizonWebrtcSharing() : base(HzWebrtcShareResult.Create(), true)
    {
    }

    public HorizonSharingPermission Permission
    {
        get => permission;
        set => HzWebrtcShareResult.SetPermission(Handle, permission = value);
    }

    public bool Silent { get; }

    public bool RequireReconnect { get; }

    protected override void DisposeHandle() => HzWebrtcShareResult.Free(Handle);
}
