/*
 * Wraps one named entitlement folder of a server as a bindable item with an image and a "create
 * new folder" flag. GetEntitlements filters the server's entitlements by membership in a folder.
 * Add rebuilds the folder's full list of member ids, appends the new id and sends that list back
 * to the server.
 */
using Prism.Mvvm;
using System.Collections.Generic;
using System.Windows.Media;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.UI.ViewModels
{
   public class EntitlementFolderItem : BindableBase
   {
      private IServer server;

      private string folderName;

      private bool isCreateNewFolderItem;

      public string Name => folderName;

      public bool IsCreateNewFolderItem { get => isCreateNewFolderItem; set => SetProperty(ref isCreateNewFolderItem, value); }

      public Geometry Image { get; set; }

      public List<IEntitlement> GetEntitlements(string entitlementFolderName)
      {
         List<IEntitlement> entitlements = new List<IEntitlement>();

         // A null server or a server in Ws1 mode yields an empty list rather than a failure.
         if (server != null && !server.IsWs1Mode)
         {
            foreach (IEntitlement entitlement in server.GetEntitlements())
            {
               if (entitlement.IsItemInEntitlementFolder(entitlementFolderName))
               {
                  entitlements.Add(entitlement);
               }
            }
         }

         return entitlements;
      }

      public bool Add(string entitlementId)
      {
         // The server update takes the complete membership, so current members are collected
         // first. For example, a folder holding A and B with C added sends [A, B, C].
         List<IEntitlement> entitlementList = GetEntitlements(folderName);

         List<string> entitlements = new List<string>();
         foreach (IEntitlement entitlement in entitlementList)
         {
            entitlements.Add(entitlement.Id);
         }

         entitlements.Add(entitlementId);
         // The folder name is passed as both the old and the new name, so the folder keeps its
         // name. The server's result is returned unchanged.
         return server.UpdateEntitlementFolder(folderName, folderName, entitlements);
      }

      public EntitlementFolderItem(string folderName, IServer server)
      {
         this.folderName = folderName;
         this.server = server;
      }

      public override string ToString()
      {
         return folderName;
      }
   }
}
