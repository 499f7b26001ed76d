using Avalonia.Controls;
using Avalonia.Controls.Metadata;

namespace Horizon.Client.Controls;

/// <summary>
/// One entry of a breadcrumb trail; every entry but the last is followed by the separator.
/// </summary>
[PseudoClasses(":last")]
public class BreadcrumbBarItem : Button
{
    internal void SetIsLast(bool isLast) => PseudoClasses.Set(":last", isLast);
}
