/*
 * Declares a partial Avalonia UserControl view whose only behaviour is building its content when
 * constructed.
 */
using global::System;
using global::System.ComponentModel;
using global::Avalonia;
using global::Avalonia.Controls;
using global::Avalonia.Data;
using global::Avalonia.Data.Core;
using global::Avalonia.Controls.Primitives;
using global::Avalonia.Layout;
using global::Avalonia.Markup.Xaml;
using global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using global::Avalonia.Media;
using global::Avalonia.Styling;

namespace Horizon.Client.Views;

public partial class AuthenticationFailedView : UserControl
{
	public AuthenticationFailedView()
	{
		// Runs in the constructor so the view's content is in place before the control is shown.
		InitializeComponent(true);
	}
}
