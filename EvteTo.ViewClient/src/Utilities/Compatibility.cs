/*
 * Environment checks used to decide whether the client can run or install: registry values of an
 * installed agent, a version threshold, the OS version and the native CPU architecture. The
 * architecture comes from IsWow64Process2, or from GetNativeSystemInfo when that call throws. It
 * is computed on the first read of OSArchitecture and cached in a static field; IsSupportedOS,
 * IsSupportedArch, IsArmArch and IsHznProtectSupported all read that cache. The junction search
 * takes a fixed set of folders, adds all their subfolders, then checks each path and each of its
 * ancestors for a reparse point.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace EvteTo.ViewClient.Utilities;

internal class Compatibility
{
    private const string VDM_REG_KEY = @"SOFTWARE\EvteTo, Inc.\EvteTo VDM";
    private const float MIN_VERSION_FOR_SECURE_BOOT_URL_REDIRECTION = 4.7f;

    private const byte VER_NT_WORKSTATION = 1;
    private const byte VER_NT_DOMAIN_CONTROLLER = 2;
    private const byte VER_NT_SERVER = 3;

    private const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;
    private const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;
    private const ushort PROCESSOR_ARCHITECTURE_ARM = 5;
    private const ushort PROCESSOR_ARCHITECTURE_ARM64 = 12;

    private const ushort IMAGE_FILE_MACHINE_UNKNOWN = 0x0;
    private const ushort IMAGE_FILE_MACHINE_I386 = 0x014c;
    private const ushort IMAGE_FILE_MACHINE_AMD64 = 0x8664;
    private const ushort IMAGE_FILE_MACHINE_ARM = 0x01c0;
    private const ushort IMAGE_FILE_MACHINE_ARM64 = 0xaa64;

    /// <summary>
    /// Null until OSArchitecture is first read; afterwards it holds the result, including UNKNOWN,
    /// and is never recomputed.
    /// </summary>
    private static Architecture? osArchitecture = null;

    /// <summary>
    /// Values equal the IMAGE_FILE_MACHINE constants, so the machine type from IsWow64Process2 can
    /// be cast straight to this enum once it is known to be defined.
    /// </summary>
    public enum Architecture : ushort
    {
        UNKNOWN = IMAGE_FILE_MACHINE_UNKNOWN,
        X86 = IMAGE_FILE_MACHINE_I386,
        X64 = IMAGE_FILE_MACHINE_AMD64,
        Arm = IMAGE_FILE_MACHINE_ARM,
        Arm64 = IMAGE_FILE_MACHINE_ARM64
    }

    /// <summary>
    /// Layout must match the native structure. dwOSVersionInfoSize has to be set to the marshaled
    /// size before RtlGetVersion is called.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct OSVERSIONINFOEX
    {
        internal int dwOSVersionInfoSize;
        internal int dwMajorVersion;
        internal int dwMinorVersion;
        internal int dwBuildNumber;
        internal int dwPlatformId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        internal string szCSDVersion;
        internal ushort wServicePackMajor;
        internal ushort wServicePackMinor;
        internal ushort wSuiteMask;
        internal byte wProductType;
        internal byte wReserved;
    }

    [DllImport("ntdll.dll", CharSet = CharSet.Auto, SetLastError = true)]
    internal static extern int RtlGetVersion(ref OSVERSIONINFOEX versionInfo);

    /// <summary>
    /// Native layout for GetNativeSystemInfo; only processorArchitecture is read here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEM_INFO
    {
        public ushort processorArchitecture;
        ushort reserved;
        public uint pageSize;
        public IntPtr minimumApplicationAddress;
        public IntPtr maximumApplicationAddress;
        public IntPtr activeProcessorMask;
        public uint numberOfProcessors;
        public uint processorType;
        public uint allocationGranularity;
        public ushort processorLevel;
        public ushort processorRevision;
    }

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
    private static extern bool IsWow64Process2(IntPtr hProcess, out ushort processMachine, out ushort nativeMachine);

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
    private static extern IntPtr GetCurrentProcess();

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
    internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

    /// <summary>
    /// True only when an AgentInstallPath value exists and the ProductVersion value, trimmed,
    /// starts with "7.1.".
    /// </summary>
    public static bool Is_View_Agent_71_Installed()
    {
        string activeDirIfAgentExist;
        // On a 64-bit OS the 64-bit registry view is requested explicitly, so a 32-bit process
        // still reads the native key.
        if (Environment.Is64BitOperatingSystem)
        {
            activeDirIfAgentExist = Registry.ReadRegistryValue(RegistryHive.LocalMachine, RegistryView.Registry64, VDM_REG_KEY, "AgentInstallPath");
        }
        else
        {
            activeDirIfAgentExist = Registry.ReadRegistryValue(RegistryHive.LocalMachine, RegistryView.Registry32, VDM_REG_KEY, "AgentInstallPath");
        }

        if (activeDirIfAgentExist != null)
        {
            string productVersion;
            if (Environment.Is64BitOperatingSystem)
            {
                productVersion = Registry.ReadRegistryValue(RegistryHive.LocalMachine, RegistryView.Registry64, VDM_REG_KEY, "ProductVersion");
            }
            else
            {
                productVersion = Registry.ReadRegistryValue(RegistryHive.LocalMachine, RegistryView.Registry32, VDM_REG_KEY, "ProductVersion");
            }

            // The trailing dot in the prefix matters: "7.1.3" matches, but "7.10.0" does not.
            if (productVersion.Trim().StartsWith("7.1."))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Null or empty versions, and versions whose first three characters do not parse as a number,
    /// count as compatible.
    /// </summary>
    public static bool IncompatibleWithOldClient(string version)
    {
        if (string.IsNullOrEmpty(version))
        {
            return false;
        }

        // . also represents the start of a Product Revision. If there is a Product Revision, we only look at Product Version
        version = version.Length > 3 ? version.Substring(0, 3) : version;
        float parsedVersion;

        // Examples: "4.6.1" is cut to "4.6", which is below 4.7, so true; "4.7.2" gives 4.7, which
        // is not below the threshold, so false; "10.0" is cut to "10.", parses as 10, so false.
        if (float.TryParse(version, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedVersion) && parsedVersion < MIN_VERSION_FOR_SECURE_BOOT_URL_REDIRECTION)
        {
            return true;
        }
        return false;
    }

    // OS at least has been Windows 10
    public static bool IsSupportedOS()
    {
        // RtlGetVersion reads dwOSVersionInfoSize to know the structure size, so it is filled in
        // before the call.
        OSVERSIONINFOEX osVersionInfo = new()
        {
            dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX))
        };

        // A nonzero status means the call failed, and the OS is then treated as unsupported.
        if (RtlGetVersion(ref osVersionInfo) != 0)
        {
            return false;
        }
        // Needs a major version of 10 or higher and excludes ARM machines running a Windows 10
        // workstation build. Example: Arm64 with product type 1 and build 19045 returns false; the
        // same build on X64 returns true.
        return osVersionInfo.dwMajorVersion >= 10 && osVersionInfo.dwMinorVersion >= 0 && !(IsArmArch && IsWin10(osVersionInfo.wProductType, osVersionInfo.dwBuildNumber));
    }

    public static bool IsWin10(byte productType, int buildNumber)
    {
        // Workstation product type with a build in [10240, 22000); server or domain-controller
        // product types never match.
        return (productType == VER_NT_WORKSTATION) && buildNumber >= 10240 && buildNumber < 22000;
    }

    /// <summary>
    /// If IsWow64Process2 returns false, or reports a machine type outside the enum, the result
    /// stays UNKNOWN and no fallback runs.
    /// </summary>
    private static Architecture GetOSArchitecture()
    {
        Architecture result = Architecture.UNKNOWN;
        try
        {
            var hProcess = GetCurrentProcess();

            if (IsWow64Process2(hProcess, out var processMachine, out var nativeMachine))
            {
                // Guards the cast: only machine types defined in Architecture are accepted. For
                // example, 0x8664 becomes X64.
                if (Array.Exists((Architecture[])Enum.GetValues(typeof(Architecture)), item => (ushort)item == nativeMachine))
                {
                    // .net 4 doesn't support IsOSPlatform() like .net core. So we add corresponding cases below to make it work on .net 4
                    result = (Architecture)nativeMachine;
                    ViewClientBA.LogMessage(string.Format("The native machine type 0x{0:x} indicates {1} arch.", nativeMachine, result), ViewClientBA.GetMethodName());
                }
                else
                {
                    ViewClientBA.LogMessage(string.Format("The native machine type 0x{0:x} not in arch list.", nativeMachine), ViewClientBA.GetMethodName());
                }
            }
        }
        catch (Exception)
        {
            var systemInfo = new SYSTEM_INFO();
            GetNativeSystemInfo(ref systemInfo);
            var arch = systemInfo.processorArchitecture;
            ViewClientBA.LogMessage(string.Format("The processor arch is 0x{0:x}", arch), ViewClientBA.GetMethodName());
            // Maps the PROCESSOR_ARCHITECTURE codes onto the enum; any other code leaves UNKNOWN.
            switch (arch)
            {
                case PROCESSOR_ARCHITECTURE_INTEL:
                    result = Architecture.X86;
                    break;
                case PROCESSOR_ARCHITECTURE_AMD64:
                    result = Architecture.X64;
                    break;
                case PROCESSOR_ARCHITECTURE_ARM:
                    result = Architecture.Arm;
                    break;
                case PROCESSOR_ARCHITECTURE_ARM64:
                    result = Architecture.Arm64;
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// The first read runs the detection and logging; later reads return the cached value.
    /// </summary>
    public static Architecture OSArchitecture
    {
        get
        {
            if (!osArchitecture.HasValue)
            {
                osArchitecture = GetOSArchitecture();
            }
            return osArchitecture.Value;
        }
    }

    /// <summary>
    /// X64, Arm and Arm64 pass; X86 and UNKNOWN do not.
    /// </summary>
    public static bool IsSupportedArch
    {
        get
        {
            // Hznclient doesn't support x86 arch. Don't support unknown arch
            return OSArchitecture != Architecture.X86 && OSArchitecture != Architecture.UNKNOWN;
        }
    }

    public static bool IsArmArch
    {
        get
        {
            return OSArchitecture == Architecture.Arm64 || OSArchitecture == Architecture.Arm;
        }
    }

    /// <summary>
    /// Requires an X64 or Arm64 native architecture and an Environment.OSVersion major version of
    /// at least 10; 32-bit ARM is rejected.
    /// </summary>
    public static bool IsHznProtectSupported()
    {
        if (OSArchitecture != Architecture.X64 && OSArchitecture != Architecture.Arm64)
        {
            return false;
        }

        if (Environment.OSVersion.Version.Major < 10)
        {
            return false;
        }
        return true;
    }

    // The function returns a list of involved junction links
    public static List<string> FindInvolvedJunctionLinkDirectory()
    {
        // Any failure while building or scanning the list is logged and yields null, which callers
        // can tell apart from an empty list meaning no junction was found.
        try
        {
            var involvedPathList = new List<string>()
            {
                Path.Combine(Path.GetTempPath(), "renvivan-" + Environment.UserName),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Renvivan"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Renvivan"),
                ViewClientBA.Model.InstallDirectory // InstallDirectory also contains ConnectionServers/Default/Cache/{GUID}/FileCacheBinaries
            };

            // Subfolders are listed recursively for every base folder that exists, then appended
            // after the base paths, so every level gets checked.
            var subDirectors = GetSubDirectoriesOfInvolvedDirectoryList(involvedPathList);
            if (subDirectors.Any())
            {
                involvedPathList.AddRange(subDirectors);
            }

            return GetJunctionLinkPath(involvedPathList);
        }
        catch (Exception e)
        {
            ViewClientBA.LogMessage(@"Fail to determine whether junction directory is involved: " + e.Message, ViewClientBA.GetMethodName());
            return null;
        }
    }

    /// <summary>
    /// Folders that do not exist add nothing, because GetSubDirectories returns null for them.
    /// </summary>
    private static List<string> GetSubDirectoriesOfInvolvedDirectoryList(List<string> involvedDirectoryList)
    {
        var subDirectores = new List<string>();
        foreach (var directory in involvedDirectoryList)
        {
            var returnValue = GetSubDirectories(directory);
            if(returnValue != null)
            {
                subDirectores.AddRange(returnValue);
            }
        }
        return subDirectores;
    }

    // We find involved junction links in bottom-up order
    private static List<string> GetJunctionLinkPath(List<string> involvedPathList)
    {
        var junctionLinkPathList = new List<string>();
        foreach (var involvedPath in involvedPathList)
        {
            if (IsJunctionDirectory(involvedPath))
            {
                junctionLinkPathList.Add(involvedPath);
            }

            var parentDirectory = Directory.GetParent(involvedPath);
            while (parentDirectory != null)
            {
                var parentDirectoryFullPath = parentDirectory.FullName;
                if (IsJunctionDirectory(parentDirectoryFullPath) && !junctionLinkPathList.Contains(parentDirectoryFullPath))
                {
                    junctionLinkPathList.Add(parentDirectoryFullPath);
                }
                // GetParent returns null above the root, which ends the walk.
                parentDirectory = Directory.GetParent(parentDirectoryFullPath);
            }
        }
        return junctionLinkPathList;
    }

    private static string[] GetSubDirectories(string directory)
    {
        if (!Directory.Exists(directory))
        {
            return null;
        }

        return Directory.GetDirectories(directory, "*", SearchOption.AllDirectories);
    }

    private static bool IsJunctionDirectory(string directory)
    {
        // Any directory carrying the ReparsePoint attribute counts, so directory symbolic links
        // match as well as junctions.
        return Directory.Exists(directory) && File.GetAttributes(directory).HasFlag(FileAttributes.ReparsePoint);
    }
}
