/*
 * Code-behind for an Avalonia user control whose content is defined in XAML.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.OOBE;

public partial class OOBEMsTeamsPageView : UserControl
{
    public OOBEMsTeamsPageView()
    {
        // Builds the controls from the XAML markup; without it the control stays empty.
        InitializeComponent();
    }
}
