/*
 * Listens on a named pipe, one client at a time, reads each client's whole stream as
 * newline-separated UTF-8 arguments, and passes them to the parametric launcher as a non-startup
 * launch. StartAsync loops: it creates a single-instance inbound server, waits for a connection,
 * processes it, disposes it and creates a fresh instance for the next client. Stop cancels the
 * shared token source, which makes the pending wait throw and ends the loop through the outer
 * catch. Dispose releases the token source and whichever pipe instance is current.
 */
namespace Horizon.Client.InterProcess
{
    using System;
    using System.Buffers;
    using System.IO;
    using System.IO.Pipes;
    using System.IO.Pipelines;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Contracts;
    using Extensions;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Creates a named pipe server and receives messages from the pipe clients.
    /// </summary>
    public class NamedPipeServer : IIpcServer, IDisposable
    {
        private readonly IParametricLauncher parametricLauncher;
        private readonly ILogger logger;
        private NamedPipeServerStream? pipeServer;
        /// <summary>
        /// Shared by StartAsync and Stop and never recreated, so after Stop has cancelled it, a
        /// later StartAsync creates a pipe but skips the loop and returns at once.
        /// </summary>
        private CancellationTokenSource source = new();

        public NamedPipeServer(IParametricLauncher parametricLauncher, ILoggerFactory loggerFactory)
        {
            this.parametricLauncher = parametricLauncher;
            this.logger = loggerFactory.GetLogger<NamedPipeServer>();
        }

        /// <summary>
        /// Start listening client messages.
        /// </summary>
        public async Task StartAsync(string pipeName)
        {
            try
            {
                pipeServer = CreatePipeServer(pipeName);

                while (!source.IsCancellationRequested)
                {
                    await pipeServer.WaitForConnectionAsync(source.Token)
                                    .ConfigureAwait(false);

                    if (pipeServer.IsConnected)
                    {
                        try
                        {
                            await ProcessLinesAsync(pipeServer).ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            // A failing request must not end the listening loop.
                            this.logger.For().Info("Failed to process client request: {Message}", ex.Message);
                        }

                        // The instance is disposed before its replacement is created, because
                        // maxNumberOfServerInstances is 1 and a second instance with the same name
                        // cannot be created while the first is still open.
                        await pipeServer.DisposeAsync()
                                        .ConfigureAwait(false);
                    }

                    pipeServer = CreatePipeServer(pipeName);
                }
            }
            catch (Exception ex)
            {
                // If stop being listening, this exception will be thrown.
                this.logger.For().Info("Server stopped successfully: {Message}", ex.Message);
            }
        }

        /// <summary>
        /// Stop listening.
        /// </summary>
        public void Stop()
        {
            source.Cancel();
        }

        /// <summary>
        /// Inbound-only byte stream; Asynchronous lets WaitForConnectionAsync observe the
        /// cancellation token, and CurrentUserOnly limits clients to the same user.
        /// </summary>
        private NamedPipeServerStream CreatePipeServer(string pipeName)
        {
            return new NamedPipeServerStream(pipeName,
                                             PipeDirection.In,
                                             maxNumberOfServerInstances: 1,
                                             PipeTransmissionMode.Byte,
                                             System.IO.Pipes.PipeOptions.WriteThrough | System.IO.Pipes.PipeOptions.Asynchronous | System.IO.Pipes.PipeOptions.CurrentUserOnly);
        }

        private async Task ProcessLinesAsync(Stream stream)
        {
            // Lines are collected until the client closes its end, which sets IsCompleted and ends
            // the read loop.
            var reader = PipeReader.Create(stream);
            System.Collections.Generic.List<string> args = new();

            ReadResult result;
            do
            {
                result = await reader.ReadAsync()
                                     .ConfigureAwait(true);
                var buffer = result.Buffer;

                while (TryReadLine(ref buffer, out var line))
                {
                    args.Add(ProcessLine(line));
                }

                // Consumes up to the start of the unfinished line but marks everything as
                // examined, so the next ReadAsync waits for new bytes instead of returning the
                // same data; bytes after the last newline when the client closes are never added.
                reader.AdvanceTo(buffer.Start, buffer.End);
            }
            while (!result.IsCompleted);

            await reader.CompleteAsync()
                        .ConfigureAwait(true);

            logger.For().Info("Received request from other client instance.");
            // Runs even when no line arrived, with an empty argument array.
            await parametricLauncher.LaunchAsync(args.ToArray(), isStartup: false);
        }

        private bool TryReadLine(ref ReadOnlySequence<byte> buffer,
                                 out ReadOnlySequence<byte> line)
        {
            // Example: for the bytes "a\nbc", the line is "a" and the buffer becomes "bc"; with no
            // newline, the buffer is left whole for the next read.
            var position = buffer.PositionOf((byte)'\n');

            if (position == null)
            {
                line = default;
                return false;
            }

            line = buffer.Slice(0, position.Value);

            // GetPosition(1, ...) steps past the newline itself, so the delimiter belongs to
            // neither line.
            buffer = buffer.Slice(buffer.GetPosition(1, position.Value));

            return true;
        }

        private string ProcessLine(in ReadOnlySequence<byte> buffer)
        {
            // Trim also removes a carriage return left by a "\r\n" line ending.
            return Encoding.UTF8.GetString(buffer.ToArray()).Trim();
        }

        public void Dispose()
        {
            source.Dispose();
            this.pipeServer?.Dispose();
        }
    }
}
