/*
 * A small Avalonia control exposing a tab name and a caption as styled properties, so XAML can
 * bind or style them.
 */
using Avalonia;
using Avalonia.Controls;

namespace SyvaRa;

public partial class SetNameTab : UserControl
{
    /// <summary>
    /// Defaults to an empty string, so bindings never start from null.
    /// </summary>
    public static readonly StyledProperty<string> NameTabProperty =
        AvaloniaProperty.Register<SetNameTab, string>(nameof(NameTab), defaultValue: "");

    public string NameTab
    {
        get => GetValue(NameTabProperty);
        set => SetValue(NameTabProperty, value);
    }

    /// <summary>
    /// Hosts can override this fixed default label text.
    /// </summary>
    public static readonly StyledProperty<string> CaptionProperty =
        AvaloniaProperty.Register<SetNameTab, string>(nameof(Caption), defaultValue: "Название");

    public string Caption
    {
        get => GetValue(CaptionProperty);
        set => SetValue(CaptionProperty, value);
    }

    public SetNameTab()
    {
        InitializeComponent();
    }
}
