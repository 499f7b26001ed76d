using Avalonia;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Platform;
using Horizon.Client.Assets;
using Horizon.Client.Essentials;
using Horizon.Client.Models.Emitters;
using Horizon.Client.Models;
using Horizon.Client.Platforms.Windows.Contracts;
using Horizon.Client.Platforms.Windows.Preferences;
using Horizon.Client.Platforms.Windows.Services;
using Horizon.Client.Services;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using Prism.Events;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace Horizon.Client.Platforms.Windows
{
    /// <summary>
    /// Represents the application class for the Windows platform using Avalonia.
    /// </summary>
    public class App : Client.App
    {
        /// <summary>
        /// These two items are kept so their visibility can be toggled when Forever mode changes;
        /// they stay null when no AppModel DataContext exists at start-up.
        /// </summary>
        private NativeMenuItem _showClientMenuItem;
        private NativeMenuItem _aboutMenuItem;
        private Avalonia.Controls.TrayIcon _trayIcon;
        private TrayClickHandler _trayClickHandler;

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            base.RegisterTypes(containerRegistry);
            containerRegistry.RegisterSingleton<Client.Contracts.ILoggerService, Services.LoggerService>();
            containerRegistry.RegisterSingleton<Client.Contracts.IGroupPolicies, Preferences.GroupPolicies>();
            // The logger service is resolved while registration is still going on, so its
            // registration above must come first; the same instance then backs ILoggerFactory and
            // the logger instance below.
            var loggerService = Container.Resolve<Client.Contracts.ILoggerService>();
            containerRegistry.Register(typeof(Microsoft.Extensions.Logging.ILogger<>), typeof(Microsoft.Extensions.Logging.Logger<>));
            // This cast throws at start-up if the registered logger service does not also
            // implement ILoggerFactory.
            containerRegistry.RegisterInstance<ILoggerFactory>((ILoggerFactory)loggerService);
            containerRegistry.RegisterInstance(loggerService.Logger);

            var commonAppDataFolder = Environment.SpecialFolder.ApplicationData.Create("Renvivan", "Renvivan Horizon Client");
            var preferencesPath = Path.Join(commonAppDataFolder, "prefs.txt");

            // Preference is built through the container's factory delegate with the file path, and
            // the one instance serves both IPreference and IJumpListItemProvider so both read and
            // write the same state.
            var prefService = Container.Resolve<Func<string, Preference>>().Invoke(preferencesPath);
            containerRegistry.RegisterInstance<Client.Contracts.IPreference>(prefService);
            containerRegistry.RegisterInstance<IJumpListItemProvider>(prefService);

            containerRegistry.RegisterInstance<Client.Contracts.IApplicationInstance>(new ApplicationInstance());
            containerRegistry.RegisterSingleton<Client.Contracts.ISupportDataService, Services.SupportDataService>();
            containerRegistry.RegisterSingleton<Client.Contracts.INotificationService, Services.NotificationService>();
            containerRegistry.RegisterSingleton<Client.Contracts.ILauncherService, Services.LauncherService>();
            containerRegistry.RegisterSingleton<Client.Contracts.IHotKeyService, Client.Services.HotKeyService>();
            containerRegistry.RegisterSingleton<Client.Contracts.IAcknowledgementsService, Services.AcknowledgementsService>();
            containerRegistry.Register<Client.UI.IRemoteControl, Client.Services.RemoteControl>();
            containerRegistry.Register<Client.Remote.Services.IRemoteWindowService, Client.Services.SingleRemoteWindowService>();
            containerRegistry.Register<Client.Models.Contracts.ISessionConnectionService, Services.SessionConnectionService>();
            containerRegistry.Register<Client.Contracts.IShortcutsInstallEmitter, ShortcutsInstallEmitter>();
            containerRegistry.RegisterSingleton<Client.Contracts.ISavePasswordService, Client.Services.SavePasswordService>();
            containerRegistry.RegisterSingleton<Client.Contracts.IAntiKeyLoggerService, Client.Services.AntiKeyLoggerService>();
            containerRegistry.RegisterSingleton<Client.Contracts.IDialogObserver, Client.Services.DialogObserver>();
            containerRegistry.RegisterSingleton<Client.Contracts.IViewObserver, Client.Services.ViewObserver>();
            containerRegistry.RegisterSingleton<Client.Contracts.IRecentListService, Services.JumpListService>();
            containerRegistry.RegisterSingleton<Client.Contracts.ICertificateService, Services.CertificateService>();
            containerRegistry.RegisterSingleton<Client.Contracts.ISecurityConfig, Services.SecurityConfig>();
        }

        public override void OnFrameworkInitializationCompleted()
        {
            base.OnFrameworkInitializationCompleted();
            DataContext = Container.Resolve<AppModel>();

            // Create and initialize the tray menu
            InitializeTrayMenu();

            // Subscribe to ForeverAppMode changes to update tray menu items and tray click handler
            SubscribeToForeverAppModeChanges();

            KeyboardHelper.Current.IntegrateTouchAutoTrigger();
        }

        /// <summary>
        /// Initializes the tray icon with a context menu using native Windows menu.
        /// </summary>
        private void InitializeTrayMenu()
        {
            // Get the AppModel from DataContext
            if (DataContext is not AppModel appModel)
            {
                // Without an AppModel there are no commands to bind, so no tray menu or click
                // handler is set up, and the Forever mode handler then finds nothing to change.
                return;
            }

            // Create menu items
            _showClientMenuItem = new NativeMenuItem
            {
                Header = Assets.Resources.ShowClient_Text,
                Command = appModel.ShowClientCommand
            };

            _aboutMenuItem = new NativeMenuItem
            {
                Header = Assets.Resources.AboutHorizonClient_Text,
                Command = appModel.AboutCommand
            };

            // Create context menu
            var trayMenu = new NativeMenu
            {
                Items =
                {
                    _showClientMenuItem,
                    _aboutMenuItem,
                    new NativeMenuItem
                    {
                        Header = Assets.Resources.Settings_Text,
                        Command = appModel.SettingsCommand
                    },
                    new NativeMenuItem
                    {
                        Header = Assets.Resources.Exit_Text,
                        Command = appModel.ExitCommand
                    }
                }
            };

            // Add menu to tray icon if available
            var trayIcons = TrayIcon.GetIcons(this);
            // Only the first tray icon gets the menu and click handling; with no icons, nothing is
            // attached and tray clicks do nothing.
            if (trayIcons?.Count > 0)
            {
                _trayIcon = trayIcons[0];
                _trayIcon.Menu = trayMenu;

                var loggerFactory = Container.Resolve<ILoggerFactory>();
                // The command is looked up on each double-click instead of captured now, so it
                // follows a later DataContext change; a null DataContext or command leaves the
                // click ignored.
                _trayClickHandler = new TrayClickHandler(() => (DataContext as AppModel)?.ShowClientCommand, loggerFactory);
                _trayIcon.Clicked += OnTrayIconClicked;
            }
        }

        private void OnTrayIconClicked(object? sender, EventArgs e)
        {
            _trayClickHandler?.OnTrayIconClicked();
        }

        /// <summary>
        /// Subscribes to ForeverAppModeChangedEvent to update tray menu items when mode changes.
        /// </summary>
        private void SubscribeToForeverAppModeChanges()
        {
            var eventAggregator = Container?.Resolve<IEventAggregator>();
            if (eventAggregator == null)
            {
                return;
            }

            // Delivered on the UI thread because the handler changes menu item visibility and
            // click state.
            eventAggregator.GetEvent<ForeverAppModeChangedEvent>().Subscribe(OnForeverAppModeChanged, ThreadOption.UIThread);
        }

        /// <summary>
        /// Handles ForeverAppMode changes to show/hide tray menu items and configure tray click behavior.
        /// </summary>
        private void OnForeverAppModeChanged(bool isInForeverAppMode)
        {
            // Keyed on the event only; the tray state is not read from the current mode at
            // start-up, so it stays in normal mode until the first event arrives.
            _trayClickHandler?.OnForeverAppModeChanged(isInForeverAppMode);

            if (_showClientMenuItem != null)
            {
                _showClientMenuItem.IsVisible = !isInForeverAppMode;
            }

            if (_aboutMenuItem != null)
            {
                _aboutMenuItem.IsVisible = !isInForeverAppMode;
            }
        }
    }

    /// <summary>
    /// Handles tray icon clicks with double-click detection. Single clicks only record the click time
    /// so that only a confirmed double-click opens the main window.
    /// </summary>
    internal sealed class TrayClickHandler
    {
        /// <summary>
        /// Fallback double-click interval (in ms) used when the system value cannot be read.
        /// </summary>
        private const int DefaultDoubleClickIntervalMs = 500;

        private readonly Func<ICommand?> commandFactory;
        private readonly Func<long> nowMillis;
        private readonly int doubleClickIntervalMs;
        private readonly Microsoft.Extensions.Logging.ILogger logger;

        // Use a sentinel that the tick count can never report (the minimum value),
        // so the first click in a sequence is always treated as a first click even when
        // Environment.TickCount64 is small (e.g. shortly after boot).
        private long lastClickMillis = long.MinValue;
        internal bool IsInForeverAppMode { get; private set; }

        internal TrayClickHandler(Func<ICommand?> commandFactory, ILoggerFactory loggerFactory)
            : this(commandFactory, DefaultNow, GetSystemDoubleClickIntervalMs(), loggerFactory)
        {
        }

        /// <summary>
        /// The overload that takes a clock and an interval lets callers supply both; with no logger
        /// factory, logging goes to the null logger.
        /// </summary>
        internal TrayClickHandler(Func<ICommand?> commandFactory, Func<long> nowMillis, int doubleClickIntervalMs, ILoggerFactory? loggerFactory = null)
        {
            this.commandFactory = commandFactory ?? throw new ArgumentNullException(nameof(commandFactory));
            this.nowMillis = nowMillis ?? throw new ArgumentNullException(nameof(nowMillis));
            // No range check is made; with zero only clicks in the same millisecond count as a
            // double-click, and a negative value means no click ever does.
            this.doubleClickIntervalMs = doubleClickIntervalMs;
            logger = (loggerFactory ?? Microsoft.Extensions.Logging.Abstractions.NullLoggerFactory.Instance)
                .GetLogger<TrayClickHandler>();
        }

        internal void OnForeverAppModeChanged(bool isInForeverAppMode)
        {
            IsInForeverAppMode = isInForeverAppMode;
            // Clear the pending first click on every mode change, so a click before the switch and
            // one after it never combine into a double-click.
            lastClickMillis = long.MinValue;
        }

        /// <summary>
        /// Handles a tray icon click. Returns true when the command was executed (double-click confirmed).
        /// </summary>
        internal bool OnTrayIconClicked()
        {
            // Never open the main window from a tray click in Forever mode.
            if (IsInForeverAppMode)
            {
                // Reset the sentinel so a click made in Forever mode cannot pair with a click
                // after the mode is left and open the window.
                lastClickMillis = long.MinValue;
                return false;
            }

            var now = nowMillis();
            // Use <= so a click at exactly the double-click interval still counts as a double-click.
            var isDoubleClick = lastClickMillis != long.MinValue &&
                                now - lastClickMillis <= doubleClickIntervalMs;

            if (!isDoubleClick)
            {
                lastClickMillis = now;
                return false;
            }

            logger.For().Debug("Tray icon double-click detected, opening main window.");
            // Reset after a confirmed double-click so a third quick click starts a new sequence
            // instead of pairing with the second click and opening the window again.
            lastClickMillis = long.MinValue;

            var command = commandFactory();
            // A command that cannot execute is skipped, and the call returns false even though the
            // double-click was used up.
            if (command?.CanExecute(null) == true)
            {
                command.Execute(null);
                return true;
            }

            return false;
        }

        /// <summary>
        /// TickCount64 counts milliseconds from system start as a 64-bit value, so the subtraction
        /// in the double-click test does not wrap the way the 32-bit tick count would.
        /// </summary>
        private static long DefaultNow() => Environment.TickCount64;

        /// <summary>
        /// Retrieves the system double-click interval via GetDoubleClickTime on Windows, falling back to a
        /// default elsewhere.
        /// </summary>
        private static int GetSystemDoubleClickIntervalMs()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // GetDoubleClickTime returns the user's setting in milliseconds as an unsigned
                // value, which is cast to int to match the interval comparison.
                return (int)NativeMethods.GetDoubleClickTime();
            }

            return DefaultDoubleClickIntervalMs;
        }

        private static class NativeMethods
        {
            [DllImport("user32.dll", EntryPoint = "GetDoubleClickTime")]
            public static extern uint GetDoubleClickTime();
        }
    }
}
