/*
 * Builds per-session view objects: the session view with its number, storage drive and USB device
 * views, and the USB shade-bar view model, which also takes group policies and an
 * ISessionViewFactory.
 */
namespace Horizon.Client.Contracts
{
    public interface ISessionViewFactory
    {
        IStorageDriveView CreateStorageDriveView(SDK.IHorizonStorageDrive drive, ISession session);
        ISessionUsbShadebarSettingViewModel CreateSessionUsbShadebarView(ISession session, IGroupPolicies groupPolicies, ISessionViewFactory sessionViewFactory);
        IUsbDeviceView CreateUsbDeviceView(SDK.IHorizonUsbDevice device, ISession session);
        ISessionView CreateSessionView(ISession session, int sessionNumber);
        IUsbDeviceSettingView CreateUsbDeviceSettingView(SDK.IHorizonUsbDevice device, ISession session);
    }
}
