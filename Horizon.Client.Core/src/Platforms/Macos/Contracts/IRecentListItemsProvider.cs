/*
 * Contract exposing a settable sequence of recent items, plus operations that register one item
 * and clear the list.
 */
using System.Collections.Generic;

namespace Horizon.Client.Platforms.Macos.Contracts
{
    public interface IRecentListItemsProvider
    {
        IEnumerable<IRecentListItem> RecentList { get; set; }
        void RegisterRecentItem(IRecentListItem item);
        void ClearRecentList();
    }
}
