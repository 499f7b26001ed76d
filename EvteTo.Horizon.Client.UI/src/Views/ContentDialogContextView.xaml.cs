/*
 * Code-behind for a user control that adds no logic beyond loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvteTo.Horizon.Client.UI.Views
{
    public partial class ContentDialogContextView : UserControl
    {
        public ContentDialogContextView()
        {
            InitializeComponent();
        }
    }
}
