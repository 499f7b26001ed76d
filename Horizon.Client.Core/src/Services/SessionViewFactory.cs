/*
 * Creates per-session view models by resolving them from the Prism container. The session and
 * related objects are passed as parameter overrides keyed by their interface types.
 */
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.ViewModels.Settings;
using Prism.Ioc;

namespace Horizon.Client.Services;

public class SessionViewFactory : ISessionViewFactory
{
    private readonly IContainerProvider container;

    public SessionViewFactory(IContainerProvider container)
    {
        this.container = container;
    }

    public ISessionView? CreateSessionView(ISession session, int sessionNumber)
    {
        // Each tuple pairs a constructor parameter type with the value to inject for it, and the
        // container supplies every other parameter itself.
        return container.Resolve<SessionViewModel>((typeof(ISession), session), (typeof(int), sessionNumber));
    }

    public IStorageDriveView? CreateStorageDriveView(IHorizonStorageDrive drive, ISession session)
    {
        return container.Resolve<StorageDriveViewModel>((typeof(IHorizonStorageDrive), drive), (typeof(ISession), session));
    }

    public ISessionUsbShadebarSettingViewModel? CreateSessionUsbShadebarView(ISession session, IGroupPolicies groupPolicies, ISessionViewFactory sessionViewFactory)
    {
        return container.Resolve<SessionUsbShadebarSettingViewModel>((typeof(ISession), session), (typeof(IGroupPolicies), groupPolicies), (typeof(ISessionViewFactory), sessionViewFactory));
    }

    public IUsbDeviceView? CreateUsbDeviceView(IHorizonUsbDevice horizonUsbDevice, ISession session)
    {
        // Passes the session's preference under ISessionPreference, not the session itself. The
        // setting view below receives both.
        return container.Resolve<UsbDeviceViewModel>((typeof(IHorizonUsbDevice), horizonUsbDevice), (typeof(ISessionPreference), session.Preference));
    }

    public IUsbDeviceSettingView? CreateUsbDeviceSettingView(IHorizonUsbDevice horizonUsbDevice, ISession session)
    {
        return container.Resolve<UsbDeviceSettingViewModel>((typeof(IHorizonUsbDevice), horizonUsbDevice), (typeof(ISessionPreference), session.Preference),(typeof(ISession), session));
    }
}
