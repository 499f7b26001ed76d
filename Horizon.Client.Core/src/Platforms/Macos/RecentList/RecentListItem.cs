/*
 * An immutable pair: a recent-list file path and the URL text stored in that file, both set once
 * in the constructor.
 */
using Horizon.Client.Platforms.Macos.Contracts;

namespace Horizon.Client.Platforms.Macos.RecentList
{
   public class RecentListItem : IRecentListItem
   {
      public string Path { get; }

      public string Url { get; }

      public RecentListItem(string filePath, string url)
      {
         Path = filePath;
         Url = url;
      }
   }
}
