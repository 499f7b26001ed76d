using System.Collections.Generic;
using Horizon.Client.Contracts;

namespace Horizon.Client.InterProcess
{
    /// <summary>
    /// Marker files of the running instances and the server connections kept in them.
    /// </summary>
    public interface IProcessIdentityFile
    {
        IPidFile Create(string filePath);

        IEnumerable<string> ListAllFiles(string path, string? excludeFile = null);

        IEnumerable<ServerConnection> LoadConnections(string filePath);

        void SaveConnections(string filePath, IEnumerable<ServerConnection> connections);
    }
}
