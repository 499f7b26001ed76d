/*
 * Exposes process, host and operating system facts. GetFolderPath takes a special folder plus any
 * number of subdirectory names, including none.
 */
namespace EvteTo.Horizon.Client.Contracts;

using System;

/// <summary>
/// Provides OS-specific runtime environment (not runtime code).
/// </summary>
public interface ISystemEnvironment
{
  int ProcessId { get; }
  Version Version { get; }
  Version OSVersion { get; }
  string HostName { get; }
  string HomePath { get; }
  bool IsWindowsNT { get; }
  bool IsWindows10OrGreater { get; }
  string OSCaption { get; }
  string GetEnvironmentVariable(string variable);
  string GetFolderPath(Environment.SpecialFolder folder, params string[] subDirs);
}
