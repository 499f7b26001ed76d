/*
 * Window whose Visibility coercion keeps it shown at all times and requests activation whenever it
 * is set Visible.
 */
using System.Windows;
using EvteTo.Horizon.Client.Controls;
using EvteTo.Horizon.Client.Controls.Extensions;

namespace EvteTo.Horizon.Client.UI.Views;

public partial class FileInstallationView : ModernWindow
{
    static FileInstallationView()
    {
        VisibilityProperty.AddOwner(typeof(FileInstallationView), new FrameworkPropertyMetadata(null, CoerceVisibilityValue));
    }

    /// <summary>
    /// There is no owner check, so any Hidden or Collapsed value becomes Visible for every
    /// instance. A Visible value passes through after Activate is handed to the BeginInvoke
    /// extension.
    /// </summary>
    private static object CoerceVisibilityValue(DependencyObject d, object value)
    {
        var visibility = (Visibility)value;
        if (visibility != Visibility.Visible)
        {
            return Visibility.Visible;
        }

        if (d is FileInstallationView adornerWindow)
        {
            adornerWindow.BeginInvoke(() =>
            {
                adornerWindow.Activate();
            });
        }

        return value;
    }

    public FileInstallationView()
    {
        InitializeComponent();
    }
}
