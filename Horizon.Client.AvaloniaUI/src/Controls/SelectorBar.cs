using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.VisualTree;

namespace Horizon.Client.Controls;

/// <summary>
/// A row of tabs; the indicator is laid under the selected one.
/// </summary>
public class SelectorBar : ListBox
{
    public static readonly StyledProperty<Control?> IndicatorProperty =
        AvaloniaProperty.Register<SelectorBar, Control?>(nameof(Indicator));

    private Control? indicatorPresenter;

    public Control? Indicator
    {
        get => GetValue(IndicatorProperty);
        set => SetValue(IndicatorProperty, value);
    }

    protected override Control CreateContainerForItemOverride(object? item, int index, object? recycleKey) =>
        new SelectorBarItem();

    protected override bool NeedsContainerOverride(object? item, int index, out object? recycleKey) =>
        NeedsContainer<SelectorBarItem>(item, out recycleKey);

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        indicatorPresenter = e.NameScope.Find<Control>("PART_IndicatorPresenter");
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var size = base.ArrangeOverride(finalSize);
        var selected = SelectedIndex >= 0 ? ContainerFromIndex(SelectedIndex) : null;
        var host = indicatorPresenter?.GetVisualParent();
        if (indicatorPresenter is null || host is null)
        {
            return size;
        }

        var origin = selected?.TranslatePoint(default, host);
        indicatorPresenter.IsVisible = origin.HasValue;
        if (origin.HasValue)
        {
            // Only changed values are set, so the layout pass this starts settles at once.
            var margin = new Thickness(origin.Value.X, 0, 0, 0);
            if (indicatorPresenter.Margin != margin)
            {
                indicatorPresenter.Margin = margin;
            }
            if (indicatorPresenter.Width != selected!.Bounds.Width)
            {
                indicatorPresenter.Width = selected.Bounds.Width;
            }
        }
        return size;
    }
}
