/*
 * Code-behind for a user control whose layout comes from XAML.
 */
using Avalonia.Controls;


namespace Horizon.Client.Views;


public partial class ServerLoggingOutView :
        UserControl
{
        public ServerLoggingOutView()
        {
                // True makes the generated initializer load the paired XAML markup.
                InitializeComponent(true);
        }
}
