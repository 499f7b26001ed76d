/*
 * View model for one entitlement, either a desktop or an application, as shown in the launcher
 * list and its context menu. Most visibility properties combine the entitlement's own capabilities
 * with group policies: a policy value of true hides an item, and null leaves it shown. Protocol
 * and layout choices are read from and written to the server's desktop preference for this
 * entitlement id. Multi-launch uses the farm preference keyed by OriginId. Logoff, reset, restart
 * and launch notifications are published as events carrying the entitlement id and server, for
 * other components to act on.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.UI.Contracts;
using EvteTo.Horizon.Client.UI.Properties;

namespace EvteTo.Horizon.Client.UI.ViewModels
{
   internal class EntitlementItem : BindableBase, IEntitlementView
   {
      private readonly IServerService serverService;
      private readonly IEventAggregator eventAggregator;
      private readonly IServerSettingsViewService serverSettingsViewService;
      private readonly IEntitlementItemService entitlementItemService;
      private readonly ILogger logger;
      private readonly IGroupPolicies groupPolicies;
      private readonly IFileService fileService;

      public IEntitlement Entitlement { get; set; }

      private bool isSelected;

      private IServer server;

      /// <summary>
      /// The desktop preference is looked up by entitlement id and is null for applications.
      /// </summary>
      private ISessionPreference DesktopPreference => !Entitlement.IsApplication ? server.ServerPreference.GetDesktop(Entitlement?.Id) : null;

      /// <summary>
      /// The farm preference is null when the entitlement has no OriginId. IsMultiLaunchModeOn then
      /// falls back to the entitlement's own flag.
      /// </summary>
      private ISessionPreference FarmPreference => !String.IsNullOrEmpty(Entitlement.OriginId) ? server.ServerPreference.GetFarm(Entitlement.OriginId) : null;

      private DelegateCommand launchCommand;
      /// <summary>
      /// The command is disabled whenever HasCompatibleProtocol is false.
      /// </summary>
      public DelegateCommand LaunchCommand => launchCommand ?? (launchCommand = new DelegateCommand(LaunchProtocolSession, () => HasCompatibleProtocol));

      private void LaunchProtocolSession()
      {
         // The same guard runs inside the action as well as in CanExecute. With no protocol it
         // logs and returns before any server call.
         if (!HasCompatibleProtocol)
         {
            logger.LogWarning("User attempted to launch entitlement {EntitlementId} but no compatible display protocol is available. The server may only support PCoIP which is no longer supported by this client.", Entitlement?.Id);
            return;
         }

         // Applications skip the existing-session check, so each launch sends a new request.
         if (!Entitlement.IsApplication)
         {
            // Seamless launch of a desktop with the same entitlement id. 
            // For example, to launch RemoteAppAndDesktop case, which has the same id as the desktop pool
            ISession currentDesktopForApp = server.LookupSession(Entitlement.Id);
            if (currentDesktopForApp != null)
            {
               // The desktop is connected.  Just bring it to the front.
               currentDesktopForApp.SwitchTo();
               return;
            }
         }

         // Order of a launch: the server service is told first, then the launch request goes to
         // the server, and finally EntitlementRequestEvent is published with the server.
         serverService.EntitlementLaunching(server, Entitlement);

         server.RequestEntitlementAction(new EntitlementLaunchRequest(serverService) { Entitlement = Entitlement.Id });

         eventAggregator.GetEvent<EntitlementRequestEvent>().Publish(server);
      }

      private DelegateCommand logoffCommand;
      public DelegateCommand LogoffCommand => logoffCommand ?? (logoffCommand = new DelegateCommand(Logoff));

      private DelegateCommand settingsCommand;
      public DelegateCommand SettingsCommand => settingsCommand ?? (settingsCommand = new DelegateCommand(ShowSettings));

      void ShowSettings()
      {
         // The settings page type is chosen by kind, and the entitlement id selects the entry on
         // that page.
         serverSettingsViewService.NavigateToPage(server, IsApplication ? SettingType.EntitlementAppSettings : SettingType.EntitlementDesktopSettings, Id);
      }

      void Logoff()
      {
         // Logoff is not performed here. It is published as an event carrying the entitlement id
         // and server, and Reset and Restart follow the same pattern.
         eventAggregator.GetEvent<LogoffDesktopRequestEvent>().Publish(
            new LogoffDesktopRequestEventArgs()
            {
               EntitlementId = Entitlement.Id,
               Server = server
            });
      }

      public void UpdateSelectedProperty()
      {
         // The IsSelected setter raises no notification, so a selection changed from outside
         // reaches the view through this method.
         RaisePropertyChanged(nameof(IsSelected));
      }

      private DelegateCommand selectCommand;
      public DelegateCommand SelectCommand => selectCommand ?? (selectCommand = new DelegateCommand(Select));

      void Select()
      {
         // Select toggles the selection and raises the notification itself, because the setter
         // does not.
         IsSelected = !isSelected;

         RaisePropertyChanged(nameof(IsSelected));
      }

      public bool ShowEntilementFolderMenuItem
      {
         get
         {
            bool isEntitlementFoldersEnabled = server?.IsEntitlementFoldersEnabled ?? false;
            // The folder feature counts as allowed unless the policy is explicitly set to true.
            bool isEntitlementFolderFeatureAllowed = groupPolicies.DisableEntitlementFolderFeature.HasValue ? !(bool)groupPolicies.DisableEntitlementFolderFeature : true;

            // The folder menu appears only when there is at least one folder to add to, the server
            // has folders enabled and policy allows it. Reading the candidate list rebuilds it
            // from the server on each call.
            return EntitlementFolderListToBeAdded.Count != 0 && isEntitlementFoldersEnabled && isEntitlementFolderFeatureAllowed;
         }
      }

      private DelegateCommand resetCommand;
      public DelegateCommand ResetCommand => resetCommand ?? (resetCommand = new DelegateCommand(Reset));

      public bool IsSelected
      {
         get
         {
            return isSelected;
         }
         set
         {
            isSelected = value;
         }
      }
      void Reset()
      {
         eventAggregator.GetEvent<ResetDesktopRequestEvent>().Publish(
            new ResetDesktopRequestEventArgs()
            {
               EntitlementId = Entitlement.Id,
               Server = server
            });
      }

      private DelegateCommand restartCommand;
      public DelegateCommand RestartCommand => restartCommand ?? (restartCommand = new DelegateCommand(Restart));
      void Restart()
      {
         eventAggregator.GetEvent<RestartDesktopRequestEvent>().Publish(
            new RestartDesktopRequestEventArgs()
            {
               EntitlementId = Entitlement.Id,
               Server = server
            });
      }

      public bool IsDesktop => Entitlement?.IsDesktop ?? false;

      public bool IsCollaboration => Entitlement?.IsCollaboration ?? false;

      public bool IsApplication => Entitlement?.IsApplication ?? false;

      private DelegateCommand<object> setProtocolCommand;
      public DelegateCommand<object> SetProtocolCommand => setProtocolCommand ?? (setProtocolCommand = new DelegateCommand<object>(SetProtocol));

      void SetProtocol(object e)
      {
         if (Entitlement == null)
         {
            return;
         }

         // The command parameter is cast to RemoteProtocol and stored in the desktop preference.
         // Protocol reads it back when more than one protocol is supported.
         DesktopPreference.Protocol = (RemoteProtocol)e;
      }

      public string Name => Entitlement?.Name;

      public string DisplayName => Entitlement?.Name?.ReplaceLineBreakingChars();

      public string Id => Entitlement?.Id ?? null;

      string appPreferredIcon;

      public string Image
      {
         get
         {
            // Checks run in order: application, then Windows 365 source, then collaboration, then
            // plain desktop. An application uses its preferred icon path only if that file exists;
            // otherwise it gets the generic application asset.
            if (Entitlement?.IsApplication == true)
            {
               appPreferredIcon = Entitlement.GetAppPreferredIcon();
               if(fileService.FileExists(appPreferredIcon))
               {
                  return appPreferredIcon;
               }

               return "/Assets/application.png";
            }

            if (Entitlement?.Source == EntitlementSource.ViewApi_Windows365)
            {
               return "/Assets/windows365.png";
            }
            
            if (IsCollaboration)
            {
               return "/Assets/collab_desktop.png";
            }

            return "/Assets/desktop.png";
         }
      }

      public bool IsSupportedEntitlementFolder => Entitlement.SupportEntitlementFolders();

      public IRemoteProtocolView ProtocolBlast => entitlementItemService.BlastProtocol;

      public IRemoteProtocolView ProtocolRDP => entitlementItemService.RDPProtocol;

      public bool BlastVisibility => Entitlement.SupportedProtocols.Contains(RemoteProtocol.Blast);

      public bool RDPVisibility => Entitlement.SupportedProtocols.Contains(RemoteProtocol.RDP);

      public bool CanLogoffVisibility => !IsApplication;

      /// <summary>
      /// A policy of true hides the item. Otherwise the entitlement's CanReset decides, and the
      /// result is false when there is no entitlement. CanRestartVisibility works the same way.
      /// </summary>
      public bool CanResetVisibility =>
         groupPolicies.HideResetDesktopInDesktopContextMenu != true ? (Entitlement?.CanReset ?? false) : false;

      public bool CanRestartVisibility =>
         groupPolicies.HideRestartDesktopInDesktopContextMenu != true ? (Entitlement?.CanRestart ?? false) : false;

      /// <summary>
      /// The app or desktop policy is picked by entitlement kind, and a null policy means the item
      /// is shown.
      /// </summary>
      public bool SettingVisibility =>
         Entitlement.IsApplication ?
            !(groupPolicies.HideSettingsInAppContextMenu ?? false) :
            !(groupPolicies.HideSettingsInDesktopContextMenu ?? false);

      public bool CreateShortcutToDesktopVisibility =>
         Entitlement.IsApplication ?
            !(groupPolicies.HideCreateShortcutToDesktopInAppContextMenu ?? false) :
            !(groupPolicies.HideCreateShortcutToDesktopInDesktopContextMenu ?? false);

      public bool AddToStartMenuVisibility =>
         Entitlement.IsApplication ?
            !(groupPolicies.HideAddToStartMenuInAppContextMenu ?? false) :
            !(groupPolicies.HideAddToStartMenuInDesktopContextMenu ?? false);

      public bool DisplayVisibility => !(groupPolicies.HideDisplayInDesktopContextMenu ?? false);

      /// <summary>
      /// The separator shows when at least one of the two items below it is shown.
      /// </summary>
      public bool SeparatorBeforeCreateShortcutVisibility => CreateShortcutToDesktopVisibility || AddToStartMenuVisibility;

      /// <summary>
      /// Applications always count as launchable, while desktops need at least one supported
      /// protocol.
      /// </summary>
      public bool HasCompatibleProtocol => Entitlement.IsApplication || Entitlement.SupportedProtocols.Count > 0;

      public string NoCompatibleProtocolTooltip => HasCompatibleProtocol ? null : Resources.NoCompatibleProtocol_Tooltip;

      public bool DesktopProtocolSelectable => Entitlement.SupportedProtocols.Count > 1;

      public RemoteProtocol Protocol
      {
         get
         {
            // No supported protocols yields Unknown, and exactly one is returned directly.
            if (Entitlement.SupportedProtocols.Count == 0)
            {
               return RemoteProtocol.Unknown;
            }
            else if (Entitlement.SupportedProtocols.Count == 1)
            {
               return Entitlement.SupportedProtocols.ElementAt(0);
            }
            else
            {
               // With several protocols, the saved preference wins, and the entitlement's default
               // is used otherwise. For example, with Blast and RDP supported, no preference and
               // default RDP, the result is RDP. A value outside the set makes FirstOrDefault
               // return the enum's default value.
               return Entitlement.SupportedProtocols.FirstOrDefault(p => p == (DesktopPreference.Protocol ?? Entitlement.DefaultProtocol));
            }
         }
      }

      public bool IsBlastChecked => Protocol == RemoteProtocol.Blast;

      public bool IsRDPChecked => Protocol == RemoteProtocol.RDP;

      private DelegateCommand createShortcutCommand;
      public DelegateCommand CreateShortcutCommand => createShortcutCommand ?? (createShortcutCommand = new DelegateCommand(() => { Entitlement.CreateDesktopShortcut(); }));

      private DelegateCommand addToStartMenuCommand;
      public DelegateCommand AddToStartMenuCommand => addToStartMenuCommand ?? (addToStartMenuCommand = new DelegateCommand(() => { Entitlement.CreateStartMenuShortcut(); }));

      public bool IsMultiLaunchModeOn
      {
         get
         {
            // The farm preference's value is used when present. With no farm preference, or no
            // value from it, the entitlement's own multi-launch flag applies.
            return FarmPreference?.GetMultiSessionEnabled(Entitlement.Id) ?? Entitlement.IsMultiLaunchMode;
         }

         set
         {
            // The value is stored only when a farm preference exists. The notification is raised
            // either way, so bindings reread the getter.
            FarmPreference?.SetMultiSessionEnabled(Entitlement.Id, value);
            RaisePropertyChanged();
         }
      }

      public bool IsMultiLaunchEnforcedOn => Entitlement.IsMultiLaunchEnforcedOn;

      public EntitlementItem(
         IEntitlement launchItem,
         IServer server,
         IServerService serverService,
         IEventAggregator eventAggregator,
         IStringLocalizer localizer,
         IGroupPolicies groupPolicies,
         ILogger logger,
         IServerSettingsViewService serverSettingsViewService,
         IEntitlementItemService entitlementItemService,
         IFileService fileService)
      {
         Entitlement = launchItem;
         this.server = server;
         this.serverService = serverService;
         this.eventAggregator = eventAggregator;
         this.groupPolicies = groupPolicies;
         this.logger = logger;
         this.serverSettingsViewService = serverSettingsViewService;
         this.entitlementItemService = entitlementItemService;
         this.fileService = fileService;
      }

      /// <summary>
      /// Short-circuits for applications, so DesktopPreference is not touched when it is null.
      /// </summary>
      public bool IsWindowCustomChecked => !IsApplication && DesktopPreference.DesktopLayout == DesktopLayout.WindowCustom;

      public bool IsFavorite
      {
         get
         {
            return Entitlement?.IsFavorite ?? false;
         }
         set
         {
            Entitlement.IsFavorite = value;
            RaisePropertyChanged();
         }
      }

      public bool IsFavoriteEnabled
      {
         get
         {
            return Entitlement.IsApplication ? !(groupPolicies.HideMarkAsFavoriteInAppContextMenu ?? false) : !(groupPolicies.HideMarkAsFavoriteInDesktopContextMenu ?? false);
         }
      }

      public IList<IDesktopLayoutView> CustomDesktopLayouts => entitlementItemService.CustomDesktopLayouts;

      public string CustomDesktopLayoutHeader
      {
         get
         {
            IDesktopLayoutView preferredDesktopLayout = entitlementItemService.GetPreferredDesktopLayout(DesktopPreference);
            // The header names the layout only when the preferred layout is WindowCustom, and is
            // empty otherwise.
            return preferredDesktopLayout.DesktopLayout != DesktopLayout.WindowCustom ? string.Empty : preferredDesktopLayout.ToString();
         }
      }

      private DelegateCommand<IDesktopLayoutView> setCustomDesktopLayoutCommand;
      public DelegateCommand<IDesktopLayoutView> SetCustomDesktopLayoutCommand => setCustomDesktopLayoutCommand ?? (setCustomDesktopLayoutCommand = new DelegateCommand<IDesktopLayoutView>(SetCustomDesktopLayout));

      /// <summary>
      /// A parameter that is not an IDesktopLayoutView arrives as null through the "as" cast. After
      /// storing, all three layout-dependent properties are re-raised.
      /// </summary>
      private void SetCustomDesktopLayout(object d)
      {
         entitlementItemService.SetPreferredDesktopLayout(Entitlement, DesktopPreference, d as IDesktopLayoutView);
         RaisePropertyChanged(nameof(SelectedDesktopLayout));
         RaisePropertyChanged(nameof(IsWindowCustomChecked));
         RaisePropertyChanged(nameof(CustomDesktopLayoutHeader));
      }

      public ObservableCollection<EntitlementFolderItem> EntitlementFolderListToBeAdded
      {
         get
         {
            ObservableCollection<EntitlementFolderItem> entitlementFolderListToBeAdded = new ObservableCollection<EntitlementFolderItem>();
            // Folders whose names start with "/" are excluded, and then folders already holding
            // this entitlement are removed. For example, server folders [A, B, /x] with the
            // entitlement in A leave [B].
            IList<string> entitlementFolders = server.GetEntitlementFolders().Where(i => !i.StartsWith("/")).ToList<string>();
            
            foreach (string folder in Entitlement.GetEntitlementFolders())
            {
               entitlementFolders.Remove(folder);
            }

            foreach (string folder in entitlementFolders)
            {
               // Null folder names are skipped. Each remaining folder becomes an item bound to the
               // same server.
               if (folder != null)
                  entitlementFolderListToBeAdded.Add(new EntitlementFolderItem(folder, server));
            }

            return entitlementFolderListToBeAdded;
         }
      }

      private DelegateCommand<EntitlementFolderItem> addToFolderCommand;
      public DelegateCommand<EntitlementFolderItem> AddToFolderCommand => addToFolderCommand ?? (addToFolderCommand = new DelegateCommand<EntitlementFolderItem>(AddToFolder));

      private void AddToFolder(EntitlementFolderItem entitlementFolderItem)
      {
         // Both the candidate list and the menu visibility are recomputed from the server, so both
         // are re-raised after the add.
         entitlementFolderItem.Add(Entitlement.Id);
         RaisePropertyChanged(nameof(EntitlementFolderListToBeAdded));
         RaisePropertyChanged(nameof(ShowEntilementFolderMenuItem));
      }

      public void UpdateIcon()
      {
         // Only application images depend on a file on disk, so desktops need no refresh.
         if (IsApplication)
         {
            RaisePropertyChanged(nameof(Image));
         }
      }

      private DelegateCommand<object> setDesktopLayoutCommand;
      /// <summary>
      /// The parameter is cast to DesktopLayout and routed through the SelectedDesktopLayout
      /// setter.
      /// </summary>
      public DelegateCommand<object> SetDesktopLayoutCommand => setDesktopLayoutCommand ?? (setDesktopLayoutCommand = new DelegateCommand<object>((layout) => { SelectedDesktopLayout = (DesktopLayout)layout; }));

      public DesktopLayout? SelectedDesktopLayout
      {
         get
         {
            DesktopLayout? selectedDesktopLayout = DesktopPreference.DesktopLayout;

            // A group policy layout overrides the saved preference, and DesktopLayoutEnabled is
            // false in that case.
            if (groupPolicies.DesktopLayout.HasValue)
            {
               selectedDesktopLayout = groupPolicies.DesktopLayout;
               logger.LogDebug($"Set to use desktop layout {groupPolicies.DesktopLayout} from group policy.");
            }

            // Collaboration sessions asking for fullscreen on all monitors are shown as fullscreen
            // on one monitor.
            if (this.IsCollaboration && selectedDesktopLayout == DesktopLayout.FullscreenAllMonitors)
            {
               return DesktopLayout.FullscreenOneMonitor;
            }

            return selectedDesktopLayout;
         }

         set
         {
            if (value != null)
            {
               // Null is ignored. Otherwise the enum value is matched to its entry in
               // FullDesktopLayouts, and a value with no entry passes null to the service.
               entitlementItemService.SetPreferredDesktopLayout(Entitlement, DesktopPreference, entitlementItemService.FullDesktopLayouts.FirstOrDefault(d => d.DesktopLayout == value));
               RaisePropertyChanged(nameof(SelectedDesktopLayout));
               RaisePropertyChanged(nameof(IsWindowCustomChecked));
            }
         }
      }

      public bool DesktopLayoutEnabled => groupPolicies.DesktopLayout == null;

      public override string ToString()
      {
         return Name;
      }
   }
}
