/*
 * Keeps an event delegate together with the token its registration function returns, and frees
 * that token once, on Dispose or from the finalizer if Dispose was never called.
 */
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

internal class HorizonEventCallback : IDisposable
{
    /// <summary>
    /// Holding the delegate in a field keeps it reachable for as long as this object lives.
    /// </summary>
    private HorizonEventDelegate callback;
    private nint token;
    private bool disposed = false;

    public HorizonEventCallback(HorizonEventDelegate callback, Func<HorizonEventDelegate, nint> register)
    {
        this.callback = callback;
        this.token = register(callback);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!this.disposed)
        {
            if (this.token != IntPtr.Zero)
            {
                HzEventToken.Free(this.token);
                // Zeroing the token and setting the disposed flag stop a second Dispose from
                // freeing it again.
                this.token = IntPtr.Zero;
            }

            this.disposed = true;
        }
    }

    ~HorizonEventCallback()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
