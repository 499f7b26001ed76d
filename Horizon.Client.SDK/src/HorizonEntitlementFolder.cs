using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

/// <summary>
/// Wraps one entitlement folder. The constructor always clones the given handle, so the caller
/// keeps ownership of the handle it passed.
/// </summary>
public class HorizonEntitlementFolder : HorizonObject, IHorizonEntitlementFolder
{

    public HorizonEntitlementFolder(nint handle) : base(NativeApi.HzEntitlementFolder.Clone(handle)) { }

    protected override void DisposeHandle()
    {
        // Frees only the clone made in the constructor.
        NativeApi.HzEntitlementFolder.Free(Handle);
    }

    /// <summary>
    /// Entitlement folder name
    /// </summary>
    public string Name => NativeApi.HzEntitlementFolder.GetName(Handle)!;

    /// <summary>
    /// Entitlement folder color type
    /// </summary>
    public uint ColorType => NativeApi.HzEntitlementFolder.GetColorType(Handle);

    /// <summary>
    /// Flag indicating if this folder is marked as Favorite
    /// </summary>
    public bool IsFavorite => NativeApi.HzEntitlementFolder.IsFavorite(Handle);
}
