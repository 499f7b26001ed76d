/*
 * Declares the contracts for host-side services: certificate items and viewing, client startup and
 * shutdown, clipboard text, desktop layout, resolution, DPI scaling and protocol views,
 * entitlement actions, folders and items, help, hot keys, folder icons and an info bar.
 * IEntitlementItemService links these together: it lists the layout, resolution, scaling and
 * protocol views, reads and sets a preferred layout per ISessionPreference, and builds entitlement
 * view models for an IServer.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Contracts
{
   public interface ICertificateItem
   {
      bool IsPinRequired { get; }

      string Name { get; }

      string IssuedByText { get; }

      string ValidTime { get; }

      List<IPropertyGroup> Details { get; }

      IHorizonCertificateObject HzCertificate { get; }
   }

   public interface ICertificateService
   {
      /// <summary>
      /// Takes the whole certificate collection, the server as a string, and an IWindow to act as
      /// parent.
      /// </summary>
      void ViewCertificates(X509Certificate2Collection certificates, string server, IWindow windowParent);
   }

   /// <summary>
   /// Interface of Client service
   /// </summary>
   public interface IClientService
   {
      bool Startup();

      void Shutdown();

      /// <summary>
      /// The IME flag is a read-only property, declared after the two lifecycle methods.
      /// </summary>
      bool IsLocalIMEEnabledInEndPoint { get; }
   }

   /// <summary>
   /// Interface of clipboard service.
   /// </summary>
   public interface IClipboardService
   {
      /// <summary>
      /// Sets the text to clipboard.
      /// </summary>
      /// <param name="content">The content to be set.</param>
      void SetText(string content);
   }

   public interface IDesktopLayoutView
   {
      HorizonDesktopLayout DesktopLayout { get; }

      int CustomWidth { get; set; }

      int CustomHeight { get; set; }
   }

   public interface IDpiScalingView
   {
      /// <summary>
      /// Scaling here is an int, while IMonitor.Scaling is a double.
      /// </summary>
      int Scaling { get; }
   }

   public interface IEntitlementAction
   {
      string Entitlement { get; }

      /// <summary>
      /// The action runs against the IServer passed in and reports its outcome as a bool;
      /// Entitlement is a string.
      /// </summary>
      bool Execute(IServer server);
   }

   /// <summary>
   /// Interface of Folder Item service
   /// </summary>
   public interface IEntitlementFolderItemService
   {
      /// <summary>
      /// colorType is passed as a raw uint.
      /// </summary>
      ViewModels.EntitlementFolderViewModel CreateEntitlementFolderView(string parentFolder, string subFolder, uint colorType, bool isFavorite, IServer server);
   }

   public interface IEntitlementItem
   {
      bool IsFavorite { get; set; }
   }

   public interface IEntitlementItemService
   {
      IList<IDesktopLayoutView> FullDesktopLayouts { get; }

      IList<IDesktopLayoutView> CustomDesktopLayouts { get; }

      IList<IResolutionView> Resolutions { get; }

      IList<IDpiScalingView> Scalings { get; }

      IList<IRemoteProtocolView> Protocols { get; }

      IRemoteProtocolView BlastProtocol { get; }

      IRemoteProtocolView RDPProtocol { get; }

      void NotifyDesktopLayoutChanged(IHorizonEntitlement entitlement, ISessionPreference preference);

      void NotifyApplicationDisplayChanged();

      /// <summary>
      /// Reading the preferred layout needs only the preference, while SetPreferredDesktopLayout
      /// also takes the entitlement.
      /// </summary>
      IDesktopLayoutView GetPreferredDesktopLayout(ISessionPreference preference);

      void SetPreferredDesktopLayout(IHorizonEntitlement entitlement, ISessionPreference preference, IDesktopLayoutView layout);

      /// <summary>
      /// Turns a sequence of HorizonProtocol values into IRemoteProtocolView items, the same type
      /// held by Protocols, BlastProtocol and RDPProtocol.
      /// </summary>
      IEnumerable<IRemoteProtocolView> CreateRemoteProtocolViews(IEnumerable<HorizonProtocol> protocols);

      ViewModels.EntitlementViewModel CreateEntitlementView(IHorizonEntitlement entitlement, IServer server);

      ViewModels.EntitlementForFolderViewModel CreateEntitlementForFolderView(IHorizonEntitlement entitlement, IServer server);
   }

   /// <summary>
   /// Interface of help service.
   /// </summary>
   public interface IHelpService
   {
      /// <summary>
      /// Opens the help document.
      /// </summary>
      void OpenHelp();
   }

   public interface IHotKeyService
   {
      void RegisterDesktopHotKeys(ISession session);

      void RegisterGrabDesktopHotKey(IWindow window);

      void UnregisterGrabDesktopHotKey(IWindow window);

      /// <summary>
      /// Has an event-handler shape with a sender; key and modifier arrive as raw uint codes.
      /// </summary>
      void HotKeyPressed(object sender, uint key, uint modifier);

      void RegisterKeyComboFilters(ISession session);
   }

   public interface IImageService
   {
      int GetFolderIconId(string path);
   }

   public interface IInfoBarService
   {
      /// <summary>
      /// hwnd is a native-sized integer (nint), so it matches the platform's pointer width.
      /// </summary>
      void Show(nint hwnd, string content);
   }

   public interface IRemoteProtocolView
   {
      HorizonProtocol Protocol { get; }
   }

   public interface IResolutionView
   {
      int Width { get; }

      int Height { get; }
   }
}
