/*
 * Code-behind for a UserControl whose constructor only loads its XAML layout; the markup and any
 * bound data decide what it shows.
 */
using Microsoft.Extensions.Logging;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;
using EvteTo.Horizon.Client.Remote.ViewModels;

namespace EvteTo.Horizon.Client.Remote.Views
{
    /// <summary>
    /// Interaction logic for ReconnectingView.xaml
    /// </summary>
    public partial class ReconnectingView : UserControl
    {
        public ReconnectingView()
        {
            InitializeComponent();
        }
    }
}
