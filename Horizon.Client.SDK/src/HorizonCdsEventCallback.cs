using System;
using System.Diagnostics.CodeAnalysis;
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

/// <summary>
/// Holds the registered delegate and its token so the delegate stays reachable while this object
/// lives. Dispose frees the token, which ends the registration.
/// </summary>
internal class HorizonCdsEventCallback : IDisposable
{
    private HorizonCdsEventDelegate? callback;
    private nint token;

    private bool disposed;

    public HorizonCdsEventCallback(
        HorizonCdsEventDelegate callback,
        Func<HorizonCdsEventDelegate, nint> register)
    {
        this.callback = callback;
        token = register(callback);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Further Dispose calls do nothing.
        if (disposed)
        {
            return;
        }

        if (token != IntPtr.Zero)
        {
            HzEventToken.Free(token);
            token = IntPtr.Zero;
        }

        disposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
