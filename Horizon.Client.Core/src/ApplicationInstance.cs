using Horizon.Client.Contracts;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Horizon.Client
{
    /// <summary>
    /// This class may be used in the application entry point to make sure that only one instance is ever running.
    /// </summary>
    public class ApplicationInstance : IApplicationInstance, IDisposable
    {
        // Make sure this name is unique
        private readonly Mutex mutex;
        private readonly bool isFirst;
        private bool disposed;

        /// <summary>
        /// Constructor. This instantiates a mutex; the mutex is used to make sure only this one instance of this application
        /// is ever active.
        /// </summary>
        public ApplicationInstance()
        {
            try
            {
                // Local\\ scopes the name to the current session. The constructor takes ownership
                // at once, and isFirst is true only when this call created the mutex.
                this.mutex = new Mutex(true, "Local\\horizon-client-CADD7F91-B621-41EC-B5A1-E1D7CDF5163B", out this.isFirst);
            }
            catch (System.IO.IOException) when (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                // Best-effort fallback: if the namespace setup defeats the kernel mutex, proceed as if first.
                this.isFirst = true;
            }
        }

        /// <summary>
        /// Repeated calls do nothing after the first. The mutex is null after the Linux fallback,
        /// hence the null check.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    //dispose managed state (managed objects)
                    this.mutex?.Dispose();
                }

                disposed = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns <c>true</c> if another instance is already running and multiple instances are blocked.
        /// </summary>
        /// <param name="blockingPolicy">
        /// If <c>true</c> multiple instances are blocked.
        /// </param>
        /// <returns>
        /// <c>true</c> if this is not the first instance and <paramref name="blockingPolicy"/> is <c>true</c>;
        /// otherwise <c>false</c>.
        /// </returns>
        public bool BlockMultipleInstances(bool? blockingPolicy)
        {
            // A null policy counts as not blocking. For example, a second instance with null or
            // false gets false; only an explicit true blocks it.
            return this.isFirst == false && (blockingPolicy.HasValue && blockingPolicy.Value);
        }

        public bool IsFirst => this.isFirst;
    }
}
