namespace Horizon.Client.Platforms.Windows.Services;

/// <summary>
/// Tells whether another client build is already running.
/// </summary>
public interface IConflictDetectionService
{
    bool IsLegacyHorizonClientRunning();
}
