/*
 * Drives the real Linux application through its Prism regions and view models, with no clicks on
 * the screen. Run starts the app, signs in, hands the signed-in server to a job and stops the app
 * even when the job throws. Open, ServerSettings and SettingsPage navigate to a view, then wait
 * through Until for it to appear and return it or its view model. The restart test runs two apps
 * one after the other on the same configuration directory, so the second reads what the first
 * stored. The support-data test points HOME at a fresh temporary directory and restores it at the
 * end.
 */
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Horizon.Client.Contracts;
using Horizon.Client.ViewModels;
using Horizon.Client.ViewModels.Settings;
using Horizon.Client.Views;
using Horizon.Client.Views.Settings;
using Prism.Ioc;
using Prism.Regions;
using Xunit;
using static Horizon.Client.Tests.AppRun;

namespace Horizon.Client.Tests.Jobs;

/// <summary>
/// Settings pages show what was chosen, on reopening and after a restart, and support data is
/// collected more than once; through the real Linux application, signed in as alice.
/// </summary>
public class SettingsChoiceJobTests
{
    /// <summary>
    /// Checks that the reconnect combo box shows the stored choice after its tab is left and shown
    /// again, and that the fullscreen display combo box in a desktop's advanced dialog writes to
    /// its view model.
    /// </summary>
    [AvaloniaFact]
    public void ReconnectBehaviourListShowsTheChoiceAgainOnReopeningAndTheFullscreenDisplayListStillWorks()
    {
        Run((app, server) =>
        {
            var applications = Open<ApplicationSettingView>(app, server, v => v.ApplicationSettingView, new() { { "RegionName", "MainRegion" } });
            // A local function, so each check finds the combo box currently in the tree after the
            // tab switches instead of keeping an earlier reference.
            ComboBox Reconnect() => Until(() => applications.GetLogicalDescendants().OfType<ComboBox>()
                .FirstOrDefault(box => AutomationProperties.GetAutomationId(box) == "ApplicationReconnectBehavior"), Region(app, "MainRegion"))!;
            Assert.Equal(Assets.Resources.ApplicationReconnectBehavior_Ask, Reconnect().SelectedItem);

            // Index 1 is Always, as the next assert shows; the choice reaches IPreference at once,
            // with no separate save step.
            Reconnect().SelectedIndex = 1;
            Assert.Equal(ApplicationReconnectBehavior.Always, app.Container.Resolve<IPreference>().AppReconnectBehavior);
            var tabs = (ApplicationSettingViewModel)applications.DataContext!;
            var general = tabs.SelectedItem;
            // Moving to the last tab and back to the first selected one is what reopening means
            // here.
            tabs.SelectedItem = tabs.SettingItems.Last();
            tabs.SelectedItem = general;
            Assert.Equal(Assets.Resources.ApplicationReconnectBehavior_Always, Reconnect().SelectedItem);
            var protocols = (ApplicationGeneralSettingViewModel)applications.GetLogicalDescendants().OfType<ApplicationGeneralSettingView>().Single().DataContext!;
            // Switching to RDP and then to Blast checks that the protocol list still takes changes
            // after the round trip.
            protocols.SelectedProtocol = protocols.Protocols.Single(protocol => protocol.Protocol == SDK.HorizonProtocol.RDP);
            protocols.SelectedProtocol = protocols.Protocols.Single(protocol => protocol.Protocol == SDK.HorizonProtocol.Blast);
            Assert.Equal(SDK.HorizonProtocol.Blast, protocols.SelectedProtocol?.Protocol);

            var desktops = Open<DesktopsSettingView>(app, server, v => v.DesktopsSettingView, new() { { "Data", "win11" } });
            ((DesktopSettingViewModel)desktops.GetLogicalDescendants().OfType<DesktopSettingView>().Single().DataContext!).AdvancedCommand.Execute(null);
            // The combo box is then looked up in the last entry of Dialogs, taken to be this
            // advanced dialog.
            var advanced = Dialog<DesktopAdvancedSettingView, DesktopAdvancedSettingViewModel>(Region(app, "MainRegion"));
            var displays = Dialogs.Last().GetLogicalDescendants().OfType<ComboBox>().First(box => AutomationProperties.GetAutomationId(box) == "FullscreenDisplayMode");
            Assert.Equal(Assets.Resources.Display_Use_All_Displays_Text, displays.SelectedItem);
            displays.SelectedItem = Assets.Resources.Display_Use_Single_Display_Text;
            Assert.Equal(FullscreenDisplayMode.Single, advanced.DisplayMode);
            // Cancel closes the dialog after DisplayMode has been read.
            advanced.Cancel();
        });
    }

    /// <summary>The server's settings keep the multi-launch choice on leaving them, the engine the chosen devices.</summary>
    [AvaloniaFact]
    public void MultiLaunchAndDeviceChoicesAreShownAfterARestart()
    {
        // Carries the first run's XDG_CONFIG_HOME out of its closure for the second run's factory.
        var profile = "";
        Run((app, server) =>
        {
            profile = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME")!;
            var settings = ServerSettings(app);
            var devices = SettingsPage<RtavSettingViewModel>(app, settings, SettingType.AudioAndVideo);
            devices.PreferredWebcam = devices.WebcamList.Single(device => device.Name == "USB Webcam");
            devices.PreferredMicrophone = devices.MicrophoneList.Single(device => device.Name == "Headset Microphone");
            devices.PreferredAudioOutDevice = devices.AudioOutDeviceList.Single(device => device.Description == "Headset");
            var printers = SettingsPage<VIPSettingViewModel>(app, settings, SettingType.VIP);
            printers.PrinterRedirOption = Assets.Resources.Printer_RO_OnlySelectedPrinters;
            printers.LocalPrinterList.Single(printer => printer.Name == "Home Inkjet").IsSelected = true;
            MultiLaunchToggle(app, server).IsChecked = true;
            settings.GoBackCommand.Execute(null);
        });
        // The second run's factory calls UseProfile before constructing the app, so it reads the
        // configuration the first run left.
        Run((app, server) =>
        {
            var settings = ServerSettings(app);
            var devices = SettingsPage<RtavSettingViewModel>(app, settings, SettingType.AudioAndVideo);
            Assert.Equal(["USB Webcam", "Headset Microphone", "Headset"],
                [devices.PreferredWebcam.Name, devices.PreferredMicrophone.Name, devices.PreferredAudioOutDevice.Description]);
            var printers = SettingsPage<VIPSettingViewModel>(app, settings, SettingType.VIP);
            // Exactly Home Inkjet must be selected; any other selected printer fails the
            // comparison.
            Assert.Equal(["Home Inkjet"], printers.LocalPrinterList.Where(printer => printer.IsSelected).Select(printer => printer.Name));
            Assert.True(MultiLaunchToggle(app, server).IsChecked);
        }, () =>
        {
            UseProfile(profile);
            return new Platforms.Linux.App();
        });
    }

    [AvaloniaFact]
    public void CollectingSupportDataTwiceInASecondLeavesTwoZipFiles()
    {
        // HOME is saved for the finally block and changed before Start, so the collected zip files
        // land in the temporary directory.
        var home = Environment.GetEnvironmentVariable("HOME");
        var collected = Directory.CreateTempSubdirectory("horizon-home-").FullName;
        Environment.SetEnvironmentVariable("HOME", collected);
        // Started directly rather than through Run, so no one signs in.
        var app = Start();
        try
        {
            var about = app.Container.Resolve<AboutViewModel>();
            for (var press = 0; press < 2; press++)
            {
                var collect = about.CollectSupportDataCommand.ExecuteAsync(null);
                // Until waits for the task, and GetResult then rethrows any failure from the
                // collection.
                Until(() => collect.IsCompleted);
                collect.GetAwaiter().GetResult();
            }
            // Both presses must yield different file names; a name repeated within the same second
            // would leave one file.
            Assert.Equal(2, Directory.GetFiles(collected, "horizon-client-logs-*.zip").Length);
        }
        finally
        {
            // Stop runs before HOME is restored, and both run even when an assert fails.
            Stop(app);
            Environment.SetEnvironmentVariable("HOME", home);
        }
    }

    /// <summary>Shows the server's settings page in the region (the main one unless named).</summary>
    private static TView Open<TView>(Platforms.Linux.App app, IServer server, Func<IViewsService, string> view, NavigationParameters parameters, string region = "MainRegion") where TView : Control
    {
        // Adds the server to the caller's parameters; each call here passes a new object.
        parameters.Add("Server", server);
        // The view name comes from IViewsService through the selector, and a navigation error
        // fails the test in the callback.
        app.Container.Resolve<IRegionManager>().RequestNavigate(region, view(app.Container.Resolve<IViewsService>()),
            result => Assert.Null(result.Error), parameters);
        // Returns the first active TView in the region.
        return Until(() => Region(app, region).ActiveViews.OfType<TView>().FirstOrDefault(), Region(app, region))!;
    }

    /// <summary>The multi-session check box of Notepad, the one app whose mode allows a change, on its page in the server's settings.</summary>
    private static CheckBox MultiLaunchToggle(Platforms.Linux.App app, IServer server)
    {
        // Navigates the ServerSettings region inside the server settings page, with the server as
        // its only parameter.
        var page = Open<MultiLaunchSettingView>(app, server, v => v.MultiLaunchSettingView, [], "ServerSettings");
        // SingleOrDefault throws if the page holds more than one check box.
        return Until(() => page.GetLogicalDescendants().OfType<CheckBox>().SingleOrDefault(), Region(app, "ServerSettings"))!;
    }

    /// <summary>Opens the server's settings from its entitlements.</summary>
    private static ServerSettingsViewModel ServerSettings(Platforms.Linux.App app)
    {
        // The entitlements screen's SettingsCommand opens the settings, which Screen then returns
        // from the main region.
        Screen<ServerEntitlementsView, ServerEntitlementsViewModel>(Region(app, "MainRegion")).SettingsCommand.Execute(null);
        return Screen<ServerSettingsView, ServerSettingsViewModel>(Region(app, "MainRegion"));
    }

    /// <summary>Picks the page in the server's settings; returns its view model.</summary>
    private static T SettingsPage<T>(Platforms.Linux.App app, ServerSettingsViewModel settings, SettingType page)
    {
        // Items match on the enum's name, so SettingType.VIP selects the item whose Category is
        // "VIP"; First throws if none matches.
        settings.SelectedItem = settings.SettingItems.First(item => item.Category == page.ToString());
        // Waits for an active view in ServerSettings whose DataContext is T and returns that
        // DataContext.
        return (T)Until(() => Region(app, "ServerSettings").ActiveViews.OfType<Control>().FirstOrDefault(view => view.DataContext is T), Region(app, "ServerSettings"))!.DataContext!;
    }

    /// <summary>Starts the application with the program's theme and signs alice in to broker.example.test.</summary>
    private static void Run(Action<Platforms.Linux.App, IServer> job, Func<Platforms.Linux.App>? create = null)
    {
        // A null create leaves Start to build the app in its own way.
        var app = Start(theme: true, create: create);
        try
        {
            // The server SignIn returns is handed to the job.
            job(app, SessionJobTests.SignIn(app));
        }
        finally
        {
            Stop(app);
        }
    }
}
