/*
 * Keeps recent servers in the macOS recent-documents list by writing each URL into a small file
 * and registering that file with the shared NSDocumentController. Reading walks the registered
 * URLs, loads each file and decodes its bytes as UTF-8. Assigning a list clears all recents and
 * then registers the items in order.
 */
using System.Collections.Generic;
using Foundation;
using AppKit;
using Horizon.Client.Platforms.Macos.Contracts;

namespace Horizon.Client.Platforms.Macos.RecentList
{
   public class RecentListItemsProvider : IRecentListItemsProvider
   {
      public IEnumerable<IRecentListItem> RecentList
      {
         get
         {
            var recentServers = new List<IRecentListItem>();
            foreach (var item in sharedDocumentController.RecentDocumentUrls)
            {
               // Contents returns null for a file that cannot be read, and such entries are
               // skipped instead of failing the whole list.
               var url = NSFileManager.DefaultManager.Contents(item.Path);
               if (url == null)
               {
                  continue;
               }
               var decodedURl = (NSString)NSString.FromData(url, NSStringEncoding.UTF8);
               recentServers.Add(new RecentListItem(item.Path, decodedURl));
            }

            return recentServers;
         }
         set
         {
            ClearRecentList();
            foreach (var item in value)
            {
               RegisterRecentItem(item);
            }
         }
      }

      public void RegisterRecentItem(IRecentListItem item)
      {
         NSFileManager manager = new NSFileManager();

         var fileAttributes = new NSFileAttributes
         {
            ExtensionHidden = true
         };

         // An existing file is deleted before it is recreated. If the delete reports an error, the
         // item is dropped without being registered.
         if (manager.FileExists(item.Path))
         {
            manager.Remove(item.Path, out var error);
            if (error != null)
            {
               return;
            }
         }

         // The file is created with its extension hidden. If creation fails, the item never
         // reaches the recent list.
         if (!manager.CreateFile(item.Path, NSData.FromString(item.Url, NSStringEncoding.UTF8), fileAttributes))
         {
            return;
         }

         var url = NSUrl.CreateFileUrl(item.Path);
         sharedDocumentController.NoteNewRecentDocumentURL(url);
      }

      public void ClearRecentList()
      {
         sharedDocumentController.ClearRecentDocuments(NSNull.Null);
      }

      private NSDocumentController sharedDocumentController = NSDocumentController.SharedDocumentController;
   }
}
