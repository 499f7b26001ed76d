using System.Threading.Channels;
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;
using Xunit;

namespace Horizon.Client.Tests.Sdk;

/// <summary>
/// Runs the engine (the native stand-in and its sample broker data) once for these tests.
/// </summary>
public sealed class RunningClient : IDisposable
{
    public RunningClient()
    {
        Client = new HorizonClient();
        Assert.True(Client.Run(new InlineUIThread()));
    }

    public HorizonClient Client { get; }

    public void Dispose() => Client.Shutdown();

    /// <summary>
    /// Runs UI work at once on the calling thread.
    /// </summary>
    private sealed class InlineUIThread : IHorizonUIThread
    {
        public int ManagedThreadId => Environment.CurrentManagedThreadId;

        public string Locale => "en-US";

        public void Invoke(Action callback) => callback();

        public TResult Invoke<TResult>(Func<TResult> callback) => callback();

        public Task InvokeAsync(Action callback)
        {
            callback();
            return Task.CompletedTask;
        }

        public Task<TResult> InvokeAsync<TResult>(Func<TResult> callback) => Task.FromResult(callback());
    }
}

[Collection("engine")]
public class HorizonServerEventTests(RunningClient client) : IClassFixture<RunningClient>
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

    [Fact]
    public async Task ConnectingToAKnownBrokerAsksForTheFirstAuthenticationStep()
    {
        using var server = HorizonFactory.CreateServer(new Uri("https://broker.example.test"));
        var seen = new List<string>();
        var required = new TaskCompletionSource<HorizonAuthType>();
        server.Connecting += () => seen.Add("connecting");
        server.Connected += () => seen.Add("connected");
        server.AuthenticationRequired += auth => required.TrySetResult(auth.AuthType);

        Assert.True(server.Connect());

        Assert.Equal(HorizonAuthType.Disclaimer, await required.Task.WaitAsync(Timeout));
        Assert.Equal(new[] { "connecting", "connected" }, seen);
    }

    [Fact]
    public async Task ConnectingToAnUnknownHostFailsWithTheEnginesMessage()
    {
        using var server = HorizonFactory.CreateServer(new Uri("https://nowhere.example.test"));
        var failed = new TaskCompletionSource<string?>();
        server.ConnectionFailed += error => failed.TrySetResult(error.Message);

        Assert.True(server.Connect());

        Assert.Contains("nowhere.example.test", await failed.Task.WaitAsync(Timeout));
    }

    [Fact]
    public async Task AWrongPasswordIsAskedAgainAndTheRightOneSignsInWithTheUsersEntitlementsUntilSignOut()
    {
        using var server = HorizonFactory.CreateServer(new Uri("https://broker.example.test"));
        var log = await ConnectToPasswordStepAsync(server);

        Assert.True(server.SubmitWindowsPassword("alice", "wrong".ToSecureString(), "CORP"));
        Assert.Equal(
            ["Authenticating", "AuthenticationFailed Unknown user name or bad password.", "AuthenticationRequired WindowsPassword Unknown user name or bad password."],
            await log.Until("AuthenticationRequired"));
        Assert.True(server.SubmitWindowsPassword("alice", "secret".ToSecureString(), "CORP"));
        Assert.Equal(["Authenticating", "LoggedIn", "Loaded"], await log.Until("Loaded"));

        Assert.True(server.IsLoggedIn);
        Assert.Equal(@"CORP\alice", server.SignedInUser);
        Assert.Equal(
            ["calc Calculator app Blast", "notepad Notepad app Blast,RDP", "win11 Windows 11 desktop Blast,PCoIP,RDP"],
            server.Entitlements.Select(e => $"{e.Id} {e.Name} {(e.IsDesktop ? "desktop" : "app")} {string.Join(',', e.SupportedProtocols)}").Order());
        Assert.Equal(["notepad"], server.Favorites);

        server.Disconnect(true);
        Assert.Equal(["LoggingOut", "LoggedOut"], await log.Until("LoggedOut"));
        Assert.False(server.IsLoggedIn);
    }

    [Fact]
    public async Task ALaunchedDesktopConnectsStaysOnTheBrokerWhenDisconnectedAndIsGoneWhenLoggedOff()
    {
        using var server = HorizonFactory.CreateServer(new Uri("https://broker.example.test"));
        var log = await ConnectToPasswordStepAsync(server);
        Assert.True(server.SubmitWindowsPassword("alice", "secret".ToSecureString(), "CORP"));
        await log.Until("Loaded");
        using var desktop = server.LookupEntitlement("Windows 11");

        Assert.True(server.Launch(desktop));
        Assert.Equal(["Launching win11", "SessionReadyToConnect win11-1 Blast"], await log.Until("SessionReadyToConnect"));
        Assert.True(log.Session!.Connect(1920, 1080));
        Assert.Equal(["session.Connecting", "session.Loading", "session.Connected", "SessionConnected"], await log.Until("SessionConnected"));
        Assert.Equal(HorizonEntitlementConnectionState.Connected, desktop.ConnectionState);

        log.Session.Disconnect();
        Assert.Equal(["session.Disconnected The session was disconnected.", "SessionEnded win11-1"], await log.Until("SessionEnded"));
        Assert.Equal(HorizonEntitlementConnectionState.Disconnected, desktop.ConnectionState);
        Assert.Equal("win11-1", desktop.SessionId);

        Assert.True(server.LogoffDesktop("win11"));
        await log.Until("Loaded");
        Assert.Equal(HorizonEntitlementConnectionState.Unknown, desktop.ConnectionState);
        Assert.Null(desktop.SessionId);
    }

    /// <summary>
    /// Connects, accepts the disclaimer and waits until the broker asks for a password.
    /// </summary>
    private static async Task<EventLog> ConnectToPasswordStepAsync(IHorizonServer server)
    {
        var log = Watch(server);
        Assert.True(server.Connect());
        await log.Until("AuthenticationRequired");
        Assert.True(server.ContinueAuthentication());
        Assert.Equal(["AuthenticationRequired WindowsPassword"], await log.Until("AuthenticationRequired"));
        return log;
    }

    /// <summary>
    /// Records the server's events, and those of the session it offers, as text in the order they come.
    /// </summary>
    private static EventLog Watch(IHorizonServer server)
    {
        var log = new EventLog();
        server.AuthenticationRequired += auth => log.Add($"AuthenticationRequired {auth.AuthType}{(auth.Error is null ? "" : $" {auth.Error}")}");
        server.Authenticating += () => log.Add("Authenticating");
        server.AuthenticationFailed += error => log.Add($"AuthenticationFailed {error.Message}");
        server.LoggedIn += () => log.Add("LoggedIn");
        server.Loaded += _ => log.Add("Loaded");
        server.Launching += entitlement => log.Add($"Launching {entitlement.Id}");
        server.SessionReadyToConnect += session =>
        {
            log.Session = session;
            session.Connecting += () => log.Add("session.Connecting");
            session.Loading += () => log.Add("session.Loading");
            session.Connected += () => log.Add("session.Connected");
            session.Disconnected += reason => log.Add($"session.Disconnected {reason.Error}");
            log.Add($"SessionReadyToConnect {session.Id} {session.Protocol}");
        };
        server.SessionConnected += () => log.Add("SessionConnected");
        server.SessionEnded += session => log.Add($"SessionEnded {session.Id}");
        server.LoggingOut += () => log.Add("LoggingOut");
        server.LoggedOut += () => log.Add("LoggedOut");
        return log;
    }

    private sealed class EventLog
    {
        private readonly Channel<string> events = Channel.CreateUnbounded<string>();

        public IHorizonSession? Session { get; set; }

        public void Add(string text) => events.Writer.TryWrite(text);

        /// <summary>
        /// Reads the events that came since the last call, up to and with the first one of the given name.
        /// </summary>
        public async Task<List<string>> Until(string name)
        {
            var seen = new List<string>();
            do
            {
                seen.Add(await events.Reader.ReadAsync().AsTask().WaitAsync(Timeout));
            }
            while (seen[^1].Split(' ')[0] != name);
            return seen;
        }
    }
}
