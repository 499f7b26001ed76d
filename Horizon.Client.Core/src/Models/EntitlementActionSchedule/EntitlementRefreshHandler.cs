/*
 * Keeps one server's refresh requests in a queue and has the scheduler run the head request until
 * the server reports the load finished. Execute runs the head without removing it, and RefreshDone
 * removes one entry, so a queued refresh holds back the scheduler's other actions for as long as
 * it is there. A forced request is always queued, while a normal one is queued only when nothing
 * is waiting.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Models.Requests;
using Horizon.Client.SDK;
using Microsoft.Extensions.Logging;
using Prism.Events;

namespace Horizon.Client.Models.EntitlementActionSchedule;

public class EntitlementRefreshHandler
{
    private readonly ILogger logger;
    private readonly IServer server;
    private readonly IEventAggregator eventAggregator;
    private bool disposed = false;
    /// <summary>
    /// The head entry is the refresh being run; only RefreshDone takes it out.
    /// </summary>
    private ConcurrentQueue<IEntitlementAction> refreshActions = new ConcurrentQueue<IEntitlementAction>();
    protected List<SubscriptionToken> subscriptionTokens = new List<SubscriptionToken>();

    public EntitlementRefreshHandler(ILogger logger, IServer server, IEventAggregator eventAggregator)
    {
        this.logger = logger;
        this.server = server;
        this.eventAggregator = eventAggregator;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposed == true)
        {
            return;
        }

        if (disposing)
        {
            subscriptionTokens.ForEach(token => token.Dispose());
            subscriptionTokens.Clear();
            logger.For().Debug("Disposing EntitlementRefreshHandler.");
        }
        disposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
    }

    public void RefreshDone(IServer server)
    {
        // Calls for another server are ignored. Each call removes one entry, so with two forced
        // requests queued, the next Execute after the first finishes runs the second.
        if (this.server != server)
        {
            return;
        }

        logger.For().Debug("The server {ServerUri} received {EventName}.", server.Uri, "EntitlementLoadedEvent");
        if (refreshActions.IsEmpty)
        {
            return;
        }

        logger.For().Debug("The refresh request will be removed as refreshment done.");
        refreshActions.TryDequeue(out _);
    }

    internal void RequestAction(IEntitlementAction action)
    {
        if (action is not EntitlementRefreshRequest)
        {
            return;
        }

        EntitlementRefreshRequest request = (EntitlementRefreshRequest)action;

        // Forced requests queue behind others and each runs in turn. A normal request is dropped
        // if any refresh, forced or not, is already waiting.
        if (request.Forcibly)
        {
            logger.For().Trace("Force refresh request is enqueued.");
            refreshActions.Enqueue(action);
            return;
        }

        if (refreshActions.IsEmpty)
        {
            logger.For().Trace("Normal refresh request is enqueued.");
            refreshActions.Enqueue(action);
            return;
        }

        logger.For().Trace("Normal refresh request is ignored.");
    }

    internal bool Execute()
    {
        if (refreshActions.IsEmpty)
        {
            logger.For().Trace("There is no pending refresh request.");
            return false;
        }

        // TryPeek leaves the request at the head, so each Execute call runs it again until
        // RefreshDone removes it. The true result tells the scheduler to hold back its other
        // actions.
        if (!refreshActions.TryPeek(out IEntitlementAction action))
        {
            logger.For().Error("Failed to peek the refresh request from the queue.");
            return false;
        }

        logger.For().Info("Start the refresh request.");
        action!.Execute(server);
        return true;
    }
}
