using System.Diagnostics;
using Horizon.Client.Contracts;

namespace Horizon.Client.Platforms.Linux.Services;

/// <summary>
/// Runs a command line through the shell.
/// </summary>
public class LauncherService : ILauncherService
{
    public void Launch(string cmd) => Process.Start(new ProcessStartInfo("/bin/sh", ["-c", cmd]) { UseShellExecute = false })?.Dispose();
}
