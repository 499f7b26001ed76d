/*
 * Reads and writes the XML that records a process's server connections, and lists the files that
 * hold it. Create opens a PidFile containing an empty Root element, SaveConnections overwrites
 * that file with one CurrentConnection element per connection, and LoadConnections parses those
 * elements back into ServerConnection objects. ListAllFiles returns the full paths of all prefixed
 * files in a directory, optionally leaving one out.
 */
namespace Horizon.Client.InterProcess;

using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Client.Contracts;
using Extensions;

class ProcessIdentityFileImplementation : IProcessIdentityFile
{
    /// <summary>
    /// Element and attribute names used by both LoadConnections and SaveConnections; Mid is stored
    /// under the attribute name "f5Mid".
    /// </summary>
    private sealed class XML
    {
        public const string AnonymousLoginAccount = "AnonymousLoginAccount";
        public const string CurrentConnection = "CurrentConnection";
        public const string DomainName = "DomainName";
        public const string HorizonId = "HorizonId";
        public const string PrimaryServer = "PrimaryServer";
        public const string Mid = "f5Mid";
        public const string Root = "Root";
        public const string ServerAddress = "ServerAddress";
        public const string UserName = "UserName";
        public const string Unattended = "Unattended";
    }

    public IPidFile Create(string filePath)
    {
        return new PidFile(filePath, new XElement(XML.Root));
    }

    public IEnumerable<string> ListAllFiles(string path, string? excludeFile = null)
    {
        var files = new List<string>();

        // A null or empty path yields an empty list, but a directory that does not exist still
        // makes GetFiles throw.
        if (!string.IsNullOrEmpty(path))
        {
            var lock_file = new DirectoryInfo(path).GetFiles(ProcessIdentityFile.Prefix + "*");

            foreach (var fileInfo in lock_file)
            {
                // excludeFile is compared exactly against FullName, so it only matches when given
                // as the same full path.
                if (excludeFile is not null && fileInfo.FullName == excludeFile)
                {
                    continue;
                }

                files.Add(fileInfo.FullName);
            }

            // Sorted with the default string comparer, so repeated calls list the files in the
            // same order.
            files.Sort();
        }

        return files;
    }

    public IEnumerable<ServerConnection> LoadConnections(string filePath)
    {
        // The sharing flags must admit the PidFile handle, which holds the file open for writing
        // with DeleteOnClose; without Write and Delete sharing, this open would fail.
        using var file = new FileStream(
            filePath,
            FileMode.Open,
            FileAccess.Read,
            FileShare.ReadWrite | FileShare.Delete);

        var root = XElement.Load(file);
        var connections = new List<ServerConnection>();

        foreach (var item in root.Elements(XML.CurrentConnection))
        {
            var serverAddress = item.GetAttributeValue<string>(XML.ServerAddress);

            // Elements without a ServerAddress are skipped; PrimaryServer is converted to a Uri
            // only when that attribute is present.
            if (serverAddress is not null)
            {
                var connection = new ServerConnection
                {
                    ServerAddress = serverAddress.BuildUri(),
                    PrimaryServer = item.GetAttributeValue<string>(XML.PrimaryServer)?.BuildUri(),
                    HorizonId = item.GetAttributeValue<string>(XML.HorizonId),
                    Mid = item.GetAttributeValue<string>(XML.Mid),
                    UserName = item.GetAttributeValue<string>(XML.UserName),
                    DomainName = item.GetAttributeValue<string>(XML.DomainName),
                    Unattended = item.GetAttributeValue<bool>(XML.Unattended),
                    UnauthenticatedAccessAccount = item.GetAttributeValue<string>(XML.AnonymousLoginAccount),
                };

                connections.Add(connection);
            }
        }

        return connections;
    }

    public void SaveConnections(string filePath, IEnumerable<ServerConnection> connections)
    {
        var root = new XElement(XML.Root);

        foreach (var item in connections)
        {
            // Null connections and connections without a server address are left out, which
            // matches LoadConnections skipping elements that have none.
            var str = item?.ServerAddress?.ToString();

            if (!string.IsNullOrEmpty(str))
            {
                var conn = new XElement(XML.CurrentConnection);

                conn.SetAttributeValue(XML.ServerAddress, str);
                // A null value leaves the attribute out, because SetAttributeValue with null
                // removes the attribute instead of writing it.
                conn.SetAttributeValue(XML.PrimaryServer, item?.PrimaryServer);
                conn.SetAttributeValue(XML.HorizonId, item?.HorizonId);
                conn.SetAttributeValue(XML.Mid, item?.Mid);
                conn.SetAttributeValue(XML.UserName, item?.UserName);
                conn.SetAttributeValue(XML.DomainName, item?.DomainName);
                conn.SetAttributeValue(XML.Unattended, item?.Unattended);
                conn.SetAttributeValue(XML.AnonymousLoginAccount, item?.UnauthenticatedAccessAccount);

                root.Add(conn);
            }
        }

        // Truncate throws if the file does not already exist, as created by PidFile; it empties
        // the file so the new XML fully replaces the old content.
        using var file = new FileStream(
            filePath,
            FileMode.Truncate,
            FileAccess.ReadWrite,
            FileShare.ReadWrite | FileShare.Delete);

        root.Save(file);
    }
}
