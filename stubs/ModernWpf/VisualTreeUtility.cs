// Compile-time stand-in for the ModernWpf package, which the package registry does not serve: only the members this project uses.
using System.Windows;
using System.Windows.Media;

namespace ModernWpf.Controls;

public static class VisualTreeUtility
{
    public static DependencyObject FindDescendantByName(DependencyObject element, string name)
    {
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
        {
            var child = VisualTreeHelper.GetChild(element, i);
            if (child is FrameworkElement { Name: var childName } && childName == name) return child;
            var found = FindDescendantByName(child, name);
            if (found != null) return found;
        }
        return null;
    }

    public static T FindAscendant<T>(DependencyObject element) where T : DependencyObject
    {
        for (var parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
        {
            if (parent is T match) return match;
        }
        return null;
    }
}
