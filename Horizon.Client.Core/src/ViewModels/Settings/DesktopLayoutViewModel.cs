/*
 * Wraps a fixed desktop layout value for settings binding, with an editable custom width and
 * height that raise change notifications through Prism's SetProperty; ToString builds the label
 * from the layout and those sizes.
 */
using System.Diagnostics.CodeAnalysis;

using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;

using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;

using Prism.Mvvm;

namespace Horizon.Client.ViewModels.Settings;

public class DesktopLayoutViewModel(HorizonDesktopLayout desktopLayout, IStringLocalizer localizer) : BindableBase, IDesktopLayoutView
{
    private readonly IStringLocalizer localizer = localizer;
    private readonly HorizonDesktopLayout desktopLayout = desktopLayout;
    private int width;
    private int height;

    public HorizonDesktopLayout DesktopLayout => desktopLayout;

    public int CustomWidth
    {
        get => width;
        // SetProperty stores the value and raises PropertyChanged only when it differs from the
        // current one.
        set => SetProperty(ref width, value);
    }

    public int CustomHeight
    {
        get => height;
        set => SetProperty(ref height, value);
    }

    public override string ToString()
    {
        // Only the Resolution layout shows numbers, formatted from CustomWidth and CustomHeight.
        // Every other layout shows its localized display name.
        var desktopLayout = DesktopLayout == HorizonDesktopLayout.Windowed && CustomWidth > 0
            ? string.Format(localizer["Resolution.Format"], CustomWidth, CustomHeight)
            : localizer.GetDisplayName(DesktopLayout);
        // For example, Windowed with width 1280 formats both sizes, while width 0 falls back to
        // the display name.
        return desktopLayout;
    }
}
