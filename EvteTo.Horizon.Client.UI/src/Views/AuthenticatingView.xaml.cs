/*
 * User control code-behind that only loads its XAML markup on construction.
 */
using System.Windows.Controls;

namespace EvteTo.Horizon.Client.UI.Views
{
    public partial class AuthenticatingView : UserControl
    {
        public AuthenticatingView()
        {
            InitializeComponent();
        }
    }
}
