using System;
using Avalonia;
using Avalonia.Controls.Primitives;
using Horizon.Client.Contracts;

namespace Horizon.Client.Controls;

/// <summary>
/// Shows the error footer text of a view model that has one.
/// </summary>
public class ErrorFooterControl : TemplatedControl
{
    public static readonly StyledProperty<string?> TextProperty =
        AvaloniaProperty.Register<ErrorFooterControl, string?>(nameof(Text));

    public string? Text
    {
        get => GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        SetCurrentValue(TextProperty, (DataContext as IErrorFooterViewModel)?.ErrorFooterText);
    }
}
