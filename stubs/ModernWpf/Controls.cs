// Compile-time stand-in for the ModernWpf package, which the package registry does not serve: only the members this project uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ModernWpf.Controls;

public class CommandBar : Control
{
}

public class FontIconFallback : Control
{
    public static readonly DependencyProperty DataProperty =
        DependencyProperty.Register(nameof(Data), typeof(Geometry), typeof(FontIconFallback), new PropertyMetadata(null));

    public Geometry Data
    {
        get => (Geometry)GetValue(DataProperty);
        set => SetValue(DataProperty, value);
    }
}

public class ContentDialog : ContentControl
{
    public event EventHandler<EventArgs> Closed;
}
