/*
 * Runs one sign-in status check at a time for a server and blocks the scheduler until the server
 * reports the check finished. RequestAction keeps the first request while the server is logged in
 * and ignores the rest. Execute sends that request once and keeps returning true afterwards. The
 * done event clears this state and publishes EntitlementRequestEvent, which makes the scheduler
 * run Process again.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Models.Requests;
using Microsoft.Extensions.Logging;
using Prism.Events;

namespace Horizon.Client.Models.EntitlementActionSchedule;

public class GetAuthStatusHandler
{
    private readonly ILogger logger;
    private readonly IServer server;

    private readonly IEventAggregator eventAggregator;
    private SubscriptionToken eventToken;
    private bool disposed = false;

    /// <summary>
    /// Set when the request is sent and cleared only by the done event.
    /// </summary>
    private bool inProgress = false;
    private GetAuthStatusRequest? request;

    protected virtual void Dispose(bool disposing)
    {
        if (disposed == true)
        {
            return;
        }

        if (disposing)
        {
            this.eventToken.Dispose();
            logger.For().Trace("Disposing GetAuthStatusHandler.");
        }
        disposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
    }

    public GetAuthStatusHandler(ILogger logger, IServer server, IEventAggregator eventAggregator)
    {
        this.logger = logger;
        this.server = server;
        this.eventAggregator = eventAggregator;

        bool useBackground = true;
        // The subscription lasts for the handler's whole life with a strong reference, and only
        // Dispose removes it.
        this.eventToken = this.eventAggregator.GetEvent<GetAuthStatusDoneEvent>().Subscribe(GetAuthStatusDone, ThreadOption.UIThread, useBackground);
    }

    internal bool Execute()
    {
        // While the done event is awaited, returning true keeps the scheduler's other actions
        // waiting without sending again.
        if (inProgress)
        {
            return true;
        }

        if (request == null)
        {
            return false;
        }

        this.logger.For().Debug("GetAuthStatus request is sent to {ServerURL}.", server.Uri);
        inProgress = true;
        request?.Execute(server);
        return true;
    }

    internal void RequestAction(IEntitlementAction action)
    {
        GetAuthStatusRequest? request = action as GetAuthStatusRequest;
        if (request == null)
        {
            return;
        }

        // A request that arrives while the server is not logged in is dropped, not held for later.
        if (server.IsLoggedIn == false)
        {
            this.logger.For().Debug("Ignore GetAuthStatus request due to {ServerURL} is not logged in.", server.Uri);
            return;
        }

        if (this.request == null)
        {
            this.logger.For().Debug("GetAuthStatus request is enqueued to {ServerURL}.", server.Uri);
            this.request = request;
        }
        else
        {
            this.logger.For().Debug("Ignore the GetAuthStatus request due to there is alreay one in {ServerURL}.", server.Uri);
        }
    }

    private void GetAuthStatusDone(IServer server)
    {
        if (this.server != server)
        {
            return;
        }

        this.logger.For().Debug("GetAuthStatus request is done in {ServerURL}.", server.Uri);
        inProgress = false;
        request = null;
        // Publishing this event is what resumes the actions that were waiting behind the status
        // check.
        this.eventAggregator.GetEvent<EntitlementRequestEvent>().Publish(server);
    }
}
