/*
 * Avalonia user control whose content comes entirely from its paired XAML markup.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class LaunchFailedView : UserControl
{
	public LaunchFailedView()
	{
		// Without this call the control renders empty.
		InitializeComponent();
	}
}
