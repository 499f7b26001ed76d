/*
 * Checks the localized text sources: the remaining-time string from ToLocalizedString, every
 * public static string on Resources, and the Display names on enum fields in the app and SDK
 * assemblies, resolved through a StringLocalizer.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Horizon.Client.Assets;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Horizon.Client.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Horizon.Client.Tests;

public class ResourcesTests
{
    [Fact]
    public void RemainingTimeIsWrittenWithLocalizedUnits()
    {
        // The span is one hour and thirty minutes. Only non-empty text containing "30" is
        // required, so the unit words may be in any language.
        var text = new TimeSpan(0, 1, 30, 0).ToLocalizedString();

        Assert.False(string.IsNullOrEmpty(text));
        Assert.Contains("30", text);
    }

    [Fact]
    public void EveryKeyTheCodeLooksUpHasText()
    {
        foreach (var property in typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(string)))
        {
            Assert.False(string.IsNullOrEmpty((string?)property.GetValue(null)), property.Name);
        }

        // Enum fields without a DisplayAttribute or a Name are dropped by OfType<string>. Every
        // remaining name must resolve without ResourceNotFound, and the name is given as the
        // failure message.
        var localizer = new StringLocalizer(new StringLocalizerFactory(NullLoggerFactory.Instance));
        var displayNames = new[] { typeof(Resources).Assembly, typeof(HorizonProtocol).Assembly }
            .SelectMany(assembly => assembly.GetTypes())
            .Where(type => type.IsEnum)
            .SelectMany(type => type.GetFields())
            .Select(field => field.GetCustomAttribute<DisplayAttribute>()?.Name)
            .OfType<string>();
        foreach (var name in displayNames)
        {
            Assert.False(localizer[name].ResourceNotFound, name);
        }
    }
}
