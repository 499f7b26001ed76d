using System;
using Avalonia;
using Avalonia.Media;

namespace Horizon.Client.Controls;

/// <summary>
/// Avalonia's path icon, drawn with <see cref="IconControl"/>'s foreground when that is set.
/// </summary>
public class PathIcon : Avalonia.Controls.PathIcon
{
    static PathIcon()
    {
        IconControl.ForegroundProperty.Changed.AddClassHandler<PathIcon>((icon, e) =>
        {
            if (e.NewValue is IBrush brush)
            {
                icon.Foreground = brush;
            }
            else
            {
                icon.ClearValue(ForegroundProperty);
            }
        });
    }

    protected override Type StyleKeyOverride => typeof(Avalonia.Controls.PathIcon);
}
