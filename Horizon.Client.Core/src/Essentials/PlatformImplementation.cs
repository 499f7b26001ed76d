/*
 * Windows implementation of IPlatform, reading process and OS facts from Environment, Process and
 * Win32 calls. Process id and name are cached for the process in static Lazy fields, OS version
 * and host name are cached per instance, and the remaining values are read on each access. The
 * application-data directories are built by GetFolderPath from a special folder plus two fixed
 * subfolders.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.System.SystemInformation;

namespace Horizon.Client.Essentials
{
    internal sealed class PlatformImplementation : IPlatform
    {
        private string hostName;
        private Version version;
        private Version osVersion;
        private bool? isWindowsNT;
        private bool? isWindows10OrGreater;

        /// <summary>
        /// Lazy caches the value once for the process lifetime and shares it across instances,
        /// whereas ProductVersion and ProcessStartTime query the current process on every call.
        /// </summary>
        private static readonly Lazy<int> processId = new(() => Environment.ProcessId);
        private static readonly Lazy<string> processName = new(() => Process.GetCurrentProcess().ProcessName);

        public int ProcessId => processId.Value;

        public string ProcessName => processName.Value;

        public string ProductVersion => Process.GetCurrentProcess().MainModule?.FileVersionInfo.ProductVersion ?? string.Empty;

        public Version RuntimeVersion => Environment.Version;

        public string[] GetCommandLineArgs() => Environment.GetCommandLineArgs();

        /// <summary>
        /// Any exception from the lookup becomes null, the same result as an unset variable.
        /// </summary>
        public string GetEnvironmentVariable(string variable)
        {
            try
            {
                return Environment.GetEnvironmentVariable(variable);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public string GetFolderPath(Environment.SpecialFolder specialFolder, params string[] subDirs)
        {
            var micro = new List<string>();
            micro.Add(Environment.GetFolderPath(specialFolder));
            micro.AddRange(subDirs);
            return Path.Combine(micro.ToArray());
        }

        public DateTime ProcessStartTime => Process.GetCurrentProcess().StartTime;

        public Version OSVersion => osVersion ??= Environment.OSVersion.Version;

        public string HostName => hostName ??= GetHostName();

        public string LocalAppDataDir => GetFolderPath(Environment.SpecialFolder.LocalApplicationData, "Renvivan", "Renvivan Horizon View Client");

        public string AppDataDir => GetFolderPath(Environment.SpecialFolder.ApplicationData, "Renvivan", "Renvivan Horizon View Client");

        /// <summary>
        /// Pipes share the local application-data directory.
        /// </summary>
        public string AppPipesDir => LocalAppDataDir;

        private string LogDir => null;

        /// <summary>
        /// Requests the DNS fully qualified name into a 1024-character buffer and keeps the text
        /// before the first dot, so host.corp.example gives host, with its case unchanged. If the
        /// call fails, it falls back to the machine name lower-cased with the current culture.
        /// </summary>
        private unsafe string GetHostName()
        {
            const int hostNameMaximumLength = 1024;
            uint nVsize = hostNameMaximumLength;
            fixed(char* nameP = new char[hostNameMaximumLength])
            {
                var hostName = new PWSTR(nameP);
                if (PInvoke.GetComputerNameEx(COMPUTER_NAME_FORMAT.ComputerNameDnsFullyQualified, hostName, ref nVsize))
                    return hostName.ToString().Split('.')[0];
                return Environment.MachineName.ToLower(); // MACHINE NAMES ARE CASEINSENSITIVE
            }
        }
    }
}
