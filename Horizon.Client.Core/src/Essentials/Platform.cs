/*
 * Declares IPlatform and exposes its active instance through Platform.Current, backed by an
 * OverridableSingleton whose factory builds PlatformImplementation; SetCurrent installs an
 * override. The default members give an empty Version, the user profile as the home path, null
 * directories, no arguments and null lookups.
 */
using Horizon.Client.SDK;
using System;
using System.Runtime.Versioning;

namespace Horizon.Client.Essentials
{
    public interface IPlatform
    {
        public Version OSVersion => new Version();

        public string HomePath => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        public string LocalAppDataDir => null;
        public string AppDataDir => null;

        public string AppPipesDir => null;
        public string LogDir => null;

        /// <summary>
        /// These members have no defaults, so every implementation must supply the process id,
        /// name, product version, runtime version and start time.
        /// </summary>
        int ProcessId { get; }
        string ProcessName { get; }
        string ProductVersion { get; }

        Version RuntimeVersion { get; }

        DateTime ProcessStartTime { get; }

        string[] GetCommandLineArgs() => Array.Empty<string>();

        string GetEnvironmentVariable(string variable) => null;
        string GetFolderPath(Environment.SpecialFolder folder, params string[] subDirs) => null;
    }

    public static class Platform
    {
        public static IPlatform Current => holder.Current;

        internal static void SetCurrent(IPlatform implementation) =>
            holder.SetOverride(implementation);

        private static readonly OverridableSingleton<IPlatform> holder = new(() => new PlatformImplementation());
    }
}
