/*
 * A top-level WPF window; construction only loads its XAML-declared content.
 */
using System.Windows;

namespace EvteTo.Horizon.Client.UI.Views
{
    public partial class AutoUpdateView : Window
    {
        public AutoUpdateView()
        {
            InitializeComponent();
        }
    }
}
