/*
 * Installs protection hooks from the optional hznprotect.dll, either process-wide or for worker
 * threads. Both methods first check that the DLL sits in the application folder, then call its
 * export and report success only when it returns true and the last Win32 error is zero; every
 * failure is logged and returns false.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Platforms.Windows.Services;

public class SecurityConfig : ISecurityConfig
{
    private const string HZNPROTECT = "hznprotect.dll";
    private readonly ILogger logger;

    public SecurityConfig(ILogger logger)
    {
        this.logger = logger;
    }

    [DllImport(HZNPROTECT, CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool HznProtect_InstallHooks();
    [DllImport(HZNPROTECT, CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool HznProtect_InstallThreadHooks();

    public bool InstallProtectionHooks()
    {
        // check for installed feature first
        if (!FileSystem.Current.FileExists(Path.Join(AppContext.BaseDirectory, HZNPROTECT)))
        {
            logger.For().Info("Protection feature is not installed.");
            return false;
        }

        try
        {
            var rc = HznProtect_InstallHooks();
            // Read straight after the call, which SetLastError = true makes valid; a later interop
            // call could replace it.
            var dw = Marshal.GetLastWin32Error();
            if (rc && dw == 0) {
                return true;
            }
            logger.For().Error("Failed to install hooks: {error}", dw);
        }
        catch (Exception e)
        {
            // Catches load and entry-point failures from the native call.
            logger.For().Exception(e, "Failed to install hooks: ");
        }
        return false;
    }

    public bool InstallWorkerThreadHooks()
    {
        // check for installed feature first
        if (!FileSystem.Current.FileExists(Path.Join(AppContext.BaseDirectory, HZNPROTECT)))
        {
            logger.For().Info("Protection feature is not installed.");
            return false;
        }

        try
        {
            var rc = HznProtect_InstallThreadHooks();
            var dw = Marshal.GetLastWin32Error();
            if (rc && dw == 0) {
                logger.For().Info("Worker thread protection hooks installed successfully.");
                return true;
            }
            logger.For().Error("Failed to install worker thread hooks: {error}", dw);
        }
        catch (Exception e)
        {
            logger.For().Exception(e, "Failed to install worker thread hooks: ");
        }
        return false;
    }
}
