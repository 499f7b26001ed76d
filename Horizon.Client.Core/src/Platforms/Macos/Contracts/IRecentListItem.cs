/*
 * Contract for a recent-list entry that exposes read-only Path and Url strings.
 */
namespace Horizon.Client.Platforms.Macos.Contracts
{
    public interface IRecentListItem
    {
        string Path { get; }
        string Url { get; }
    }
}
