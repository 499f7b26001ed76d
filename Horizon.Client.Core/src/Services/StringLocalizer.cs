/*
 * Localizer bound to the Resources class, resolving strings through the supplied factory.
 */
using Horizon.Client.Assets;
using Microsoft.Extensions.Localization;

namespace Horizon.Client.Services;

public class StringLocalizer : StringLocalizer<Resources>
{
    public StringLocalizer(IStringLocalizerFactory factory) : base(factory)
    {
    }
}
