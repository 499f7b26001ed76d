using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;

namespace Horizon.Client.Extensions;

/// <summary>
/// Runs <see cref="Command"/> when the control gets focus (parameter true) and when it loses it
/// (parameter false).
/// </summary>
public class FocusEventBehavior : Behavior<Control>
{
    public static readonly StyledProperty<ICommand?> CommandProperty =
        AvaloniaProperty.Register<FocusEventBehavior, ICommand?>(nameof(Command));

    public ICommand? Command
    {
        get => GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        if (AssociatedObject is { } control)
        {
            control.GotFocus += OnGotFocus;
            control.LostFocus += OnLostFocus;
        }
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject is { } control)
        {
            control.GotFocus -= OnGotFocus;
            control.LostFocus -= OnLostFocus;
        }
        base.OnDetaching();
    }

    private void OnGotFocus(object? sender, GotFocusEventArgs e) => Execute(true);

    private void OnLostFocus(object? sender, RoutedEventArgs e) => Execute(false);

    private void Execute(bool isFocused)
    {
        if (Command?.CanExecute(isFocused) == true)
        {
            Command.Execute(isFocused);
        }
    }
}
