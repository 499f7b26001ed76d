/*
 * Shows the entitlements that belong to one named folder on a server and lets the user launch,
 * remove or edit them. OnNavigatedTo reads the folder name, region manager and server from the
 * navigation parameters, loads preferences, rebuilds DisplayEntitlementItems from the server and
 * picks a selection. Removing an item asks for confirmation, sends the remaining ids back to the
 * server and rebuilds the list. EntitlementFolderUpdateEvent ties this page to the folder editor:
 * this page publishes PreEditFolder and RemoveFolder, and it rebuilds its list on AddFolder.
 * Browse and icon-ready events update the selection and the icons.
 */
using System.Collections.ObjectModel;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.UI.Contracts;
using EvteTo.Horizon.Client.UI.Properties;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using EvteTo.Horizon.Client.Controls.Extensions;
using ModernWpf.Controls;
using System.Linq;
using System.Windows;
using System;
using System.Threading.Tasks;

namespace EvteTo.Horizon.Client.UI.ViewModels
{
   internal class FolderEntitlementsViewModel : BindableBase, INavigationAware
   {
      private readonly IContentDialogService contentDialogService;
      private readonly IEventAggregator eventAggregator;
      private readonly IEntitlementItemService entitlementItemService;
      private readonly IGroupPolicies groupPolicies;
      private readonly IPreference preference;
      private readonly IApplicationService applicationService;
      /// <summary>
      /// Set only in OnNavigatedTo, together with server; until then, commands that use either
      /// field have nothing to work with.
      /// </summary>
      private IRegionManager regionManager;
      private IServer server;
      private IEntitlementView selectedItem;
      private DelegateCommand refreshEntitlementsCommand;
      private DelegateCommand editFolderCommand;
      private DelegateCommand<IEntitlementView> removeCommand;
      private DelegateCommand<IEntitlementView> toggleLaunchItemFavoriteCommand;
      private DelegateCommand defaultCommand;
      private ObservableCollection<IEntitlementView> displayEntitlementItems;
      /// <summary>
      /// Bound to the view so that it can focus the selected item; ForceSelectedItemGetFocus
      /// toggles it to trigger that again.
      /// </summary>
      private bool selectedItemAutoFocused;
      /// <summary>
      /// Created on first access; the view attaches its ListView here so the browse handler can
      /// scroll to an item.
      /// </summary>
      private AttachableBehavior<ListView> entitlementsListView;
      /// <summary>
      /// Token for the icons-ready subscription made in OnNavigatedTo and disposed in
      /// OnNavigatedFrom.
      /// </summary>
      private SubscriptionToken iconsReadyToken;
      private string name;

      public string RegionName
      {
         get
         {
            // nameof yields the member's identifier "ServerHomeViewRegion", not the value stored
            // in that member.
            return nameof(RegionNames.ServerHomeViewRegion);
         }
      }

      public IAttachableBehavior EntitlementsListView
      {
         get { return entitlementsListView ?? (entitlementsListView = new AttachableBehavior<ListView>()); }
      }

      public string Name
      {
         get { return name; }
         set
         {
            SetProperty(ref name, value);
         }
      }

      public bool SelectedItemAutoFocused
      {
         get { return selectedItemAutoFocused; }
         set { SetProperty(ref selectedItemAutoFocused, value); }
      }

      public bool IsFavoriteModeDisabled
      {
         // True when the server session is anonymous or the policy hides favorites; an unset
         // policy counts as false.
         get { return server?.IsAnonymousAuthenticated == true || groupPolicies.HideFavoriteInToolbar.GetValueOrDefault(); }
      }

      public ObservableCollection<IEntitlementView> DisplayEntitlementItems
      {
         get { return displayEntitlementItems; }
         private set { SetProperty(ref displayEntitlementItems, value); }
      }

      public IEntitlementView SelectedItem
      {
         get { return selectedItem; }
         set { SetProperty(ref selectedItem, value); }
      }

      public DelegateCommand DefaultCommand
      {
         get { return defaultCommand ?? (defaultCommand = new DelegateCommand(() =>
         {
            // Launches the selected item only when its own command allows it; with no selection
            // nothing happens.
            if (SelectedItem?.LaunchCommand.CanExecute() == true)
            {
               SelectedItem.LaunchCommand.Execute();
            }
         })); }
      }

      public DelegateCommand RefreshEntitlementsCommand
      {
         get { return refreshEntitlementsCommand ?? (refreshEntitlementsCommand = new DelegateCommand(() =>
         {
            // Does nothing before navigation has supplied a server.
            server?.RequestRefreshLaunchItemList(false);
         })); }
      }

      public DelegateCommand EditEntitlements
      {
         get { return editFolderCommand ?? (editFolderCommand = new DelegateCommand(async () =>
         {
            // Opens the folder editor in the same region and passes the server, the current item
            // collection, the folder name and newCreated false; PreEditFolder is published after
            // the navigation request.
            regionManager.RequestNavigate(RegionName,
            nameof(ViewNames.CreateOrEditEntitlementFolderView),
            CreateNavigationParametersForEditFolder(displayEntitlementItems, Name, false));
            eventAggregator.GetEvent<EntitlementFolderUpdateEvent>()?.Publish(new EntitlementFolderUpdateEventArgs()
            {
               ActionType = EntitlementFolderActions.PreEditFolder
            });
         })); }
      }

      public DelegateCommand<IEntitlementView> RemoveCommand
      {
         get { return removeCommand ?? (removeCommand = new DelegateCommand<IEntitlementView>(async (item) =>
         {
            // ConfigureAwait(true) resumes on the UI thread, which the bound ObservableCollection
            // edits below need.
            var result = await ShowContentDialogAsync(Resources.DeleteEntitlement_Text, Resources.DeleteEntitlementDesc_Text, Resources.YES_Text, Resources.Cancel_Text, ModernWpf.Controls.ContentDialogButton.Primary).ConfigureAwait(true);
            if (result == ModernWpf.Controls.ContentDialogResult.Primary)
            {
               {
                  // The item is removed first so the id list built next leaves it out.
                  DisplayEntitlementItems.Remove(item);
                  var newEntitlements = DisplayEntitlementItems.Select(a => { return a.Entitlement.Id; }).ToList<string>();

                  // The folder name is passed as both the old and the new name, so only the member
                  // list changes. When the call returns false, no rebuild and no event follow.
                  if(server.UpdateEntitlementFolder(Name, Name, newEntitlements))
                  {
                     UpdateDisplayEntitlementItems();
                     // An empty folder after the removal is announced with RemoveFolder so that
                     // listeners can drop it.
                     if (newEntitlements?.Any() != true)
                     {
                        eventAggregator.GetEvent<EntitlementFolderUpdateEvent>()?.Publish(new EntitlementFolderUpdateEventArgs()
                        {
                           ActionType = EntitlementFolderActions.RemoveFolder
                        });
                     }
                  }
               }
            }
         })); }
      }
      
      public Task<ModernWpf.Controls.ContentDialogResult> ShowContentDialogAsync(string title, string content, string primaryButton = null, string secondaryButton = null, ModernWpf.Controls.ContentDialogButton defaultButton = ModernWpf.Controls.ContentDialogButton.Primary)
      {
         ModernWpf.Controls.ContentDialog contentDialog = contentDialogService.CreateReadableContentDialog(title, content);

         contentDialog.PrimaryButtonText = primaryButton;
         contentDialog.SecondaryButtonText = secondaryButton;
         contentDialog.DefaultButton = defaultButton;

         // Shows the dialog over the application's main window, with this view model passed as the
         // dialog's context.
         return contentDialogService.ShowAsync(contentDialog, Application.Current.MainWindow, this, false, false);
      }

      /// <summary>
      /// Keeps an existing selection, then tries the last used desktop id, then falls back to the
      /// first item. For items A and B: last used "B" selects B, and an unknown id selects A. An
      /// empty list leaves the selection null.
      /// </summary>
      public void UpdateSelectedItem(string lastUsedDesktop = null)
      {
         if (SelectedItem == null && !string.IsNullOrEmpty(lastUsedDesktop))
         {
            SelectedItem = DisplayEntitlementItems.FirstOrDefault(item => item.Entitlement.Id == lastUsedDesktop);
         }
         if (SelectedItem == null)
         {
            SelectedItem = DisplayEntitlementItems.FirstOrDefault();
         }
      }

      public FolderEntitlementsViewModel(IApplicationService applicationService,
                                   IEventAggregator eventAggregator,
                                   IPreference preference,
                                   IGroupPolicies groupPolicies,
                                   IContentDialogService contentDialogService,
                                   IEntitlementItemService entitlementItemService)
      {
         this.applicationService = applicationService;
         this.eventAggregator = eventAggregator;
         this.preference = preference;
         this.groupPolicies = groupPolicies;
         this.contentDialogService = contentDialogService;
         this.entitlementItemService = entitlementItemService;

         // Runs on the UI thread and reacts only to AddFolder; every other action type is ignored.
         eventAggregator.GetEvent<EntitlementFolderUpdateEvent>()?.Subscribe(args =>
         {
            if (args.ActionType == EntitlementFolderActions.AddFolder)
            {
               OnAddFolderEvent(args.EntitlementFolderName);
            }
         }, ThreadOption.UIThread);

         // The browse handler is registered only when the main window may be shown; it brings the
         // client forward and selects the entitlement if this folder lists it.
         if (applicationService.CanShowMainWindow)
         {
            eventAggregator.GetEvent<EntitlementBrowseEvent>().Subscribe((args) =>
            {
               applicationService.OnClientShow();

               // A null args, or an entitlement the server does not know, ends here with the
               // selection unchanged.
               var entitlement = args?.Server.LookupEntitlement(args.Entitlement);
               if (entitlement == null)
               {
                  return;
               }

               var item = DisplayEntitlementItems.FirstOrDefault(item => item.Entitlement.Id == entitlement.Id);
               if (item != null)
               {
                  SelectedItem = item;
                  // The focus is set again before scrolling so the newly selected row becomes the
                  // focused one.
                  ForceSelectedItemGetFocus();
                  EntitlementsListView.GetAssociatedObject<ListView>().ScrollIntoView(SelectedItem);
               }
            }, ThreadOption.UIThread);
         }
      }

      private void OnAddFolderEvent(string folderName)
      {
         // The rebuilt list replaces the old collection; the extra notifications make the bindings
         // reread both values.
         UpdateDisplayEntitlementItems();

         RaisePropertyChanged(nameof(DisplayEntitlementItems));
         RaisePropertyChanged(nameof(Name));
      }

      public bool IsNavigationTarget(NavigationContext navigationContext)
      {
         return true;
      }

      public void OnNavigatedFrom(NavigationContext navigationContext)
      {
         iconsReadyToken.Dispose();
      }

      public void OnNavigatedTo(NavigationContext navigationContext)
      {
         // These keys must match those used by whoever navigates here, such as
         // CreateNavigationParametersForEditFolder.
         Name = navigationContext.Parameters.GetValue<string>("name");
         regionManager = navigationContext.Parameters.GetValue<IRegionManager>("regionManager");
         server = navigationContext.Parameters.GetValue<IServer>("server");

         // Preferences are loaded before the list and the selection are built.
         preference.Load();
         // Without a server the list is not rebuilt, so on a first visit DisplayEntitlementItems
         // stays null.
         if (server != null)
         {
            UpdateDisplayEntitlementItems();
            UpdateSelectedItem(server.LastUsedDesktop);
            ForceSelectedItemGetFocus();
         }

         // Only icon updates for this page's server, matched by Uri, refresh the icons of the
         // shown items.
         iconsReadyToken = eventAggregator.GetEvent<EntitlementIconsReadyEvent>()?.Subscribe(s =>
         {
            if (server != null && s.Uri == server.Uri)
            {
               foreach (var item in DisplayEntitlementItems)
               {
                  item.UpdateIcon();
               }
            }
         }, ThreadOption.UIThread);
      }

      /// <summary>
      /// Wraps every non-application-session entitlement in a view and keeps those in the folder.
      /// Example: desktop D1 in "Work", session S, desktop D2 in "Home"; with Name "Work" the
      /// result is [D1]. Because it assigns a new collection, the view rebinds to it.
      /// </summary>
      private void UpdateDisplayEntitlementItems()
      {
         var items = new ObservableCollection<IEntitlementView>();
         foreach (var entitlement in server.GetEntitlements())
         {
            if (entitlement.IsApplicationSession) continue;

            items.Add(entitlementItemService.CreateEntitlementView(entitlement, server));
         }

         DisplayEntitlementItems = new ObservableCollection<IEntitlementView>(
            items.Where(item =>
            {
               return item.Entitlement.IsItemInEntitlementFolder(Name);
            }));
      }

      private void ForceSelectedItemGetFocus()
      {
         // SetProperty raises a change only when the value differs, so resetting the flag first
         // makes the view re-apply focus even when it was already true.
         SelectedItemAutoFocused = false;
         SelectedItemAutoFocused = true;
      }

      /// <summary>
      /// The editor reads these four keys; the collection passed is the one this page displays.
      /// </summary>
      protected NavigationParameters CreateNavigationParametersForEditFolder(ObservableCollection<IEntitlementView> entitlements, string name, bool newCreated)
      {
         var parameters = new NavigationParameters();
         parameters.Add("server", server);
         parameters.Add("entitlements", entitlements);
         parameters.Add("name", name);
         parameters.Add("newCreated", newCreated);
         return parameters;
      }

   }
}
