using Horizon.Client.Contracts;
using Horizon.Client.Models.Contracts;
using Horizon.Client.Models.Emitters;
using Horizon.Client.Platforms.Linux.Interop;
using Horizon.Client.Platforms.Linux.Preferences;
using Horizon.Client.Platforms.Linux.Services;
using Microsoft.Extensions.Logging;
using Prism.Ioc;

namespace Horizon.Client.Platforms.Linux;

/// <summary>
/// Linux entry point that adds platform services on top of the shared registrations.
/// </summary>
public class App : Client.App
{
    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        LinuxEssentials.Use();
        base.RegisterTypes(containerRegistry);
        containerRegistry.RegisterSingleton<ILoggerService, LoggerService>();
        containerRegistry.RegisterSingleton<IGroupPolicies, GroupPolicies>();

        // Resolved while registering, so the one logger service backs the factory and the logger.
        var loggerService = Container.Resolve<ILoggerService>();
        containerRegistry.Register(typeof(ILogger<>), typeof(Logger<>));
        containerRegistry.RegisterInstance<ILoggerFactory>(loggerService);
        containerRegistry.RegisterInstance<ILogger>(loggerService.Logger);

        containerRegistry.RegisterInstance<IPreference>(new Preference(EnsureDirectory(LinuxFolders.ConfigDir), loggerService));
        containerRegistry.RegisterInstance<IApplicationInstance>(new ApplicationInstance());
        containerRegistry.RegisterInstance<IX11Interop>(X11Interop.Default);
        containerRegistry.RegisterSingleton<ISupportDataService, SupportDataService>();
        containerRegistry.RegisterSingleton<INotificationService, NotificationService>();
        containerRegistry.RegisterSingleton<ICertificateService, CertificateService>();
        containerRegistry.RegisterSingleton<IRecentListService, RecentListService>();
        containerRegistry.RegisterSingleton<ILauncherService, LauncherService>();
        containerRegistry.RegisterSingleton<IHotKeyService, Client.Services.HotKeyService>();
        containerRegistry.Register<ISessionConnectionService, Client.Services.SessionConnectionService>();
        containerRegistry.Register<Client.UI.IRemoteControl, Client.Services.RemoteControl>();
        containerRegistry.Register<Client.Remote.Services.IRemoteWindowService, Client.Services.SingleRemoteWindowService>();
        containerRegistry.Register<IShortcutsInstallEmitter, ShortcutsInstallEmitter>();
        containerRegistry.RegisterSingleton<ISavePasswordService, Client.Services.SavePasswordService>();
        containerRegistry.RegisterSingleton<IAntiKeyLoggerService, Client.Services.AntiKeyLoggerService>();
        containerRegistry.RegisterSingleton<IDialogObserver, Client.Services.DialogObserver>();
        containerRegistry.RegisterSingleton<IViewObserver, Client.Services.ViewObserver>();
    }

    private static string EnsureDirectory(string directory)
    {
        Directory.CreateDirectory(directory);
        return directory;
    }
}
