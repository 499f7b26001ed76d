using System;
using System.Threading.Tasks;

namespace Horizon.Client.InterProcess
{
    /// <summary>
    /// Receives the messages other instances send to this one.
    /// </summary>
    public interface IIpcServer : IDisposable
    {
        Task StartAsync(string pipeName);
    }
}
