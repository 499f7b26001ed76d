/*
 * Handle-backed view host that can be resized and attached to a native window given as an IntPtr.
 */
using System;

namespace Horizon.Client.SDK;

public interface IHorizonRemoteHost : IHorizonObject
{
    void ResizeView(int width, int height);

    void AttachWindow(IntPtr attachWindowXID);
}
