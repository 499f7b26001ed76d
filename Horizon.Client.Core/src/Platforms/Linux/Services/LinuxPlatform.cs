using System.Diagnostics;
using Horizon.Client.Essentials;

namespace Horizon.Client.Platforms.Linux.Services;

/// <summary>
/// The process and folders of the client on Linux, answered from .NET alone.
/// </summary>
internal sealed class LinuxPlatform : IPlatform
{
    public int ProcessId => Environment.ProcessId;

    public string ProcessName => Process.GetCurrentProcess().ProcessName;

    public string ProductVersion => typeof(LinuxPlatform).Assembly.GetName().Version?.ToString() ?? string.Empty;

    public Version RuntimeVersion => Environment.Version;

    public DateTime ProcessStartTime => Process.GetCurrentProcess().StartTime;

    public Version OSVersion => Environment.OSVersion.Version;

    public string AppDataDir => LinuxFolders.ConfigDir;

    public string LocalAppDataDir => LinuxFolders.ConfigDir;

    public string AppPipesDir => LinuxFolders.ConfigDir;

    public string[] GetCommandLineArgs() => Environment.GetCommandLineArgs();

    public string GetEnvironmentVariable(string variable) => Environment.GetEnvironmentVariable(variable);

    public string GetFolderPath(Environment.SpecialFolder folder, params string[] subDirs) =>
        Path.Combine([Environment.GetFolderPath(folder), .. subDirs]);

    /// <summary>
    /// Puts the Linux answers in place of the Windows defaults of the essentials.
    /// </summary>
    public static void Use()
    {
        Platform.SetCurrent(new LinuxPlatform());
        DeviceDisplay.SetCurrent(new LinuxDeviceDisplay());
        // A Linux process already writes to the terminal that started it: nothing to attach.
        ConsoleHelper.SetCurrent(new LinuxConsoleHelper());
    }

    private sealed class LinuxConsoleHelper : IConsoleHelper;
}

/// <summary>
/// The client's per-user configuration folder: XDG_CONFIG_HOME or ~/.config, then horizon-client.
/// </summary>
public static class LinuxFolders
{
    public static string ConfigDir
    {
        get
        {
            var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            if (string.IsNullOrEmpty(config))
            {
                config = Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
            }

            return Path.Join(config, "horizon-client");
        }
    }
}

/// <summary>
/// Public door to <see cref="LinuxPlatform.Use"/> for the application assembly.
/// </summary>
public static class LinuxEssentials
{
    public static void Use() => LinuxPlatform.Use();
}
