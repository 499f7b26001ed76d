using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.ViewModels;
using Horizon.Client.ViewModels.Settings;
using Horizon.Client.Views;
using Horizon.Client.Views.Settings;
using Prism.Events;
using Prism.Ioc;
using Xunit;
using static Horizon.Client.Tests.AppRun;
using static Horizon.Client.Tests.Jobs.SessionJobTests;

namespace Horizon.Client.Tests.Jobs;

/// <summary>
/// The screens and dialogs that the server's events open, each after signing gina in to the server whose data sends it.
/// </summary>
public class ServerEventJobTests
{
    static void Run(string host, Action<Platforms.Linux.App> job)
    {
        var app = SessionJobTests.Start();
        try
        {
            SignIn(app, host, "gina");
            job(app);
        }
        finally
        {
            Stop(app);
        }
    }

    static bool Shows(Visual view, string text) =>
        view.GetVisualDescendants().Any(shown => shown is TextBlock block && block.Text == text || shown is Controls.InfoBar bar && bar.Message == text);

    /// <summary>Presses the button showing the text, which runs its command.</summary>
    static void Click(Visual view, string text) =>
        view.GetVisualDescendants().OfType<Button>().First(button => Equals(button.Content, text)).Command!.Execute(null);

    /// <summary>Waits for a session of the entitlement to connect.</summary>
    static void Connects(Platforms.Linux.App app, string name)
    {
        var connected = new List<ISession>();
        using var token = app.Container.Resolve<IEventAggregator>().GetEvent<SessionConnectedEvent>().Subscribe(connected.Add);
        Until(() => connected.Any(session => session.Name == name));
    }

    /// <summary>The events that sign out show their screen once signed out, with the data's text; its button returns to the servers.</summary>
    [AvaloniaTheory]
    [InlineData("cardout.example.test", nameof(SmartCardRemovedView), null, "OK")]
    [InlineData("compliance.example.test", nameof(NotInComplianceErrorView), "This device does not meet the security policy: update it and sign in again.", "Cancel")]
    [InlineData("monitor.example.test", nameof(CodeMonitorErrorView), "A monitoring tool was found on this device.", "Close")]
    [InlineData("netcheck.example.test", nameof(NetworkValidationFailedView), "This network is not trusted for access to your desktops.", "Cancel")]
    public void AnEventThatSignsOutShowsItsScreenWhoseButtonReturnsToTheServers(string host, string view, string? text, string button) => Run(host, app =>
    {
        var screen = Until(() => Shown(app) is Control shown && shown.GetType().Name == view && (text is null || Shows(shown, text)) ? shown : null, Region(app, "MainRegion"))!;
        Click(screen, button);
        Until(() => Shown(app) is ServersView);
    });

    /// <summary>Not entitled (the tunnel errors take its path) shows a dialog with the data's text whose OK signs out.</summary>
    [AvaloniaFact]
    public void NotEntitledShowsItsDialogAndOkSignsOut() => Run("gateway.example.test", app =>
    {
        Until(() => SessionJobTests.Windows.Any(window => window.Title == Resources.NotEntitledError_Title && Shows(window, "You are no longer entitled to this server.")));
        Press(Resources.NotEntitledError_Title, Resources.OK_Text);
        Until(() => Shown(app) is ServersView);
    });

    [AvaloniaFact]
    public void APartnerLaunchOpensItsEntitlementAndAKilledSessionIsWarnedOf() => Run("partner.example.test", app =>
    {
        Connects(app, "Windows 11");
        Until(() => SessionJobTests.Windows.Any(window => window.Title == Resources.BrokerWarning_Title && Shows(window, "An administrator ended your session on Windows 11.")));
        Press(Resources.BrokerWarning_Title, Resources.OK_Text);
        Until(() => !SessionJobTests.Windows.Any(window => window.Title == Resources.BrokerWarning_Title));
    });

    [AvaloniaFact]
    public void ALaunchRetryShowsTheRetryMessageThenTheSessionOpens() => Run("retry.example.test", app =>
    {
        var launching = Screen<LaunchingView, LaunchingViewModel>(Region(app, "MainRegion"));
        Until(() => launching.Message == string.Format(Resources.ConnectionRetryMessage_Format, Resources.DesktopSession_Text));
        Connects(app, "Windows 11");
    });

    /// <summary>Resuming from sleep shows its progress, relaunches the prepared desktop, then its warning, whose OK quits the client.</summary>
    [AvaloniaFact]
    public void ResumingFromSleepShowsItsProgressRelaunchesAndWarnsAndTheWarningsOKQuitsTheClient() => Run("resume.example.test", app =>
    {
        Until(() => Shown(app) is ResumingFromWakeUpProgressView view && Shows(view, "Reconnecting after sleep…"));
        Connects(app, "Windows 11");
        var warning = Screen<ResumingFromWakeUpWarningView, ResumingFromWakeUpWarningViewModel>(Region(app, "MainRegion"));
        Assert.Equal(("Back from sleep", "Windows 11 was opened again.", true), (warning.Title, warning.Information, warning.QuitClient));
        var identity = (InterProcess.ProcessIdentity)app.Container.Resolve<IProcessIdentity>();
        var pid = Path.Join(identity.PidDir, identity.PipeName);
        Assert.True(File.Exists(pid));
        warning.OKCommand.Execute();
        Until(() => !File.Exists(pid));
    });

    /// <summary>The plugin banner leads to the software update page, whose rows show each plugin's state; installing brings them up to date.</summary>
    [AvaloniaFact]
    public void ThePluginBannerLeadsToThePluginRowsAndInstallingUpdatesThem() => Run("plugins.example.test", app =>
    {
        var entitlements = (ServerEntitlementsViewModel)((Control)Shown(app)!).DataContext!;
        Until(() => entitlements.ShowPluginUpdateBanner);
        entitlements.NavigateToPluginUpdateCommand.Execute(null);
        var page = (AutoUpdateViewModel)Until(() => Region(app, "ServerSettings").ActiveViews.OfType<AutoUpdateView>().FirstOrDefault(), Region(app, "MainRegion"))!.DataContext!;
        Until(() => page.Plugins?.Count == 3);
        Assert.Equal(["Document Scanner " + Resources.PluginUpdateAvailable_Text, "Signature Pad " + Resources.PluginAvailable_Text, "USB Key Reader " + Resources.UpToDate_Text],
            page.Plugins!.Select(row => row.Name + " " + row.InstallStatus).Order());

        page.UpdatePluginCommand.Execute(null);
        Until(() => page.Plugins.All(row => row.UpToDate && row.InstalledVersion == row.Version));
    });
}
