/*
 * Prism event for general server errors that also keeps its own hook registry. Hook, RegisterHook
 * and UnregisterHook all delegate to a single EventHook per event instance, and RegisterHook
 * returns a token. The args carry the server, the error kind, a message and a nullable exit code.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerGeneralErrorEvent : PubSubEvent<ServerGeneralErrorEventArgs>, IHookableEvent<ServerGeneralErrorEventArgs>
{
    private EventHook<ServerGeneralErrorEventArgs> hooks = new();

    public bool Hook(ServerGeneralErrorEventArgs args) => hooks.Hook(args);
    
    public IEventHookToken RegisterHook(Func<ServerGeneralErrorEventArgs, bool> hook) => hooks.Register(hook);

    public void UnregisterHook(Func<ServerGeneralErrorEventArgs, bool> hook) => hooks.Unregister(hook);
}


public class ServerGeneralErrorEventArgs
{
    public IServer Server { get; set; }

    public ErrorTypes Kind { get; set; }
    public string Message { get; set; }
    public ExitCode? ExitCode { get; set; }
}
