using System.Collections.Concurrent;
using System.Reflection;
using Horizon.Client.Contracts;
using Horizon.Client.Models;
using Horizon.Client.Remote.Services;
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;
using Horizon.Client.Services;
using Horizon.Client.Tests.Sdk;
using Horizon.Client.ViewModels.Remote;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Xunit;

namespace Horizon.Client.Tests;

/// <summary>
/// Shares the engine with the other tests that run it, one class at a time.
/// </summary>
[Collection("engine")]
public class RemoteSessionTests(RunningClient client) : IClassFixture<RunningClient>
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

    [Fact]
    public async Task ALaunchedDesktopConnectsInItsRemoteWindowAndEndsWhenTheWindowCloses()
    {
        using var server = HorizonFactory.CreateServer(new Uri("https://broker.example.test"));
        var hzSession = await SignInAndLaunchAsync(server, "Windows 11");
        var ended = new TaskCompletionSource<string>();
        server.SessionEnded += s => ended.TrySetResult(s.Id);

        var window = Recorder<IRemoteWindowService>.Create();
        var sessionService = Recorder<ISessionService>.Create();
        var container = new DryIocContainerExtension();
        container.RegisterInstance<ILoggerFactory>(NullLoggerFactory.Instance);
        container.RegisterInstance(Recorder<IGroupPolicies>.Create().Proxy);
        container.RegisterInstance(Recorder<IPreference>.Create().Proxy);
        container.RegisterInstance(Recorder<IMonitorService>.Create().Proxy);
        container.RegisterInstance(Recorder<IClientApplicationStartupMode>.Create().Proxy);
        container.RegisterInstance<IEventAggregator>(new EventAggregator());
        container.RegisterInstance(window.Proxy);
        var connectionService = new SessionConnectionService(Recorder<IClientService>.Create().Proxy, container,
            container.Resolve<IGroupPolicies>(), NullLoggerFactory.Instance, container.Resolve<IPreference>());
        var session = new Session(hzSession, Recorder<IServer>.Create().Proxy, container.Resolve<IGroupPolicies>(),
            sessionService.Proxy, container.Resolve<IEventAggregator>(), connectionService);

        Assert.True(session.Connect(container.Resolve<IPreference>()));
        var viewModel = Assert.IsType<RemoteWindowViewModel>(window.Calls.First(c => c.Name == "Open").Args[0]);
        Assert.Same(session, viewModel.Session);
        await sessionService.Until("SessionConnected");
        Assert.Contains(window.Calls, c => c.Name == "set_IsVisible" && (bool)c.Args[0]!);

        // Closing the window disconnects the session; the server ends it and the window is told to close.
        window.Raise("Closed");
        Assert.Equal("win11-1", await ended.Task.WaitAsync(Timeout));
        await sessionService.Until("SessionDisconnected");
        await window.Until("CloseAsync");
    }

    private static async Task<IHorizonSession> SignInAndLaunchAsync(IHorizonServer server, string name)
    {
        var authentication = new TaskCompletionSource<HorizonAuthType>();
        var loaded = new TaskCompletionSource();
        var ready = new TaskCompletionSource<IHorizonSession>();
        server.AuthenticationRequired += auth => authentication.TrySetResult(auth.AuthType);
        server.Loaded += _ => loaded.TrySetResult();
        server.SessionReadyToConnect += session => ready.TrySetResult(session);
        Assert.True(server.Connect());
        Assert.Equal(HorizonAuthType.Disclaimer, await authentication.Task.WaitAsync(Timeout));
        authentication = new TaskCompletionSource<HorizonAuthType>();
        Assert.True(server.ContinueAuthentication());
        Assert.Equal(HorizonAuthType.WindowsPassword, await authentication.Task.WaitAsync(Timeout));
        Assert.True(server.SubmitWindowsPassword("alice", "secret".ToSecureString(), "CORP"));
        await loaded.Task.WaitAsync(Timeout);
        Assert.True(server.Launch(server.LookupEntitlement(name)));
        return await ready.Task.WaitAsync(Timeout);
    }

    /// <summary>
    /// An implementation of an interface that records its calls, keeps the handlers added to its
    /// events, and answers with empty values (another recorder for an interface).
    /// </summary>
    public class Recorder<T> : DispatchProxy where T : class
    {
        private readonly ConcurrentDictionary<string, Delegate?> handlers = new();
        private readonly ConcurrentDictionary<string, object?> answers = new();

        public ConcurrentQueue<(string Name, object?[] Args)> Calls { get; } = new();

        public T Proxy => (this as T)!;

        public static Recorder<T> Create() => (Recorder<T>)(object)DispatchProxy.Create<T, Recorder<T>>();

        public void Raise(string name) =>
            handlers.GetValueOrDefault($"add_{name}")?.DynamicInvoke(this, EventArgs.Empty);

        /// <summary>
        /// Waits until a call of the given name has been recorded.
        /// </summary>
        public async Task Until(string name)
        {
            var deadline = DateTime.UtcNow + Timeout;
            while (!Calls.Any(c => c.Name == name))
            {
                Assert.True(DateTime.UtcNow < deadline, $"{typeof(T).Name}.{name} was not called");
                await Task.Delay(20);
            }
        }

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            Calls.Enqueue((method!.Name, args ?? []));
            if (method.Name.StartsWith("add_") && args?[0] is Delegate handler)
            {
                handlers.AddOrUpdate(method.Name, handler, (_, old) => Delegate.Combine(old, handler));
                return null;
            }

            var type = method.ReturnType;
            if (type == typeof(void))
            {
                return null;
            }

            return answers.GetOrAdd(method.Name, _ =>
                type.IsValueType ? Activator.CreateInstance(type)
                : type == typeof(string) ? string.Empty
                : type.IsArray || (type.IsGenericType && type.IsAssignableFrom(type.GetGenericArguments()[0].MakeArrayType()))
                    ? Array.CreateInstance(type.IsArray ? type.GetElementType()! : type.GetGenericArguments()[0], 0)
                : type.IsInterface ? typeof(Recorder<>).MakeGenericType(type).GetMethod(nameof(Create))!.Invoke(null, null)
                : null);
        }
    }
}
