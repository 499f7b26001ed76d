/*
 * Exposes the name and icon of a native running-application handle, reading each from the handle
 * on every access.
 */
namespace Horizon.Client.SDK;

using Horizon.Client.SDK.NativeApi;

public class HorizonRunningApplication : HorizonObject, IHorizonRunningApplication
{
    /// <summary>
    /// A borrowed handle is cloned first, so the base always receives a handle this object owns.
    /// </summary>
    public HorizonRunningApplication(IntPtr handle, bool ownsHandle)
        : base(ownsHandle ? handle : HzRunningApplication.Clone(handle), ownsHandle: true)
    {
    }

    public string Name => HzRunningApplication.GetName(Handle);

    public string Icon => HzRunningApplication.GetIcon(Handle);
}
