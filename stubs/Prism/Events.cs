// Replacement for the Prism library, which the package registry does not serve: only the members this project calls.
using System.Reflection;
using System.Runtime.CompilerServices;
using Avalonia.Threading;

namespace Prism.Events;

public enum ThreadOption
{
    PublisherThread,
    UIThread,
    BackgroundThread
}

public interface IEventAggregator
{
    TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
}

/// <summary>
/// Holds one event instance per event type.
/// </summary>
public class EventAggregator : IEventAggregator
{
    private readonly Dictionary<Type, EventBase> events = [];

    public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
    {
        lock (events)
        {
            if (!events.TryGetValue(typeof(TEventType), out var existing))
            {
                existing = new TEventType();
                events[typeof(TEventType)] = existing;
            }

            return (TEventType)existing;
        }
    }
}

/// <summary>
/// Disposing removes the subscription it was returned for.
/// </summary>
public sealed class SubscriptionToken(Action<SubscriptionToken> unsubscribe) : IDisposable
{
    private Action<SubscriptionToken>? unsubscribe = unsubscribe;

    public void Dispose()
    {
        Interlocked.Exchange(ref unsubscribe, null)?.Invoke(this);
    }
}

public abstract class EventBase
{
    private readonly List<Subscription> subscriptions = [];

    /// <summary>
    /// A subscriber that is an instance method is held weakly unless kept alive, so it does not
    /// keep its owner from being collected; lambdas over captured locals are held strongly because
    /// nothing else references their closure.
    /// </summary>
    private protected SubscriptionToken Add(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
    {
        // Prism holds every target weakly when keepSubscriberReferenceAlive is false, so a closure
        // subscribed there can be collected. This stub holds compiler-generated closure targets
        // strongly.
        var weak = !keepSubscriberReferenceAlive && action.Target is { } target
            && target.GetType().GetCustomAttribute<CompilerGeneratedAttribute>() is null;
        var subscription = new Subscription(threadOption, weak ? null : action,
            weak ? new WeakReference(action.Target) : null, action.Method, action.GetType());
        var token = new SubscriptionToken(Unsubscribe);
        subscription.Token = token;
        lock (subscriptions)
        {
            subscriptions.Add(subscription);
        }

        return token;
    }

    public virtual void Unsubscribe(SubscriptionToken token)
    {
        lock (subscriptions)
        {
            subscriptions.RemoveAll(s => s.Token == token);
        }
    }

    private protected void Deliver(object?[] arguments)
    {
        List<(Delegate Action, ThreadOption ThreadOption)> live = [];
        lock (subscriptions)
        {
            subscriptions.RemoveAll(s => s.GetAction() is null);
            live.AddRange(subscriptions.Select(s => (s.GetAction()!, s.ThreadOption)));
        }

        foreach (var (action, threadOption) in live)
        {
            switch (threadOption)
            {
                // This stub runs the subscriber inline when already on the UI thread and otherwise
                // posts to Avalonia's dispatcher. Prism always posts through the
                // SynchronizationContext it captured, so its UIThread delivery is never inline.
                case ThreadOption.UIThread when !Dispatcher.UIThread.CheckAccess():
                    Dispatcher.UIThread.Post(() => action.DynamicInvoke(arguments));
                    break;
                case ThreadOption.BackgroundThread:
                    Task.Run(() => action.DynamicInvoke(arguments));
                    break;
                default:
                    try
                    {
                        action.DynamicInvoke(arguments);
                    }
                    catch (TargetInvocationException e) when (e.InnerException is not null)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e.InnerException);
                    }
                    break;
            }
        }
    }

    private sealed class Subscription(ThreadOption threadOption, Delegate? strong, WeakReference? target, MethodInfo method, Type delegateType)
    {
        public ThreadOption ThreadOption { get; } = threadOption;

        public SubscriptionToken? Token { get; set; }

        public Delegate? GetAction()
        {
            if (strong is not null)
            {
                return strong;
            }

            var owner = target!.Target;
            return owner is null ? null : method.CreateDelegate(delegateType, owner);
        }
    }
}

public class PubSubEvent : EventBase
{
    public SubscriptionToken Subscribe(Action action) => Subscribe(action, ThreadOption.PublisherThread);

    public SubscriptionToken Subscribe(Action action, ThreadOption threadOption) => Add(action, threadOption, false);

    public virtual void Publish() => Deliver([]);
}

public class PubSubEvent<TPayload> : EventBase
{
    public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread);

    public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

    public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) =>
        Add(action, threadOption, keepSubscriberReferenceAlive);

    public virtual void Publish(TPayload payload) => Deliver([payload]);
}
