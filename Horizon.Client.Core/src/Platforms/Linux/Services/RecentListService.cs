using Horizon.Client.Contracts;

namespace Horizon.Client.Platforms.Linux.Services;

/// <summary>
/// Linux has no desktop-wide recent list for the client to fill: the recent servers are kept by
/// the preferences (horizon-recent-brokers) as servers are saved, so setting up adds nothing.
/// </summary>
public class RecentListService : IRecentListService
{
    public void SetUp()
    {
    }
}
