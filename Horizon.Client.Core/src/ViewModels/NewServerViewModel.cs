using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;

namespace Horizon.Client.ViewModels;

/// <summary>
/// Represents the view model for adding or connecting to a new server.
/// </summary>
public partial class NewServerViewModel(
    IEventAggregator eventAggregator,
    IServerService serverService,
    IPreference preference) : ViewModelBase
{
    /// <summary>
    /// Establishes a connection to the server using the current URL.
    /// </summary>
    /// <remarks>No connection is made if the server cannot be created from the current URL. After
    /// initiating the connection, the view is cancelled.</remarks>
    [RelayCommand(CanExecute = nameof(CanConnect))]
    public void Connect()
    {
        // CanConnect applies the same trim and HTTPS build, so this runs only for input that
        // yields a URI, but CreateServer can still return null.
        var server = serverService.CreateServer(Url?.Trim().BuildHttpsUri());

        if (server is null)
        {
            return;
        }

        // Store the raw URL input exactly as the user typed it.
        server.RawInputUrl = Url;

        // PendingAutoConnect is only ever set to true here, so an unchecked box leaves the
        // server's existing value as it was.
        if (IsAutoConnect)
        {
            server.PendingAutoConnect = true;
        }

        server.Connect();
        Cancel();
    }

    /// <summary>
    /// This is re-evaluated on every Url change through NotifyCanExecuteChangedFor, so the Connect
    /// button follows the typed text.
    /// </summary>
    public bool CanConnect() => !string.IsNullOrWhiteSpace(Url) && Url.Trim().BuildHttpsUri() is not null;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConnectCommand))]
    public partial string Url { get; set; } = string.Empty;

    [ObservableProperty]
    public partial bool IsAutoConnect { get; set; }

    /// <summary>
    /// Cancels adding the new server and notifies the event aggregator of the cancellation.
    /// </summary>
    [RelayCommand]
    public void Cancel()
    {
        Url = string.Empty;
        IsAutoConnect = false;
        eventAggregator.GetEvent<NewServerCancelledEvent>().Publish();
    }

}
