/*
 * Opens a RemoteWindow on each call to Open and relays its lifecycle, activation, scaling and
 * screen changes through the service's own events. Open must run before the other members, because
 * most setters dereference Window without a check while the getters fall back to defaults. The
 * engine host is taken from the remote context or built over it. It is resized to the pixel size
 * of the RemoteHost panel, attached in SetRemoteHostReady and disposed when the window closes.
 * Fullscreen saves the earlier state so ExitFullscreen can restore it, and dialogs stack inside
 * the window's DialogHost.
 */
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Remote.Services;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Horizon.Client.Views.Remote;
using Microsoft.Extensions.Logging;
using IDialogParameters = Prism.Services.Dialogs.IDialogParameters;

namespace Horizon.Client.Services;

/// <summary>
/// Shows a session in one Avalonia window that hosts the engine's remote view (on X11 the engine
/// draws into the window's own X11 id).
/// </summary>
public class SingleRemoteWindowService(IContainerExtension container, ILoggerFactory loggerFactory) : IRemoteWindowService
{
    private readonly ILogger logger = loggerFactory.GetLogger<SingleRemoteWindowService>();
    private IHorizonRemoteHost? remoteHost;
    /// <summary>
    /// Set on the first Opened so that Initialized is raised at most once.
    /// </summary>
    private bool initialized;
    /// <summary>
    /// Stack of the dialog views put in DialogHost; the last entry is the one shown.
    /// </summary>
    private readonly List<Control> dialogs = [];

    /// <summary>
    /// Null until Open runs; setters that use Window! throw before then.
    /// </summary>
    protected RemoteWindow? Window { get; private set; }

    public event EventHandler? Initialized;

    public event EventHandler? Loaded;

    public event EventHandler? Closed;

    public event EventHandler<CancelEventArgs>? Closing;

    public event EventHandler? Activated;

    public event EventHandler? Deactivated;

    public event EventHandler? DpiChanged;

    public event EventHandler? WorkareaChanged;

    public virtual void Open(object viewModel, IHorizonRemoteContext remoteContext)
    {
        // Each call replaces Window, so every member acts on the most recently opened window.
        var window = Window = new RemoteWindow { DataContext = viewModel };
        window.Opened += (_, _) =>
        {
            if (!initialized)
            {
                initialized = true;
                Initialized?.Invoke(this, EventArgs.Empty);
            }
        };
        window.Loaded += (_, _) => Loaded?.Invoke(this, EventArgs.Empty);
        window.Closing += (_, e) => Closing?.Invoke(this, e);
        window.Closed += (_, _) =>
        {
            // Marked disposed first, so IsWindow is already false while the Closed subscribers
            // run.
            IsDisposed = true;
            remoteHost?.Dispose();
            Closed?.Invoke(this, EventArgs.Empty);
        };
        window.Activated += (_, _) => Activated?.Invoke(this, EventArgs.Empty);
        window.Deactivated += (_, _) => Deactivated?.Invoke(this, EventArgs.Empty);
        window.ScalingChanged += (_, _) => DpiChanged?.Invoke(this, EventArgs.Empty);
        window.Screens.Changed += (_, _) => WorkareaChanged?.Invoke(this, EventArgs.Empty);

        // The engine's view needs its parent before the session connects.
        var handle = window.TryGetPlatformHandle()?.Handle ?? IntPtr.Zero;
        // The handle is zero when the window has no platform handle yet.
        remoteContext.TopWindow = handle;
        // A host already on the context is reused; otherwise a new one is built over the context.
        remoteHost = remoteContext.RemoteHost ?? new HorizonRemoteHost(remoteContext);
        var host = window.FindControl<Panel>("RemoteHost")!;
        // Panel sizes are logical units, so they are scaled to device pixels: an 800 by 600 panel
        // at RenderScaling 1.5 resizes the engine view to 1200 by 900.
        host.SizeChanged += (_, e) => ResizeRemoteHost((e.NewSize.Width * window.RenderScaling).ToInt32(),
            (e.NewSize.Height * window.RenderScaling).ToInt32());
        logger.For().Info("The remote window is open for its session, native handle 0x{Handle:X}.", handle);
    }

    public bool IsWindow => Window is not null && !IsDisposed;

    public bool IsDisposed { get; private set; }

    public bool IsVisible
    {
        get => Window?.IsVisible ?? false;
        set
        {
            // Unlike the other setters, this one is ignored before Open and after the window
            // closes.
            if (IsWindow)
            {
                Window!.IsVisible = value;
            }
        }
    }

    public bool Topmost
    {
        get => Window?.Topmost ?? false;
        set => Window!.Topmost = value;
    }

    public bool AllowShadeBar { get; set; }

    public bool InitialPinState { get; set; }

    public bool CanResize
    {
        get => Window?.CanResize ?? false;
        set => Window!.CanResize = value;
    }

    public bool IsGrabbed { get; set; }

    public bool IsRemoteEnabled
    {
        get => Window?.FindControl<Panel>("RemoteHost")?.IsEnabled ?? false;
        set => Window!.FindControl<Panel>("RemoteHost")!.IsEnabled = value;
    }

    public double MinWidth
    {
        get => Window?.MinWidth ?? 0;
        set => Window!.MinWidth = value;
    }

    public double MinHeight
    {
        get => Window?.MinHeight ?? 0;
        set => Window!.MinHeight = value;
    }

    public WindowState WindowState
    {
        get => Window?.WindowState ?? WindowState.Normal;
        set => Window!.WindowState = value;
    }

    /// <summary>
    /// WindowedState and WindowedBounds hold what ExitFullscreen restores.
    /// </summary>
    public WindowState WindowedState { get; set; }

    public Rect WindowedBounds { get; set; }

    /// <summary>
    /// The monitor the window's top left corner is on; the primary one when none holds it.
    /// </summary>
    public IMonitor Monitor
    {
        get
        {
            // The window's top-left pixel position is tested against each monitor's bounds; before
            // Open the point is 0,0.
            var monitors = container.Resolve<IMonitorService>();
            var position = Window?.Position ?? default;
            return monitors.AllMonitors.FirstOrDefault(m => m.Bounds.Contains(new Point(position.X, position.Y))) ?? monitors.Primary;
        }
    }

    /// <summary>
    /// Returns the handle only while the window is active, and 0 otherwise.
    /// </summary>
    public nint GetFocusedWindow() => Window?.IsActive == true ? Window.TryGetPlatformHandle()?.Handle ?? 0 : 0;

    /// <summary>
    /// Posts the action to the UI thread's queue, so it runs later even when called from the UI
    /// thread.
    /// </summary>
    public void Async(Action action) => Dispatcher.UIThread.Post(action);

    public void Close() => Window?.Close();

    /// <summary>
    /// The callback runs on the UI thread after Close, even when no window was ever opened.
    /// </summary>
    public void CloseAsync(Action? closed = null) => Async(() =>
    {
        Close();
        closed?.Invoke();
    });

    public void HideAsync(Action? hidden = null) => Async(() =>
    {
        Window?.Hide();
        hidden?.Invoke();
    });

    public void Restore() => WindowState = WindowState.Normal;

    public void SetActive() => Window?.Activate();

    public void SetForeground() => Window?.Activate();

    /// <summary>
    /// Attaches the engine's view to the window once the window is laid out.
    /// </summary>
    public void SetRemoteHostReady() => remoteHost?.AttachWindow(Window?.TryGetPlatformHandle()?.Handle ?? IntPtr.Zero);

    /// <summary>
    /// Bounds are in device pixels, as the monitors give them.
    /// </summary>
    public void SetWindowPos(Rect bounds)
    {
        // A default Rect stands for no saved bounds, so the window is left where it is.
        if (!IsWindow || bounds == default)
        {
            return;
        }

        // Position takes device pixels directly, but Width and Height are logical, so a bounds
        // 2560 wide at DesktopScaling 2 gives a Width of 1280.
        var scaling = Window!.DesktopScaling;
        Window.Position = new PixelPoint(bounds.X.ToInt32(), bounds.Y.ToInt32());
        Window.Width = bounds.Width / scaling;
        Window.Height = bounds.Height / scaling;
    }

    public void SetWindowPlacement(Rect bounds)
    {
        // Saves the bounds as the windowed placement that ExitFullscreen later restores.
        WindowedBounds = bounds;
        SetWindowPos(bounds);
    }

    public void ResizeRemoteHost(int width, int height) => remoteHost?.ResizeView(width, height);

    public void EnterFullscreen(IEnumerable<IMonitor>? monitors)
    {
        if (!IsWindow)
        {
            return;
        }

        // Entering fullscreen again keeps the state saved before the first entry instead of
        // recording FullScreen.
        if (Window!.WindowState != WindowState.FullScreen)
        {
            WindowedState = Window.WindowState;
        }

        if (monitors?.Any() == true)
        {
            // The window moves to the bounds that GetBounds gives for the chosen monitors before
            // it switches state.
            SetWindowPos(monitors.GetBounds());
        }

        Window.WindowState = WindowState.FullScreen;
    }

    public void ExitFullscreen()
    {
        if (!IsWindow)
        {
            return;
        }

        // A saved state of FullScreen would leave the window fullscreen, so that case becomes
        // Normal.
        Window!.WindowState = WindowedState == WindowState.FullScreen ? WindowState.Normal : WindowedState;
        // Only a Normal window gets its saved bounds back, and SetWindowPos skips default bounds.
        if (Window.WindowState == WindowState.Normal)
        {
            SetWindowPos(WindowedBounds);
        }
    }

    /// <summary>
    /// In fullscreen the command bar is the shade, shown only where allowed; windowed, it is always shown.
    /// </summary>
    public void ShowShadeBar(bool show)
    {
        if (Window?.FindControl<StackPanel>("CommandBar") is { } commandBar)
        {
            // For example, show true with AllowShadeBar false hides the bar, while show false
            // displays it whatever AllowShadeBar is.
            commandBar.IsVisible = !show || AllowShadeBar;
        }
    }

    /// <summary>
    /// This window's shade does not hide by itself, so an open flyout changes nothing.
    /// </summary>
    public void EvaluateShadeBarAutoHideStatus(bool flyoutOpen)
    {
    }

    public void ShowOverlaidContent(object viewModel)
    {
        if (Window?.FindControl<ContentControl>("Overlay") is { } overlay)
        {
            // Whatever view model is passed, the overlay always shows a NetworkLostView.
            overlay.Content = new NetworkLostView { DataContext = viewModel };
        }
    }

    public void HideOverlaidContent()
    {
        if (Window?.FindControl<ContentControl>("Overlay") is { } overlay)
        {
            overlay.Content = null;
        }
    }

    /// <summary>
    /// The view is the one named like the view model (ViewModels.Remote.XViewModel shows Views.Remote.XView),
    /// shown over the remote display until the view model asks to close; then the dialog it covered is shown again.
    /// </summary>
    public void ShowDialog(object viewModel, IDialogParameters? parameters = null, Action<DialogResult>? closed = null)
    {
        // Without a DialogHost control nothing is shown and the callback never runs.
        if (Window?.FindControl<ContentControl>("DialogHost") is not { } dialogHost)
        {
            return;
        }

        // Horizon.Client.ViewModels.Remote.XViewModel becomes Horizon.Client.Views.Remote.XView.
        // That type must exist in the RemoteWindow assembly and have a parameterless constructor,
        // or CreateInstance throws.
        var name = viewModel.GetType().FullName!.Replace(".ViewModels.", ".Views.").Replace("ViewModel", "View");
        var view = (Control)Activator.CreateInstance(typeof(RemoteWindow).Assembly.GetType(name)!)!;
        view.DataContext = viewModel;
        // The new view goes on top of the stack and replaces what DialogHost shows.
        dialogs.Add(view);
        dialogHost.Content = view;
        // Only IDialogAware view models are given a way to close and leave the stack.
        if (viewModel is IDialogAware dialog)
        {
            void OnRequestClose(DialogResult result)
            {
                // Unsubscribing first means a repeated close request does nothing; the dialog
                // underneath, if any, is shown again.
                dialog.RequestClose -= OnRequestClose;
                dialogs.Remove(view);
                dialogHost.Content = dialogs.LastOrDefault();
                dialog.OnDialogClosed(result);
                closed?.Invoke(result);
            }

            dialog.RequestClose += OnRequestClose;
            // Runs after the view is shown, with empty parameters when none were given.
            dialog.OnDialogOpened(parameters ?? new DialogParameters());
        }
    }

    /// <summary>
    /// Shown as a separate dialog window instead of in DialogHost, with no close button and no
    /// owner, so it opens centred on the screen.
    /// </summary>
    public Task<DialogResult> ShowContentDialogAsync(string title, string content, string primaryButton,
        string secondaryButton, DialogButton defaultButton) =>
        container.Resolve<IDialogService>().ShowContentAsync(title, (object)content, primaryButton, secondaryButton, null,
            defaultButton, null);
}
