/*
 * Code-behind for a user control that does nothing beyond loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvteTo.Horizon.Client.UI.Views
{
    public partial class DisclaimerView : UserControl
    {
        public DisclaimerView()
        {
            InitializeComponent();
        }
    }
}
