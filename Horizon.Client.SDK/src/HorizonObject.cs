/*
 * Base class for wrappers around a native handle, giving them one shared disposal sequence.
 * Subclasses override DisposeManaged, DisposeHandle and DisposeNative, and Dispose runs them in
 * that order. DisposeHandle is called only for a nonzero handle that the object owns. Dispose then
 * zeroes Handle and marks the object disposed.
 */
namespace Horizon.Client.SDK
{
    public class HorizonObject : IHorizonObject
    {
        protected bool disposed = false;

        protected readonly object teardownLock = new object();

        public IntPtr Handle { get; protected set; }

        public bool OwnsHandle { get; protected set; }

        public HorizonDispatcher Dispatcher => HorizonDispatcher.Current;

        public HorizonObject(IntPtr handle, bool ownsHandle = true)
        {
            Handle = handle;
            OwnsHandle = ownsHandle;
        }

        protected virtual void DisposeManaged()
        {
        }

        protected virtual void DisposeHandle()
        {
        }

        protected virtual void DisposeNative()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Explicit disposal runs under teardownLock so that concurrent callers tear down
                // only once. The finalizer path below skips both managed cleanup and the lock.
                lock (teardownLock)
                {
                    if (!disposed)
                    {
                        DisposeManaged();
                        if (Handle != IntPtr.Zero && OwnsHandle)
                        {
                            DisposeHandle();
                        }
                        DisposeNative();
                        Handle = IntPtr.Zero;
                        disposed = true;
                    }
                }
            }
            else
            {
                if (!disposed && Handle != IntPtr.Zero && OwnsHandle)
                {
                    DisposeHandle();
                }
                DisposeNative();
                Handle = IntPtr.Zero;
                disposed = true;
            }
        }

        ~HorizonObject()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Zeroing Handle means a later Dispose skips DisposeHandle, so the caller must release the
        /// returned pointer.
        /// </summary>
        public IntPtr Detach()
        {
            var handle = Handle;
            Handle = IntPtr.Zero;
            return handle;
        }
    }
}
