/*
 * Binds one storage drive to a connect toggle, showing its name, description and state text. The
 * pending and connected flags start from the drive's state; the drive's Connected and Disconnected
 * events then update both flags and notify the view. Dispose detaches those handlers and disposes
 * the drive if it implements IDisposable.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Microsoft.Extensions.Logging;
using Prism.DryIoc;
using Prism.Mvvm;

namespace Horizon.Client.ViewModels.Settings;

public class StorageDriveViewModel : BindableBase, IStorageDriveView
{
    private readonly IHorizonStorageDrive storageDrive;
    private readonly ILogger logger;
    private bool isPending;
    private bool isConnected;
    private bool disposed;
    public string Name { get { return storageDrive.Name;} }
    public string Description { get { return storageDrive.Description;} }

    public string StorageDriveStateText { get { return storageDrive.State.GetDescription();} }

    public bool IsAvailable { get { return storageDrive.State.IsAvailable();} }

    public bool IsEnabled
    {
        get
        {
            // The toggle is greyed out while a connect or disconnect request is outstanding, not
            // only while the drive is unavailable.
            return storageDrive.State.IsAvailable() && !isPending;
        }
    }

    public bool IsConnected
    {
        get { return isConnected; }
        // The request marks the drive pending. Only a Connect call that returns true sets
        // connected at once. If Connect returns false, or on any disconnect, the flags change only
        // when a Connected or Disconnected event arrives, and until then the toggle stays
        // disabled.
        set
        {
            isPending = true;
            if (value)
            {
                logger.LogDebug($"Connect to storage drive {storageDrive.Name}");
                if (storageDrive.Connect())
                {
                    isPending = false;
                    isConnected = true;
                }
            }
            else
            {
                logger.LogDebug($"Disconnect to storage drive {storageDrive.Name}");
                storageDrive.Disconnect();
            }
            RaisePropertyChanged(nameof(IsEnabled));
        }
    }

    public StorageDriveViewModel(IHorizonStorageDrive storageDrive, ILogger logger)
    {
        this.storageDrive = storageDrive;
        this.logger = logger;
        isPending = storageDrive.State.IsPending();
        isConnected = storageDrive.State.IsConnected();
        this.storageDrive.Connected += OnConnected;
        this.storageDrive.Disconnected += OnDisconnected;
    }

    private void OnConnected()
    {
        OnConnectionStateChanged(true);
    }

    private void OnDisconnected()
    {
        OnConnectionStateChanged(false);
    }

    /// <summary>
    /// Called from the drive's events: it clears the pending flag and notifies both properties, so
    /// the toggle shows the real state and becomes usable again.
    /// </summary>
    private void OnConnectionStateChanged(bool connected)
    {
        isPending = false;
        isConnected = connected;
        RaisePropertyChanged(nameof(IsConnected));
        RaisePropertyChanged(nameof(IsEnabled));
    }

    public void Dispose()
    {
        Dispose(true);
    }

    protected virtual void Dispose(bool disposing)
    {
        // A second Dispose call returns here, so the handlers are not removed twice and the drive
        // is not disposed twice.
        if (disposed)
        {
            return;
        }
        
        if (disposing)
        {
            storageDrive.Connected -= OnConnected;
            storageDrive.Disconnected -= OnDisconnected;
            (storageDrive as IDisposable)?.Dispose();
        }

        disposed = true;
    }
}
