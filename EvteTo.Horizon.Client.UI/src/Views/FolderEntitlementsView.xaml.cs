/*
 * Code-behind for a user control that loads its XAML and blocks double-clicks on buttons.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace EvteTo.Horizon.Client.UI.Views
{
    public partial class FolderEntitlementsView : UserControl
    {
        public FolderEntitlementsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting Handled on the preview event keeps the double-click from reaching later
        /// handlers.
        /// </summary>
        private void Button_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
