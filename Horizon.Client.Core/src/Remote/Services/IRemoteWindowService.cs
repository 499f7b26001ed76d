using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Prism.Services.Dialogs;

namespace Horizon.Client.Remote.Services;

/// <summary>
/// The window a remote session is shown in, as its view model drives it.
/// </summary>
public interface IRemoteWindowService
{
    event EventHandler Initialized;

    event EventHandler Loaded;

    event EventHandler Closed;

    event EventHandler<CancelEventArgs> Closing;

    event EventHandler Activated;

    event EventHandler Deactivated;

    event EventHandler DpiChanged;

    event EventHandler WorkareaChanged;

    /// <summary>
    /// Shows the window for the view model and hosts the session's remote view in it.
    /// </summary>
    void Open(object viewModel, IHorizonRemoteContext remoteContext);

    bool IsWindow { get; }

    bool IsDisposed { get; }

    bool IsVisible { get; set; }

    bool Topmost { get; set; }

    bool AllowShadeBar { get; set; }

    bool InitialPinState { get; set; }

    bool CanResize { get; set; }

    bool IsGrabbed { get; set; }

    bool IsRemoteEnabled { get; set; }

    double MinWidth { get; set; }

    double MinHeight { get; set; }

    WindowState WindowState { get; set; }

    WindowState WindowedState { get; set; }

    Rect WindowedBounds { get; set; }

    IMonitor Monitor { get; }

    nint GetFocusedWindow();

    void Async(Action action);

    void Close();

    void CloseAsync(Action? closed = null);

    void HideAsync(Action? hidden = null);

    void Restore();

    void SetActive();

    void SetForeground();

    void SetRemoteHostReady();

    void SetWindowPos(Rect bounds);

    void SetWindowPlacement(Rect bounds);

    void ResizeRemoteHost(int width, int height);

    void EnterFullscreen(IEnumerable<IMonitor>? monitors);

    void ExitFullscreen();

    void ShowShadeBar(bool show);

    void EvaluateShadeBarAutoHideStatus(bool flyoutOpen);

    void ShowOverlaidContent(object viewModel);

    void HideOverlaidContent();

    /// <summary>
    /// Shows the dialog whose view belongs to the view model over the remote window.
    /// </summary>
    void ShowDialog(object viewModel, IDialogParameters? parameters = null, Action<DialogResult>? closed = null);

    Task<DialogResult> ShowContentDialogAsync(string title, string content, string primaryButton,
        string secondaryButton, DialogButton defaultButton);
}
