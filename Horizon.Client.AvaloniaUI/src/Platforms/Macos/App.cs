/*
 * Registers the macOS implementations of the client's services in the Prism container, on top of
 * the shared registrations from the base App. Most services are singletons, so every consumer
 * shares one instance. Remote-control, remote-window, session-connection, shortcut-install and
 * key-mapping view-model types are registered without a lifetime, so each resolve gets a new
 * instance. The logger service is resolved partway through registration so that its factory and
 * root logger can be registered as fixed instances for code that asks for the standard
 * Microsoft.Extensions.Logging types.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Models.Contracts;
using Horizon.Client.Platforms.Macos.Contracts;
using Horizon.Client.Platforms.Macos.RecentList;
using Horizon.Client.Platforms.Macos.Services;
using Horizon.Client.Platforms.Macos.Preferences;
using Horizon.Client.Remote.Services;
using Horizon.Client.Models.Emitters;
using Horizon.Client.SDK;
using Horizon.Client.Services;
using Horizon.Client.UI;
using Horizon.Client.ViewModels.Settings;
using Prism.Ioc;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Platforms.Macos;

public class App : Client.App
{
    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // The base registrations run first, so a registration below for the same service type is
        // added after the shared one.
        base.RegisterTypes(containerRegistry);
        containerRegistry.RegisterSingleton<ILoggerService, LoggerService>();
        containerRegistry.RegisterSingleton<IGroupPolicies, GroupPolicies>();
        // User defaults has no singleton lifetime, so each consumer resolves its own IUserDefaults
        // instance.
        containerRegistry.Register<IUserDefaults, UserDefaults>();

        // The logger service is resolved before registration finishes, so the ILoggerService
        // registration above must come before this line. The resolved instance is the singleton
        // that later consumers of ILoggerService also receive.
        var loggerService = Container.Resolve<ILoggerService>();

        // This is an open generic mapping, so any ILogger<T> resolves to a Logger<T> built from
        // the ILoggerFactory registered on the next line.
        containerRegistry.Register(typeof(ILogger<>), typeof(Logger<>));
        // The same logger service object is registered as the ILoggerFactory, so typed loggers and
        // ILoggerService share one logging setup.
        containerRegistry.RegisterInstance<ILoggerFactory>(loggerService);
        containerRegistry.RegisterInstance<ILogger>(loggerService.Logger);

        containerRegistry.RegisterSingleton<IPreference, Preference>();
        containerRegistry.RegisterSingleton<ISupportDataService, SupportDataService>();
        containerRegistry.RegisterSingleton<IAcknowledgementsService, AcknowledgementsService>();
        containerRegistry.RegisterSingleton<INotificationService, NotificationService>();
        containerRegistry.RegisterSingleton<IRecentListItemsProvider, RecentListItemsProvider>();
        // The registrations from here through the shortcut emitter have no lifetime, so each
        // resolve creates a new object, unlike the singletons around them.
        containerRegistry.Register<IRemoteControl, RemoteControl>();
        containerRegistry.Register<IRemoteWindowService, MultipleRemoteWindowService>();
        containerRegistry.Register<ISessionConnectionService, SessionConnectionService>();
        containerRegistry.Register<IShortcutsInstallEmitter, ShortcutsInstallEmitter>();
        containerRegistry.RegisterSingleton<ISavePasswordService, SavePasswordService>();
        containerRegistry.RegisterSingleton<IAntiKeyLoggerService, AntiKeyLoggerService>();
        containerRegistry.RegisterSingleton<IDialogObserver, DialogObserver>();
        containerRegistry.RegisterSingleton<IViewObserver, ViewObserver>();
        containerRegistry.RegisterSingleton<IRecentListService, RecentListService>();
        containerRegistry.RegisterSingleton<ICertificateService, CertificateService>();
        containerRegistry.RegisterSingleton<IKeyChainHelper, KeyChainHelper>();
        containerRegistry.RegisterSingleton<IMultiDeviceRtavPreferenceService, MultiDeviceRtavPreferenceService>();
        containerRegistry.RegisterSingleton<IRtavDeviceSelectionService, RtavDeviceSelectionService>();

        containerRegistry.Register<IHorizonRemoteWindowProvider, HorizonRemoteWindowProvider>();

        // Register key mapping ViewModels and related services
        containerRegistry.Register<IKeyMappingContext, KeyboardKeyMappingViewModel>();
        // The edit view model is registered as its own concrete type, with no interface.
        containerRegistry.Register<EditKeyMappingViewModel>();

        // Register key mapping services
        containerRegistry.RegisterSingleton<IKeyMappingService, KeyMappingService>();
        containerRegistry.RegisterSingleton<IHorizonKeyMapping, HorizonKeyMapping>();
    }
}
