/*
 * Wraps a DPI scaling value for display: 0 shows as the localized automatic option, and any other
 * value is put into the localized "Scaling.Format" text.
 */
using Horizon.Client.Contracts;
using Microsoft.Extensions.Localization;
using Prism.Mvvm;

namespace Horizon.Client.ViewModels.Settings;

public class DpiScalingViewModel : BindableBase, IDpiScalingView
{
    private readonly IStringLocalizer localizer;
    private int scaling;

    public int Scaling
    {
        get => this.scaling;
        set => SetProperty(ref this.scaling, value);
    }

    public DpiScalingViewModel(
        int scaling,
        IStringLocalizer localizer)
    {
        this.scaling = scaling;
        this.localizer = localizer;
    }

    public override string ToString()
    {
        // A value of 0 stands for automatic scaling; any other value, such as 150, is passed as
        // the single argument to the format text.
        if (Scaling == 0)
        {
            return this.localizer["Scaling.Automatic"];
        }
        return string.Format(this.localizer["Scaling.Format"], Scaling);
    }
}
