/*
 * Bundles an Avalonia theme variant with an icon and a Russian label for theme pickers. Three
 * presets cover the system, light and dark variants.
 */
using Avalonia.Media;
using Avalonia.Styling;
using Eremex.AvaloniaUI.Icons;

namespace SyvaRa;

public struct TypeThemeVariant
{
    public ThemeVariant Value { get; set; }

    public IImage Icon { get; set; }
    /// <summary>
    /// The initializer only runs through a constructor call; default(TypeThemeVariant) leaves Name
    /// null.
    /// </summary>
    public string Name { get; set; } = "";

    /// <summary>
    /// The system theme uses the indeterminate favourites icon.
    /// </summary>
    public static TypeThemeVariant Default { get; private set; } = new(ThemeVariant.Default,
        Basic.Favourites_Indeterminate, "Системная");

    public static TypeThemeVariant Light { get; private set; } =
        new(ThemeVariant.Light, Basic.Day, "Светлая");

    public static TypeThemeVariant Dark { get; private set; } =
        new(ThemeVariant.Dark, Basic.Night, "Темная");

    public TypeThemeVariant(ThemeVariant value, IImage icon, string name)
    {
        Value = value;
        Icon = icon;
        Name = name;
    }
}
