/*
 * Runs callbacks on the thread identified by ManagedThreadId, either blocking for the result or
 * returning a Task. Locale is a string.
 */
using System;
using System.Threading.Tasks;

namespace Horizon.Client.SDK;

public interface IHorizonUIThread
{
    int ManagedThreadId { get; }

    string Locale { get; }

    void Invoke(Action callback);

    TResult Invoke<TResult>(Func<TResult> callback);

    Task InvokeAsync(Action callback);

    Task<TResult> InvokeAsync<TResult>(Func<TResult> callback);
}
