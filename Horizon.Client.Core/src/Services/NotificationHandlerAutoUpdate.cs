/*
 * Turns an auto-update notification click into a request to open the software-update settings
 * page. BuildAction writes a state into a notification URI that uses the shared scheme and host,
 * with this handler's action as the path. Execute reads that state back and, for the available or
 * downloaded states, publishes a settings navigation event whose Category is SoftwareUpdate.
 */
using System;
using Microsoft.AspNetCore.WebUtilities;
using Common = Prism.Common;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Prism.Events;
using Prism.Regions;

namespace Horizon.Client.Services;


public class NotificationHandlerAutoUpdate : INotificationHandler
{
    public const string Action = "autoUpdate";

    public const string UpdateAvailable = "available";

    public const string UpdateDownloaded = "downloaded";

    private const string State = "state";

    private IEventAggregator eventAggregator;

    public NotificationHandlerAutoUpdate(IEventAggregator eventAggregator)
    {
        this.eventAggregator = eventAggregator;
    }

    public static Uri BuildAction(string state)
    {
        // Adding to an empty base yields only the query text, so BuildAction("available") produces
        // a query of ?state=available.
        return new UriBuilder { Scheme = NotificationHandlerService.Scheme, Host = NotificationHandlerService.Host, Path = Action, Query = QueryHelpers.AddQueryString("", State, state), }.Uri;
    }

    public void Execute(Uri uri)
    {
        var query = QueryHelpers.ParseQuery(uri.Query.ToString());
        var state = query[State]!.ToString();

        // The error state returns early, and any other unrecognized state also ends without
        // navigating.
        if (state == "error")
        {
            return;
        }

        if (state == UpdateAvailable || state == UpdateDownloaded)
        {
            var parameters = new NavigationParameters();
            parameters.Add("Category", SettingType.SoftwareUpdate.ToString());
            eventAggregator!.GetEvent<ClientSettingsNavigationEvent>().Publish(parameters);
        }
    }
}
