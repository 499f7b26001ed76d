/*
 * Code-behind for an Avalonia user control defined in markup.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class AboutView : UserControl
{
    public AboutView()
    {
        // Builds the control tree from the paired AXAML markup.
        InitializeComponent();
    }
}
