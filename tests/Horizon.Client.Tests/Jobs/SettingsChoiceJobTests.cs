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
    [AvaloniaFact]
    public void ReconnectBehaviourListShowsTheChoiceAgainOnReopeningAndTheFullscreenDisplayListStillWorks()
    {
        Run((app, server) =>
        {
            var applications = Open<ApplicationSettingView>(app, server, v => v.ApplicationSettingView, new() { { "RegionName", "MainRegion" } });
            ComboBox Reconnect() => Until(() => applications.GetLogicalDescendants().OfType<ComboBox>()
                .FirstOrDefault(box => AutomationProperties.GetAutomationId(box) == "ApplicationReconnectBehavior"), Region(app, "MainRegion"))!;
            Assert.Equal(Assets.Resources.ApplicationReconnectBehavior_Ask, Reconnect().SelectedItem);

            Reconnect().SelectedIndex = 1;
            Assert.Equal(ApplicationReconnectBehavior.Always, app.Container.Resolve<IPreference>().AppReconnectBehavior);
            var tabs = (ApplicationSettingViewModel)applications.DataContext!;
            var general = tabs.SelectedItem;
            tabs.SelectedItem = tabs.SettingItems.Last();
            tabs.SelectedItem = general;
            Assert.Equal(Assets.Resources.ApplicationReconnectBehavior_Always, Reconnect().SelectedItem);

            var desktops = Open<DesktopsSettingView>(app, server, v => v.DesktopsSettingView, new() { { "Data", "win11" } });
            ((DesktopSettingViewModel)desktops.GetLogicalDescendants().OfType<DesktopSettingView>().Single().DataContext!).AdvancedCommand.Execute(null);
            var advanced = Dialog<DesktopAdvancedSettingView, DesktopAdvancedSettingViewModel>(Region(app, "MainRegion"));
            var displays = Dialogs.Last().GetLogicalDescendants().OfType<ComboBox>().First(box => AutomationProperties.GetAutomationId(box) == "FullscreenDisplayMode");
            Assert.Equal(Assets.Resources.Display_Use_All_Displays_Text, displays.SelectedItem);
            displays.SelectedItem = Assets.Resources.Display_Use_Single_Display_Text;
            Assert.Equal(FullscreenDisplayMode.Single, advanced.DisplayMode);
            advanced.Cancel();
        });
    }

    [AvaloniaFact]
    public void MultiLaunchChoiceIsShownAfterARestart()
    {
        var profile = "";
        Run((app, server) =>
        {
            profile = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME")!;
            MultiLaunchToggle(app, server).IsChecked = true;
            app.Container.Resolve<IPreference>().SaveServer(server.ServerPreference);
        });
        Run((app, server) => Assert.True(MultiLaunchToggle(app, server).IsChecked), () =>
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", profile);
            return new Platforms.Linux.App();
        });
    }

    [AvaloniaFact]
    public void CollectingSupportDataTwiceInASecondLeavesTwoZipFiles()
    {
        var home = Environment.GetEnvironmentVariable("HOME");
        var collected = Directory.CreateTempSubdirectory("horizon-home-").FullName;
        Environment.SetEnvironmentVariable("HOME", collected);
        var app = Start();
        try
        {
            var about = app.Container.Resolve<AboutViewModel>();
            for (var press = 0; press < 2; press++)
            {
                var collect = about.CollectSupportDataCommand.ExecuteAsync(null);
                Until(() => collect.IsCompleted);
                collect.GetAwaiter().GetResult();
            }
            Assert.Equal(2, Directory.GetFiles(collected, "horizon-client-logs-*.zip").Length);
        }
        finally
        {
            Stop(app);
            Environment.SetEnvironmentVariable("HOME", home);
        }
    }

    /// <summary>Shows the server's settings page in the main region.</summary>
    private static TView Open<TView>(Platforms.Linux.App app, IServer server, Func<IViewsService, string> view, NavigationParameters parameters) where TView : Control
    {
        parameters.Add("Server", server);
        app.Container.Resolve<IRegionManager>().RequestNavigate("MainRegion", view(app.Container.Resolve<IViewsService>()),
            result => Assert.Null(result.Error), parameters);
        return Until(() => Region(app, "MainRegion").ActiveViews.OfType<TView>().FirstOrDefault(), Region(app, "MainRegion"))!;
    }

    /// <summary>The multi-session check box of Notepad, the one app whose mode allows a change.</summary>
    private static CheckBox MultiLaunchToggle(Platforms.Linux.App app, IServer server)
    {
        var page = Open<MultiLaunchSettingView>(app, server, v => v.MultiLaunchSettingView, []);
        return Until(() => page.GetLogicalDescendants().OfType<CheckBox>().SingleOrDefault(), Region(app, "MainRegion"))!;
    }

    /// <summary>Starts the application with the program's theme and signs alice in to broker.example.test.</summary>
    private static void Run(Action<Platforms.Linux.App, IServer> job, Func<Platforms.Linux.App>? create = null)
    {
        var app = Start(theme: true, create: create);
        try
        {
            job(app, SessionJobTests.SignIn(app));
        }
        finally
        {
            Stop(app);
        }
    }
}
