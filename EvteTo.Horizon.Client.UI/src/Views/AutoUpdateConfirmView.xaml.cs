/*
 * A ModernWpf content dialog whose constructor only loads its XAML markup.
 */
using ModernWpf.Controls;

namespace EvteTo.Horizon.Client.UI.Views
{
    public partial class AutoUpdateConfirmView : ContentDialog
    {
        public AutoUpdateConfirmView()
        {
            InitializeComponent();
        }
    }
}
