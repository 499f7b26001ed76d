/*
 * Attached LaunchByDefault flag for Hyperlink elements. While it is true, RequestNavigate starts
 * the link's URI as a process, which hands it to the system's default handler. Launch errors are
 * logged and the event is always marked handled.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace EvteTo.ViewClient.Utilities;

public class HyperlinkHelper
{
    public static readonly DependencyProperty LaunchByDefaultProperty =
        DependencyProperty.RegisterAttached("LaunchByDefault", typeof(bool), typeof(HyperlinkHelper), new PropertyMetadata(false, OnLaunchByDefaultChanged));

    public static bool GetLaunchByDefault(DependencyObject dp)
    {
        return (bool)dp.GetValue(LaunchByDefaultProperty);
    }

    public static void SetLaunchByDefault(DependencyObject dp, bool value)
    {
        dp.SetValue(LaunchByDefaultProperty, value);
    }

    /// <summary>
    /// Elements other than Hyperlink are ignored. Removing the handler when the old value is true
    /// and adding it when the new value is true keeps at most one subscription per hyperlink.
    /// </summary>
    private static void OnLaunchByDefaultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var hyperlink = d as Hyperlink;

        if (hyperlink == null)
        {
            return;
        }

        if ((bool)e.OldValue)
        {
            hyperlink.RequestNavigate -= OnLaunchByDefault;
        }

        if ((bool)e.NewValue)
        {
            hyperlink.RequestNavigate += OnLaunchByDefault;
        }
    }

    private static void OnLaunchByDefault(object sender, RequestNavigateEventArgs e)
    {
        try
        {
            // AbsoluteUri gives the full escaped form of the link as the process target.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
        }
        catch (Exception err)
        {
            ViewClientBA.LogMessage("ERROR: " + err.Message + ". Please try to open it manually.", ViewClientBA.GetMethodName());
        }
        // Set even after a failed launch, so the routed event goes no further.
        e.Handled = true;
    }
}
