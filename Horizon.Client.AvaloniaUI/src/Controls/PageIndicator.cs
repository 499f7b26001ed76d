using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace Horizon.Client.Controls;

/// <summary>
/// One dot per page; the selected page's dot is drawn solid, the others faint.
/// </summary>
public class PageIndicator : TemplatedControl
{
    private const double DotSize = 8;
    private const double DotSpacing = 8;

    public static readonly StyledProperty<int> PageCountProperty =
        AvaloniaProperty.Register<PageIndicator, int>(nameof(PageCount));

    public static readonly StyledProperty<int> SelectedIndexProperty =
        AvaloniaProperty.Register<PageIndicator, int>(nameof(SelectedIndex));

    static PageIndicator()
    {
        AffectsMeasure<PageIndicator>(PageCountProperty);
        AffectsRender<PageIndicator>(SelectedIndexProperty, ForegroundProperty);
    }

    public int PageCount
    {
        get => GetValue(PageCountProperty);
        set => SetValue(PageCountProperty, value);
    }

    public int SelectedIndex
    {
        get => GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    protected override Size MeasureOverride(Size availableSize) =>
        PageCount > 0 ? new Size(PageCount * DotSize + (PageCount - 1) * DotSpacing, DotSize) : default;

    public override void Render(DrawingContext context)
    {
        var radius = DotSize / 2;
        for (var i = 0; i < PageCount; i++)
        {
            var center = new Point(radius + i * (DotSize + DotSpacing), Bounds.Height / 2);
            using (context.PushOpacity(i == SelectedIndex ? 1 : 0.3))
            {
                context.DrawEllipse(Foreground, null, center, radius, radius);
            }
        }
    }
}
