/*
 * Wraps a Prism dialog window behind IDialogWindowEx, adding placement on construction,
 * restore-before-activate and a liveness check. Closed and Closing subscriptions pass straight
 * through to the wrapped window. Close and Show are forwarded to any IDialogWindow, while
 * placement, IsWindow, Activate and Hide act only when the wrapped object is a WPF Window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.UI.Contracts;

namespace EvteTo.Horizon.Client.UI.Services
{
    public class DialogWindowEx : IDialogWindowEx
    {
        private IDialogWindow DialogWindow { get; set; }

        public DialogWindowEx(IDialogWindow dialogWindow)
        {
            DialogWindow = dialogWindow;
            if (DialogWindow is Window window)
            {
                // If the window rectangle is not fully inside this monitor's work area, it is
                // moved to the top centre of that area. For example, a 400-pixel-tall window whose
                // top is at 900 in a work area ending at 1040 gets moved.
                var rect = window.HWND().MonitorInfoFromWindow(monitorSearch: MonitorUtils.DefaultTo.PRIMARY_MONITOR).rcWork.ToRect();
                if (!rect.Contains(window.GetWindowRect()))
                {
                    window.TopCenter(rect);
                }
            }
        }

        public bool IsWindow => DialogWindow is Window window && window.IsWindow();

        /// <summary>
        /// Handlers are attached to the wrapped window itself, so the same delegate must be passed
        /// to remove them.
        /// </summary>
        public event EventHandler Closed
        {
            add
            {
                DialogWindow.Closed += value;
            }
            remove
            {
                DialogWindow.Closed -= value;
            }
        }

        public event CancelEventHandler Closing
        {
            add
            {
                DialogWindow.Closing += value;
            }
            remove
            {
                DialogWindow.Closing -= value;
            }
        }

        public void Activate()
        {
            if (DialogWindow is Window window)
            {
                // A minimized window is restored first, so that Activate brings up a visible
                // window.
                if (window.WindowState == WindowState.Minimized)
                {
                    window.RestoreWindow();
                }
                window.Activate();
            }
        }

        public void Close() => DialogWindow?.Close();

        public void Show() => DialogWindow?.Show();

        public void Hide()
        {
            if (DialogWindow is Window window)
            {
                window.Hide();
            }
        }
    }
}
