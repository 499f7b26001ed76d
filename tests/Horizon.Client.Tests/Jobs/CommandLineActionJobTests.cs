using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless.XUnit;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.InterProcess;
using Prism.Ioc;
using Xunit;
using static Horizon.Client.Tests.AppRun;

namespace Horizon.Client.Tests.Jobs;

/// <summary>
/// What a command line or link does beyond connecting: an action on a signed-in desktop, installing
/// shortcuts then quitting, and a start that ends at once.
/// </summary>
public class CommandLineActionJobTests
{
    /// <summary>Starts the Linux application as the program would with these command-line arguments.</summary>
    static (Platforms.Linux.App App, Fake<IClassicDesktopStyleApplicationLifetime> Lifetime) StartWith(params string[] args)
    {
        var lifetime = Fake<IClassicDesktopStyleApplicationLifetime>.Create(("Args", args));
        return (Start(create: () => new Platforms.Linux.App { ApplicationLifetime = lifetime }), Fake<IClassicDesktopStyleApplicationLifetime>.Of(lifetime));
    }

    static object?[] ShutdownArgs(Fake<IClassicDesktopStyleApplicationLifetime> lifetime)
    {
        Until(() => lifetime.Methods.Any(m => m.Name == nameof(IClassicDesktopStyleApplicationLifetime.Shutdown)));
        return lifetime.Methods.Single(m => m.Name == nameof(IClassicDesktopStyleApplicationLifetime.Shutdown)).Args;
    }

    /// <summary>A reset link reaching the running instance waits for the sign-in status, asks, then resets the desktop, whose window closes.</summary>
    [AvaloniaFact]
    public void AResetLinkResetsTheSignedInDesktop()
    {
        var app = SessionJobTests.Start();
        try
        {
            SessionJobTests.SignIn(app);
            SessionJobTests.Launch(app, "Windows 11");
            var remote = SessionJobTests.Remote();

            app.Container.Resolve<IParametricLauncher>().Launch(["horizon-client://broker.example.test/Windows%2011?action=reset"], isStartup: false);
            SessionJobTests.Press(Resources.ResetDesktopConfirm_Text, Resources.OK_Text);
            Until(() => !remote.IsVisible);
        }
        finally
        {
            Stop(app);
        }
    }

    /// <summary>Two action links reaching the running instance together both ask their question.</summary>
    [AvaloniaFact]
    public void TwoActionLinksArrivingTogetherBothAsk()
    {
        var app = SessionJobTests.Start();
        try
        {
            SessionJobTests.SignIn(app);

            var launcher = app.Container.Resolve<IParametricLauncher>();
            launcher.Launch(["horizon-client://broker.example.test/Windows%2011?action=logoff"], isStartup: false);
            launcher.Launch(["horizon-client://broker.example.test/Windows%2011?action=restart"], isStartup: false);
            SessionJobTests.Press(Resources.LogoffDesktopConfirm_Title, Resources.Cancel_Text);
            SessionJobTests.Press(Resources.RestartDesktopConfirm_Text, Resources.Cancel_Text);
        }
        finally
        {
            Stop(app);
        }
    }

    /// <summary>Installing shortcuts then quitting ends with success; with a wrong password it ends with AuthFailure.</summary>
    [AvaloniaFact]
    public void InstallShortcutsThenQuitEndsWithTheSignInsExitCode()
    {
        foreach (var (password, code) in new[] { ("secret", ExitCode.OK), ("wrong", ExitCode.AuthFailure) })
        {
            var (app, lifetime) = StartWith("-installShortcutsThenQuit", "-nonInteractive", "--serverURL", "apps.example.test",
                "--userName", "alice", "--password", password, "--domainName", "CORP");
            try
            {
                Assert.Equal([(int)code], ShutdownArgs(lifetime));
            }
            finally
            {
                Stop(app);
            }
        }
    }

    /// <summary>Installing shortcuts then quitting, with certificates checked (warn and allow), from a server whose
    /// certificate is invalid ends with CertificateError.</summary>
    [AvaloniaFact]
    public void InstallShortcutsThenQuitStopsAtAnInvalidCertificate()
    {
        var args = new[] { "-installShortcutsThenQuit", "-nonInteractive", "--serverURL", "badcert.example.test",
            "--userName", "bob", "--password", "old", "--domainName", "LAB" };
        var lifetime = Fake<IClassicDesktopStyleApplicationLifetime>.Create(("Args", args));
        var app = Start("view.sslVerificationMode = '2'\n", create: () => new Platforms.Linux.App { ApplicationLifetime = lifetime });
        try
        {
            Assert.Equal([(int)ExitCode.CertificateError], ShutdownArgs(Fake<IClassicDesktopStyleApplicationLifetime>.Of(lifetime)));
        }
        finally
        {
            Stop(app);
        }
    }

    [AvaloniaFact]
    public void AStartEndedByARefusedOptionLeavesNoPidFile()
    {
        var (app, lifetime) = StartWith("--noSuchOption");
        try
        {
            Assert.Equal([(int)ExitCode.InvalidArguments], ShutdownArgs(lifetime));
            var identity = (ProcessIdentity)app.Container.Resolve<IProcessIdentity>();
            Assert.False(File.Exists(Path.Join(identity.PidDir, identity.PipeName)));
        }
        finally
        {
            Stop(app);
        }
    }
}
