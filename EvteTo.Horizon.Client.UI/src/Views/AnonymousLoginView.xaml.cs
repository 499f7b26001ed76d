/*
 * A WPF user control whose constructor builds its XAML-declared content; the class adds no
 * behaviour beyond that.
 */
using System.Windows.Controls;
using EvteTo.Horizon.Client.UI.ViewModels;

namespace EvteTo.Horizon.Client.UI.Views
{
    /// <summary>
    /// Interaction logic for AnonymousLoginView.xaml
    /// </summary>
    public partial class AnonymousLoginView : UserControl
    {
        public AnonymousLoginView()
        {
            InitializeComponent();
        }
    }
}
