/*
 * Describes one plugin: name, Id, two version strings, an up-to-date flag and an
 * install-without-client flag.
 */
namespace Horizon.Client.SDK;

public interface IHorizonPluginInfo
{
    string Name { get; }

    string InstalledVersion { get; }

    string Version { get; }

    string Id { get; }

    bool UpToDate { get; }

    bool IsInstallWithoutClient { get; }
}
