// Stand-in for the Avalonia.Labs.Lottie package, which the package registry does not serve: a Lottie control that takes its size and animation path and draws nothing.
using Avalonia.Controls;

namespace Avalonia.Labs.Lottie;

public class Lottie : Control
{
    public static readonly StyledProperty<string?> PathProperty =
        AvaloniaProperty.Register<Lottie, string?>(nameof(Path));

    /// <summary>
    /// The animation file, set by the style class that picks the animation.
    /// </summary>
    public string? Path
    {
        get => GetValue(PathProperty);
        set => SetValue(PathProperty, value);
    }
}
