/*
 * Static facade for process identity files: each method forwards to Current, which creates the
 * default implementation on first use unless SetCurrent has already installed a different one.
 */
namespace Horizon.Client.InterProcess;

using System.Collections.Generic;
using Contracts;

class ProcessIdentityFile
{
    /// <summary>
    /// ListAllFiles finds identity files by this name prefix, matching Prefix followed by anything.
    /// </summary>
    public const string Prefix = ".horizon-client.";

    private static IProcessIdentityFile? current;

    public static IProcessIdentityFile Current
    {
        get
        {
            return current ?? (current = new ProcessIdentityFileImplementation());
        }
    }

    internal static void SetCurrent(IProcessIdentityFile implementation)
    {
        current = implementation;
    }

    public static IPidFile Create(string filePath)
    {
        return ProcessIdentityFile.Current.Create(filePath);
    }

    public static IEnumerable<string> ListAllFiles(string path, string? excludeFile = null)
    {
        return ProcessIdentityFile.Current.ListAllFiles(path, excludeFile);
    }

    public static IEnumerable<ServerConnection> LoadConnections(string filePath)
    {
        return ProcessIdentityFile.Current.LoadConnections(filePath);
    }

    public static void SaveConnections(string filePath, IEnumerable<ServerConnection> connections)
    {
        ProcessIdentityFile.Current.SaveConnections(filePath, connections);
    }
}
