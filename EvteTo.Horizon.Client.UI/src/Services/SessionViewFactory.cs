/*
 * Builds settings view models for a session's storage and USB entries by resolving them from the
 * container, passing the session, drive or device as typed overrides so their other dependencies
 * still come from registrations.
 */
using Prism.Ioc;
using EvteTo.Horizon.Client.UI.Contracts;

namespace EvteTo.Horizon.Client.UI.Services
{
   public class SessionViewFactory : ISessionViewFactory
   {
      #region Private Fields

      private readonly IContainerProvider container;

      #endregion
      
      #region Constructor

      public SessionViewFactory(IContainerProvider container)
      {
         this.container = container;
      }

      #endregion

      #region Public Methods

      public ISessionView CreateSessionStorageView(Client.Contracts.ISession session)
      {
         // The override type is the interface, so it matches a constructor parameter declared as
         // ISession.
         return this.container.Resolve<ViewModels.Settings.SessionStorageViewModel>((typeof(Client.Contracts.ISession), session));
      }

      public ISessionView CreateSessionUsbView(Client.Contracts.ISession session)
      {
         return this.container.Resolve<ViewModels.Settings.SessionUsbViewModel>((typeof(Client.Contracts.ISession), session));
      }

      public IStorageDriveView CreateStorageDriveView(Client.Contracts.IStorageDrive drive, Client.Contracts.ISession session)
      {
         return this.container.Resolve<ViewModels.Settings.StorageDriveViewModel>(
            (typeof(Client.Contracts.IStorageDrive), drive),
            (typeof(Client.Contracts.ISession), session));
      }

      public IUsbDeviceView CreateUsbDeviceView(Client.Contracts.IUsbDevice usbDevice, Client.Contracts.ISession session)
      {
         // Unlike the other methods, the session itself is not passed, only its preference typed
         // as ISessionPreference, so session must be non-null here.
         return this.container.Resolve<ViewModels.Settings.UsbDeviceViewModel>(
            (typeof(Client.Contracts.IUsbDevice), usbDevice),
            (typeof(Client.Contracts.Preferences.ISessionPreference), session.Preference));
      }

      #endregion
   }
}
