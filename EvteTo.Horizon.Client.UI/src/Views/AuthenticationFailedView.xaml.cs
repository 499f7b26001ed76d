/*
 * Constructs a WPF user control by loading its XAML-defined content.
 */
using System.Windows.Controls;

namespace EvteTo.Horizon.Client.UI.Views
{
    public partial class AuthenticationFailedView : UserControl
    {
        public AuthenticationFailedView()
        {
            InitializeComponent();
        }
    }
}
