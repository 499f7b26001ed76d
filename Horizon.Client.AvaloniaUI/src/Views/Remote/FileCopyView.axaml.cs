/*
 * Avalonia user control whose content is built from its markup when constructed.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Remote;

public partial class FileCopyView : UserControl
{
    public FileCopyView()
    {
        InitializeComponent();
    }
}
