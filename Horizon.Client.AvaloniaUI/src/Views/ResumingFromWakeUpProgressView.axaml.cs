/*
 * Code-behind for a user control whose layout and content come entirely from its paired markup.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class ResumingFromWakeUpProgressView : UserControl
{
    public ResumingFromWakeUpProgressView()
    {
        InitializeComponent();
    }
}
