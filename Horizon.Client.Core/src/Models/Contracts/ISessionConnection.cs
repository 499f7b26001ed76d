using Horizon.Client.SDK;

namespace Horizon.Client.Models.Contracts;

/// <summary>
/// The remote side of a session, told about the session's life and display changes.
/// </summary>
public interface ISessionConnection
{
    void OnConnected();

    void OnDisconnected(string? error);

    void OnDisplayLayoutChanged(HorizonDesktopLayout layout, int width, int height, IList<int>? monitors);

    void OnSwitchTo();

    void OnMinimize();
}
