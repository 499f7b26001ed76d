/*
 * Name and icon string of one entry in a remote context's RunningApplications list.
 */
namespace Horizon.Client.SDK;

public interface IHorizonRunningApplication
{
    string Name { get; }

    string Icon { get; }
}
