using System.Collections;
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

/// <summary>
/// Owns an engine string list, either handed over by the engine or built from managed strings.
/// A zero handle is an empty list.
/// </summary>
internal class HorizonStringList : HorizonObject, IEnumerable<string>
{
    public HorizonStringList(nint handle) : base(handle)
    {
    }

    public HorizonStringList(IEnumerable<string> values) : base(HzStringList.Create())
    {
        foreach (var value in values)
        {
            HzStringList.Append(Handle, value);
        }
    }

    public IEnumerator<string> GetEnumerator()
    {
        var count = Handle == IntPtr.Zero ? 0 : HzStringList.Length(Handle);
        for (var i = 0; i < count; i++)
        {
            yield return HzStringList.GetString(Handle, i);
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    protected override void DisposeHandle() => HzStringList.Free(Handle);
}
