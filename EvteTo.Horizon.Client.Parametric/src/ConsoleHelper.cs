using System;
using System.IO;
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Infra;
using Windows.Win32;
using static Windows.Win32.PInvoke;
using STD_HANDLE = Windows.Win32.System.Console.STD_HANDLE;

namespace EvteTo.Horizon.Client.Parametric
{
    /// <summary>
    /// Provide stdConsole supports for the CLI of the Win32 app.
    /// </summary>
    public class ConsoleHelper : System.IDisposable
    {
        private readonly ILogger logger;

        private bool attached = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsoleHelper"/> class.
        /// </summary>
        /// <param name="logger">A logger.</param>
        public ConsoleHelper(ILogger logger)
        {
            this.logger = logger;
            AttachConsole();
        }

        private void AttachConsole()
        {
            var stdHandle = GetStdHandle(STD_HANDLE.STD_OUTPUT_HANDLE);

            // uint.MaxValue stands for ATTACH_PARENT_PROCESS, so output goes to the console that
            // started the client.
            if (PInvoke.AttachConsole(uint.MaxValue))
            {
                logger.For().Info("Attached to parent console.");
                attached = true;
                // The handle is taken before attaching and put back as stdout, so a redirected
                // output handle from the parent keeps its place.
                if (stdHandle != System.IntPtr.Zero && SetStdHandle(STD_HANDLE.STD_OUTPUT_HANDLE, stdHandle))
                {
                    logger.For().Info("The stdout has been redirected.");
                    System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
                }
                else
                {
                    // The parent shell's prompt is already on the line, so a blank line comes
                    // before the client's own output.
                    System.Console.WriteLine();   // If failed to that, let's insert a new line first.
                }
            }
        }

        private void DetachConsole()
        {
            // IsAttached is also true for any process that owns a console window, so FreeConsole
            // may run even when this instance never attached.
            if (IsAttached)
            {
                logger.For().Info("Detached from parent console.");
                FreeConsole();
                attached = false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the application is running within console attached mode.
        /// </summary>
        public bool IsAttached => attached || GetConsoleWindow() != System.IntPtr.Zero;

        /// <summary>
        /// Detach from the parent console.
        /// </summary>
        public void Dispose()
        {
            DetachConsole();
        }
    }
}
