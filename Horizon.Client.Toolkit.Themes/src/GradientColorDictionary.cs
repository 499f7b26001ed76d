/*
 * Base resource dictionary that parses color text into solid brushes stored under string keys.
 */
using Avalonia.Controls;
using Avalonia.Media;

namespace Horizon.Client.Toolkit.Themes;

public abstract class GradientColorDictionary<T>
    : ResourceDictionary
    where T : GradientColorDictionary<T>
{
    public const string BaseToken = "T";

    protected void AddColor(string key, string color)
    {
        // Color.Parse throws if the text is not a readable color.
        Add(key, new SolidColorBrush(Color.Parse(color)));
    }
}
