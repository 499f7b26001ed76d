/*
 * Wraps a native NSView pointer as an Avalonia control handle whose Destroy releases nothing.
 */
using Avalonia.Controls.Platform;
using Avalonia.Platform;
using System;

namespace Horizon.Client.Services;

internal class MacosPlatformHandle : PlatformHandle, INativeControlHostDestroyableControlHandle
{
    public MacosPlatformHandle(IntPtr handle) : base(handle, "NSView")
    {

    }

    public void Destroy()
    {
        
    }
}
