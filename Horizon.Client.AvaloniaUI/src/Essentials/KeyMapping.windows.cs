/*
 * Converts Avalonia keys into Windows virtual-key codes using Avalonia's Win32 KeyInterop,
 * returned as uint.
 */
using Avalonia.Input;
using Avalonia.Win32.Input;

namespace Horizon.Client.Essentials;

internal sealed class KeyMappingImplementation : IKeyMapping
{
    public uint VirtualKeyFromKey(Key key)
        => VirtualKeyFromKeyImp(key);

    private uint VirtualKeyFromKeyImp(Key key)
        => (uint)KeyInterop.VirtualKeyFromKey(key);
}
