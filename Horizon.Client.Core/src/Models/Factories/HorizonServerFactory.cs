/*
 * Builds the SDK server object for a configured server and returns null for a null input.
 */
namespace Horizon.Client.Models.Factories;

using System;
using Microsoft.AspNetCore.WebUtilities;
using Horizon.Client.Contracts;
using Horizon.Client.Models.Contracts;
using Horizon.Client.SDK;

public class HorizonServerFactory(IHorizonClient client) : IHorizonServerFactory
{
    public IHorizonServer Create(IServer server)
    {
        if (server == null)
        {
            return null;
        }

        // A non-empty Mid is appended as a mid query parameter, so a URI with no query gains
        // ?mid=value. The Guid comes from the server preference.
        var builder = new UriBuilder(server.Uri);

        if (!string.IsNullOrEmpty(server.ParametricPreference?.Mid))
        {
            builder.Query = QueryHelpers.AddQueryString(builder.Query, "mid", server.ParametricPreference.Mid);
        }

        return new HorizonServer(builder.Uri)
        {
            Guid = server.ServerPreference.Guid
        };
    }
}
