/*
 * Attaches the process to its parent's console through Win32 and points Console.Out and
 * Console.Error at auto-flushing writers over the standard streams, and DetachConsole reverses
 * this. State changes only when the Win32 attach succeeds. IsAttached also reports true when a
 * console window already exists.
 */
using System.Runtime.CompilerServices;
using Horizon.Client.Essentials;
using Windows.Win32;

namespace Horizon.Client.Essentials;

sealed class ConsoleHelperImplementation : IConsoleHelper, IDisposable
{
    private const uint ATTACH_PARENT_PROCESS = uint.MaxValue;
    private bool attached;

    private StreamWriter? output;
    private StreamWriter? errorOutput;

    public bool IsAttached => attached || PInvoke.GetConsoleWindow() != IntPtr.Zero;

    public void AttachConsole()
    {
        if (PInvoke.AttachConsole(ATTACH_PARENT_PROCESS))
        {
            attached = true;
            this.output = new StreamWriter(Console.OpenStandardOutput())
            {
                AutoFlush = true
            };
            this.errorOutput = new StreamWriter(Console.OpenStandardError())
            {
                AutoFlush = true
            };
            Console.SetOut(this.output);
            Console.SetError(this.errorOutput);

            Console.WriteLine();
        }

    }

    public void DetachConsole()
    {
        // Console writers are swapped to TextWriter.Null before the writers are disposed, so later
        // Console writes never reach a disposed writer.
        if (output != null)
            Console.SetOut(TextWriter.Null);
        if (errorOutput != null)
            Console.SetError(TextWriter.Null);
        output?.Dispose();
        errorOutput?.Dispose();
        output = null;
        errorOutput = null;

        // FreeConsole runs only when a console was attached here or a console window is present.
        if (!IsAttached)
            return;

        attached = false;
        PInvoke.FreeConsole();
    }

    public void Dispose()
    {
        output?.Dispose();
        errorOutput?.Dispose();
    }
}
