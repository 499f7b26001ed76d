/*
 * One headless test merges the program's theme dictionary and style sheet into the application and
 * checks the resources, converters, control themes and style classes that views rely on. It
 * removes both again in finally so other tests keep a plain application. Its last part loads
 * separate dictionaries by relative path without adding them to the application.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Data.Converters;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.VisualTree;
using Horizon.Client.Controls;
using Horizon.Client.Markups;
using Xunit;

namespace Horizon.Client.Tests.Views;

public class ThemeTests
{
    /// <summary>
    /// Base for the relative dictionary paths loaded at the end.
    /// </summary>
    private static readonly Uri Assembly = new("avares://Horizon.Client.AvaloniaUI/");

    [AvaloniaFact]
    public void ThemeGivesViewsTheirIconsControlThemesAndStyleClasses()
    {
        var app = Application.Current!;
        var theme = new ResourceInclude(Assembly) { Source = new Uri("avares://Horizon.Client.AvaloniaUI/src/Themes/Theme.axaml") };
        var styles = new StyleInclude(Assembly) { Source = new Uri("avares://Horizon.Client.AvaloniaUI/src/Themes/Styles.axaml") };
        app.Resources.MergedDictionaries.Add(theme);
        app.Styles.Add(styles);
        try
        {
            // A view's {markups:PathIconData ...} finds the icon's geometry; an unknown key finds none.
            Assert.IsAssignableFrom<Geometry>(new PathIconDataExtension("Navigation/Forward").ProvideValue(null!));
            // An unknown icon key gives null rather than throwing.
            Assert.Null(new PathIconDataExtension("NoSuchIcon").ProvideValue(null!));

            // Keys the code looks up by type.
            Assert.IsAssignableFrom<IBrush>(app.FindResource("TileBorder"));
            Assert.IsType<CornerRadius>(app.FindResource("TileCornerRadius"));
            var moreThanSingle = (IValueConverter)app.FindResource("MoreThanSingleConverter")!;
            // Worked cases: a count of 2 converts to true and a count of 1 to false.
            Assert.Equal(true, moreThanSingle.Convert(2, typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.Equal(false, moreThanSingle.Convert(1, typeof(bool), null, CultureInfo.InvariantCulture));

            // A themed button draws an icon named by key, and a style class sets its text's size.
            var icon = new Icon { IconSource = "CloseIcon" };
            var title = new TextBlock { Text = "Title", Classes = { "Title" } };
            var button = new Button { Theme = (ControlTheme)app.FindResource("TransparentButton")!, Content = icon };
            var window = new Window { Content = new StackPanel { Children = { title, button } } };
            window.Show();

            // The button theme's template must provide the named content presenter that shows the
            // icon.
            Assert.NotNull(button.GetVisualDescendants().OfType<ContentPresenter>().SingleOrDefault(p => p.Name == "PART_ContentPresenter"));
            // The icon named by key takes up width once it is laid out.
            Assert.True(icon.DesiredSize.Width > 0);
            // The Title style class sets the text's font size to 20.
            Assert.Equal(20, title.FontSize);
            window.Close();

            // The dictionaries views include by path load, each with what its view takes from it.
            foreach (var (path, key) in new[]
            {
                ("/Resources/CertificateTemplates.axaml", "CertificatePropertyGroupTemplate"),
                ("/Views/Authentications/CertificateTemplates.axaml", "CertificateSummaryViewTemplate"),
                ("/Views/Authentications/CertificateResources.axaml", "CertificateItem"),
                ("/Views/EntitlementTemplates.axaml", "EntitlementViewTemplate"),
                ("/Views/Templates/EntitlementTemplates.axaml", "EntitlementFolderViewTemplate"),
                ("/Styles/EntitlementItemSizes.axaml", "EntitlementItemWidth"),
            })
            {
                // The relative path resolves against the base Uri; the include is read on its own,
                // not merged into the application.
                var include = new ResourceInclude(Assembly) { Source = new Uri(path, UriKind.Relative) };
                // The path is the failure message, naming the dictionary that lacks its key.
                Assert.True(include.TryGetResource(key, null, out _), path);
            }
        }
        finally
        {
            app.Styles.Remove(styles);
            app.Resources.MergedDictionaries.Remove(theme);
        }
    }
}
