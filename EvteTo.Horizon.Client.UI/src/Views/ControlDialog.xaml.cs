/*
 * Window that Prism's dialog service can host, because it implements IDialogWindow by forwarding
 * each member explicitly to the matching Window member. A static constructor attaches a coercion
 * callback to Visibility for this type. As a result, an owned dialog cannot be hidden or
 * collapsed, and setting it Visible leads to an activation request. Result holds the IDialogResult
 * assigned by whoever completes the dialog.
 */
using System;
using System.Windows;
using Prism.Services.Dialogs;
using EvteTo.Horizon.Client.Controls.Extensions;

namespace EvteTo.Horizon.Client.UI.Views
{
    public partial class ControlDialog : Window, IDialogWindow
    {
        static ControlDialog()
        {
            // Adds this type as an owner of Visibility with its own metadata, so every Visibility
            // value set on a ControlDialog passes through CoerceVisibilityValue first.
            VisibilityProperty.AddOwner(typeof(ControlDialog), new FrameworkPropertyMetadata(null, CoerceVisibilityValue));
        }


        /// <summary>
        /// Returns the value unchanged for a dialog without an owner. For an owned dialog, Hidden
        /// or Collapsed is turned into Visible. A Visible value passes through after the window's
        /// Activate call is handed to the BeginInvoke extension.
        /// </summary>
        private static object CoerceVisibilityValue(DependencyObject d, object value)
        {
            if (d is not ControlDialog adornerWindow || adornerWindow.Owner == null)
            {
                return value;
            }

            var visibility = (Visibility)value;
            if (visibility != Visibility.Visible)
            {
                return Visibility.Visible;
            }

            adornerWindow?.BeginInvoke(() =>
            {
                adornerWindow.Activate();
            });

            return value;
        }

        public ControlDialog()
        {
            InitializeComponent();
        }

        public IDialogResult Result { get; set; }

        #region Implementation of IDialogWindow

        object IDialogWindow.Content
        {
            get { return base.Content; }
            set { base.Content = value; }
        }

        void IDialogWindow.Close()
        {
            base.Close();
        }

        Window IDialogWindow.Owner
        {
            get { return base.Owner; }
            set { base.Owner = value; }
        }

        void IDialogWindow.Show()
        {
            base.Show();
        }

        bool? IDialogWindow.ShowDialog()
        {
            return base.ShowDialog();
        }

        object IDialogWindow.DataContext
        {
            get { return base.DataContext; }
            set { base.DataContext = value; }
        }

        event RoutedEventHandler IDialogWindow.Loaded
        {
            add { base.Loaded += value; }
            remove { base.Loaded -= value; }
        }

        event EventHandler IDialogWindow.Closed
        {
            add { base.Closed += value; }
            remove { base.Closed -= value; }
        }

        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
        {
            add { base.Closing += value; }
            remove { base.Closing -= value; }
        }

        Style IDialogWindow.Style
        {
            get { return base.Style; }
            set { base.Style = value; }
        }

        #endregion
    }
}
