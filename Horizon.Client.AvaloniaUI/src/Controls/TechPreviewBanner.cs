using Avalonia.Controls.Primitives;

namespace Horizon.Client.Themes.Controls;

/// <summary>
/// A badge telling that the client is a technical preview.
/// </summary>
public class TechPreviewBanner : TemplatedControl
{
}
