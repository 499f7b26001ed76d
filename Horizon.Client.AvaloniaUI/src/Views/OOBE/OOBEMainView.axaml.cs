/*
 * Resets the bound view model to its first page every time the control is attached to the visual
 * tree.
 */
using Avalonia;
using Avalonia.Controls;
using Horizon.Client.ViewModels.OOBE;

namespace Horizon.Client.Views.OOBE
{
    public partial class OOBEMainView : UserControl
    {
        public OOBEMainView()
        {
            InitializeComponent();
            AttachedToVisualTree += OOBEMainView_AttachedToVisualTree;
        }

        private void OOBEMainView_AttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
        {
            // Skipped when the DataContext is another type or has no pages, so an empty page list
            // never gets index 0.
            if (DataContext is OOBEMainViewModel viewModel && viewModel.PageCount > 0)
            {
                viewModel.CurrentPageIndex = 0;
            }
        }
    }
}
