using Horizon.Client.SDK;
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

public class HorizonServerEventTests(RunningClient client) : IClassFixture<RunningClient>
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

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
}
