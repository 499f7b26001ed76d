/*
 * Avalonia user control with no logic beyond building its markup-defined layout.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views
{
    public partial class SmartCardRemovedView : UserControl
    {
        public SmartCardRemovedView()
        {
            // Builds the controls declared in the paired XAML file.
            this.InitializeComponent();
        }
    }
}
