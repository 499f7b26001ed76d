/*
 * Gives each client process a named-pipe identity so that a new instance can hand its command-line
 * arguments to one already running. The pipe name combines a timestamp taken when the type is
 * first used with the process id. A PID file with that name in the pipes directory is how other
 * processes find this one. UpdateServerConnection records this process's server connections in its
 * PID file, and SendMessage reads peers' files to prefer a peer that can reuse a connection,
 * trying any peer when affinity is set.
 */
using System.Diagnostics;
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.InterProcess;

public class ProcessIdentity : IProcessIdentity
{
    /// <summary>
    /// Static, so every instance in a process yields the same pipe name; the timestamp also tells
    /// apart two processes that had the same id.
    /// </summary>
    private static readonly long CreatedTimestamp = Stopwatch.GetTimestamp();
    /// <summary>
    /// Server connections keyed by server URI. The whole map is written to the PID file on each
    /// update.
    /// </summary>
    private readonly Dictionary<Uri, ServerConnection> connections = new();
    private readonly ILogger logger;
    private readonly IPidFile? pidFile;
    private readonly IIpcServer ipcServer;
    private readonly IIpcClient ipcClient;
    private bool disposed;

    public ProcessIdentity(IIpcClient ipcClient, IIpcServer ipcServer, ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.GetLogger<ProcessIdentity>();

        this.ipcClient = ipcClient;
        this.ipcServer = ipcServer;
        // A failure is logged, not thrown; pidFile then stays null, which turns
        // UpdateServerConnection into a no-op.
        try
        {
            Essentials.FileSystem.Current.CreateWritableDirectory(PidDir);
            pidFile = ProcessIdentityFile.Create(Path.Join(PidDir, PipeName));
        }
        catch (Exception exception)
        {
            logger.For().Exception(exception, "Failed to create PID file: ");
        }
    }

    public int Id => Platform.Current.ProcessId;

    public string PidDir => Platform.Current.AppPipesDir;
    /// <summary>
    /// For example, timestamp 123456 and process 42 give ".horizon-client.123456.42". This is also
    /// the PID file's name, so peers recover the pipe name from the file name.
    /// </summary>
    public string PipeName => $".horizon-client.{CreatedTimestamp}.{Id}";

    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
            return;

        // Only the PID file, the IPC server and the connection map are released; the IPC client is
        // left as it is.
        if (disposing)
        {
            pidFile?.Dispose();
            ipcServer?.Dispose();
            connections.Clear();
        }

        disposed = true;
    }

    public void Dispose()
    {
        Dispose(true); // 释放托管资源和非托管资源
    }

    public bool Start()
    {
        try
        {
            // StartAsync is not awaited, so true means the start was issued, and only exceptions
            // thrown synchronously land in the catch.
            ipcServer.StartAsync(PipeName);

            return true;
        }
        catch (Exception exception)
        {
            logger.For().Exception(exception, "Failed to start the service.");
        }

        return false;
    }

    public void Stop()
    {
        // Stop and Dispose do the same thing; afterwards UpdateServerConnection ignores calls.
        Dispose(true);
    }

    public void BroadcastMessage(string[] args)
    {
        // Each peer gets the arguments; a failure with one peer is logged and the loop goes on.
        var pidFiles = ProcessIdentityFile.ListAllFiles(PidDir, pidFile?.FilePath);
        foreach (var file in pidFiles)
            SendMessage(file, args);
    }

    /// <summary>
    ///     Update the server connection in the pid file.
    /// </summary>
    public void UpdateServerConnection(IServer server)
    {
        // Ignored after disposal, or when the PID file could not be created.
        if (server == null || pidFile == null || disposed)
            return;

        // A null connection means the server has none now, so its entry is removed; otherwise the
        // entry is added or replaced.
        var type = server.ServerConnection;
        if (type == null)
            connections.Remove(server.Uri);
        else
            connections[server.Uri] = type;

        try
        {
            ProcessIdentityFile.SaveConnections(pidFile.FilePath, connections.Values);
        }
        catch (Exception exc)
        {
            logger.For().Exception(exc, "Failed to update PID file: ");
        }
    }

    /// <summary>
    ///     Send message to the process that owns the PID file.
    /// </summary>
    private bool SendMessage(string pidFile, string[] args)
    {
        // The PID file's name is the peer's pipe name.
        var pipeName = Path.GetFileName(pidFile);

        logger.For().Info("Find reusable connection from pipe '{PipeName}'", pipeName);

        try
        {
            // A false return with no exception leaves the PID file in place and the method returns
            // false.
            if (ipcClient.SendMessage(pipeName, args))
            {
                logger.For().Info("Send message to {PipeName} successfully.", pipeName);
                return true;
            }
        }
        catch (IOException ioe)
        {
            // An IOException is treated as a dead peer, and its PID file is deleted so later scans
            // skip it. The error is logged even if the delete throws, and that delete exception
            // then propagates to the caller.
            try
            {
                Horizon.Client.Essentials.FileSystem.Current.DeleteFile(pidFile);
            }
            finally
            {
                logger.For().Error("Failed to send message to pipe '{PipeName}': {Message}", pipeName,
                    ioe.Message);
            }
        }
        catch (Exception exception)
        {
            logger.For().Error("Failed to send message to pipe '{PipeName}': {Message}", pipeName,
                exception.Message);
        }

        return false;
    }

    public bool SendMessage(string[] args, ServerConnection? newConn, bool affinity)
    {
        var pidFiles = ProcessIdentityFile.ListAllFiles(PidDir, pidFile?.FilePath);

        // When a new connection is given, a first pass tries only peers that could reuse it.
        if (newConn != null)
        {
            logger.For().Trace("New connection:\r\n{Connection:l}.", newConn.ToString());

            // Find a PID file whose connections can be reused
            foreach (var pidFileName in pidFiles)
            {
                logger.For().Debug("Load connections from {PidFile}", pidFileName);
                try
                {
                    // This local shadows the connections field and holds the peer's recorded list.
                    var connections = ProcessIdentityFile.LoadConnections(pidFileName);
                    connections.ForEach(conn => { logger.For().Trace("Existing connection:\r\n{Connection:l}", conn.ToString()); });

                    // A peer with no recorded connections is still tried. A peer with connections
                    // is tried only if UseExistingStrategy accepts at least one of them for
                    // newConn.
                    if (connections.Any() && !connections.Any(conn => UseExistingStrategy.CanUseExisting(newConn, conn)))
                    {
                        logger.For().Trace("No reusable connection found in '{PidFile}'.", pidFileName);
                        continue;
                    }

                    if (SendMessage(pidFileName, args))
                        return true;
                }
                catch (Exception exception)
                {
                    // A load or send failure for one file moves on to the next file.
                    logger.For().Exception(exception, "Failed to load connections from " + pidFileName);
                }
            }
        }

        // Without affinity, only a reuse match counts. With affinity, every peer is tried in turn,
        // including peers skipped above and all peers when newConn is null.
        if (!affinity)
            return false;

        foreach (var file in pidFiles)
            if (SendMessage(file, args))
                return true;

        return false;
    }
}
