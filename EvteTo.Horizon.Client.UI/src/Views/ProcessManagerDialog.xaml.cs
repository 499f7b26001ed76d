/*
 * Hosts a process manager dialog that closes itself when it loses activation to another window
 * while a mouse button is held, and that stays visible and active while it has an owner. A hook on
 * the window procedure watches for deactivation. View model events open a one-second period in
 * which one deactivation is ignored, so a deactivation that follows an activation request does not
 * close the dialog. The suppress flag, the timer and the close flag are shared by the event
 * handlers, the hook and the timer tick. OnClosed detaches everything that was attached.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Prism.Services.Dialogs;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.UI.ViewModels;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace EvteTo.Horizon.Client.UI.Views;

public partial class ProcessManagerDialog : Window, IDialogWindow
{
    /// <summary>
    /// WM_ACTIVATE message id and its WA_INACTIVE low-word state, plus the virtual-key codes for
    /// the left and right mouse buttons that IsPointerButtonDown queries.
    /// </summary>
    private const int WM_ACTIVATE = 6;
    private const int WA_INACTIVE = 0;
    private const int VK_LBUTTON = 1;
    private const int VK_RBUTTON = 2;

    private ProcessManagerViewModel viewModel;
    /// <summary>
    /// Set by an activation request, then cleared by whichever comes first: the next deactivation,
    /// the timer tick or a failure report.
    /// </summary>
    private bool suppressCloseOnActivation;
    private DispatcherTimer activationSuppressTimer;
    /// <summary>
    /// Set once a close has been queued, so later deactivations before the window closes do not
    /// queue Close again.
    /// </summary>
    private bool closeRequested;
    private HwndSource hwndSource;

    static ProcessManagerDialog()
    {
        // Gives this window its own Visibility metadata with a coerce callback, so every
        // Visibility assignment passes through CoerceVisibilityValue.
        VisibilityProperty.AddOwner(
            typeof(ProcessManagerDialog),
            new FrameworkPropertyMetadata(null, CoerceVisibilityValue));
    }

    public ProcessManagerDialog()
    {
        InitializeComponent();
        // With no main window, or when this dialog is the main window, Owner stays null and the
        // visibility coercion leaves values unchanged.
        var mainWindow = Application.Current?.MainWindow;
        if (mainWindow is not null && mainWindow != this)
        {
            Owner = mainWindow;
        }

        DataContextChanged += OnDataContextChanged;
    }

    public IDialogResult Result { get; set; }

    private static object CoerceVisibilityValue(DependencyObject d, object value)
    {
        // With an owner, a Hidden or Collapsed value is turned back into Visible. A Visible value
        // is kept, and activation is queued rather than run during coercion.
        if (d is ProcessManagerDialog { Owner: not null } adornerWindow)
        {
            if ((Visibility)value != Visibility.Visible)
            {
                return Visibility.Visible;
            }

            SafeDispatcher.BeginInvoke(adornerWindow, () => adornerWindow.Activate());
        }

        return value;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Unsubscribes from the previous view model before switching, so a replaced view model no
        // longer drives the suppress flag.
        if (viewModel is not null)
        {
            viewModel.WindowActivationRequested -= OnWindowActivationRequested;
            viewModel.WindowActivationFailed -= OnWindowActivationFailed;
        }

        viewModel = e.NewValue as ProcessManagerViewModel;
        if (viewModel is not null)
        {
            viewModel.WindowActivationRequested += OnWindowActivationRequested;
            viewModel.WindowActivationFailed += OnWindowActivationFailed;
        }
    }

    private void OnWindowActivationRequested()
    {
        suppressCloseOnActivation = true;
        // The timer is created on the first request. Removing and then adding Tick keeps a single
        // handler attached, and Stop then Start restarts the full 1000 ms interval on repeated
        // requests.
        activationSuppressTimer ??= new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1000) };
        activationSuppressTimer.Tick -= OnActivationSuppressTimerTick;
        activationSuppressTimer.Tick += OnActivationSuppressTimerTick;
        activationSuppressTimer.Stop();
        activationSuppressTimer.Start();
    }

    private void OnWindowActivationFailed()
    {
        // Clears suppression at once, so the next qualifying deactivation closes the dialog.
        activationSuppressTimer?.Stop();
        suppressCloseOnActivation = false;
    }

    private void OnActivationSuppressTimerTick(object sender, EventArgs e)
    {
        activationSuppressTimer.Stop();
        suppressCloseOnActivation = false;
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        // The hook needs the native window, which exists only from source initialization on.
        hwndSource = PresentationSource.FromVisual(this) as HwndSource;
        hwndSource?.AddHook(WndProc);
    }

    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        // WM_ACTIVATE with a low word of WA_INACTIVE means this window is losing activation, and
        // lParam then holds the window being activated, which may be zero. handled is never set,
        // so the message still reaches default processing.
        if (msg == WM_ACTIVATE
            && (wParam.ToInt64() & 0xFFFF) == WA_INACTIVE
            && ShouldCloseOnDeactivation((HWND)lParam))
        {
            closeRequested = true;
            SafeDispatcher.BeginInvoke(this, Close);
        }

        return IntPtr.Zero;
    }

    private bool ShouldCloseOnDeactivation(HWND activated)
    {
        if (closeRequested)
        {
            return false;
        }

        // Suppression covers a single deactivation: it is consumed here and its timer is stopped.
        if (suppressCloseOnActivation)
        {
            suppressCloseOnActivation = false;
            activationSuppressTimer?.Stop();
            return false;
        }

        var self = this.HWND();
        if (activated == self)
        {
            return false;
        }

        // Activation moving to this window or to a window it owns does not count as leaving the
        // dialog.
        if (activated != default(HWND) && PInvoke.GetWindow(activated, GET_WINDOW_CMD.GW_OWNER) == self)
        {
            return false;
        }

        // Closes only when a mouse button is down at this moment, such as during a click on
        // another window. A deactivation with no button held leaves the dialog open.
        return IsPointerButtonDown();
    }

    private static bool IsPointerButtonDown()
    {
        // The high bit 0x8000 of GetAsyncKeyState is set while the key is currently down.
        return (PInvoke.GetAsyncKeyState(VK_LBUTTON) & 0x8000) != 0
            || (PInvoke.GetAsyncKeyState(VK_RBUTTON) & 0x8000) != 0;
    }

    protected override void OnClosed(EventArgs e)
    {
        // Detaches the view model events, the timer and the window hook, so none of them runs
        // against a closed window.
        DataContextChanged -= OnDataContextChanged;
        if (viewModel is not null)
        {
            viewModel.WindowActivationRequested -= OnWindowActivationRequested;
            viewModel.WindowActivationFailed -= OnWindowActivationFailed;
            viewModel = null;
        }

        if (activationSuppressTimer is not null)
        {
            activationSuppressTimer.Stop();
            activationSuppressTimer.Tick -= OnActivationSuppressTimerTick;
            activationSuppressTimer = null;
        }

        if (hwndSource is not null)
        {
            hwndSource.RemoveHook(WndProc);
            hwndSource = null;
        }

        base.OnClosed(e);
    }
}
