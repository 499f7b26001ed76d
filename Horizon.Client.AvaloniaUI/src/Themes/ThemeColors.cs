/*
 * Defines every named theme colour once, as a pair of hex values, and hands each pair to the base
 * VariableColorDictionary through AddColor in the constructor.
 */
using Horizon.Client.Toolkit.Themes;

namespace Horizon.Client.Themes;

/// <summary>
/// The application's brushes, each with its light and dark colour.
/// </summary>
public class ThemeColors : VariableColorDictionary<ThemeColors>
{
    public ThemeColors()
    {
        // The arguments are the key, the light value, then the dark value, in #RRGGBB form. The
        // key is the lookup name, so a renamed key no longer matches lookups of the old name.
        AddColor("AppBackgroundBrush", "#F3F3F3", "#202020");
        AddColor("BackgroundColorAccentTealBrush", "#0078D4", "#60CDFF");
        AddColor("BackgroundLightDarkBrush", "#F9F9F9", "#2B2B2B");
        AddColor("BackgroundWhiteBrush", "#FFFFFF", "#272727");
        AddColor("BorderColorDarkGreyBrush", "#8A8A8A", "#9E9E9E");
        AddColor("BorderColorPaleGreyBrush", "#E5E5E5", "#3D3D3D");
        AddColor("ButtonDisabledBrush", "#E0E0E0", "#3A3A3A");
        AddColor("ColorGray80", "#CCCCCC", "#505050");
        AddColor("ColorLightGrey", "#D1D1D1", "#484848");
        AddColor("ColorPaleGrey", "#E5E5E5", "#3D3D3D");
        AddColor("ColorVeryLightGrey", "#F0F0F0", "#333333");
        AddColor("ControlDefaultBackground", "#FFFFFF", "#2D2D2D");
        AddColor("DividerPrimaryBrush", "#E0E0E0", "#404040");
        AddColor("Fido2ListItemHoverBackground", "#F0F0F0", "#333333");
        AddColor("Fido2ListItemSelectedBackground", "#E5F1FB", "#1F3A4D");
        AddColor("FipsPromptBackground", "#E5F1FB", "#1F3A4D");
        AddColor("FipsPromptIconForeground", "#0078D4", "#60CDFF");
        AddColor("FipsPromptMessageForeground", "#1A1A1A", "#FFFFFF");
        AddColor("FipsPromptTitleForeground", "#1A1A1A", "#FFFFFF");
        AddColor("MultiLaunchBorderBrush", "#E0E0E0", "#404040");
        AddColor("NavigationItemBackgroundPointerOver", "#EAEAEA", "#363636");
        AddColor("OOBEBodyTextBrush", "#5C5C5C", "#C8C8C8");
        AddColor("PluginUpdateWarningTipTextBrush", "#604101", "#FCE100");
        // AppBackgroundBrush, SettingsSidebarBackground and SolidBackgroundFillColor all use
        // #F3F3F3 and #202020, yet each is its own entry. Changing one leaves the others as they
        // are.
        AddColor("SettingsSidebarBackground", "#F3F3F3", "#202020");
        AddColor("SolidBackgroundFillColor", "#F3F3F3", "#202020");
        // This key keeps the same white in both themes.
        AddColor("TextColorWhiteBrush", "#FFFFFF", "#FFFFFF");
        AddColor("TextPrimaryBrush", "#1A1A1A", "#FFFFFF");
        AddColor("TextSecondaryBrush", "#5C5C5C", "#C8C8C8");
        AddColor("TileBackground", "#FFFFFF", "#2D2D2D");
        AddColor("TileBorder", "#0078D4", "#60CDFF");
        // Eight digits put alpha first (#AARRGGBB). Alpha 00 makes both values fully transparent,
        // so the colour digits have no visible effect.
        AddColor("TransparentBrush", "#00FFFFFF", "#00000000");
    }
}
