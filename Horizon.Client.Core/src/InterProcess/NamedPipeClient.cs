/*
 * Writes a list of messages to a named pipe on the local machine, one UTF-8 line per message, for
 * a listening server in another process of the same user to read.
 */
namespace Horizon.Client.InterProcess
{
    using System.IO.Pipes;
    using System.Text;
    using Contracts;
    using Extensions;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// PipeClient: send message to pipe.
    /// </summary>
    public class NamedPipeClient : IIpcClient
    {
        private ILogger logger;

        public NamedPipeClient(ILoggerFactory loggerFactory)
        {
            this.logger = loggerFactory.GetLogger<NamedPipeClient>();
        }

        /// <summary>
        /// Returns true only when the connection succeeds, even if the message list is empty; any
        /// exception other than a connect timeout propagates to the caller.
        /// </summary>
        public bool SendMessage(string pipeName, string[] messages)
        {
            // Server name "." means the local machine; the pipe is write-only, and CurrentUserOnly
            // limits it to a server created by the same user.
            using var client = new NamedPipeClientStream(
                serverName: ".",
                pipeName: pipeName,
                direction: PipeDirection.Out,
                options: PipeOptions.CurrentUserOnly,
                impersonationLevel: System.Security.Principal.TokenImpersonationLevel.Anonymous);

            // Waits at most 100 ms; if no instance is listening, Connect throws TimeoutException,
            // which leaves the client unconnected so that false is returned below.
            try
            {
                client.Connect(100); // milli-second
            }
            catch (System.TimeoutException)
            {
            }

            if (client.IsConnected)
            {
                foreach (var message in messages)
                {
                    // The trailing newline is the delimiter the server's TryReadLine splits on, so
                    // a message that itself contains a newline arrives as several arguments.
                    var bytes = Encoding.UTF8.GetBytes(message + "\n");
                    client.Write(bytes, 0, bytes.Length);
                    this.logger.For().Debug("Write {Bytes} bytes to pipe '{PipeName}' successfully.", bytes.Length, pipeName);
                }
                return true;
            }

            this.logger.For().Error("Failed to connect to pipe '{PipeName}'.", pipeName);
            return false;
        }
    }
}
