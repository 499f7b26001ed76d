using System;

namespace Horizon.Client.InterProcess
{
    /// <summary>
    /// Marker file of a running instance; disposing it releases the file.
    /// </summary>
    public interface IPidFile : IDisposable
    {
        string FilePath { get; }
    }
}
