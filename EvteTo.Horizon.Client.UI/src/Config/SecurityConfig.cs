/*
 * Tries the optional native hznprotect.dll from the entry assembly's folder and calls its
 * hook-installation export, returning whether that succeeded and logging each failure path instead
 * of throwing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.UI.Config
{
   internal class SecurityConfig
   {
      private const string HZNPROTECT = "hznprotect.dll";

      private readonly ILogger logger;
      private readonly IFileService fileService;

      public SecurityConfig(ILogger logger, IFileService fileService)
      {
         this.logger = logger;
         this.fileService = fileService;
      }

      public bool InstallProtectionHooks()
      {
         // P/Invoke loads the library only on the first call, so checking for the file here turns
         // a missing install into an Info log and false rather than an exception.
         var executionPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

         // Check protection file
         if (!fileService.FileExists(Path.Join(executionPath, HZNPROTECT)))
         {
            logger.For(nameof(InstallProtectionHooks)).
                    Info("Protection feature is not installed.");

            return false;
         }

         try
         {
            bool installed = HznProtect_InstallHooks();
            // Read straight after the call, since SetLastError makes the runtime capture the
            // native error code. Success needs both a true return and a zero code.
            int code = Marshal.GetLastWin32Error();
            if (installed && code == 0)
            {
               return true;
            }

            logger.For(nameof(InstallProtectionHooks)).Error(
               $"Failed to install hooks: {code}");
         }
         catch (Exception ex)
         {
            logger.For(nameof(InstallProtectionHooks)).Exception(ex,
               $"Failed to install hooks: ");
         }

         return false;
      }

      // Call native code
      [DllImport(HZNPROTECT, CharSet = CharSet.Auto, SetLastError = true)]
      private static extern bool HznProtect_InstallHooks();
   }
}
