namespace Horizon.Client.Contracts;

/// <summary>
/// Provide an interface for shortcuts install notification.
/// </summary>
public interface IShortcutsInstallEmitter
{
  /// <summary>
  /// Install shortcuts
  /// </summary>
  void InstallShortcuts()
  {

  }
}
