using Horizon.Client.Contracts;

namespace Horizon.Client.Models.Contracts;

/// <summary>
/// Opens the remote connection of a session.
/// </summary>
public interface ISessionConnectionService
{
    /// <summary>
    /// Returns the connection, or null when connecting fails.
    /// </summary>
    ISessionConnection? Connect(ISession session);
}
