/*
 * Counts outstanding deferrals with atomic increments and calls the required completion handler
 * whenever Decrement brings the count to zero, so each return to zero calls it again; Complete
 * calls the handler directly.
 */
using System;
using System.CodeDom.Compiler;
using System.Threading;
using System.Diagnostics.CodeAnalysis;

namespace Horizon.Client.Primitives;

public class Deferral
{
    private readonly DeferralCompletedHandler handler;
    private int deferralCount;

    public Deferral(DeferralCompletedHandler completedHandler)
    {
        handler = completedHandler ?? throw new ArgumentNullException("completedHandler", "Completion delegate cannot be null");
    }

    public void Complete()
    {
        handler?.Invoke();
    }

    public void Increment()
    {
        Interlocked.Increment(ref deferralCount);
    }

    public void Decrement()
    {
        if (Interlocked.Decrement(ref deferralCount) == 0)
        {
            Complete();
        }
    }
}
