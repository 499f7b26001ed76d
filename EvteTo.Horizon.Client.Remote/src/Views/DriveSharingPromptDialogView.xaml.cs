/*
 * Code-behind for a ModernWindow whose constructor only loads its XAML layout, so all of its
 * content and behavior come from the markup and its data context.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls.Primitives;
using EvteTo.Horizon.Client.Controls;
using EvteTo.Horizon.Client.Remote.Resources;
using EvteTo.Horizon.Client.Extensions;

namespace EvteTo.Horizon.Client.Remote.Views
{
    /// <summary>
    /// Interaction logic for DriveSharingPromptDialogView.xaml
    /// </summary>
    public partial class DriveSharingPromptDialogView : ModernWindow
    {
        #region Constructor

        public DriveSharingPromptDialogView()
        {
            // Builds the element tree from the markup; named elements stay null until this runs.
            InitializeComponent();
        }

        #endregion
    }
}
