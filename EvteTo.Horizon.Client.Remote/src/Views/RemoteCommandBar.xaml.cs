/*
 * Code-behind for a UserControl whose constructor only loads its XAML layout, so its commands and
 * content come from the markup and its data context.
 */
using System.Diagnostics.CodeAnalysis;
using System.Media;
using System.Windows;
using System.Windows.Controls;

using ModernWpf.Controls;

using EvteTo.Horizon.Client.Remote.Resources;
using EvteTo.Horizon.Client.Remote.Utils;

using EvteTo.Horizon.Client.Extensions;

namespace EvteTo.Horizon.Client.Remote.Views
{
    /// <summary>
    /// Interaction logic for RemoteCommandBar.xaml
    /// </summary>
    public partial class RemoteCommandBar : UserControl
    {
        public RemoteCommandBar()
        {
            // Creates the elements declared in the XAML; named elements are unusable before this.
            InitializeComponent();
        }
    }
}
