/*
 * User control with two styled double properties for widths, 65 and 200 by default, which styles
 * or bindings can override.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GarlaRel;

public partial class SettingsMarkersSpectrumView : UserControl
{
    /// <summary>
    /// Registered on the control type, so every instance starts at 65 until a value is set.
    /// </summary>
    public static readonly StyledProperty<double> WidthLabelProperty =
        AvaloniaProperty.Register<SettingsMarkersSpectrumView, double>(nameof(WidthLabel), 65);

    public double WidthLabel
    {
        get => GetValue(WidthLabelProperty);
        set => SetValue(WidthLabelProperty, value);
    }

    public static readonly StyledProperty<double> WidthSetValueProperty =
        AvaloniaProperty.Register<SettingsMarkersSpectrumView, double>(nameof(WidthSetValue), 200);

    public double WidthSetValue
    {
        get => GetValue(WidthSetValueProperty);
        set => SetValue(WidthSetValueProperty, value);
    }

    public SettingsMarkersSpectrumView()
    {
        // Loads the control's XAML markup into this instance.
        InitializeComponent();
    }
}
