using System.Diagnostics;
using Horizon.Client.Contracts;

namespace Horizon.Client.Platforms.Windows.Services;

/// <summary>
/// Opens a program or script by its path through the Windows shell.
/// </summary>
public class LauncherService : ILauncherService
{
    public void Launch(string cmd) => Process.Start(new ProcessStartInfo(cmd) { UseShellExecute = true })?.Dispose();
}
