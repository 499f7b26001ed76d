/*
 * Hosts a ModernWpf ContentDialog in a transparent, borderless, non-resizable window that follows
 * the dialog's lifetime. The constructor subscribes to the dialog. When the dialog opens, it is
 * switched to a visual state without the smoke layer and the window starts listening to its
 * owner's Activated event. When the dialog closes, that listener is removed and the window closes
 * itself. While the dialog is up, each owner activation shows the window again if needed and calls
 * SetTopWindow with pushOwners set, and a static coercion holds the window's Visibility at
 * Visible.
 */
using System;
using System.Windows;
using System.Windows.Media;
using EvteTo.Horizon.Client.Controls.Extensions;
using Thread = System.Threading.Thread;

namespace EvteTo.Horizon.Client.UI.Services
{
    internal class AlternateOwnerWindow : Window
    {
        // Overrides the attached DependencyProperty VisibilityProperty
        static AlternateOwnerWindow()
        {
            // Registers the coercion callback for this type, so it runs on every Visibility value
            // set on an AlternateOwnerWindow.
            VisibilityProperty.AddOwner(typeof(AlternateOwnerWindow), new FrameworkPropertyMetadata(
                null,
                new CoerceValueCallback(CoerceVisibilityValue)));
        }
        private static object CoerceVisibilityValue(DependencyObject d, object value)
        {
            AlternateOwnerWindow adornerWindow = d as AlternateOwnerWindow;

            // Hidden or Collapsed is replaced by Visible: setting Collapsed leaves the window at
            // Visible, and no activation is queued in that case.
            if ((Visibility)value != Visibility.Visible)
            {
                return Visibility.Visible;
            }

            if (adornerWindow != null)
            {
                // Activation is queued through the dispatcher instead of being run inside the
                // coercion callback, which executes while the property value is still being
                // computed.
                SafeDispatcher.BeginInvoke(adornerWindow, () => adornerWindow?.Activate());
            }

            return value;
        }


        public AlternateOwnerWindow(ModernWpf.Controls.ContentDialog dialog)
        {
            Title = Properties.Resources.ApplicationName;
            AllowsTransparency = true;
            WindowStyle = WindowStyle.None;
            Background = Brushes.Transparent;
            ResizeMode = ResizeMode.NoResize;
            SnapsToDevicePixels = true;
            ModernWpf.ThemeManager.SetIsThemeAware(this, true);
            ModernWpf.Controls.Primitives.WindowHelper.SetUseModernWindowStyle(this, false);

            SetValue(System.Windows.Automation.AutomationProperties.NameProperty, $"{Properties.Resources.ApplicationName} Content Dialog");

            // The SetTopWindow and SetSystemMenu calls are deferred until Loaded rather than made
            // in the constructor.
            Loaded += (_, __) =>
            {
                this.SetTopWindow(null);
                this.SetSystemMenu(false);
            };

            // Detaching here keeps a later dialog Closed event from calling Close again on a
            // window that is already closing.
            Closing += (_, __) =>
            {
                dialog.Closed -= OnDialogClosed;
            };

            dialog.Opened += (s, e) =>
            {
                // DialogShowingWithoutSmokeLayer state in ContentDialogThemeTemplate.Main.cs.resw
                // We apply the style to get proper dialog style, and turn off smoke layer
                VisualStateManager.GoToState(dialog, "DialogShowingWithoutSmokeLayer", true);
                // Owner must already be assigned when the dialog opens; with no Owner, nothing is
                // subscribed and owner activations are ignored.
                RegisterActivated();
            };
            dialog.Closed += OnDialogClosed;
        }

        private void OnDialogClosed(ModernWpf.Controls.ContentDialog sender, ModernWpf.Controls.ContentDialogClosedEventArgs args)
        {
            UnregisterActivated();
            Close();
        }

        public void RegisterActivated()
        {
            if (Owner != null)
            {
                Owner.Activated += OnOwnerActivated;
            }
        }

        /// <summary>
        /// Removes the handler from whichever window is Owner now, so Owner should stay the same
        /// between RegisterActivated and this call for the removal to match.
        /// </summary>
        public void UnregisterActivated()
        {
            if (Owner != null)
            {
                Owner.Activated -= OnOwnerActivated;
            }
        }

        private void OnOwnerActivated(object sender, EventArgs e)
        {

            // Acts only while the IsWindow check passes; otherwise the activation is ignored.
            if (this.IsWindow())
            {
                if (!IsVisible)
                {
                    Show();
                }

                this.SetTopWindow(null, pushOwners: true);
            }
        }
    }
}
