using Horizon.Client.Contracts;
using Microsoft.Extensions.Localization;

namespace Horizon.Client.ViewModels.Settings;

/// <summary>
/// Represents the view model for a screen resolution option.
/// </summary>
public class ResolutionViewModel : BindableBase, IResolutionView
{
    private readonly IStringLocalizer localizer;
    private int width;
    private int height;

    /// <summary>
    /// Gets the width of the desktop resolution.
    /// </summary>
    public int Width
    {
        get => this.width;
        private set => this.SetProperty(ref this.width, value);
    }

    /// <summary>
    /// Gets the height of the desktop resolution.
    /// </summary>
    public int Height
    {
        get => this.height;
        private set => this.SetProperty(ref this.height, value);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ResolutionViewModel"/> class.
    /// </summary>
    /// <param name="width">Desktop screen width.</param>
    /// <param name="height">Desktop screen height.</param>
    /// <param name="localizer">String localizer.</param>
    public ResolutionViewModel(int width, int height, IStringLocalizer localizer)
    {
        this.Width = width;
        this.Height = height;
        this.localizer = localizer;
    }

    /// <inheritdoc />
    public override string ToString()
    {
        // A zero in either dimension means automatic, so 0x1080 also shows the automatic label.
        if (this.Width == 0 || this.Height == 0)
        {
            return this.localizer["Resolution.Automatic"];
        }

        // The localized format gets width then height; for example 1920 and 1080 fill its first
        // and second placeholders.
        return string.Format(this.localizer["Resolution.Format"], this.Width, this.Height);
    }
}
