/*
 * Code-behind for the process manager list that focuses a pressed row and scrolls a newly shown
 * inline bar into view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvteTo.Horizon.Client.UI.Views;

public partial class ProcessManagerView : UserControl
{
    public ProcessManagerView()
    {
        InitializeComponent();
    }

    private void AppRow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Runs in the preview phase, so the row's Border gets focus before child elements handle
        // the left press.
        if (sender is Border border)
        {
            border.Focus();
        }
    }

    private void InlineBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Acts only when the element becomes visible, not when it is hidden.
        if (sender is FrameworkElement element && e.NewValue is true)
        {
            element.BringIntoView();
        }
    }
}
